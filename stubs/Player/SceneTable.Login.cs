// Stands in for the engine's scene files of login and participant search.
using UnityEngine;

public static partial class SceneTable
{
    [Scene("EyeTrackingLogin")]
    static void LoginScene() => Add<EyeTrackingLogin>("Login");

    // The search popup holds its keyword field, test-accounts toggle, result rows and page info; it opens on the first result.
    [Scene("EyeTrackingSearchHub")]
    static void SearchHubScene()
    {
        Add<EyeTrackingSearchHub>("SearchHub");
        var search = Add<SearchEyeTrackingAccountsManager>("SearchAccounts");
        Transform popup = search.searchEyeTrackingAccountsPopup;
        foreach (Component part in new Component[] { search.searchKeywordInputField, search.testAccountsToggle, search.searchEyeTrackingAccountsContainer,
            search.pageNumbersText, search.pageLeftButton, search.pageRightButton })
            part.transform.SetParent(popup);
        Hide(search, "searchEyeTrackingAccountsPopup");
    }
}
