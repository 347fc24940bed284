// Stands in for the engine's system-check scene file: the checklist's row prefab, the popups and the buttons wired to the methods they call.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneTable
{
    [Scene("EyeTrackingSystemCheck")]
    static void SystemCheckScene()
    {
        var check = Object("SystemCheck", typeof(EyeTrackingSystemCheck), typeof(TobiiServicesManager), typeof(TobiiConfigurationAppManager))
            .GetComponent<EyeTrackingSystemCheck>();
        var configApp = check.GetComponent<TobiiConfigurationAppManager>();
        Hide(check, "tobiiConfigurationInstallPopup", "tobiiConfigurationCertifyPopup", "rerunSystemCheckPopup");
        // A row's parts exist before the row is filled in, so a row whose earlier step is open hides them all.
        Shape("SystemChecklistItem", "TickArea/Tick", "TextArea/Text", "TextArea/ActionButton/Text");

        OnClick(check.loginButton, check.GoToLoginScreen);
        OnClick(check.rerunSystemCheckButton, () => check.ToggleRerunSystemCheckPopup());
        OnClick(check.rerunSystemCheckPopup.Find("RerunButton"), check.RerunSystemCheck);
        OnClick(check.rerunSystemCheckPopup.Find("CancelButton"), () => check.ToggleRerunSystemCheckPopup());
        OnClick(check.tobiiConfigurationInstallPopup.Find("InstallButton"), configApp.InstallTobiiConfigurationApp);
        OnClick(check.tobiiConfigurationInstallPopup.Find("CloseButton"), () => check.ToggleTobiiConfigurationInstallPopup());
        OnClick(check.tobiiConfigurationCertifyPopup.Find("OpenButton"), configApp.OpenTobiiConfigurationApp);
        OnClick(check.tobiiConfigurationCertifyPopup.Find("CertifyButton"), configApp.TobiiConfigurationCertify);
        OnClick(check.tobiiConfigurationCertifyPopup.Find("CloseButton"), () => check.ToggleTobiiConfigurationCertifyPopup());

        // Development-build buttons: the collection's children show only in a development build; the
        // force buttons sit one level down, so each also follows the checklist.
        Transform debug = check.debugButtonsCollections[0];
        OnClick(debug.Find("UninstallServicesButton"), check.ForceSystemUninstallTobiiServices);
        OnClick(debug.Find("ShowActionButtonsButton"), check.ForceChecklistButtonsOn);
        Transform force = debug.Find("ForceButtons");
        OnClick(check.forceTobiiServicesInstallButton, check.ForceSystemCheckTobiiServicesInstalled).transform.SetParent(force);
        OnClick(check.forceTobiiConfigurationAppInstallButton, check.ForceSystemCheckTobiiConfigurationAppInstalled).transform.SetParent(force);
        OnClick(check.forceTobiiConfigurationCertifiedButton, check.ForceSystemCheckTobiiConfigurationCertified).transform.SetParent(force);
        OnClick(check.stagingButton, check.SetToStaging);
        OnClick(check.productionButton, check.SetToProduction);
    }

    static Button OnClick(Component button, UnityAction click)
    {
        Button b = button.GetComponent<Button>();
        b.onClick.AddListener(click);
        return b;
    }
}
