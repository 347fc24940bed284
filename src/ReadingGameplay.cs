using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using Line2D;
using TMPro;
#if UNITY_EDITOR
using UnityEditor;
#endif
using LitJson;
using UnityEngine.UI;

public class ReadingGameplay : MonoBehaviour
{
    [SerializeField][Tooltip("Override mode in case we run outside of the main boostrap menu")]
    public ModeSetupTool.ModeType m_gameMode;
    [Tooltip("Pause time before entering the countdown")]
    [SerializeField] float m_startPauseTime = 0.5f;
    [Tooltip("End of countdown pause time (before play")]
    [SerializeField] float m_endCountdownPauseTime = 1.5f;
    [Tooltip("Frontend scene to load")]
    [SerializeField] string m_frontendScene = "";

    [SerializeField] TextMeshProUGUI m_startText;
    [SerializeField] TextMeshProUGUI m_readingText;
    [SerializeField] Transform m_startButton;

    [SerializeField] float m_finishPauseTime = 0.5f;

    [SerializeField] ReadingData[] m_readingData;

    [SerializeField] Line2DRenderer m_playbackTracker_Centre;
    [SerializeField] Line2DRenderer m_playbackTracker_Left;
    [SerializeField] Line2DRenderer m_playbackTracker_Right;
    [SerializeField] TextMeshProUGUI m_currentSpeedText;

    [SerializeField] TextMeshProUGUI m_readingTime;

    [SerializeField] TextMeshProUGUI m_playbackDisplayTimeTitle;
    [SerializeField] TextMeshProUGUI m_playbackDisplayTimeText;

    [SerializeField] PlaybackData m_playbackData;

    [SerializeField] GameObject m_finishTextRoot;

    [SerializeField] AudioSource m_audioSource;
    [SerializeField] AudioClip m_introInstruction;
    [SerializeField] AudioClip m_FinishAudio;

    [SerializeField] GameObject m_playbackUIRoot;
    [SerializeField] Image togglePauseButtonImage;
    [SerializeField] Sprite[] pauseButtonSprites;

    [SerializeField] Transform playbackBackButton;

    [SerializeField] Toggle[] gazeToggles;

    [Serializable]
    class PlaybackData
    {
        public Image m_playbackIndicator;
        public Vector2 m_xPosMinMax = Vector2.zero;
    }

    [Serializable]
    class ReadingData
    {
        public string[] m_readingPassage;
        public int m_maxAge;
    }

    GameState m_state = GameState.None;

    float m_startStateTime;
    int m_currentRoundIndex;

    bool m_pauseCountdown;
    bool m_playback;

    int m_playbackIndex_Left = 0;
    int m_playbackIndex_Right = 0;
    int m_playbackIndex_Centre = 0;

    bool processingLeftTracker = false;
    bool processingRightTracker = false;
    bool processingCentreTracker = false;

    List<Transform> spotlightPool;
    public Transform spotlightPoolObj;
    const float SPOTLIGHT_DECAY_TIME = 0.6f;
    const int NUM_SPOTLIGHTS_PER_GAZE_LINE = 5;

    float currentPlaybackTime = 0f;
    bool playbackPaused = false;
    float playbackSpeed = 1;

    struct PlaybackSpeedData
    {
        public float m_speed;
        public string m_text;

        public PlaybackSpeedData(float speed, string text)
        {
            m_speed = speed;
            m_text = text;
        }
    }

    PlaybackSpeedData[] k_speedData = new PlaybackSpeedData[]
    {
        new PlaybackSpeedData(0.15f, "15%"),
        new PlaybackSpeedData(0.25f, "25%"),
        new PlaybackSpeedData(0.5f, "50%"),
        new PlaybackSpeedData(1f, "100%"),
    };

    bool m_finishCentre = false;
    bool m_finishLeft = false;
    bool m_finishRight = false;

    float m_currentTimeLookingAtStartButton = 0f;
    bool m_lookedAtStartButtonForNeededTime = false;
    const float k_startButtonSelectTime = 1.5f;

    [SerializeField] Transform lastWordCollidersParent;
    float m_passageReadStartTime = 0f;
    float m_passageReadEndTime = 0f;
    bool m_lookingAtLastWord = false;

    int maxRetryNumber = 5;
    bool connectionLost = false;

    public enum GameState
    {
        None = -1,
        WaitToStart,
        WaitForSpace, //Wait for space before starting a new round
        PauseBeforePlay,
        Play,
        EndReading,
        FinishRound, //Finish round and set up the next one
        PauseToFinishWait,
        PauseToFinishEnd,
        EndAssessment, //If this is the last round, go to the next state
        Finish
    }

    public class ReadingPassageData
    {
        public string text;
        public string versionAdded;
        public string lastWordColliderID;
    }

    void SetState(GameState state)
    {
        m_state = state;

        m_startStateTime = Time.time;

        switch (m_state)
        {
            case GameState.WaitToStart: //Countdown hasn't started
                {
                    if (GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Reading_2)
                        m_currentRoundIndex = 1;
                    else
                        m_currentRoundIndex = 0;

                    m_audioSource.PlayOneShot(m_introInstruction);

                    m_currentTimeLookingAtStartButton = 0f;
                    m_lookedAtStartButtonForNeededTime = false;
                    m_passageReadStartTime = 0f;
                    m_passageReadEndTime = 0f;
                    m_lookingAtLastWord = false;

                    m_startText.gameObject.SetActive(true);
                    m_readingText.gameObject.SetActive(false);
                    m_startButton.gameObject.SetActive(false);
                    Singleton<GameSystem>.Instance.ResetGameplayTimers();
                }
                break;
            case GameState.PauseBeforePlay:
                {
                    m_startText.gameObject.SetActive(false);
                    m_startButton.gameObject.SetActive(true);

                    Color n = m_startButton.GetComponent<Image>().color;
                    m_startButton.GetComponent<Image>().color = new Color(n.r, n.g, n.b, 1f);

                    if (m_audioSource.isPlaying)
                        m_audioSource.Stop();

                    if (m_playback)
                    {
                        m_readingText.text = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_readingPassage;
                    }
                }
                break;

            case GameState.Play:
                {
                    if (!m_playback)
                        m_readingText.text = GetReadingPassage(m_currentRoundIndex);
                    else
                        m_readingText.text = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_readingPassage;

                    m_readingText.gameObject.SetActive(true);
                    m_currentTimeLookingAtStartButton = 0f;
                    m_startButton.Find("Progress").localScale = new Vector3(0f, 1f, 1f);

                    if (!m_playback)
                    {
                        m_startButton.gameObject.SetActive(false);

                        //Go through JSON passages
                        string json = Resources.Load<TextAsset>("ReadingPassageData").text;
                        List<ReadingPassageData> allPassages = JsonMapper.ToObject<List<ReadingPassageData>>(json);

                        string selectedPassageID = "";
                        foreach (ReadingPassageData rpd in allPassages)
                        {
                            //This is the current passage we are busy with
                            if (rpd.text == m_readingText.text)
                            {
                                selectedPassageID = rpd.lastWordColliderID;
                                break;
                            }
                        }

                        if (!string.IsNullOrEmpty(selectedPassageID))
                        {
                            for (int i = 0; i < lastWordCollidersParent.childCount; i++)
                            {
                                if (lastWordCollidersParent.GetChild(i).name == "LastWordCollider" + selectedPassageID)
                                {
                                    lastWordCollidersParent.GetChild(i).gameObject.SetActive(true);
                                    lastWordCollidersParent.GetChild(i).GetComponent<Collider>().enabled = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        m_playbackTracker_Centre.points.Clear();
                        m_playbackTracker_Left.points.Clear();
                        m_playbackTracker_Right.points.Clear();

                        Color l = m_startButton.GetComponent<Image>().color;
                        m_startButton.GetComponent<Image>().color = new Color(l.r, l.g, l.b, 0.25f);

                        currentPlaybackTime = 0f;
                    }

                    Singleton<GameSystem>.Instance.ResetGameplayTimers();
                    Singleton<GameSystem>.Instance.GameplayStartTime = Time.time;

                    if (!m_playback)
                        PerformanceTracking.Instance.GetPerformanceRecorder().StartRecordingGazeData();
                }
                break;
            case GameState.EndReading:
                {
                    Singleton<GameSystem>.Instance.StopGameTime();

                    if (!m_playback)
                    {
                        PerformanceRecorder.GraphData m_graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
                        m_graphData.m_totalTime = Singleton<GameSystem>.Instance.GetCurrentGameTime();
                        PerformanceTracking.Instance.GetPerformanceRecorder().GetPupilSizeData().m_totalTime = m_graphData.m_totalTime;

                        m_graphData.m_readingTime = m_passageReadEndTime - m_passageReadStartTime;
                        m_graphData.m_readingPassage = m_readingText.text;

                        PerformanceTracking.Instance.GetPerformanceRecorder().StopRecordingGazeData();
                    }

                    m_readingText.gameObject.SetActive(false);
                    m_startButton.gameObject.SetActive(false);
                }
                break;

            case GameState.FinishRound: //Finish round, move onto the next or appropriate next state
                {
                    string assessmentType = "Reading";

                    ModeSetupTool.ModeType trueMode = GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Reading_2 ? ModeSetupTool.ModeType.Assessment_Reading : GameSystem.CurrentMode;
                    GameSystem.CurrentAssessmentGUID = Guid.NewGuid().ToString().ToUpper();

                    // Save Files
                    string gazeDataDownloadURL = "";
                    string gazeDataHashID = "";
                    PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeData(GameSystem.CurrentAssessmentGUID, m_currentRoundIndex, out gazeDataDownloadURL, out gazeDataHashID, assessmentType);
                    string gazeReportDownloadURL = "";
                    string gazeReportHashID = "";
                    PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeDataReport(GameSystem.CurrentAssessmentGUID, trueMode, out gazeReportDownloadURL, out gazeReportHashID, assessmentType, true);

                    // Queue up webrequest to post data to server before going onto next round/scene
                    StartCoroutine(GameSystem.PostEyeTrackingAssessmentData(PostEyeTrackingAssessmentSuccess, PostEyeTrackingAssessmentDataFailed,
                        new GameSystem.PostEyeTrackingAssessmentDataValues
                        (
                            GameSystem.CurrentAssessmentGUID,   // assessSessionGUID
                            Singleton<GameSystem>.Instance.CurrentSessionGUID, // loginSessionGUID
                            (int)GameSystem.CurrentAssessmentType,  // assessmentTypeID
                            trueMode.ToString(),    // assessmentName
                            gazeDataDownloadURL,    // dataDownloadURL
                            gazeReportDownloadURL,  // reportDownloadURL
                            gazeDataHashID,         // dataHashId
                            gazeReportHashID,       // reportHashId
                            Singleton<GameSystem>.Instance.UserID, // subjectID
                            Singleton<GameSystem>.Instance.UserName, // subjectName
                            Singleton<GameSystem>.Instance.UserDOB,  // subjectDoB
                            Singleton<GameSystem>.Instance.UserEmail,  // subjectEmail
                            Singleton<GameSystem>.Instance.MentorID, // mentorID
                            Singleton<GameSystem>.Instance.MentorName,  // mentorName
                            Singleton<GameSystem>.Instance.MentorEmail,  // mentorEmail
                            GameSystem.loginResponseInfoZing != null ? 0 : 1, // sessionTypeID
                            GameSystem.loginResponseInfoZing != null ? Singleton<GameSystem>.Instance.UserTaskID : "",  // autismTaskID
                            "zing"  // tobiiGUID
                        ),
                        0
                    ));
                }
                break;

            case GameState.PauseToFinishEnd:
                {
                    m_finishTextRoot.SetActive(false);
                    Singleton<FadeManager>.Instance.FadeOut(0.5f);
                }
                break;

            case GameState.EndAssessment:
                {
                    m_finishTextRoot.SetActive(true);
                    m_audioSource.PlayOneShot(m_FinishAudio);
                }
                break;

            case GameState.Finish: //Game over, go back to main menu
                {
                    EyeTrackingUserHome.loadAssessmentSession = true;
                    SceneManager.LoadScene("EyeTrackingUserHome");
                    Cursor.visible = true;
                }
                break;
        }
    }

    // Post Eye Tracking Assessment Data Methods

    public void PostEyeTrackingAssessmentSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // Post Pupil Data after to keep behaviour consistent in case of error
        string pupilDataDownloadURL = "";
        string pupilDataHashID = "";
        PerformanceTracking.Instance.GetPerformanceRecorder().SavePupilSizeData(GameSystem.CurrentAssessmentGUID, out pupilDataDownloadURL, out pupilDataHashID);
        string pupilReportDownloadURL = "";
        string pupilReportHashID = "";
        PerformanceTracking.Instance.GetPerformanceRecorder().SavePupilSizeDataReport(GameSystem.CurrentAssessmentGUID, out pupilReportDownloadURL, out pupilReportHashID, true);

        StartCoroutine(GameSystem.PostPupilSizeData(PostPupilSizeDataSuccess, PostPupilSizeDataFailed,
                        new GameSystem.PostPupilSizeDataValues(
                                                                GameSystem.CurrentAssessmentGUID,       // assessSessionGUID
                                                                Singleton<GameSystem>.Instance.CurrentSessionGUID, // loginSessionGUID
                                                                GameSystem.CurrentMode.ToString(),      // pupilName,
                                                                pupilDataDownloadURL,                   // pupilDataDownloadURL
                                                                pupilReportDownloadURL,                 // pupilReportDownloadURL,
                                                                pupilDataHashID,                        // pupilDatahasID
                                                                pupilReportHashID,                      // pupilReporhasID
                                                                Singleton<GameSystem>.Instance.UserID   //subjectID
                        ),
                        0
            )
        );

    }

    public void PostPupilSizeDataSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        if (MoveOntoNextRound())
            SetState(GameState.PauseBeforePlay);
        else
            SetState(GameState.EndAssessment);
    }

    public void RetryPostEyeTrackingAssessmentData(GameSystem.PostEyeTrackingAssessmentDataValues values, Action success)
    {
        PostEyeTrackingAssessmentDataFailed(0, values, success);
    }

    public void PostEyeTrackingAssessmentDataFailed(int _retryNumber, GameSystem.PostEyeTrackingAssessmentDataValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            //throw some popup/notification that says that the server ain't happy [button only has ok - no cancel (we can't do anything)]
            //on clicking ok pop up will call PostEyeTrackingAssessmentData with the values from before
            GameSystem.CreateServerErrorPopup<GameSystem.PostEyeTrackingAssessmentDataValues, Action>(RetryPostEyeTrackingAssessmentData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.PostEyeTrackingAssessmentData(success, PostEyeTrackingAssessmentDataFailed, values, _retryNumber));
        }
    }

    public void RetryPostPupilSizeData(GameSystem.PostPupilSizeDataValues values, Action success)
    {
        PostPupilSizeDataFailed(0, values, success);
    }

    public void PostPupilSizeDataFailed(int _retryNumber, GameSystem.PostPupilSizeDataValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            //throw some popup/notification that says that the server ain't happy [button only has ok - no cancel (we can't do anything)]
            //on clicking ok pop up will call PostPupilSizeData with the values from before
            GameSystem.CreateServerErrorPopup<GameSystem.PostPupilSizeDataValues, Action>(RetryPostPupilSizeData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.PostPupilSizeData(success, PostPupilSizeDataFailed, values, _retryNumber));
        }
    }

    void Start()
    {
        //Run this first
        m_playback = Singleton<GameSystem>.Instance.SetReadingPlayback;
        m_playbackUIRoot.SetActive(m_playback);

        m_finishTextRoot.SetActive(false);

        PerformanceTracking.Instance.GetPerformanceDisplay().TurnOff();

        //Make sure there is no tracker, or else the game will try to force pause and resume over and over to stop the hmd from screwing itself.
        Singleton<GameSystem>.Instance.TrackerObject = null;

        Singleton<FadeManager>.Instance.FadeIn(0.5f);

        m_startText.gameObject.SetActive(false);
        m_readingText.gameObject.SetActive(false);
        m_startButton.gameObject.SetActive(false);

        for (int i = 0; i < lastWordCollidersParent.childCount; i++)
        {
            lastWordCollidersParent.GetChild(i).gameObject.SetActive(false);
            lastWordCollidersParent.GetChild(i).GetComponent<Collider>().enabled = false;
        }

        m_playbackTracker_Left.gameObject.SetActive(false);
        m_playbackTracker_Right.gameObject.SetActive(false);

        m_finishCentre = false;
        m_finishLeft = false;
        m_finishRight = false;

        if (m_playback)
        {
            Singleton<GameSystem>.Instance.GetCurrentController().SetTrackerUpdate(false);
            m_currentSpeedText.text = k_speedData[k_speedData.Length - 1].m_text;

            PerformanceTracking.Instance.GetPerformanceRecorder().Load(null, null);
            m_currentRoundIndex = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_currentReadingRoundIndex;

            m_playbackTracker_Centre.points.Clear();
            m_playbackTracker_Left.points.Clear();
            m_playbackTracker_Right.points.Clear();

            Transform spotlightPrefab = Resources.Load<Transform>("Spotlight");

            spotlightPool = new List<Transform>();
            for (int i = 0; i < 300; i++) //We will create as many as we like and start reusing after x amount have been created
            {
                Transform spotlightObj = Instantiate(spotlightPrefab);
                spotlightObj.SetParent(spotlightPoolObj);
                spotlightObj.name = "Spotlight-Unused";
                spotlightObj.localPosition = Vector3.zero;
                spotlightObj.localScale = Vector3.one;
                spotlightObj.gameObject.SetActive(false);
                spotlightObj.GetComponent<SpotlightDecay>().Setup(this, SPOTLIGHT_DECAY_TIME);
                spotlightPool.Add(spotlightObj);
            }

            SetState(GameState.PauseBeforePlay);
        }
        else
        {
            SetState(GameState.WaitToStart);

            if (!Debug.isDebugBuild)
                Cursor.visible = false;
        }
    }

    void Update()
    {
        if (!connectionLost)
            UpdateGameState(); //Only update game(timer) if we have connection

        if (m_playback)
        {
            if (GameSystem.IsWebGL())
            {
                if (!GameSystem.IsUnityEditor())
                    playbackBackButton.gameObject.SetActive(false);
            }

            UpdatePlaybackControls();

            togglePauseButtonImage.sprite = (playbackPaused ? pauseButtonSprites[1] : pauseButtonSprites[0]);
        }
        else
        {
            // Exit if we are trying to close it 
            if (!GameSystem.IsWebGL() && Input.GetKeyDown(KeyCode.Escape) && !connectionLost)
                QuitAssessment();

            GameObject.Find("UI Canvas").GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920));
            if (!Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting() && !connectionLost) //Disconnected
            {
                connectionLost = true;

                Cursor.visible = true;
                m_audioSource.Stop();

                GameSystem.CreateDeviceNotConnectedPopup(QuitAssessment);
            }

            if (Singleton<GameSystem>.Instance.GetCurrentController().ShouldUpdate())
            {
                if ((m_state == GameState.PauseBeforePlay) && !m_playback && !m_lookedAtStartButtonForNeededTime)
                {
                    {
                        Ray ray = new Ray(Singleton<GameSystem>.Instance.GetCurrentController().GetTrackerPosition3D() - Camera.main.transform.forward * 10000f, Camera.main.transform.forward);
                        Debug.DrawRay(ray.origin, ray.direction * 100000f, Color.red);

                        RaycastHit hit;

                        if (Physics.Raycast(ray, out hit, 50000f, LayerMask.GetMask("Default")))
                        {
                            if (hit.transform.name == "StartButton")
                            {
                                m_currentTimeLookingAtStartButton += Time.deltaTime;
                                m_startButton.Find("Progress").localScale = new Vector3(m_currentTimeLookingAtStartButton / k_startButtonSelectTime, 1f, 1f);

                                if (m_currentTimeLookingAtStartButton > k_startButtonSelectTime)
                                    m_lookedAtStartButtonForNeededTime = true;
                            }
                            else
                            {
                                if (m_currentTimeLookingAtStartButton <= k_startButtonSelectTime)
                                {
                                    m_currentTimeLookingAtStartButton = 0f;
                                    m_startButton.Find("Progress").localScale = new Vector3(0f, 1f, 1f);
                                }
                            }
                        }
                        else
                        {
                            m_currentTimeLookingAtStartButton = 0f;
                            m_startButton.Find("Progress").localScale = new Vector3(0f, 1f, 1f);
                        }
                    }
                }
                else if (m_state == GameState.Play && !m_playback)
                {
                    m_startButton.Find("Progress").localScale = new Vector3(0f, 1f, 1f);

                    Ray ray = new Ray(Singleton<GameSystem>.Instance.GetCurrentController().GetTrackerPosition3D() - Camera.main.transform.forward * 10000f, Camera.main.transform.forward);
                    Debug.DrawRay(ray.origin, ray.direction * 100000f, Color.red);

                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, 50000f, LayerMask.GetMask("Default")))
                    {
                        if (hit.transform.name.Contains("LastWordCollider") && !m_lookingAtLastWord)
                        {
                            Debug.Log("Detected Last Word: " + m_passageReadEndTime);

                            m_passageReadEndTime = Time.time;
                            m_lookingAtLastWord = true;
                        }
                        else
                            m_lookingAtLastWord = false;
                    }
                }
                else
                    m_startButton.Find("Progress").localScale = new Vector3(0f, 1f, 1f);
            }
        }
    }

    public void QuitAssessment()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if (!m_playback)
            EyeTrackingUserHome.loadAssessmentSession = true;

        PerformanceRecorder performanceRecorder = PerformanceTracking.Instance.GetPerformanceRecorder();

        if (performanceRecorder.IsTrackerRecordingGazeData())
            performanceRecorder.StopRecordingGazeData();

        SceneManager.LoadScene("EyeTrackingUserHome");
        Cursor.visible = true;
    }

    public void TogglePause()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        playbackPaused = !playbackPaused;
    }

    public bool IsPlaybackPaused() => playbackPaused;
    public float GetPlaybackSpeed() => playbackSpeed;

    public void Restart()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if (playbackPaused)
            TogglePause();

        m_playbackDisplayTimeText.text = "0";

        m_playbackTracker_Centre.points.Clear();
        m_playbackTracker_Left.points.Clear();
        m_playbackTracker_Right.points.Clear();
        m_readingText.gameObject.SetActive(false);

        m_playbackIndex_Left = 0;
        m_playbackIndex_Right = 0;
        m_playbackIndex_Centre = 0;
        processingLeftTracker = false;
        processingRightTracker = false;
        processingCentreTracker = false;

        m_finishCentre = false;
        m_finishLeft = false;
        m_finishRight = false;

        foreach (Transform t in spotlightPool)
        {
            if (t.gameObject.activeInHierarchy)
                ResetSpotlight(t);
        }

        currentPlaybackTime = 0f;

        SetState(GameState.Play);
    }

    public void ChangeSpeed(bool speedUp)
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if (speedUp)
        {
            for (int i = 0; i < k_speedData.Length; i++)
            {
                if (i < k_speedData.Length - 1)
                {
                    if (playbackSpeed == k_speedData[i].m_speed)
                    {
                        m_currentSpeedText.text = k_speedData[i + 1].m_text;
                        playbackSpeed = k_speedData[i + 1].m_speed;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < k_speedData.Length; i++)
            {
                if (i > 0)
                {
                    if (playbackSpeed == k_speedData[i].m_speed)
                    {
                        m_currentSpeedText.text = k_speedData[i - 1].m_text;
                        playbackSpeed = k_speedData[i - 1].m_speed;
                        break;
                    }
                }
            }
        }
    }

    void UpdatePlaybackControls()
    {
        m_playbackTracker_Centre.gameObject.SetActive(gazeToggles[0].isOn);
        m_playbackTracker_Left.gameObject.SetActive(gazeToggles[1].isOn);
        m_playbackTracker_Right.gameObject.SetActive(gazeToggles[2].isOn);

        for (int i = 0; i < spotlightPoolObj.childCount; i++)
        {
            if (spotlightPoolObj.GetChild(i).GetComponent<Image>().enabled != gazeToggles[3].isOn)
                spotlightPoolObj.GetChild(i).GetComponent<Image>().enabled = gazeToggles[3].isOn;
        }
    }

    bool MoveOntoNextRound()
    {
        m_currentTimeLookingAtStartButton = 0f;
        m_lookedAtStartButtonForNeededTime = false;
        m_passageReadStartTime = 0f;
        m_passageReadEndTime = 0f;
        m_lookingAtLastWord = false;

        PerformanceTracking.Instance.GetPerformanceRecorder().Reset(true);

        m_currentRoundIndex++;

        if (m_currentRoundIndex < GetReadingPassageAmount())
        {
            m_readingText.text = GetReadingPassage(m_currentRoundIndex);

            return true;
        }

        return false;
    }

    void SetPlaybackIndicator(float indicatorTime, float totalTime)
    {
        float normalizedTime = Mathf.Clamp01(indicatorTime / totalTime);
        float finalXPos = m_playbackData.m_xPosMinMax.x + (m_playbackData.m_xPosMinMax.y - m_playbackData.m_xPosMinMax.x) * normalizedTime;
        m_playbackData.m_playbackIndicator.rectTransform.localPosition = new Vector3(finalXPos, m_playbackData.m_playbackIndicator.rectTransform.localPosition.y, m_playbackData.m_playbackIndicator.rectTransform.localPosition.z);
    }

    string GetReadingPassage(int roundIndex)
    {
        int insignificant = 0;
        return string.Join("\n", GetReadingDataByAge(out insignificant).m_readingPassage[roundIndex].Split(new string[] {"\\n"},StringSplitOptions.None));
    }

    int GetReadingPassageAmount()
    {
        int insignificant = 0;
        return GetReadingDataByAge(out insignificant).m_readingPassage.Length;
    }

    ReadingData GetReadingDataByAge(out int readingDataCollectionIndex)
    {
        readingDataCollectionIndex = 0;

        int subjectAge = string.IsNullOrEmpty(Singleton<GameSystem>.Instance.UserAge) || Singleton<GameSystem>.Instance.UserAge.Length == 0 ? 100 : int.Parse(Singleton<GameSystem>.Instance.UserAge);
        for(int i = 0; i < m_readingData.Length; i++)
        {
            if (subjectAge <= m_readingData[i].m_maxAge)
            {
                readingDataCollectionIndex = i;
                return m_readingData[i];
            }
        }

        Debug.LogError("Cannot find reading data by age");
        return m_readingData[0];
    }

    void UpdateGameState()
    {
        switch (m_state)
        {
            case GameState.WaitToStart:
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {
                        if (!m_pauseCountdown && (Time.time > m_startStateTime + m_startPauseTime))
                            SetState(GameState.WaitForSpace);
                    }
                }
                break;

            case GameState.WaitForSpace:
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                        SetState(GameState.PauseBeforePlay);
                }
                break;
            case GameState.PauseBeforePlay:
                {
                    if (m_playback || (!m_playback && m_lookedAtStartButtonForNeededTime))
                    {
                        m_passageReadStartTime = Time.time;

                        if (m_playback)
                        {
                            m_readingTime.text = System.Math.Round(System.Convert.ToDecimal(PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_readingTime), 1).ToString();

                            m_playbackDisplayTimeText.text = "0";
                        }

                        SetState(GameState.Play);
                    }
                }
                break;

            case GameState.Play:
                {
                    if (!m_playback)
                    {
                        if (Input.GetKeyDown(KeyCode.Space))
                        {
                            if (m_passageReadEndTime == 0f || Mathf.Abs(m_passageReadEndTime - Time.time) > k_startButtonSelectTime)
                                m_passageReadEndTime = Time.time;

                            SetState(GameState.EndReading);
                        }
                    }
                    else
                    {
                        if (!playbackPaused)
                        {
                            PerformanceRecorder.GraphData m_graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

                            if (!playbackPaused)
                            {
                                currentPlaybackTime += (Time.deltaTime * playbackSpeed);
                                currentPlaybackTime = Mathf.Clamp(currentPlaybackTime, 0f, m_graphData.m_totalTime);

                                SetPlaybackIndicator(currentPlaybackTime, m_graphData.m_totalTime);

                                m_playbackDisplayTimeText.text = System.Math.Round(System.Convert.ToDecimal(currentPlaybackTime), 3).ToString();
                                m_playbackDisplayTimeText.gameObject.SetActive(false);
                                m_playbackDisplayTimeTitle.gameObject.SetActive(false);

                                //Do tracking on gaze line
                                if (!m_finishCentre && !processingCentreTracker)
                                    StartCoroutine(UpdateCentreTracker(currentPlaybackTime));

                                if (!m_finishLeft && !processingLeftTracker)
                                    StartCoroutine(UpdateLeftTracker(currentPlaybackTime));

                                if (!m_finishRight && !processingRightTracker)
                                    StartCoroutine(UpdateRightTracker(currentPlaybackTime));

                                if (m_finishLeft && m_finishRight && m_finishCentre) //Finished playing, go back to main menu
                                    SetState(GameState.PauseToFinishWait);
                            }
                        }
                    }
                }
                break;

            case GameState.EndReading:
                {
                    if(!m_playback)
                    {
                        for (int i = 0; i < lastWordCollidersParent.childCount; i++)
                        {
                            lastWordCollidersParent.GetChild(i).gameObject.SetActive(false);
                            lastWordCollidersParent.GetChild(i).GetComponent<Collider>().enabled = false;
                        }
                    }

                    if (Time.time > m_startStateTime + m_finishPauseTime)
                        SetState(GameState.FinishRound);
                }
                break;

            case GameState.PauseToFinishEnd:
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                        SetState(GameState.Finish);
                }
                break;

            case GameState.EndAssessment:
                {
                    if (!m_audioSource.isPlaying)
                        SetState(GameState.PauseToFinishEnd);
                }
                break;
        }
    }

    IEnumerator UpdateLeftTracker(float currentPlaybackTime)
    {
        yield return null;

        processingLeftTracker = true;

        if (m_playbackIndex_Left == 0)
            m_playbackTracker_Left.points.Clear();

        PerformanceRecorder.GraphData m_graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
        float trackerMaxWidth = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f);
        float trackerMaxHeight = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f);
        m_playbackIndex_Left = Mathf.Clamp(m_playbackIndex_Left, 0, m_graphData.m_trackerPointLeftData.Count - 1);

        while (!m_finishLeft && currentPlaybackTime >= m_graphData.m_trackerPointLeftData[m_playbackIndex_Left].m_time)
        {
            Vector3 point1 = new Vector3(m_graphData.m_trackerPointLeftData[m_playbackIndex_Left].m_position.x * trackerMaxWidth, m_graphData.m_trackerPointLeftData[m_playbackIndex_Left].m_position.y * trackerMaxHeight, -5f);

            Line2DPoint lr1 = new Line2DPoint();
            lr1.pos = (point1);
            lr1.width = 0.5f;
            lr1.color = Color.white;

            m_playbackTracker_Left.points.Add(lr1);
            m_playbackTracker_Left.Apply();
            m_playbackIndex_Left++;

            if (m_playbackIndex_Left >= m_graphData.m_trackerPointLeftData.Count)
                m_finishLeft = true;
        }

        processingLeftTracker = false;
    }

    IEnumerator UpdateRightTracker(float currentPlaybackTime)
    {
        yield return null;

        processingRightTracker = true;

        if (m_playbackIndex_Right == 0)
            m_playbackTracker_Right.points.Clear();

        PerformanceRecorder.GraphData m_graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
        float trackerMaxWidth = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f);
        float trackerMaxHeight = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f);
        m_playbackIndex_Right = Mathf.Clamp(m_playbackIndex_Right, 0, m_graphData.m_trackerPointRightData.Count - 1);

        while (!m_finishRight && currentPlaybackTime >= m_graphData.m_trackerPointRightData[m_playbackIndex_Right].m_time)
        {
            Vector3 point1 = new Vector3(m_graphData.m_trackerPointRightData[m_playbackIndex_Right].m_position.x * trackerMaxWidth, m_graphData.m_trackerPointRightData[m_playbackIndex_Right].m_position.y * trackerMaxHeight, -5f);

            Line2DPoint lr1 = new Line2DPoint();
            lr1.pos = (point1);
            lr1.width = 0.5f;
            lr1.color = Color.white;

            m_playbackTracker_Right.points.Add(lr1);
            m_playbackTracker_Right.Apply();
            m_playbackIndex_Right++;

            if (m_playbackIndex_Right >= m_graphData.m_trackerPointRightData.Count)
                m_finishRight = true;
        }

        processingRightTracker = false;
    }

    IEnumerator UpdateCentreTracker(float currentPlaybackTime)
    {
        yield return null;

        processingCentreTracker = true;

        if (m_playbackIndex_Centre == 0)
            m_playbackTracker_Centre.points.Clear();

        PerformanceRecorder.GraphData m_graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
        float trackerMaxWidth = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f);
        float trackerMaxHeight = (PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f);
        m_playbackIndex_Centre = Mathf.Clamp(m_playbackIndex_Centre, 0, m_graphData.m_trackerPointData.Count - 1);

        while (!m_finishCentre && currentPlaybackTime >= m_graphData.m_trackerPointData[m_playbackIndex_Centre].m_time)
        {
            Vector3 point1 = new Vector3(m_graphData.m_trackerPointData[m_playbackIndex_Centre].m_position.x * trackerMaxWidth, m_graphData.m_trackerPointData[m_playbackIndex_Centre].m_position.y * trackerMaxHeight, -5f);

            Line2DPoint lr1 = new Line2DPoint();
            lr1.pos = (point1);
            lr1.width = 0.5f;
            lr1.color = Color.white;

            m_playbackTracker_Centre.points.Add(lr1);
            m_playbackTracker_Centre.Apply();

            if (m_playbackIndex_Centre > 0)
            {
                if (spotlightPoolObj.gameObject.activeInHierarchy)
                {
                    Vector3 point2 = new Vector3((1920f * m_graphData.m_trackerPointData[m_playbackIndex_Centre].m_position.x) / 2f, (GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * m_graphData.m_trackerPointData[m_playbackIndex_Centre].m_position.y) / 2f, 0f);
                    Vector3 point1Normal = new Vector3((1920f * m_graphData.m_trackerPointData[m_playbackIndex_Centre - 1].m_position.x) / 2f, (GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * m_graphData.m_trackerPointData[m_playbackIndex_Centre - 1].m_position.y) / 2f, 0f);

                    for (int i = 1; i <= NUM_SPOTLIGHTS_PER_GAZE_LINE; i++)
                    {
                        Transform spotlightObj = GetSpotlightFromPool();
                        if (spotlightObj != null)
                        {
                            spotlightObj.localPosition = Vector3.Lerp(point1Normal, point2, i / (float)NUM_SPOTLIGHTS_PER_GAZE_LINE);
                            spotlightObj.gameObject.SetActive(true);
                            spotlightObj.name = "Spotlight";
                            spotlightObj.GetComponent<SpotlightDecay>().StartSpotlight();
                        }
                    }
                }
            }

            m_playbackIndex_Centre++;

            if (m_playbackIndex_Centre >= m_graphData.m_trackerPointData.Count)
                m_finishCentre = true;
        }

        processingCentreTracker = false;
    }

    public void QuitPlayback()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        if (GameSystem.IsWebGL())
            SceneManager.LoadScene("WebGLGraphPlayback");
        else
            SceneManager.LoadScene("EyeTrackingUserHome");
    }

    public Transform GetSpotlightFromPool()
    {
        Transform spotlightObj = null;

        foreach (Transform obj in spotlightPool)
        {
            if (!obj.gameObject.activeInHierarchy)
            {
                spotlightObj = obj;
                break;
            }
        }

        return spotlightObj;
    }

    public void ResetSpotlight(Transform spotlightToReset)
    {
        spotlightToReset.GetComponent<SpotlightDecay>().StopSpotlight();
        spotlightToReset.gameObject.SetActive(false);
        spotlightToReset.SetParent(spotlightPoolObj);
        spotlightToReset.localPosition = Vector3.zero;
        spotlightToReset.name = "Spotlight-Unused";
    }
}
