/*
 * Runs the assessments list popup for the current user and the flow for starting or resuming an
 * assessment session. Loading is a chain of GameSystem coroutines: OpenViewAssessmentsPopup asks
 * for the user's sessions, that success asks for the sessions' file info, and that success builds
 * one row per session and then picks what to show from the static refresh state and the
 * backFromDataViewing flag. Starting a session goes permissions request, type selector,
 * add-session request, then OpenAssessmentSession, which copies the session onto GameSystem and
 * reloads the home scene. Each of the four requests has a Failed handler that restarts the
 * coroutine with the passed retry number until it exceeds maxRetryNumber, then shows a server
 * error popup whose retry starts again from zero.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ViewAssessmentsManager : MonoBehaviour
{
    public ViewAssessmentsResultsManager viewAssessmentsResultsManager;
    public Transform viewAssessmentsManagerPopup;
    public Transform assessmentsInfoContainer;
    public Transform assessementTypeSelectorPopup;
    public TMP_Dropdown typeSelectorDropdown;
    public Scrollbar scrollbar;

    /// <summary>
    /// Failed handlers restart the request while the passed retry number is 5 or less; only 6 or
    /// more gives the server error popup.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// Static, so the value is shared by every instance and is not reset when a new scene loads; it
    /// is set once sessions arrive and used for the files request and for reopening results.
    /// </summary>
    public static string userIDFocusedOn = "";

    public void OpenViewAssessmentsPopup()
    {
        // Resets the list scrollbar to value 1 before the rows are rebuilt.
        scrollbar.value = 1.0f;

        GameSystem.GetUserAssessmentSessionsValues values = new GameSystem.GetUserAssessmentSessionsValues(Singleton<GameSystem>.Instance.UserID);
        // The popup is not shown here; it becomes visible only in GetAssessmentFilesInfoSuccess,
        // after both the sessions and files requests succeed.
        StartCoroutine(GameSystem.GetUserAssessmentSessions(GetUserAssessmentSessionsSuccess, GetUserAssessmentSessionsFailed, values));
    }

    public void RefreshAction()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        RefreshViewAssessments(EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.REFRESH_ALL_OPEN_ASSESSMENTS);
    }

    public void RefreshViewAssessments(EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction refreshState)
    {
        // Stored before the reload because GetAssessmentFilesInfoSuccess reads it afterwards to
        // decide whether to toggle the popup, reopen results or just reset the state.
        EyeTrackingUserHome.viewAssessmentsResultsRefreshState = refreshState;

        // Rows must be cleared first, since GetAssessmentFilesInfoSuccess only appends rows and a
        // reload would otherwise duplicate every session.
        ClearAllViewAssessmentEntries();
        viewAssessmentsResultsManager.ClearAllAssessmentResultsEntries();

        OpenViewAssessmentsPopup();
    }

    public void CloseViewAssessmentsPopup()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        ClearAllViewAssessmentEntries();

        // Toggling instead of hiding means this assumes the popup is currently open; if it was
        // closed, this call would open it.
        ToggleViewAssessmentsPopup();
    }

    public void OpenAssessmentTypeSelectorPopup()
    {
        // Cleared every time so repeated openings do not stack duplicate options.
        typeSelectorDropdown.ClearOptions();

        if(GameSystem.assessmentPermissionsData != null && GameSystem.assessmentPermissionsData.assessmentTypePermissions.assessmentTypes.Count > 0)
        {
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            // The "---" placeholder sits at index 0, so dropdown index i maps to assessmentTypes[i
            // - 1]; the mapping holds only if assessmentTypesOptions lists names in the same order
            // as assessmentTypes.
            options.Add(new TMP_Dropdown.OptionData("---"));

            foreach(string item in GameSystem.assessmentPermissionsData.assessmentTypePermissions.assessmentTypesOptions)
                options.Add(new TMP_Dropdown.OptionData(item));

            typeSelectorDropdown.AddOptions(options);
        }

        ToggleAssessmentTypeSelectorPopup();
    }

    public void CloseAssessmentTypeSelectorPopup()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        // Back to the placeholder so the next opening starts with no type chosen.
        typeSelectorDropdown.value = 0;
        ToggleAssessmentTypeSelectorPopup();
    }

    public void ToggleAssessmentTypeSelectorPopup()
    {
        // Uses activeInHierarchy, so if a parent is inactive the popup reads as closed and this
        // call sets it active.
        assessementTypeSelectorPopup.gameObject.SetActive(!assessementTypeSelectorPopup.gameObject.activeInHierarchy);
    }

    public bool IsViewAssessmentsPopupOpen()
    {
        return viewAssessmentsManagerPopup.gameObject.activeInHierarchy;
    }

    public void ToggleViewAssessmentsPopup()
    {
        viewAssessmentsManagerPopup.gameObject.SetActive(!viewAssessmentsManagerPopup.gameObject.activeInHierarchy);
    }

    public void StartNewSessionForUser()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        GameSystem.GetAssessmentPermissionsDataValues values = new GameSystem.GetAssessmentPermissionsDataValues(Singleton<GameSystem>.Instance.MentorID);
        // Permissions are looked up by the mentor's ID, not the user's; success goes to
        // GetAssessmentTypePermissionsSuccess.
        StartCoroutine(GameSystem.GetAssessmentPermissionsData(GetAssessmentTypePermissionsSuccess, GetAssessmentPermissionsDataFailed, values));
    }

    public void StartNewSessionWithAssessmentType()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // Index 0 is the placeholder, so nothing is requested until a real type is picked.
        if(typeSelectorDropdown.value != 0)
        {
            // Example: dropdown index 2 takes assessmentTypes[1], whose integer is cast to the
            // AssessmentType enum and kept as the current type.
            GameSystem.CurrentAssessmentType = (GameSystem.AssessmentType)GameSystem.assessmentPermissionsData.assessmentTypePermissions.assessmentTypes[typeSelectorDropdown.value - 1];
            GameSystem.AddNewAssessmentSessionInfoValues values = new GameSystem.AddNewAssessmentSessionInfoValues(Singleton<GameSystem>.Instance.UserID, "zing", GameSystem.CurrentAssessmentType);
            StartCoroutine(GameSystem.AddNewAssessmentSessionInfo(AddNewAssessmentSessionInfoSuccess, AddNewAssessmentSessionInfoFailed, values));
        }
        else
        {
            GameSystem.CreateGeneralPopup("SELECT TYPE", "You must select an assessment type in the dropdown to start a new assessment");
        }
    }

    public void GetAssessmentTypePermissionsSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // Relies on the permissions request having filled assessmentPermissionsData; an empty type
        // list shows an error instead of the selector.
        if(GameSystem.assessmentPermissionsData.assessmentTypePermissions.assessmentTypes.Count > 0)
        {
            OpenAssessmentTypeSelectorPopup();
        }
        else
        {
            GameSystem.CreateGeneralPopup("ASSESSMENT PERMISSIONS ERROR", "Your assessment permissions do not allow you to start any assessments");
        }
    }

    public void RetryGetAssessmentPermissionsData(GameSystem.GetAssessmentPermissionsDataValues values, Action success)
    {
        // Calling the Failed handler with 0 starts a full new round of up to six attempts.
        GetAssessmentPermissionsDataFailed(0, values, success);
    }

    public void GetAssessmentPermissionsDataFailed(int _retryNumber, GameSystem.GetAssessmentPermissionsDataValues values, Action success)
    {
        // Example: with maxRetryNumber 5, numbers 0 through 5 restart the request and 6 shows the
        // error popup with a retry option.
        if(_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryGetAssessmentPermissionsData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.GetAssessmentPermissionsData(success, GetAssessmentPermissionsDataFailed, values, _retryNumber));
        }
    }

    public void ClearAllViewAssessmentEntries()
    {
        // Unity's Destroy takes effect at the end of the frame, so childCount and the indices stay
        // stable while this loop runs; the row named "ViewAssessmentTitles" is kept as the header.
        for(int i = 0; i < assessmentsInfoContainer.childCount; i++)
        {
            if(assessmentsInfoContainer.GetChild(i).name != "ViewAssessmentTitles")
                Destroy(assessmentsInfoContainer.GetChild(i).gameObject);
        }
    }

    public void GetUserAssessmentSessionsSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // Remembered for the files request below and for reopening results after a refresh or
        // return from data viewing.
        userIDFocusedOn = Singleton<GameSystem>.Instance.UserID;

        GameSystem.GetAssessmentFilesInfoValues values = new GameSystem.GetAssessmentFilesInfoValues(userIDFocusedOn, Singleton<GameSystem>.Instance.MentorID, true);
        StartCoroutine(GameSystem.GetAssessmentFilesInfo(GetAssessmentFilesInfoSuccess, GetAssessmentFilesInfoFailed, values));
    }

    private void GetAssessmentFilesInfoSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        foreach(GameSystem.UserAssessmentSession session in GameSystem.userAssessmentSessions)
        {
            // A fresh copy of the "AssessmentEntry" prefab from Resources is made for each session
            // in GameSystem.userAssessmentSessions.
            Transform newAssessmentEntry = Instantiate(Resources.Load<Transform>("AssessmentEntry"));
            newAssessmentEntry.name = "AssessmentEntry";
            newAssessmentEntry.transform.SetParent(assessmentsInfoContainer);
            // Local transform is reset after parenting so the row sits inside the container's
            // layout regardless of the prefab's own placement.
            newAssessmentEntry.transform.localPosition = Vector3.zero;
            newAssessmentEntry.transform.localRotation = Quaternion.identity;
            newAssessmentEntry.transform.localScale = Vector3.one;

            // @@@ Set the Assessment Saved Time/Date

            newAssessmentEntry.Find("DateTime").Find("Text").GetComponent<TextMeshProUGUI>().text = GetLastAssessmentSessionUpdateDateTime(session).ToString("MM/dd/yyyy HH:mm");

            // @@@ Assessment Type

            if(!string.IsNullOrEmpty(session.assessmentTypeName))
                newAssessmentEntry.Find("AssessmentType").Find("Text").GetComponent<TextMeshProUGUI>().text = session.assessmentTypeName;
            else
                newAssessmentEntry.Find("AssessmentType").Find("Text").GetComponent<TextMeshProUGUI>().text = "Unknown Assessment Type";

            // @@@ Assessment Status

            TextMeshProUGUI statusText = newAssessmentEntry.Find("Status").Find("Text").GetComponent<TextMeshProUGUI>();
            Button statusButton = newAssessmentEntry.Find("Status").Find("OpenButton").GetComponent<Button>();

            // Either wires the Continue button for an unfinished session or hides it and shows
            // "Completed".
            SetupAssessmentStatus(statusButton, statusText, session);

            // @@@ Assessment Results/Report buttons

            Button resultsButton = newAssessmentEntry.Find("AssessmentData").Find("ResultsButton").GetComponent<Button>();
            Button reportButton = newAssessmentEntry.Find("AssessmentData").Find("ReportButton").GetComponent<Button>();
            TextMeshProUGUI assessmentDataText = newAssessmentEntry.Find("AssessmentData").Find("Text").GetComponent<TextMeshProUGUI>();

            // Results and report buttons only appear when the session reports results data.
            SetupAssessmentDataButtons(resultsButton, reportButton, assessmentDataText, session);
        }

        // On return from data viewing the results view reopens on the last session, and the flag
        // is cleared so this happens only once.
        if(EyeTrackingUserHome.backFromDataViewing)
        {
            viewAssessmentsResultsManager.OpenViewAssessments(userIDFocusedOn, ViewAssessmentsResultsManager.sessionGUIDFocusedOn);

            EyeTrackingUserHome.backFromDataViewing = false;
        }
        else
        {
            // NO_REFRESH means a normal first opening, so the popup is made visible; the refresh
            // states keep the popup as it already is.
            if(EyeTrackingUserHome.viewAssessmentsResultsRefreshState == EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH)
            {
                ToggleViewAssessmentsPopup();
            }
            else if(EyeTrackingUserHome.viewAssessmentsResultsRefreshState == EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.REFRESH_ALL_OPEN_ASSESSMENTS_AND_RESULTS)
            {
                viewAssessmentsResultsManager.OpenViewAssessments(userIDFocusedOn, ViewAssessmentsResultsManager.sessionGUIDFocusedOn);
            }
            else // 'EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.REFRESH_ALL_OPEN_ASSESSMENTS'
            {
                // Reset so the next normal opening toggles the popup visible again.
                EyeTrackingUserHome.viewAssessmentsResultsRefreshState = EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH;
            }
        }
    }

    /// <summary>
    /// Returns the latest of the session's added time and the added times of its files. Example:
    /// session added at 10:00 with files at 11:30 and 09:15 on the same day gives 11:30.
    /// DateTime.Parse throws FormatException on text it cannot read, and it parses using the
    /// current culture.
    /// </summary>
    private DateTime GetLastAssessmentSessionUpdateDateTime(GameSystem.UserAssessmentSession session)
    {
        DateTime dateTime = DateTime.Parse(session.dateTimeAdded);

        if(GameSystem.assessmentFilesInfo.fileInfoCollections.Count > 0)
        {
            foreach(KeyValuePair<string, GameSystem.FilesInfoCollection> assessmentSession in GameSystem.assessmentFilesInfo.fileInfoCollections)
            {
                // The dictionary is scanned entry by entry, matching its key against the session
                // GUID.
                if(assessmentSession.Key == session.sessionGUID)
                {
                    foreach(GameSystem.FilesInfo fileInfo in assessmentSession.Value.filesInfo)
                    {
                        if(DateTime.Parse(fileInfo.dateTimeAdded) > dateTime)
                            dateTime = DateTime.Parse(fileInfo.dateTimeAdded);
                    }
                }
            }
        }
        return dateTime;
    }

    private void SetupAssessmentStatus(Button openButton, TextMeshProUGUI statusText, GameSystem.UserAssessmentSession session)
    {
        // Clears existing listeners so the click runs only the handler added below.
        openButton.onClick.RemoveAllListeners();

        // Only 0 counts as incomplete; any other value hides the button and shows "Completed".
        if(session.complete == 0)
        {
            // Assessment Session is Incomplete
            openButton.onClick.AddListener(() =>
            {
                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                // The lambda captures this row's session, so each row resumes its own session.
                OpenAssessmentSession(session);
            });

            openButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Continue";
            statusText.text = "";
        }
        else
        {
            // Assessment Session is Complete
            openButton.gameObject.SetActive(false);

            openButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = "Completed";
            statusText.text = "Completed";
        }

        ColourBank colourBank = ColourBank.GetColourBank();
        // Colours test for exactly 1: 1 gives green with white text, and every other value, 0
        // included, gives light grey with black text.
        openButton.GetComponent<Image>().color = session.complete == 1 ? colourBank.GetColourFromPalette(ColourBank.ColourType.Green) : colourBank.GetColourFromPalette(ColourBank.ColourType.GreyLight);
        openButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = session.complete == 1 ? colourBank.GetColourFromPalette(ColourBank.ColourType.White) : colourBank.GetColourFromPalette(ColourBank.ColourType.Black);
    }

    private void SetupAssessmentDataButtons(Button resultsButton, Button reportButton, TextMeshProUGUI dataText, GameSystem.UserAssessmentSession session)
    {
        resultsButton.onClick.RemoveAllListeners();
        reportButton.onClick.RemoveAllListeners();

        // Buttons are shown for a value of exactly 1, but they get listeners only if a file-info
        // collection is keyed by this session's GUID; otherwise they stay visible with no action.
        if(session.hasResultsData == 1)
        {
            resultsButton.gameObject.SetActive(true);
            reportButton.gameObject.SetActive(true);

            if(GameSystem.assessmentFilesInfo.fileInfoCollections.Count > 0)
            {
                foreach(KeyValuePair<string, GameSystem.FilesInfoCollection> assessmentSession in GameSystem.assessmentFilesInfo.fileInfoCollections)
                {
                    if(assessmentSession.Key == session.sessionGUID)
                    {
                        resultsButton.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                            // Opens results with the collection's own userID and the session GUID
                            // key rather than userIDFocusedOn.
                            viewAssessmentsResultsManager.OpenViewAssessments(assessmentSession.Value.userID, assessmentSession.Key);
                        });

                        // "NOT_SET_YET" marks a report with no link yet; the button then explains
                        // that the checklist is unfinished instead of opening a URL.
                        if(assessmentSession.Value.reportLink != "NOT_SET_YET")
                        {
                            reportButton.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                                Application.OpenURL(assessmentSession.Value.reportLink);
                            });
                        }
                        else
                        {
                            reportButton.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                                GameSystem.CreateGeneralPopup("INCOMPLETE ASSESSMENT", "Not all tests in the Assessment Checklist have been completed");
                            });
                        }
                    }
                }
            }

            dataText.text = "";

            // Returning here skips the hiding code below, which is only for sessions without
            // results data.
            return;
        }

        resultsButton.gameObject.SetActive(false);
        reportButton.gameObject.SetActive(false);

        dataText.text = "-";
    }

    public void RetryGetUserAssessmentSessions(GameSystem.GetUserAssessmentSessionsValues values, Action success)
    {
        GetUserAssessmentSessionsFailed(0, values, success);
    }

    public void GetUserAssessmentSessionsFailed(int _retryNumber, GameSystem.GetUserAssessmentSessionsValues values, Action success)
    {
        if(_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryGetUserAssessmentSessions, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.GetUserAssessmentSessions(success, GetUserAssessmentSessionsFailed, values, _retryNumber));
        }
    }

    public void RetryGetAssessmentFilesInfo(GameSystem.GetAssessmentFilesInfoValues values, Action success)
    {
        GetAssessmentFilesInfoFailed(0, values, success);
    }

    public void GetAssessmentFilesInfoFailed(int _retryNumber, GameSystem.GetAssessmentFilesInfoValues values, Action success)
    {
        if(_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryGetAssessmentFilesInfo, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.GetAssessmentFilesInfo(success, GetAssessmentFilesInfoFailed, values, _retryNumber));
        }
    }

    public void AddNewAssessmentSessionInfoSuccess()
    {
        // Checked first because closing works by toggling, which would open the selector if it
        // were already closed.
        if(assessementTypeSelectorPopup.gameObject.activeInHierarchy)
            CloseAssessmentTypeSelectorPopup();

        // Opens whatever GameSystem.assessmentSessionInfo holds when the add request succeeds.
        OpenNewAssessmentSession();
    }

    public void RetryAddNewAssessmentSessionInfo(GameSystem.AddNewAssessmentSessionInfoValues values, Action success)
    {
        AddNewAssessmentSessionInfoFailed(0, values, success);
    }

    public void AddNewAssessmentSessionInfoFailed(int _retryNumber, GameSystem.AddNewAssessmentSessionInfoValues values, Action success)
    {
        if(_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryAddNewAssessmentSessionInfo, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.AddNewAssessmentSessionInfo(success, AddNewAssessmentSessionInfoFailed, values, _retryNumber));
        }
    }

    public void OpenNewAssessmentSession()
    {
        OpenAssessmentSession(GameSystem.assessmentSessionInfo);
    }

    public void OpenAssessmentSession(GameSystem.UserAssessmentSession session)
    {
        // If the eye tracking device check fails, nothing further happens here and the scene is
        // not reloaded.
        if(Singleton<GameSystem>.Instance.CheckEyeTrackingDeviceConnection())
        {
            // Session details are copied onto GameSystem before the scene load so the reloaded
            // home scene can read them.
            GameSystem.assessmentSessionInfo = session;
            Singleton<GameSystem>.Instance.UserID = session.userID;
            Singleton<GameSystem>.Instance.UserTaskID = session.taskID;
            Singleton<GameSystem>.Instance.UserName = session.userName;
            Singleton<GameSystem>.Instance.UserDOB = session.userDOB;
            Singleton<GameSystem>.Instance.UserEmail = session.userEmail;
            Singleton<GameSystem>.Instance.CurrentSessionGUID = session.sessionGUID;
            GameSystem.CurrentAssessmentType = (GameSystem.AssessmentType)session.assessmentType;

            Singleton<GameSystem>.Instance.UseProfileAge = true;

            // A static flag survives the LoadScene call below, letting the reloaded home scene
            // know an assessment session is being opened.
            EyeTrackingUserHome.loadAssessmentSession = true;
            SceneManager.LoadScene("EyeTrackingUserHome");
        }
    }
}
