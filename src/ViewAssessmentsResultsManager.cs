/*
 * Lists the result files recorded for one assessment session and opens the matching viewer scene
 * when the user picks one. OpenViewAssessments swaps the view-assessments popup for this one and
 * builds one row per file, wiring its buttons by test type. Each button first fetches assessment
 * permissions. LoadRequiredDataWithDataAccessLevel then checks the required access level,
 * LoadDataFilesFromServer fetches the raw data file and, when present, the report file, and
 * ViewAssessmentAfterFiles loads a scene. Failed requests are re-sent through the two Failed
 * handlers until the retry number passes maxRetryNumber, and then a server error popup offers a
 * manual retry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static ModeSetupTool;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class ViewAssessmentsResultsManager : MonoBehaviour
{
    /// <summary>
    /// Closed when this popup opens and toggled back on when it closes.
    /// </summary>
    public ViewAssessmentsManager viewAssessmentsManager;

    public Transform viewAssessmentsResultsPopup;
    public Transform assessmentFilesInfoContainer;
    public Scrollbar scrollbar;
    
    /// <summary>
    /// Set to the session whose files are listed and reset to empty on close; being static, it is
    /// shared by every instance.
    /// </summary>
    [HideInInspector]
    public static string sessionGUIDFocusedOn = "";

    /// <summary>
    /// A failed request is re-sent while the retry number passed back is at most 5; at 6 or above a
    /// server error popup is shown instead.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// Rows are appended without clearing the container first; only
    /// ClearAllAssessmentResultsEntries removes old rows.
    /// </summary>
    public void OpenViewAssessments (string userID, string sessionGUID)
    {
        if (viewAssessmentsManager.IsViewAssessmentsPopupOpen())
        {
            viewAssessmentsManager.ToggleViewAssessmentsPopup();
        }

		sessionGUIDFocusedOn = sessionGUID;

		// Resets the scroll position before the new rows are added.
		scrollbar.value = 1f;

		// Only collections whose key equals the session GUID are expanded; other sessions are
		// skipped.
		foreach (KeyValuePair<string, GameSystem.FilesInfoCollection> filesInfoCollection in GameSystem.assessmentFilesInfo.fileInfoCollections)
		{
			if (filesInfoCollection.Key == sessionGUID)
			{
				foreach (GameSystem.FilesInfo fileInfo in filesInfoCollection.Value.filesInfo)
				{
                    // Each row is a fresh copy of the AssessmentFilesInfoEntry prefab from
                    // Resources, parented to the container with its local transform reset so that
                    // the container controls placement.
                    Transform assessmentFilesInfoEntry = Instantiate(Resources.Load<Transform>("AssessmentFilesInfoEntry"));
                    assessmentFilesInfoEntry.name = "AssessmentFilesInfoEntry";
                    assessmentFilesInfoEntry.transform.SetParent(assessmentFilesInfoContainer);
                    assessmentFilesInfoEntry.transform.localPosition = Vector3.zero;
                    assessmentFilesInfoEntry.transform.localRotation = Quaternion.identity;
                    assessmentFilesInfoEntry.transform.localScale = Vector3.one;

					// DateTime.Parse uses the current culture and throws FormatException if
					// dateTimeAdded cannot be parsed; the result is shown as month/day/year with
					// 24-hour time.
					assessmentFilesInfoEntry.Find("DateTime").Find("Text").GetComponent<TextMeshProUGUI>().text = System.DateTime.Parse(fileInfo.dateTimeAdded).ToString("MM/dd/yyyy HH:mm");

					// The stored test type string is mapped to a mode so known tests get a
					// readable label; an unmatched type falls to the default branch and shows the
					// raw string.
					ModeType testType = ModeSetupTool.GetModeType(fileInfo.testType);
					switch (testType)
					{
                        case ModeType.Assessment_Horizontal:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Horizontal Saccades";
                            break;
                        case ModeType.Assessment_Vertical:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Vertical Saccades";
                            break;
                        case ModeType.Assessment_Center:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Center Gaze";
                            break;
                        case ModeType.Assessment_Reading:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Reading 1";
                            break;
                        case ModeType.Assessment_Reading_2:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Reading 2";
                            break;
                        case ModeType.Assessment_Smooth_Pursuit:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Smooth Pursuit";
                            break;
                        case ModeType.Assessment_Smooth_Pursuit_Auditory:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Smooth Pursuit Auditory";
                            break;
                        case ModeType.Assessment_Smooth_Pursuit_Visual:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Smooth Pursuit Visual";
                            break;
                        case ModeType.Assessment_Smooth_Pursuit_Auditory_Visual:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = "Smooth Pursuit - Distractions";
                            break;
                        default:
                            assessmentFilesInfoEntry.Find("AssessmentTest").Find("Text").GetComponent<TextMeshProUGUI>().text = fileInfo.testType;
                            break;
					}
                    // Which of these three buttons stays visible depends on the test: reading
                    // tests keep only ViewButton, and all other tests keep DataButton and
                    // PlaybackButton.
                    Transform viewButton = assessmentFilesInfoEntry.Find("ViewButton");
                    Transform dataButton = assessmentFilesInfoEntry.Find("DataButton");
                    Transform playbackButton = assessmentFilesInfoEntry.Find("PlaybackButton");
                    if (!GameSystem.IsSmoothPursuitTest(testType))
                    {
                        bool isReading = GameSystem.IsReadingTest(testType);
                        // Reading tests get a single Playback button that loads the reading
                        // playback; the data and playback buttons are hidden.
                        if (isReading)
                        {
                            viewButton.Find("Text").GetComponent<TextMeshProUGUI>().text = isReading ? "Playback" : "View";

                            // RemoveAllListeners drops runtime listeners so a click runs only the
                            // handler added here. The delegate captures this iteration's fileInfo,
                            // since a C# foreach variable is fresh on each iteration.
                            viewButton.GetComponent<Button>().onClick.RemoveAllListeners();
                            viewButton.GetComponent<Button>().onClick.AddListener(delegate
                            {
                                SoundManager.Instance.PlaySound(SoundManager.buttonClick);

                                // The permissions request runs first; only its success callback
                                // removes the loading popup and checks the access level, while
                                // failures go to GetAssessmentPermissionsDataFailed with the same
                                // mentor-scoped values.
                                StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
                                {
                                    GameSystem.RemoveLoadingPopup();

                                    LoadRequiredDataWithDataAccessLevel(fileInfo, GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS, true);

                                },
                                GetAssessmentPermissionsDataFailed,
                                new GameSystem.GetAssessmentPermissionsDataValues(GameSystem.Instance.MentorID)));
                            });

							dataButton.gameObject.SetActive(false);
                            playbackButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            // For non-reading tests outside smooth pursuit, the data button needs
                            // PLAYBACKS_TABLES for Center Gaze and PLAYBACKS_TABLES_GRAPHS
                            // otherwise, and it loads with loadPlayback false because isReading is
                            // false in this branch.
                            dataButton.GetComponent<Button>().onClick.RemoveAllListeners();
                            dataButton.GetComponent<Button>().onClick.AddListener(delegate
                            {
                                SoundManager.Instance.PlaySound(SoundManager.buttonClick);

                                StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
                                {
                                    GameSystem.RemoveLoadingPopup();

                                    LoadRequiredDataWithDataAccessLevel
                                    (
                                        fileInfo,
                                        testType == ModeType.Assessment_Center ? GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS_TABLES : GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS_TABLES_GRAPHS,
                                        isReading
                                    );

                                },
                                GetAssessmentPermissionsDataFailed,
                                new GameSystem.GetAssessmentPermissionsDataValues(GameSystem.Instance.MentorID)));
							});
							// The playback button asks only for PLAYBACKS and passes loadPlayback
							// true, which sends ViewAssessmentAfterFiles to the gaze stimulus
							// playback scene.
							playbackButton.GetComponent<Button>().onClick.RemoveAllListeners();
							playbackButton.GetComponent<Button>().onClick.AddListener(delegate
							{
								SoundManager.Instance.PlaySound(SoundManager.buttonClick);

                                StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
                                {
                                    GameSystem.RemoveLoadingPopup();

                                    LoadRequiredDataWithDataAccessLevel(fileInfo, GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS, true);

                                },
                                GetAssessmentPermissionsDataFailed,
                                new GameSystem.GetAssessmentPermissionsDataValues(GameSystem.Instance.MentorID)));
                            });
                            
							viewButton.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Smooth pursuit tests always require PLAYBACKS_TABLES_GRAPHS for data and
                        // take the graph viewer path (loadPlayback false); their playback button
                        // works as it does for other tests.
                        dataButton.GetComponent<Button>().onClick.RemoveAllListeners();
                        dataButton.GetComponent<Button>().onClick.AddListener(delegate
                        {
                            SoundManager.Instance.PlaySound(SoundManager.buttonClick);

                            StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
                            {
                                GameSystem.RemoveLoadingPopup();

                                LoadRequiredDataWithDataAccessLevel(fileInfo, GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS_TABLES_GRAPHS, false);

                            },
                            GetAssessmentPermissionsDataFailed,
                            new GameSystem.GetAssessmentPermissionsDataValues(GameSystem.Instance.MentorID)));
                        });
                        playbackButton.GetComponent<Button>().onClick.RemoveAllListeners();
                        playbackButton.GetComponent<Button>().onClick.AddListener(delegate
                        {
                            SoundManager.Instance.PlaySound(SoundManager.buttonClick);

                            StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
                            {
                                GameSystem.RemoveLoadingPopup();

                                LoadRequiredDataWithDataAccessLevel(fileInfo, GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS, true);

                            },
                            GetAssessmentPermissionsDataFailed,
                            new GameSystem.GetAssessmentPermissionsDataValues(GameSystem.Instance.MentorID)));
                        });

                        viewButton.gameObject.SetActive(false);
                    }
				}
			}
		}

		// The popup is toggled only when no refresh is pending, which opens it on a normal call;
		// during a refresh the rows are rebuilt and visibility is left alone. The state is then
		// reset so the next plain call toggles again.
		if (EyeTrackingUserHome.viewAssessmentsResultsRefreshState == EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH)
		{
			ToggleViewAssessmentsResults();
		}
		EyeTrackingUserHome.viewAssessmentsResultsRefreshState = EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH;
	}
	/// <summary>
	/// Goes on to the download only when GameSystem.IsTesterEyeTrackingDataAccessLevel accepts
	/// requiredLevel; otherwise the user sees a data access popup and nothing is fetched.
	/// </summary>
	private void LoadRequiredDataWithDataAccessLevel (GameSystem.FilesInfo fileInfo, GameSystem.EyeTrackingDataAccessLevel requiredLevel, bool loadPlayback)
    {
        if (GameSystem.IsTesterEyeTrackingDataAccessLevel(requiredLevel))
        {
            LoadDataFilesFromServer(fileInfo, testType: fileInfo.testType, loadPlayback);
        }
        else
        {
            GameSystem.CreateGeneralPopup("DATA ACCESS", "You do not have the correct data access permissions to view", null);
        }
    }

	/// <summary>
	/// Asks viewAssessmentsManager to refresh with REFRESH_ALL_OPEN_ASSESSMENTS_AND_RESULTS instead
	/// of rebuilding the list here.
	/// </summary>
	public void RefreshAction()
	{
        SoundManager.Instance.PlaySound(SoundManager.buttonClick);
        viewAssessmentsManager.RefreshViewAssessments(EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.REFRESH_ALL_OPEN_ASSESSMENTS_AND_RESULTS);
	}

    /// <summary>
    /// Reverses OpenViewAssessments: rows are destroyed, this popup is toggled off, the
    /// view-assessments popup is toggled back on and the session focus is cleared.
    /// </summary>
    public void CloseViewAssessmentsResults ()
    {
        SoundManager.Instance.PlaySound(SoundManager.buttonClick);
        ClearAllAssessmentResultsEntries();
        ToggleViewAssessmentsResults();
        viewAssessmentsManager.ToggleViewAssessmentsPopup();

        sessionGUIDFocusedOn = "";
	}

    /// <summary>
    /// Uses activeInHierarchy, so the popup counts as closed while any parent is inactive, even if
    /// its own flag is set.
    /// </summary>
    public bool IsViewAssessmentsResultsPopupOpen()
    {
        return viewAssessmentsResultsPopup.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Flips based on activeInHierarchy rather than activeSelf, so with an inactive parent this
    /// always activates the popup.
    /// </summary>
    public void ToggleViewAssessmentsResults()
    {
        viewAssessmentsResultsPopup.gameObject.SetActive(!viewAssessmentsResultsPopup.gameObject.activeInHierarchy);
    }

    public void ClearAllAssessmentResultsEntries()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // for the whole loop.
        for (int i = 0; i < assessmentFilesInfoContainer.childCount; i++)
        {
            // The header row named AssessmentFilesInfoTitles is kept; every other child is
            // destroyed.
            if (assessmentFilesInfoContainer.GetChild(i).name != "AssessmentFilesInfoTitles")
            {
                Destroy(assessmentFilesInfoContainer.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Picks a one-step or two-step download. With a report file, raw data is fetched first and
    /// LoadReportDataFromServer then fetches the report before viewing; without one, raw data goes
    /// straight to ViewAssessmentAfterFiles. Both requests carry testType and loadPlayback so the
    /// final step can choose a scene.
    /// </summary>
    public void LoadDataFilesFromServer (GameSystem.FilesInfo fileInfo, string testType, bool loadPlayback)
    {
        if (!string.IsNullOrEmpty(fileInfo.serverReportDataFile))
        {
            StartCoroutine(GameSystem.GetAssessmentFile(LoadReportDataFromServer,
            GetAssessmentFileFailed, new GameSystem.GetAssessmentFileValues
            (mode: "full_remote_url", type: "raw_data", rawDataFullRemoteURL: fileInfo.serverRawDataFile, reportDataFullRemoteURL: fileInfo.serverReportDataFile, testType: testType, loadPlayback: loadPlayback)));
        }
        else
        {
            StartCoroutine(GameSystem.GetAssessmentFile(ViewAssessmentAfterFiles, GetAssessmentFileFailed,
                new GameSystem.GetAssessmentFileValues(mode: "full_remote_url", type: "raw_data", rawDataFullRemoteURL: fileInfo.serverRawDataFile, reportDataFullRemoteURL: fileInfo.serverReportDataFile, testType: testType, loadPlayback: loadPlayback)));
        }
    }

    /// <summary>
    /// Second step of the two-file download: re-issues the request as report_data with an empty
    /// raw-data URL, copying mode, testType and loadPlayback so ViewAssessmentAfterFiles routes as
    /// the first request asked. If values is null, the chain stops after the loading popup is
    /// removed.
    /// </summary>
    public void LoadReportDataFromServer(GameSystem.GetAssessmentFileValues values)
    {
        GameSystem.RemoveLoadingPopup();

        if (values != null)
        {
            StartCoroutine(GameSystem.GetAssessmentFile(ViewAssessmentAfterFiles, GetAssessmentFileFailed,
                                new GameSystem.GetAssessmentFileValues(mode: values.mode, type: "report_data", rawDataFullRemoteURL: "", reportDataFullRemoteURL: values.reportDataFullRemoteURL, testType: values.testType, loadPlayback: values.loadPlayback)));
        }
    }

    /// <summary>
    /// Chooses the scene: any reading test goes to Assessment_Reading playback whatever
    /// loadPlayback says; otherwise loadPlayback picks GazeStimulusPlayback over GraphViewer.
    /// SetReadingPlayback is cleared first so a flag left from an earlier reading playback does not
    /// carry over.
    /// </summary>
    public void ViewAssessmentAfterFiles (GameSystem.GetAssessmentFileValues values)
    {
        GameSystem.RemoveLoadingPopup();

        if (values != null)
        {
            GameSystem.Instance.SetReadingPlayback = false;

            if (GameSystem.IsReadingTest(ModeSetupTool.GetModeType(values.testType)))
            {
                GameSystem.Instance.SetReadingPlayback = true;
                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Reading_Playback;
                SceneManager.LoadScene("Assessment_Reading");
            }
            else if (values.loadPlayback)
            {
                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Gaze_Stimulus_Playback;
                SceneManager.LoadScene("GazeStimulusPlayback");
            }
            else
            {
                GameSystem.CurrentMode = ModeSetupTool.ModeType.LoadAssessmentData;
                SceneManager.LoadScene("GraphViewer");
            }

            // Tells the home screen it is returning from data viewing and leaves no refresh
            // pending.
            EyeTrackingUserHome.backFromDataViewing = true;
            EyeTrackingUserHome.viewAssessmentsResultsRefreshState = EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH;
        }
    }

    /// <summary>
    /// Entry point for the server error popup's retry: starts the count again at 0 and re-sends the
    /// same request.
    /// </summary>
    public void RetryGetAssessmentFile(GameSystem.GetAssessmentFileValues values, System.Action<GameSystem.GetAssessmentFileValues> success)
    {
        GetAssessmentFileFailed(0, values, success);
    }

    /// <summary>
    /// Example: a failure reported with retry number 3 re-sends the request with that number and
    /// the same success callback. One reported with 6 exceeds maxRetryNumber and shows the error
    /// popup, with RetryGetAssessmentFile bound to values and success.
    /// </summary>
    public void GetAssessmentFileFailed(int _retryNumber, GameSystem.GetAssessmentFileValues values, System.Action<GameSystem.GetAssessmentFileValues> success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();

            GameSystem.CreateServerErrorPopup<GameSystem.GetAssessmentFileValues, System.Action<GameSystem.GetAssessmentFileValues>>(RetryGetAssessmentFile, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.GetAssessmentFile(success, GetAssessmentFileFailed, values, _retryNumber));
        }
    }

    /// <summary>
    /// Same reset-to-zero retry as RetryGetAssessmentFile, for the permissions request.
    /// </summary>
    public void RetryGetAssessmentPermissionsData(GameSystem.GetAssessmentPermissionsDataValues values, System.Action success)
    {
        GetAssessmentPermissionsDataFailed(0, values, success);
    }

    /// <summary>
    /// Mirrors GetAssessmentFileFailed for permissions: retry numbers up to maxRetryNumber re-send
    /// the request, and higher ones remove the loading popup and offer a manual retry.
    /// </summary>
    public void GetAssessmentPermissionsDataFailed(int _retryNumber, GameSystem.GetAssessmentPermissionsDataValues values, System.Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();

            GameSystem.CreateServerErrorPopup<GameSystem.GetAssessmentPermissionsDataValues, System.Action>(RetryGetAssessmentPermissionsData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.GetAssessmentPermissionsData(success, GetAssessmentPermissionsDataFailed, values, _retryNumber));
        }
    }
}
