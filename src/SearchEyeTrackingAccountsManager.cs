/*
 * Drives a paged account search popup: each search, page change or test-account toggle clears the
 * listed rows and starts GameSystem.SearchEyeTrackingAccounts as a coroutine with the mentor ID, a
 * one-based page number, the keyword and a 0/1 test-accounts flag. Results come back through
 * SearchEyeTrackingAccountsSuccess, which reads the shared
 * GameSystem.searchEyeTrackingAccountsResult to build one row per account and set the page label
 * and arrows. Failures go to SearchEyeTrackingAccountsFailed, which reissues the request until the
 * retry count passes the limit, then offers a manual retry. The refreshAction and pageAction flags
 * mark a request started from the already open popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.SceneManagement;

public class SearchEyeTrackingAccountsManager : MonoBehaviour
{
    /// <summary>
    /// Failure callbacks with a retry count above this value, so 6 or more, stop reissuing the
    /// request and show the server error popup.
    /// </summary>
    private int maxRetryNumber = 5;

    public Transform searchEyeTrackingAccountsPopup;
    public Transform searchEyeTrackingAccountsContainer;
    public TMP_InputField searchKeywordInputField;
    public Toggle testAccountsToggle;
    public Transform pageNumbersText;
    public Transform pageLeftButton;
    public Transform pageRightButton;
    /// <summary>
    /// Zero-based page index; every request sends currentPage + 1, so the server sees pages
    /// numbered from 1.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Set while a request started from the open popup is pending; Update ignores Enter then, and
    /// the success callback uses it to keep the popup from being toggled shut.
    /// </summary>
    private bool refreshAction = false;
    private bool pageAction = false;
    /// <summary>
    /// Last test-accounts flag sent (1 when the toggle is on), reused by page changes so paging
    /// keeps the same filter.
    /// </summary>
    int testAccounts = 0;

    /// <summary>
    ///  Refreshes user accounts search popup.
    /// </summary>
    /// <returns></returns>
    private void Update(){
        // Enter starts a fresh search from page one, but only when no refresh or page request is
        // pending, so repeated presses don't stack requests.
        if(Input.GetKeyDown(KeyCode.Return) && !refreshAction && !pageAction){
            RefreshOpenSearchEyeTrackingAccountsPopup(false);
        }
    }

    public void OpenSearchEyeTrackingAccountsPopup(){
        // The page label and arrows stay hidden until a successful result sets them, so they don't
        // show the previous search's numbers meanwhile.
        SetPageInfoIsActive(false);
        
        // Search for user accounts.
        testAccounts = testAccountsToggle.isOn ? 1 : 0;
        // The trailing 0 is the argument through which SearchEyeTrackingAccountsFailed passes its
        // retry count, so counting starts from zero here.
        StartCoroutine(GameSystem.SearchEyeTrackingAccounts(SearchEyeTrackingAccountsSuccess, SearchEyeTrackingAccountsFailed, new GameSystem.SearchEyeTrackingAccountValues(Singleton<GameSystem>.Instance.MentorID, currentPage + 1, searchKeywordInputField.text, testAccounts), 0));
    }

    /// <summary>
    ///  Refreshes user accounts search popup.
    /// </summary>
    /// <returns></returns>
    public void RefreshOpenSearchEyeTrackingAccountsPopup(bool buttonClick = true){
        if(buttonClick){
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        }

        currentPage = 0;
        // Setting refreshAction before the request keeps the popup open when results arrive, since
        // only a first opening toggles it.
        refreshAction = true;
        ClearAllSearchEyeTrackingAccountEntries();

        // Search for user accounts.
        OpenSearchEyeTrackingAccountsPopup();
    }

    public void CloseEyeTrackingAccountsPopup(){ 
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        
        currentPage = 0;
        searchKeywordInputField.text = String.Empty;
        ClearAllSearchEyeTrackingAccountEntries();

        // The toggle flips the current active state, so this hides the popup when it is showing.
        ToggleSearchEyeTrackingAccountsPopup();
    }

    public void ToggleSearchEyeTrackingAccountsPopup(){
        searchEyeTrackingAccountsPopup.gameObject.SetActive(!searchEyeTrackingAccountsPopup.gameObject.activeInHierarchy);
    }

    public void ClearAllSearchEyeTrackingAccountEntries(){
        // Unity's Destroy takes effect after the current update, so childCount and indices stay
        // stable while this loop runs; the header row named SearchEyeTrackingAccountsTitles is
        // kept.
        for(int i = 0; i < searchEyeTrackingAccountsContainer.childCount; i++){
            if(searchEyeTrackingAccountsContainer.GetChild(i).name != "SearchEyeTrackingAccountsTitles"){
                Destroy(searchEyeTrackingAccountsContainer.GetChild(i).gameObject);
            }
        }
    }

    int GetNumberOfPagesRequired(){
        int entriesPerPage = GameSystem.searchEyeTrackingAccountsResult.entries_per_page;
        if(entriesPerPage <= 0){
            return 1;
        }
        // Ceiling division: 23 results at 10 per page gives (23 + 9) / 10 = 3 pages; a page size
        // of zero or less falls back to one page.
        return (GameSystem.searchEyeTrackingAccountsResult.no_of_search_results + entriesPerPage - 1) / entriesPerPage;
    }

    void SetupPageNumbersAndPageButtons(){
        if(GameSystem.searchEyeTrackingAccountsResult.no_of_search_results > 0){
            pageNumbersText.GetComponent<TextMeshProUGUI>().text = "Page " + (currentPage + 1) .ToString() + " / " + GetNumberOfPagesRequired().ToString();
            // The left arrow shows from the second page on and the right arrow until the last; on
            // page 2 of 3 both show, on page 3 of 3 only the left.
            pageLeftButton.gameObject.SetActive(((currentPage + 1) > 1) ? true : false);
            pageRightButton.gameObject.SetActive(((currentPage + 1)  < GetNumberOfPagesRequired()) ? true : false);
        }else{
            pageNumbersText.GetComponent<TextMeshProUGUI>().text = "No search results found";
            pageLeftButton.gameObject.SetActive(false);
            pageRightButton.gameObject.SetActive(false);
        }
    }

    void SetPageInfoIsActive(bool active){
        pageNumbersText.gameObject.SetActive(active);
        pageLeftButton.gameObject.SetActive(active);
        pageRightButton.gameObject.SetActive(active);
    }

    public void PageLeftAction(){
        // Keeps currentPage at zero or above only because the left arrow is hidden on the first
        // page.
        currentPage--;
        pageAction = true;
        ClearAllSearchEyeTrackingAccountEntries();
        StartCoroutine(GameSystem.SearchEyeTrackingAccounts(SearchEyeTrackingAccountsSuccess, SearchEyeTrackingAccountsFailed, new GameSystem.SearchEyeTrackingAccountValues(Singleton<GameSystem>.Instance.MentorID, currentPage + 1, searchKeywordInputField.text, testAccounts), 0));
    }

    public void PageRightAction(){
        currentPage++;
        pageAction = true;
        ClearAllSearchEyeTrackingAccountEntries();
        StartCoroutine(GameSystem.SearchEyeTrackingAccounts(SearchEyeTrackingAccountsSuccess, SearchEyeTrackingAccountsFailed, new GameSystem.SearchEyeTrackingAccountValues(Singleton<GameSystem>.Instance.MentorID, currentPage + 1, searchKeywordInputField.text, testAccounts), 0));
    }

    public void TestAccountsToggleProcess(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        testAccounts = testAccountsToggle.isOn ? 1 : 0;
        // The current page is kept, not reset to the first; pageAction keeps the popup open when
        // results arrive.
        pageAction = true;
        ClearAllSearchEyeTrackingAccountEntries();
        StartCoroutine(GameSystem.SearchEyeTrackingAccounts(SearchEyeTrackingAccountsSuccess, SearchEyeTrackingAccountsFailed, new GameSystem.SearchEyeTrackingAccountValues(Singleton<GameSystem>.Instance.MentorID, currentPage + 1, searchKeywordInputField.text, testAccounts), 0));   
    }

    public void SearchEyeTrackingAccountsSuccess(bool searchDone, string errorMessage = ""){
        // The loading popup is removed on both outcomes.
        GameSystem.RemoveLoadingPopup();

        if(searchDone){
            SetPageInfoIsActive(true);
            SetupPageNumbersAndPageButtons();

            foreach(GameSystem.SearchEyeTrackingAccountEntry userAccount in GameSystem.searchEyeTrackingAccountsResult.search_result){
                Transform entry = Instantiate(Resources.Load<Transform>("SearchEyeTrackingAccountsEntry"));
                entry.name = "SearchEyeTrackingAccountsEntry";
                // SetParent keeps world placement by default, so local position, rotation and
                // scale are reset afterwards to seat the row inside the container.
                entry.transform.SetParent(searchEyeTrackingAccountsContainer);
                entry.transform.localPosition = Vector3.zero;
                entry.transform.localRotation = Quaternion.identity;
                entry.transform.localScale = Vector3.one;
                
                entry.Find("UserID").Find("Text").GetComponent<TextMeshProUGUI>().text = userAccount.userID;
                entry.Find("Name").Find("Text").GetComponent<TextMeshProUGUI>().text = !String.IsNullOrEmpty(userAccount.userName) ? userAccount.userName : "Unknown Name";
                // A non-empty DOB goes through DateTime.Parse under the current culture and is
                // shown as month/day/year; text that cannot be parsed makes Parse throw a
                // FormatException.
                entry.Find("DOB").Find("Text").GetComponent<TextMeshProUGUI>().text = !String.IsNullOrEmpty(userAccount.userDOB) ? DateTime.Parse(userAccount.userDOB).ToString("MM/dd/yyyy") : "Unknown";
                entry.Find("Email").Find("Text").GetComponent<TextMeshProUGUI>().text = !String.IsNullOrEmpty(userAccount.userEmail) ? userAccount.userEmail : "Unknown Email";

                Button selectUserButton = entry.Find("SelectUserButton").GetComponent<Button>();
                SetupEyeTrackingAccountSelectUserButton(selectUserButton, userAccount);
            }

            // Only a search started from outside the popup shows it; refreshes, page changes and
            // the toggle already have it open.
            if(!refreshAction && !pageAction){
                ToggleSearchEyeTrackingAccountsPopup();
            }
        }else{
            // Dismissing the error popup closes the search popup only if it is still showing, so
            // the toggle inside Close doesn't reopen it.
            GameSystem.CreateGeneralPopup("USER SEARCH PROBLEM", errorMessage, () => {
                if(searchEyeTrackingAccountsPopup.gameObject.activeInHierarchy){
                    CloseEyeTrackingAccountsPopup();
                }
            }, true);
        }
        
        refreshAction = false;
        pageAction = false;
    } 

    private void SetupEyeTrackingAccountSelectUserButton(Button button, GameSystem.SearchEyeTrackingAccountEntry userAccount){
        // Clearing first leaves one handler per button, each a lambda capturing that row's own
        // account.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => 
            {
                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                
                // When starting a new user, reset variables associated with them
                EyeTrackingUserHome.ResetGameSystemAndUserRelatedVariables();
                
                // The chosen account's fields are written into the GameSystem singleton after the
                // reset call, then the user home scene is loaded.
                Singleton<GameSystem>.Instance.UserID = userAccount.userID;
                Singleton<GameSystem>.Instance.UserName = userAccount.userName;
                Singleton<GameSystem>.Instance.UserDOB = userAccount.userDOB;
                Singleton<GameSystem>.Instance.UserEmail = userAccount.userEmail;

                SceneManager.LoadScene("EyeTrackingUserHome");
            }
        );
    }

    // Handling search eye tracking accounts failure
    public void RetrySearchEyeTrackingAccounts(GameSystem.SearchEyeTrackingAccountValues values, Action<bool,string> success){
        // Restarts the retry count at 0, giving a fresh round of automatic retries after the user
        // asks.
        SearchEyeTrackingAccountsFailed(0, values, success);
    }

    public void SearchEyeTrackingAccountsFailed(int _retryNumber, GameSystem.SearchEyeTrackingAccountValues values, Action<bool,string> success){
        // With maxRetryNumber at 5, counts 0 through 5 reissue the request and 6 or more stop; the
        // retry popup calls RetrySearchEyeTrackingAccounts, which restarts at 0.
        if(_retryNumber > maxRetryNumber){
            GameSystem.RemoveLoadingPopup();

            GameSystem.CreateServerErrorPopup<GameSystem.SearchEyeTrackingAccountValues, Action<bool,string>>(RetrySearchEyeTrackingAccounts, values, success);
        }else{
            // Passes along the caller's success callback and this method as the failure handler,
            // so later failures return here with their count.
            StartCoroutine(GameSystem.SearchEyeTrackingAccounts(success, SearchEyeTrackingAccountsFailed, values, _retryNumber));
        }
    }
}
