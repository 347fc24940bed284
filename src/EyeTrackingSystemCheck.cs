/*
 * Gates the login screen behind a four-step eye-tracking checklist: app version up to date, Tobii
 * services installed, Tobii configuration app installed and the bar certified. Start chains two
 * server calls, fetching app links and then checking the version. Each failure handler reissues
 * its request with the retry count that GameSystem passes back, until the count passes
 * maxRetryNumber; it then shows a server error popup whose retry restarts the count at zero. Each
 * step's completion lives in PlayerPrefs under a key built from app version, build type and step
 * name. Once the version check succeeds, Update rebuilds the checklist UI whenever a completion
 * flag changes, and shows the login button only when all four steps are complete.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EyeTrackingSystemCheck : MonoBehaviour
{
    [Header("Dependancies")]
    public TobiiServicesManager tobiiServicesManager;
    public TobiiConfigurationAppManager tobiiConfigurationAppManager;
    public Canvas localCanvas;
    public Button rerunSystemCheckButton;
    public Button loginButton;
    public Transform tobiiConfigurationInstallPopup;
    public Transform tobiiConfigurationCertifyPopup;
    public Transform rerunSystemCheckPopup;

    [Header("Debug")]
    public Transform[] debugButtonsCollections;
    public Button forceTobiiServicesInstallButton;
    public Button forceTobiiConfigurationAppInstallButton;
    public Button forceTobiiConfigurationCertifiedButton;
    public Button stagingButton;
    public Button productionButton;

    /// <summary>
    /// Failure handlers give up only when the count is greater than this, so counts 0 through 5 all
    /// reissue the request and a count of 6 shows the error popup.
    /// </summary>
    private int maxRetryNumber = 5;
    /// <summary>
    /// Stays false until the version check returns a response other than "0"; until then Update
    /// neither builds the checklist nor shows the login button.
    /// </summary>
    private bool versionValid;

    private void Start()
    {
        Singleton<ZingTobiiEyeTracker>.Instance.Startup();

        Singleton<FadeManager>.Instance.FadeIn(0.5f);

        // Hidden here and re-shown only by Update once every checklist item is complete.
        loginButton.gameObject.SetActive(false);
        // The retry count starts at zero; on success the chain moves on to the version check.
        StartCoroutine(GameSystem.GetAppLinks(GetAppLinksSuccess, GetAppLinksFailed, 0));
    }

    private void GetAppLinksSuccess()
    {
        StartCoroutine(GameSystem.CheckVersionForUpdate(CheckVersionForUpdateSuccess, CheckVersionForUpdateFailed, new GameSystem.CheckVersionForUpdateValues(GameSystem.appVersion), 0));
    }

    /// <summary>
    /// Given to the server error popup as its retry action; restarting at zero grants a fresh set
    /// of attempts with the same success continuation.
    /// </summary>
    public void RetryGetAppLinks(Action success)
    {
        GetAppLinksFailed(0, success);
    }

    /// <summary>
    /// The success continuation is passed through unchanged, so a late success after several
    /// retries still resumes the same chain; the loading popup is removed before the error popup
    /// appears.
    /// </summary>
    public void GetAppLinksFailed(int _retryNumber, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryGetAppLinks, success);
            return;
        }

        StartCoroutine(GameSystem.GetAppLinks(success, GetAppLinksFailed, _retryNumber));
    }

    private void CheckVersionForUpdateSuccess()
    {
        GameSystem.RemoveLoadingPopup();
        // Only a response other than "0" records the version step and unlocks the checklist; the
        // update popup below is created in either case.
        if (GameSystem.updateVersionResponse != "0")
        {
            versionValid = true;

            SetSystemCheckStatus(SystemCheckChecklistItemType.APP_VERSION_UP_TO_DATE, 1);
        }

        GameSystem.CreateUpdateAppPopup(null);
    }

    
    /// <summary>
    /// Retry entry for the version check's error popup; it carries the original request values and
    /// restarts the count at zero.
    /// </summary>
    private void RetryCheckVersionForUpdate(GameSystem.CheckVersionForUpdateValues values, Action success)
    {
        CheckVersionForUpdateFailed(0, values, success);
    }


    /// <summary>
    /// Same retry scheme as GetAppLinksFailed, with the request values carried through each
    /// attempt.
    /// </summary>
    private void CheckVersionForUpdateFailed(int _retryNumber, GameSystem.CheckVersionForUpdateValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryCheckVersionForUpdate, values, success);
            return;
        }

        StartCoroutine(GameSystem.CheckVersionForUpdate(success, CheckVersionForUpdateFailed, values, _retryNumber));
    }

    public void SetToStaging()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetAppTypeBuild(GameSystem.AppTypeBuild.Staging);
    }

    public void SetToProduction()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetAppTypeBuild(GameSystem.AppTypeBuild.Production);
    }

    /// <summary>
    /// Acts only when the build type actually changes. Stored statuses are keyed by build type, so
    /// switching reads a different set of PlayerPrefs entries. Once GameSystem applies the build,
    /// the nested callbacks refetch app links and then recheck the version, repeating the chain
    /// Start runs.
    /// </summary>
    private void SetAppTypeBuild(GameSystem.AppTypeBuild build)
    {
        if (GameSystem.appTypeBuild != build)
        {
            Action appLinksSuccess = delegate
            {
                StartCoroutine(GameSystem.CheckVersionForUpdate(CheckVersionForUpdateSuccess, CheckVersionForUpdateFailed, new GameSystem.CheckVersionForUpdateValues(GameSystem.appVersion), 0));
            };

            Action success = delegate
            {
                StartCoroutine(GameSystem.GetAppLinks(appLinksSuccess, GetAppLinksFailed, 0));
            };

            GameSystem.SetAppTypeBuild(build, success);
        }
    }

    /// <summary>
    /// Builds a fresh list on every call, and Update calls it every frame while versionValid is
    /// set. Completion is cumulative: each item counts as complete only if its own stored status
    /// and every earlier one are set. For example, services stored as 1 but the version not stored
    /// gives false for both.
    /// </summary>
    public List<SystemCheckChecklistItem> GetSystemCheckChecklistItemsData()
    {
        List<SystemCheckChecklistItem> systemChecklistItemsData = new List<SystemCheckChecklistItem>();

        bool appVersionUpToDate = CheckSystemCheckStatus(SystemCheckChecklistItemType.APP_VERSION_UP_TO_DATE);
        bool tobiiServicesInstalled = CheckSystemCheckStatus(SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED);
        bool tobiiAppInstalled = CheckSystemCheckStatus(SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED);
        bool tobiiBarConfigured = CheckSystemCheckStatus(SystemCheckChecklistItemType.TOBII_CONFIGURATION_CERTIFIED);

        Action UpdateButtonClick = delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            GameSystem.UpdateApp();
        };

        Action TobiiInstallServices = delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            tobiiServicesManager.InstallTobiisService();
        };

        Action TobiiOpenInstallConfigAppPopup = delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            ToggleTobiiConfigurationInstallPopup(false);
        };

        Action TobiiBarCertifyButtonClick = delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            tobiiConfigurationAppManager.OpenTobiiConfigurationCertifyPopup();
        };

        bool valid = appVersionUpToDate;
        // No complete action or text is given, so a completed version row reuses the Update action
        // and its "Update" label.
        systemChecklistItemsData.Add(new SystemCheckChecklistItem("App version up to date", SystemCheckChecklistItemType.APP_VERSION_UP_TO_DATE, valid, UpdateButtonClick, "Update", null, null));

        valid = valid && tobiiServicesInstalled;
        // The complete action is null, so the constructor falls back to the install action; only
        // the button text changes, to "Reinstall".
        systemChecklistItemsData.Add(new SystemCheckChecklistItem("Tobii Services installed", SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED, valid, TobiiInstallServices, "Install", null, "Reinstall"));

        valid = valid && tobiiAppInstalled;
        // Passing false to the toggle skips its click sound, since this delegate has already
        // played one.
        systemChecklistItemsData.Add(new SystemCheckChecklistItem("Tobii Configuration App installed", SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED, valid, TobiiOpenInstallConfigAppPopup, "Install", null, "Reinstall"));

        valid = valid && tobiiBarConfigured;
        systemChecklistItemsData.Add(new SystemCheckChecklistItem("Tobii bar configured", SystemCheckChecklistItemType.TOBII_CONFIGURATION_CERTIFIED, valid, TobiiBarCertifyButtonClick, "Configure", null, "Reconfigure"));

        return systemChecklistItemsData;
    }

    /// <summary>
    /// Data for one checklist row: its label, its completion state, and the action and button text
    /// for each state.
    /// </summary>
    public class SystemCheckChecklistItem
    {
        public string label;
        public SystemCheckChecklistItemType type;
        public bool isCompleted;
        public Action incompleteAction;
        public string incompleteActionText;
        public Action completeAction;
        public string completeActionText;

        public SystemCheckChecklistItem(string _label, SystemCheckChecklistItemType _type, bool _isCompleted, Action _incompleteAction, string _incompleteActionText, Action _completeAction = null, string _completeActionText = null)
        {
            label = _label;
            type = _type;
            isCompleted = _isCompleted;
            incompleteAction = _incompleteAction;
            incompleteActionText = _incompleteActionText;
            // When no separate complete action or text is supplied, the row uses its incomplete
            // one for both states.
            completeAction = _completeAction != null ? _completeAction : _incompleteAction;
            completeActionText = _completeActionText != null ? _completeActionText : _incompleteActionText;
        }
    }

    /// <summary>
    /// Member names are part of the PlayerPrefs keys and the row object names, so renaming a member
    /// loses that step's stored status.
    /// </summary>
    public enum SystemCheckChecklistItemType
    {
        APP_VERSION_UP_TO_DATE,
        TOBII_SERVICES_INSTALLED,
        TOBII_CONFIGURATION_APP_INSTALLED,
        TOBII_CONFIGURATION_CERTIFIED
    }

    public Transform systemCheckChecklistContainer;
    /// <summary>
    /// Snapshot of the last rendered list; null until the first build. Rows are compared by
    /// position against a new list.
    /// </summary>
    private List<SystemCheckChecklistItem> currentSystemChecklistItemsData;

    /// <summary>
    /// Runs every frame. The checklist work is gated on versionValid, while the debug visibility
    /// below is reapplied every frame regardless.
    /// </summary>
    private void Update()
    {
        if (versionValid)
        {
            UpdateChecklist();
            loginButton.gameObject.SetActive(IsChecklistCompleted());
        }

        stagingButton.gameObject.SetActive(Debug.isDebugBuild);
        productionButton.gameObject.SetActive(Debug.isDebugBuild);

        // Each direct child of each debug collection is shown or hidden according to the build
        // type.
        foreach (var tr in debugButtonsCollections)
        {
            for (int i = 0; i < tr.childCount; i++)
            {
                tr.GetChild(i).gameObject.SetActive(Debug.isDebugBuild);
            }
        }
    }

    /// <summary>
    /// Children carrying a LayoutElement are kept and all other children are destroyed. Unity
    /// defers Destroy to the end of the frame, so childCount stays stable while this loop indexes
    /// through it.
    /// </summary>
    private void ResetChecklist()
    {
        for (int i = 0; i < systemCheckChecklistContainer.childCount; i++)
        {
            if (systemCheckChecklistContainer.GetChild(i).GetComponent<LayoutElement>() == null)
            {
                Destroy(systemCheckChecklistContainer.GetChild(i).gameObject);
            }
        }
    }

    private void UpdateChecklist()
    {
        List<SystemCheckChecklistItem> systemChecklistItemsData = GetSystemCheckChecklistItemsData();

        // Rebuilds only on the first run or when any row's completion state differs from the
        // snapshot; changes in labels or actions alone do not trigger a rebuild.
        if (currentSystemChecklistItemsData == null || ChangedSystemCheckChecklistData(systemChecklistItemsData))
        {
            ResetChecklist();
            foreach (var checklistItemData in systemChecklistItemsData)
            {
                // The items are distinct objects, so IndexOf gives each item's position; the first
                // row gets null as its predecessor.
                AddChecklistItem(checklistItemData, systemChecklistItemsData.IndexOf(checklistItemData) != 0 ? systemChecklistItemsData[systemChecklistItemsData.IndexOf(checklistItemData) - 1] : null);
            }

            currentSystemChecklistItemsData = systemChecklistItemsData;

            Debug.Log("System Check Checklist Updated");
        }
    }

    /// <summary>
    /// Assumes both lists have the same length and order, which holds because both come from
    /// GetSystemCheckChecklistItemsData.
    /// </summary>
    private bool ChangedSystemCheckChecklistData(List<SystemCheckChecklistItem> systemChecklistItemsData)
    {
        foreach (var checklistItemData in systemChecklistItemsData)
        {
            if (checklistItemData.isCompleted != currentSystemChecklistItemsData[systemChecklistItemsData.IndexOf(checklistItemData)].isCompleted)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the snapshot that UpdateChecklist has just set in the same Update call, so it is never
    /// null when called from there.
    /// </summary>
    private bool IsChecklistCompleted()
    {
        foreach (var checklistItemData in currentSystemChecklistItemsData)
        {
            if (!checklistItemData.isCompleted)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates one row from the "SystemChecklistItem" resource and fills in its tick colour, label
    /// and action button.
    /// </summary>
    private void AddChecklistItem(SystemCheckChecklistItem checklistItemData, SystemCheckChecklistItem previousChecklistItemData)
    {
        var checklistObject = Instantiate(Resources.Load<Transform>("SystemChecklistItem"));
        checklistObject.SetParent(systemCheckChecklistContainer);
        // Local position, rotation and scale are reset after parenting so the row sits at the
        // container's origin with no inherited offset.
        checklistObject.localPosition = Vector3.zero;
        checklistObject.localRotation = Quaternion.identity;
        checklistObject.localScale = Vector3.one;

        checklistObject.name = $"{checklistItemData.type.ToString()}_CHECKLIST_ITEM";

        SetChecklistTick(checklistObject, checklistItemData.isCompleted);

        checklistObject.gameObject.SetActive(true);

        // A row's contents appear only if it is first or its predecessor is complete, so rows
        // reveal one at a time. With the version done but services not, rows 1 and 2 show and rows
        // 3 and 4 stay empty.
        for (int i = 0; i < checklistObject.childCount; i++)
        {
            checklistObject.GetChild(i).gameObject.SetActive(previousChecklistItemData == null || (previousChecklistItemData != null && previousChecklistItemData.isCompleted));
        }

        checklistObject.Find("TextArea").Find("Text").GetComponent<TextMeshProUGUI>().text = checklistItemData.label;
        checklistObject.Find("TextArea").Find("ActionButton").Find("Text").GetComponent<TextMeshProUGUI>().text = checklistItemData.isCompleted ? checklistItemData.completeActionText : checklistItemData.incompleteActionText;

        var actionButton = checklistObject.Find("TextArea").Find("ActionButton").GetComponent<Button>();
        // Clears any listeners the resource's button already had, so only the one added below
        // runs.
        actionButton.onClick.RemoveAllListeners();

        if (checklistItemData.isCompleted)
        {
            // The listener calls through the captured item, so a completed row keeps its reinstall
            // action even though its button is hidden below.
            actionButton.onClick.AddListener(delegate { checklistItemData.completeAction(); });
            // Each debug force button is enabled only when the preceding step's stored status is
            // set; this runs only when a completed row is added.
            forceTobiiServicesInstallButton.gameObject.SetActive(CheckSystemCheckStatus(SystemCheckChecklistItemType.APP_VERSION_UP_TO_DATE));
            forceTobiiConfigurationAppInstallButton.gameObject.SetActive(CheckSystemCheckStatus(SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED));
            forceTobiiConfigurationCertifiedButton.gameObject.SetActive(CheckSystemCheckStatus(SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED));
            actionButton.gameObject.SetActive(false);
        }
        else
        {
            actionButton.onClick.AddListener(delegate { checklistItemData.incompleteAction(); });
            actionButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Completed rows get the palette's Secondary colour on the tick and incomplete rows get Grey.
    /// </summary>
    private void SetChecklistTick(Transform tick, bool value)
    {
        ColourBank colorBank = ColourBank.GetColourBank();
        tick.Find("TickArea").Find("Tick").GetComponent<Image>().color = value ? colorBank.GetColourFromPalette(ColourBank.ColourType.Secondary, 1f) : colorBank.GetColourFromPalette(ColourBank.ColourType.Grey, 1f);
    }

    /// <summary>
    /// With app version "1.2" on a Staging build, for example, the services key is
    /// "1.2_Staging_TOBII_SERVICES_INSTALLED".
    /// </summary>
    private static string GetPlayerPrefsSystemCheckIdentfier(SystemCheckChecklistItemType type)
    {
        return $"{GameSystem.appVersion}_{GameSystem.appTypeBuild.ToString()}_{type.ToString()}";
    }

    public static bool CheckSystemCheckStatus(SystemCheckChecklistItemType type)
    {
        // A missing key counts as incomplete, and only a stored value of exactly 1 counts as
        // complete.
        return PlayerPrefs.HasKey(GetPlayerPrefsSystemCheckIdentfier(type)) && PlayerPrefs.GetInt(GetPlayerPrefsSystemCheckIdentfier(type)) == 1;
    }

    public void SetSystemCheckStatus(SystemCheckChecklistItemType type, int value)
    {
        PlayerPrefs.SetInt(GetPlayerPrefsSystemCheckIdentfier(type), value);
        // Saves at once so the status is written to storage right away, not only at application
        // exit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Calls only the services manager's uninstall and leaves the stored status unchanged.
    /// </summary>
    public void ForceSystemUninstallTobiiServices()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        tobiiServicesManager.UninstallTobiiServices();
    }

    /// <summary>
    /// The force methods write 1 directly; the next Update sees the changed flag and rebuilds the
    /// checklist.
    /// </summary>
    public void ForceSystemCheckTobiiServicesInstalled()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetSystemCheckStatus(SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED, 1);
    }

    public void ForceSystemCheckTobiiConfigurationAppInstalled()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetSystemCheckStatus(SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED, 1);
    }

    public void ForceSystemCheckTobiiConfigurationCertified()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetSystemCheckStatus(SystemCheckChecklistItemType.TOBII_CONFIGURATION_CERTIFIED, 1);
    }

    /// <summary>
    /// Reveals the action buttons that AddChecklistItem hid on completed rows, skipping
    /// LayoutElement children in the same way as ResetChecklist.
    /// </summary>
    public void ForceChecklistButtonsOn()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        for (int i = 0; i < systemCheckChecklistContainer.childCount; i++)
        {
            if (systemCheckChecklistContainer.GetChild(i).GetComponent<LayoutElement>() == null)
            {
                systemCheckChecklistContainer.GetChild(i).Find("TextArea").Find("ActionButton").gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Deletes the keys for the current app version and build type only; entries for other versions
    /// or builds stay.
    /// </summary>
    public void ResetSystemCheckStatuses()
    {
        foreach (SystemCheckChecklistItemType type in Enum.GetValues(typeof(SystemCheckChecklistItemType)))
        {
            PlayerPrefs.DeleteKey(GetPlayerPrefsSystemCheckIdentfier(type));
        }
    }

    /// <summary>
    /// Toggles from activeInHierarchy. Callers that have already played a click pass false to avoid
    /// a second sound.
    /// </summary>
    public void ToggleTobiiConfigurationInstallPopup(bool buttonClick = true)
    {
        if (buttonClick)
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        }

        tobiiConfigurationInstallPopup.gameObject.SetActive(!tobiiConfigurationInstallPopup.gameObject.activeInHierarchy);
    }

    public void ToggleTobiiConfigurationCertifyPopup(bool buttonClick = true)
    {
        if (buttonClick)
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        }

        tobiiConfigurationCertifyPopup.gameObject.SetActive(!tobiiConfigurationCertifyPopup.gameObject.activeInHierarchy);
    }

    public void ToggleRerunSystemCheckPopup(bool buttonClick = true)
    {
        if (buttonClick)
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        }

        rerunSystemCheckPopup.gameObject.SetActive(!rerunSystemCheckPopup.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Statuses are cleared before the scene reloads, so the new instance starts with versionValid
    /// false and an empty checklist.
    /// </summary>
    public void RerunSystemCheck()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        ResetSystemCheckStatuses();
        ToggleRerunSystemCheckPopup(false);
        SceneManager.LoadScene("EyeTrackingSystemCheck");
    }

    public void GoToLoginScreen()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SceneManager.LoadScene("EyeTrackingLogin");
    }

    public void QuitApp()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        Application.Quit();
    }
}
