/*
 * Runs one eye-tracking assessment scene as a state machine. SetState records when each state
 * began and runs that state's entry actions once, and Update calls UpdateGameState every frame to
 * poll timers, fades and targets before moving on. Some states are left from elsewhere: the intro,
 * countdown and start-target coroutines call SetState when they finish, and EndTest only moves on
 * once the pupil-size upload succeeds. Each round's target data comes from TargetRecorder by round
 * index. Fixed targets are placed on a grid and removed after a show time or a stare, while smooth
 * pursuit uses one target that sweeps left and right along an arc or a line. Once the tracker
 * connection is lost, polling stops for good and only a quit popup is offered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;

public class Gameplay : MonoBehaviour
{
    /// <summary>
    /// Normal order: WaitToStart, Intro (only when intro text is set) or Countdown,
    /// PauseBeforePlay, StartTargetPause, Play, FinishWait, FinishFade, EndTest, EndTestWait,
    /// ResultsFade, then WaitToStart for the next round or Finish. Intro, Countdown,
    /// StartTargetPause and EndTest have no case in UpdateGameState, so a coroutine or a network
    /// callback must move them on.
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Value held between construction and the first SetState call in Start.
        /// </summary>
        None = -1,
        WaitToStart,
        Intro,
        Countdown,
        PauseBeforePlay,
        StartTargetPause,
        Play,
        FinishWait,
        FinishFade,
        EndTest,
        EndTestWait,
        ResultsFade,
        Finish
    }

    /// <summary>
    /// ARC moves the target's local y along a parabola from -heightOfCurve/2 at each end to
    /// +heightOfCurve/2 mid-sweep. HORIZONTAL_LINE keeps y at 0.
    /// </summary>
    public enum SmoothPursuitTargetPath
    {
        ARC,
        HORIZONTAL_LINE
    }

    /// <summary>
    /// Picks the round data in TargetRecorder.LoadData, chooses smooth pursuit or fixed-target
    /// play, and maps to the mode string sent in EndTest.
    /// </summary>
    [SerializeField]
    [Tooltip("Override mode in case we run outside of the main boostrap menu")]
    public ModeSetupTool.ModeType m_gameMode;

    /// <summary>
    /// Handed to GameSystem in Start, hidden on FinishWait and shown again in MoveOntoNextRound. In
    /// smooth pursuit, ShowSmoothPursuitTarget points this field at the spawned target, but the
    /// reference already given to GameSystem in Start is not changed here.
    /// </summary>
    [SerializeField]
    [Tooltip("Object used for onscreen cursor (no object = no visible cursor)")]
    private GameObject m_trackerObject;

    [Space(10)]
    [Header("Gameplay")]
    [SerializeField]
    [Tooltip("Total time for a session (in seconds) 0 = no play timer onscreen")]
    private float m_totalPlayTime = 60f;
    [SerializeField]
    [Tooltip("Pause time before entering the countdown")]
    private float m_startPauseTime = 0.5f;
    [SerializeField]
    [Tooltip("End of countdown pause time (before play")]
    private float m_endCountdownPauseTime = 1.5f;
    [SerializeField]
    [Tooltip("Amount of time to stare at object for before explosion")]
    private float m_stareTime = 0.5f;
    [SerializeField]
    [Tooltip("Frontend scene to load")]
    private string m_frontendScene = "";

    [SerializeField]
    [Tooltip("3,2,1 Go text")]
    private TextMeshProUGUI m_countdownText = null;
    [SerializeField]
    [Tooltip("Text used for the game time countdown")]
    private TextMeshProUGUI m_gameTimeText = null;
    /// <summary>
    /// Parent of every spawned target. GetTargetPosition returns local positions inside it.
    /// </summary>
    [SerializeField]
    [Tooltip("Canvas used to display sprites on")]
    private Canvas m_canvas = null;
    /// <summary>
    /// Source of each round's targets and grid. LoadData returning false in MoveOntoNextRound is
    /// what ends the whole run.
    /// </summary>
    [SerializeField]
    private TargetRecorder m_targetRecorder = null;
    /// <summary>
    /// When set, one instance is spawned at each target as it is removed.
    /// </summary>
    [SerializeField]
    private GameObject m_explosion = null;
    [SerializeField]
    private TextMeshProUGUI m_introText = null;
    [SerializeField]
    private TextMeshProUGUI m_completeText = null;

    /// <summary>
    /// Plays the intro, countdown and completion clips as one-shots. EndTestWait also waits for it
    /// to go quiet.
    /// </summary>
    [SerializeField]
    private AudioSource m_audioSource = null;
    /// <summary>
    /// Loops the auditory distraction clip during smooth pursuit. Stopped one frame late through
    /// StopLoopedAudioSource.
    /// </summary>
    [SerializeField]
    private AudioSource m_loopAudioSource = null;
    
    /// <summary>
    /// Indices 0 to 3 are played for "3", "2", "1" and "GO", so at least four clips are needed.
    /// </summary>
    [SerializeField]
    private AudioClip[] countdownClips = null;
    [SerializeField]
    private AudioClip introClip = null;
    [SerializeField]
    private AudioClip completeClip = null;

    /// <summary>
    /// Shown during StartTargetPause's wait and hidden on entering Play.
    /// </summary>
    [SerializeField]
    [Tooltip("The fake target used to ready the player before the real test starts")]
    private GameObject m_fakeStartTarget = null;
    /// <summary>
    /// Length of FinishWait. It only counts while m_includeResults is true.
    /// </summary>
    [SerializeField]
    private float m_finishPauseTime = 1f;
    /// <summary>
    /// Shortest time EndTestWait lasts. It can run longer while the completion clip is still
    /// playing.
    /// </summary>
    [SerializeField]
    private float m_completeTestTime = 3f;

    /// <summary>
    /// Time.time of the last SetState. Every timed state measures against it.
    /// </summary>
    float m_startStateTime;

    private GameState m_state = GameState.None;

    /// <summary>
    /// Index into m_currentGameplayData.m_targetData. Advanced in DestroyCurrentTarget and reset to
    /// 0 when the next round loads.
    /// </summary>
    private int m_currentTargetIndex = 0;
    /// <summary>
    /// Gaze time added up on the current target. Reset when a target is removed or a round loads.
    /// </summary>
    private float m_hitTimer = 0f;

    /// <summary>
    /// Round data, loaded in Start for round 0 and again in MoveOntoNextRound.
    /// </summary>
    private TargetRecorder.GameplayData m_currentGameplayData;

    /// <summary>
    /// Set while a target waits out its m_waitTime. The Play update skips all target logic while it
    /// is set.
    /// </summary>
    private bool m_targetPaused = false;
    /// <summary>
    /// When false, FinishWait never moves on, so the run stays in that state.
    /// </summary>
    private bool m_includeResults = true;

    /// <summary>
    /// The target on screen. It is null between removing one target and spawning the next.
    /// </summary>
    private GameObject m_targetObject;
    /// <summary>
    /// Game time when the current target became active. Show time is measured from here, so
    /// m_waitTime delays are not counted.
    /// </summary>
    private float m_targetOnScreenTime;
    private int m_currentRoundIndex = 0;

    /// <summary>
    /// Holds WaitToStart only. No other state reads it.
    /// </summary>
    private bool m_pauseCountdown = false;

    /// <summary>
    /// Set once when the tracker drops. Afterwards UpdateGameState and the Escape key are ignored,
    /// and nothing in this class clears it.
    /// </summary>
    private bool connectionLost = false;

    /// <summary>
    /// A failure callback posts again while the retry number it receives is at most 5. A retry
    /// number of 6 shows the server error popup instead.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// Fields for tuning smooth pursuit at run time. Update shows them only in debug builds.
    /// </summary>
    public TMP_InputField smoothPursuitTimeField;
    public SmoothPursuitTargetPath smoothPursuitTargetPathSetting = SmoothPursuitTargetPath.HORIZONTAL_LINE;
    public TMP_InputField smoothPursuitSpeedFactorField;
    public TMP_InputField smoothPursuitSpeedFactor2Field;
    /// <summary>
    /// Seconds after entering Play before the smooth pursuit target starts moving. The total trial
    /// time is this delay plus smoothPursuitTimer, because totalSmoothPursuitTimer only grows after
    /// it.
    /// </summary>
    private float smoothPursuitTestDelay = 3.0f;
    /// <summary>
    /// Defaults copied back into the working values and the input fields at each WaitToStart in
    /// debug builds.
    /// </summary>
    private float initialSmoothPursuitTimer = 45.0f;
    private float initialSmoothPursuitSpeedFactor = 1.0f;
    private float initialSmoothPursuitSpeedFactor2 = 7f;
    /// <summary>
    /// Seconds of movement before the smooth pursuit target is removed. It is read every frame, so
    /// an edit takes effect during a trial.
    /// </summary>
    private float smoothPursuitTimer = 45.0f;
    /// <summary>
    /// Speed factor at the start of the trial. smoothPursuitSpeedFactor2 is the factor it moves
    /// toward by the end, applied at each turnaround.
    /// </summary>
    private float smoothPursuitSpeedFactor = 1.0f;
    private float smoothPursuitSpeedFactor2 = 7f;
    /// <summary>
    /// Ends of the sweep, set in StartTargetAndWait only when GetWaitTimeBeforeRecord is above
    /// zero. Otherwise they keep their earlier values, which start as Vector3.zero.
    /// </summary>
    private Vector3 leftSidePositionOfSmoothPursuitTrail;
    private Vector3 rightSidePositionOfSmoothPursuitTrail;
    /// <summary>
    /// One sweep takes this many seconds divided by the current speed factor: factor 2 gives 2 s.
    /// </summary>
    private float initialTimeToDoArc = 4.0f; //Depending on the speed factor this will change (the higher the speed factor the shorter the time, vise versa)
    private float workingTimeToDoArc = 4.0f;
    /// <summary>
    /// With 800, the arc runs from y = -400 to y = +400 in canvas units.
    /// </summary>
    private float heightOfCurve = 800.0f; //Make sure this number is the same as the height of the target prefab on the UI canvas
    /// <summary>
    /// Time since Play began, compared with smoothPursuitTestDelay.
    /// </summary>
    private float smoothPursuitTestDelayTimer = 0.0f;
    /// <summary>
    /// Speed factor used for the current sweep, recomputed at each turnaround.
    /// </summary>
    private float workingSmoothPursuitSpeedFactor = 0.0f;
    /// <summary>
    /// Moving time added up after the delay, compared with smoothPursuitTimer.
    /// </summary>
    private float totalSmoothPursuitTimer = 0.0f;
    /// <summary>
    /// Seconds left in the current sweep. A negative value triggers a turnaround.
    /// </summary>
    private float workingSmoothPursuitTimer = 0.0f;
    /// <summary>
    /// Flipped at each turnaround.
    /// </summary>
    private bool goingRight = true; //Initial direction for target to go (right now relative to the canvas)

    /// <summary>
    /// Looped in auditory-distraction modes. Its name is stored in the graph data.
    /// </summary>
    public AudioClip auditoryDistraction;
    public VisualDistractionManager visualDistractionManager;

    /// <summary>
    /// Called from outside to hold or release WaitToStart.
    /// </summary>
    public void PauseCountdown(bool pause)
    {
        m_pauseCountdown = pause;
    }

    /// <summary>
    /// False leaves the run in FinishWait. See m_includeResults.
    /// </summary>
    public void IncludeResultsScreen(bool include)
    {
        m_includeResults = include;
    }

    public GameState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Time is recorded before the entry actions, so a coroutine or state started here measures
    /// from the moment of the switch.
    /// </summary>
    void SetState(GameState state)
    {
        m_state = state;
        m_startStateTime = Time.time;

        switch (m_state)
        {
            case GameState.WaitToStart:
                // Runs at the start of every round, because ResultsFade comes back here.
                Singleton<GameSystem>.Instance.ResetGameplayTimers();

                // ensure end test text is disabled
                if (m_completeText)
                {
                    m_completeText.enabled = false;
                }

                if (m_introText != null)
                {
                    m_introText.gameObject.SetActive(false);
                }

                // These two texts are used without a null check, so both must be assigned.
                m_gameTimeText.gameObject.SetActive(false);
                m_countdownText.gameObject.SetActive(false);

                // In debug builds this resets the tuning fields and values each round. An edit
                // made during one round is overwritten at the next WaitToStart.
                if (GameSystem.IsSmoothPursuitTest(m_gameMode))
                {
                    if (Debug.isDebugBuild)
                    {
                        smoothPursuitTimeField.text = initialSmoothPursuitTimer.ToString();
                        smoothPursuitSpeedFactorField.text = initialSmoothPursuitSpeedFactor.ToString();
                        smoothPursuitSpeedFactor2Field.text = initialSmoothPursuitSpeedFactor2.ToString();
                        smoothPursuitTimer = initialSmoothPursuitTimer;
                        smoothPursuitSpeedFactor = initialSmoothPursuitSpeedFactor;
                        smoothPursuitSpeedFactor2 = initialSmoothPursuitSpeedFactor2;
                    }
                }

                break;
            case GameState.Intro:
                // IntroProcess ends by moving to Countdown.
                StartCoroutine(IntroProcess());
                break;
            case GameState.Countdown:
                m_countdownText.gameObject.SetActive(true);
                // Cleared so no old text shows before the coroutine writes "3".
                m_countdownText.text = "";

                StartCoroutine(CountdownProcess());
                break;
            case GameState.PauseBeforePlay:
                m_countdownText.gameObject.SetActive(false);
                break;
            case GameState.StartTargetPause:
                // StartTargetAndWait ends by moving to Play.
                StartCoroutine(StartTargetAndWait());
                break;
            case GameState.Play:
                Singleton<GameSystem>.Instance.GameplayStartTime = Time.time;

                PerformanceRecorder performanceRecorder = PerformanceTracking.Instance.GetPerformanceRecorder();
                // The tracking type comes from the round data, so it can differ from round to
                // round.
                performanceRecorder.SetTrackingType(m_currentGameplayData.m_extraData.m_trackingType);
                performanceRecorder.StartRecordingGazeData();

                if (m_fakeStartTarget)
                {
                    m_fakeStartTarget.SetActive(false);
                }

                if (m_totalPlayTime > 0f)
                {
                    m_gameTimeText.gameObject.SetActive(true);
                    m_gameTimeText.text = "" + m_totalPlayTime;
                }

                //if not smooth pursuit then spawn target in normally
                if (!GameSystem.IsSmoothPursuitTest(m_gameMode))
                {
                    // m_currentTargetIndex is 0 here: it starts at 0 and MoveOntoNextRound resets
                    // it.
                    ShowTarget(m_currentTargetIndex);
                }
                else
                {
                    //Spawn in smooth pursuit target and attach it to the tracker object
                    //so we can track the spawned in objects position when we start recording the points onto the graph
                    ShowSmoothPursuitTarget();

                    // Resets the sweep state for a new trial. The first sweep always lasts
                    // initialTimeToDoArc, because the speed factor is first applied at the first
                    // turnaround.
                    workingSmoothPursuitSpeedFactor = smoothPursuitSpeedFactor;
                    workingSmoothPursuitTimer = initialTimeToDoArc;
                    workingTimeToDoArc = initialTimeToDoArc;
                    totalSmoothPursuitTimer = 0.0f;
                    smoothPursuitTestDelayTimer = 0.0f;
                    goingRight = true;
                }

                //playing auditory distraction loop when running smooth pursuit with auditory distractions
                if (GameSystem.IsSmoothPursuitTestWithAuditoryDistractions(m_gameMode) && m_loopAudioSource != null && auditoryDistraction != null)
                {
                    m_loopAudioSource.clip = auditoryDistraction;
                    m_loopAudioSource.Play();
                    PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
                    graphData.m_smoothPursuitAudioDistractionClip = auditoryDistraction.name;
                }

                //start up our visual distraction generator if running smooth pursuit with visual distractions
                if (GameSystem.IsSmoothPursuitTestWithVisualDistractions(m_gameMode) && visualDistractionManager != null)
                {
                    // The same literal is passed to the manager and stored in the graph data, so
                    // the two must change together.
                    visualDistractionManager.StartVisualDistractionGeneration("v1.02");

	                PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
	                graphData.m_visualDistractionsVersion = "v1.02";
                }
                break;
            case GameState.FinishWait:
                // The total time is read before the game clock is stopped and is copied into both
                // the graph data and the pupil data.
                PerformanceRecorder.GraphData gData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
                gData.m_totalTime = Singleton<GameSystem>.Instance.GetCurrentGameTime();
            	
				PerformanceRecorder.PupilSizeData pupilData = PerformanceTracking.Instance.GetPerformanceRecorder().GetPupilSizeData();
                pupilData.m_totalTime = gData.m_totalTime;



                Singleton<GameSystem>.Instance.StopGameTime();
                PerformanceTracking.Instance.GetPerformanceRecorder().StopRecordingGazeData();

                // Hidden until MoveOntoNextRound shows it again.
                if (m_trackerObject)
                {
                    m_trackerObject.gameObject.SetActive(false);
                }

                if (GameSystem.IsSmoothPursuitTest(m_gameMode))
                {

                    if (m_loopAudioSource != null && m_loopAudioSource.isPlaying)
                    {
                        // The loop audio is stopped one frame later, through a coroutine.
                        StartCoroutine(StopLoopedAudioSource());

                    }

                    if(visualDistractionManager != null)
                    {
                        visualDistractionManager.RemoveDistractions();
                    }
                }

                break;
            case GameState.FinishFade:
                // FinishFade moves on once the fade manager reports that the fade has ended.
                Singleton<FadeManager>.Instance.FadeOut(1f);
                break;
            case GameState.EndTest:

                // Modes not listed here send an empty string.
                string gameModeString = "";
                if (m_gameMode == ModeSetupTool.ModeType.Assessment_Center)
                {
                    gameModeString = "Center";
                }
                else if (m_gameMode == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit)
                {
                    gameModeString = "SmoothPursuit";
                }
                else if (m_gameMode == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory)
                {
                    gameModeString = "SmoothPursuitAuditory";
                }
                else if (m_gameMode == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual)
                {
                    gameModeString = "SmoothPursuitVisual";
                }
                else if (m_gameMode == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual)
                {
                    gameModeString = "SmoothPursuitAuditoryVisual";
                }

                // Combined, left-eye and right-eye graph assessment runs only in fixed-target
                // modes.
                if (!GameSystem.IsSmoothPursuitTest(m_gameMode))
                {
                    PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Combined);
                    PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Left);
                    PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Right);
                }

                // A new upper-case GUID for each assessment. It links the gaze data, the report
                // and the later pupil-size upload.
                GameSystem.CurrentAssessmentGUID = System.Guid.NewGuid().ToString().ToUpper();

                string jsonDataString = "";
                string fileDataString = "";
                PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeData(GameSystem.CurrentAssessmentGUID, -1, out jsonDataString, out fileDataString, gameModeString);

                string reportJsonString = "";
                string reportFileDataString = "";
                PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeDataReport(GameSystem.CurrentAssessmentGUID, m_gameMode, out reportJsonString, out reportFileDataString, gameModeString);

                // On success PostEyeTrackingAssessmentDataSuccess chains the pupil-size upload,
                // and on failure the retry handler runs. The login response field picks a 1 with
                // no task ID when it is null, and a 0 with the user's task ID otherwise.
                StartCoroutine(GameSystem.PostEyeTrackingAssessmentData(PostEyeTrackingAssessmentDataSuccess, PostEyeTrackingAssessmentDataFailed, new GameSystem.PostEyeTrackingAssessmentDataValues(GameSystem.CurrentAssessmentGUID, Singleton<GameSystem>.Instance.CurrentSessionGUID, (int)GameSystem.CurrentAssessmentType, GameSystem.CurrentMode.ToString(), jsonDataString, reportJsonString, fileDataString, reportFileDataString, Singleton<GameSystem>.Instance.UserID, Singleton<GameSystem>.Instance.UserName, Singleton<GameSystem>.Instance.UserDOB, Singleton<GameSystem>.Instance.UserEmail, Singleton<GameSystem>.Instance.MentorID, Singleton<GameSystem>.Instance.MentorName, Singleton<GameSystem>.Instance.MentorEmail, (GameSystem.loginResponseInfoZing == null ? 1 : 0), (GameSystem.loginResponseInfoZing != null ? Singleton<GameSystem>.Instance.UserTaskID : ""), "zing")));

                break;
            case GameState.ResultsFade:
                // ResultsFade waits for this fade before loading the next round.
                Singleton<FadeManager>.Instance.FadeOut(0.5f);
                break;

            case GameState.Finish:

                // Same exit as QuitAssessment: the static flag is set before the home scene loads.
                EyeTrackingUserHome.loadAssessmentSession = true;
                SceneManager.LoadScene("EyeTrackingUserHome");
                Cursor.visible = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the intro text and waits for the intro clip to end. It then starts a 0.5 s fade-out
    /// and waits about 2 s, hides the text and fades back in before Countdown.
    /// </summary>
    IEnumerator IntroProcess()
    {
        m_introText.gameObject.SetActive(true);
        m_audioSource.PlayOneShot(introClip);

        while (m_audioSource.isPlaying)
        {
            yield return null;
        }

        Singleton<FadeManager>.Instance.FadeOut(0.5f);
        float timer = 2f;
        while (timer > 0f)
        {
            // smoothDeltaTime is a smoothed frame time, so the wait is only about 2 s.
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        m_audioSource.Stop();
        m_introText.gameObject.SetActive(false);

        Singleton<FadeManager>.Instance.FadeIn(0.5f);
        SetState(GameState.Countdown);
    }

    /// <summary>
    /// Shows 3, 2 and 1 for about 1 s each and GO for about 0.5 s, roughly 3.5 s in all.
    /// PauseBeforePlay then adds m_endCountdownPauseTime before the target step.
    /// </summary>
    IEnumerator CountdownProcess()
    {
        m_countdownText.text = "" + 3;
        m_audioSource.PlayOneShot(countdownClips[0]);
        float timer = 1f;
        while (timer > 0)
        {
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        m_countdownText.text = "" + 2;
        m_audioSource.PlayOneShot(countdownClips[1]);
        timer = 1f;
        while (timer > 0)
        {
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        m_countdownText.text = "" + 1;
        m_audioSource.PlayOneShot(countdownClips[2]);
        timer = 1f;
        while (timer > 0)
        {
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        m_countdownText.text = "GO";
        m_audioSource.PlayOneShot(countdownClips[3]);
        timer = 0.5f;
        while (timer > 0)
        {
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        SetState(GameState.PauseBeforePlay);
    }

    /// <summary>
    /// Runs only after the gaze upload succeeds. It saves the pupil-size data and report under the
    /// same assessment GUID and posts them, with the same retry handling as the gaze upload.
    /// </summary>
    public void PostEyeTrackingAssessmentDataSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        string pupilSizeDataString = "";
        string fileDataString = "";
        PerformanceTracking.Instance.GetPerformanceRecorder().SavePupilSizeData(GameSystem.CurrentAssessmentGUID, out pupilSizeDataString, out fileDataString);

        string reportJsonString = "";
        string reportFileDataString = "";
        PerformanceTracking.Instance.GetPerformanceRecorder().SavePupilSizeDataReport(GameSystem.CurrentAssessmentGUID, out reportJsonString, out reportFileDataString);

        StartCoroutine(GameSystem.PostPupilSizeData(PostPupilSizeDataSuccess, PostPupilSizeDataFailed, new GameSystem.PostPupilSizeDataValues(GameSystem.CurrentAssessmentGUID, Singleton<GameSystem>.Instance.CurrentSessionGUID, (GameSystem.CurrentMode.ToString()), pupilSizeDataString, reportJsonString, fileDataString, reportFileDataString, Singleton<GameSystem>.Instance.UserID)));
    }

    /// <summary>
    /// Both uploads have now succeeded. The completion text and fade-in run first, then EndTestWait
    /// starts timing, so later rounds wait on the network.
    /// </summary>
    public void PostPupilSizeDataSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        EndTest();
        SetState(GameState.EndTestWait);
    }

    /// <summary>
    /// Called from the server error popup. It starts counting again at 0, so up to six more
    /// attempts are made.
    /// </summary>
    public void RetryPostEyeTrackingAssessmentData(GameSystem.PostEyeTrackingAssessmentDataValues values, System.Action success)
    {
        PostEyeTrackingAssessmentDataFailed(0, values, success);
    }

    /// <summary>
    /// Shows the error popup once the received number passes maxRetryNumber. Otherwise it posts
    /// again with the same values, the same success callback and the received number.
    /// </summary>
    public void PostEyeTrackingAssessmentDataFailed(int _retryNumber, GameSystem.PostEyeTrackingAssessmentDataValues values, System.Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();

            GameSystem.CreateServerErrorPopup(RetryPostEyeTrackingAssessmentData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.PostEyeTrackingAssessmentData(success, PostEyeTrackingAssessmentDataFailed, values, _retryNumber));
        }
    }

    /// <summary>
    /// Called from the server error popup for the pupil upload. It restarts the retry count at 0.
    /// </summary>
    public void RetryPostPupilSizeData(GameSystem.PostPupilSizeDataValues values, System.Action success)
    {
        PostPupilSizeDataFailed(0, values, success);
    }

    /// <summary>
    /// Same scheme as the gaze upload failure handler, for the pupil-size post.
    /// </summary>
    public void PostPupilSizeDataFailed(int _retryNumber, GameSystem.PostPupilSizeDataValues values, System.Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();

            GameSystem.CreateServerErrorPopup(RetryPostPupilSizeData, values, success);
        }
        else
        {
            StartCoroutine(GameSystem.PostPupilSizeData(success, PostPupilSizeDataFailed, values, _retryNumber));
        }
    }

    /// <summary>
    /// The order matters: round 0's data must load before WaitToStart, because later states read
    /// m_currentGameplayData.
    /// </summary>
    void Start()
    {

        Singleton<GameSystem>.Instance.TrackerObject = m_trackerObject;

        if (m_fakeStartTarget)
        {
            // make sure the start target is hidden to start with
            m_fakeStartTarget.SetActive(false);
        }
        // m_currentRoundIndex is 0 here.
        m_targetRecorder.LoadData(m_gameMode, m_currentRoundIndex, out m_currentGameplayData);

        Singleton<FadeManager>.Instance.FadeIn(0.5f);
        SetState(GameState.WaitToStart);

        // Debug builds keep the mouse cursor so the tuning fields can be used.
        if (!Debug.isDebugBuild)
        {
            //Turn off the mouse cursor when not in debug mode
            Cursor.visible = false;
        }
    }

    void Update()
    {

        // Escape is ignored once the connection is lost, leaving the popup's quit as the only way
        // out.
        if (Input.GetKeyDown(KeyCode.Escape) && !connectionLost)
        {
            QuitAssessment();
        }

        // connectionLost is set at once, so this block and its popup run only once.
        if (!Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting() && !connectionLost)
        {
            // Display device not conncected popup
            connectionLost = true;
            Cursor.visible = true;
            m_audioSource.Stop();
            StartCoroutine(StopLoopedAudioSource());
            GameSystem.CreateDeviceNotConnectedPopup(QuitAssessment);
        }

        // With the connection lost the state machine freezes where it is, including its timers.
        if (!connectionLost)
        {
            UpdateGameState();
        }

        // Done every frame so a window or aspect change is picked up. Both canvases use a
        // 1920-wide reference and the same height function as GetTargetPosition, so grid positions
        // fit the scaled canvas. The two objects are found by name and must exist with these
        // names.
        GameObject.Find("Gameplay Canvas").GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920));
        GameObject.Find("UI Canvas").GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1920, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920));

        // Keeps the tuning fields visible only in debug builds.
        if (GameSystem.IsSmoothPursuitTest(m_gameMode))
        {
            if (smoothPursuitTimeField != null)
            {
                smoothPursuitTimeField.gameObject.SetActive(Debug.isDebugBuild);
            }
            if (smoothPursuitSpeedFactorField != null)
            {
                smoothPursuitSpeedFactorField.gameObject.SetActive(Debug.isDebugBuild);
            }
            if (smoothPursuitSpeedFactor2Field != null)
            {
                smoothPursuitSpeedFactor2Field.gameObject.SetActive(Debug.isDebugBuild);
            }
        }
    }

    /// <summary>
    /// Leaves without saving or posting anything. It stops gaze recording if it is running, stops
    /// the loop audio and distractions, then loads the home scene.
    /// </summary>
    public void QuitAssessment()
    {
        PerformanceRecorder performanceRecorder = PerformanceTracking.Instance.GetPerformanceRecorder();
        if(performanceRecorder.IsTrackerRecordingGazeData())
        {
            performanceRecorder.StopRecordingGazeData();
        }

        if (m_loopAudioSource != null && m_loopAudioSource.isPlaying)
        {
            StartCoroutine(StopLoopedAudioSource());
        }

        if (visualDistractionManager != null)
        {
            visualDistractionManager.RemoveDistractions();
        }

        EyeTrackingUserHome.loadAssessmentSession = true;
        SceneManager.LoadScene("EyeTrackingUserHome");
        Cursor.visible = true;
    }

    /// <summary>
    /// Returns true when round data exists for the next index. The recorder is reset and the
    /// tracker object shown before that check, so this also happens on the last round.
    /// </summary>
    bool MoveOntoNextRound()
    {
        if (m_targetObject)
        {
            Destroy(m_targetObject);
            m_targetObject = null;
        }

        m_currentRoundIndex++;

        // reset the measurements
        PerformanceTracking.Instance.GetPerformanceRecorder().Reset();

        if (m_trackerObject)
        {
            m_trackerObject.gameObject.SetActive(true);
        }

        // On false the indices are left as they are, and ResultsFade moves to Finish.
        if (m_targetRecorder.LoadData(m_gameMode, m_currentRoundIndex, out m_currentGameplayData))
        {
            m_currentTargetIndex = 0;
            m_hitTimer = 0f;

            Singleton<FadeManager>.Instance.FadeIn(0.5f);

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Polls only the states that end on a timer, a fade or target logic.
    /// </summary>
    void UpdateGameState()
    {
        switch (m_state)
        {
            case GameState.WaitToStart:
                if (!m_pauseCountdown)
                {
                    if (Time.time > m_startStateTime + m_startPauseTime)
                    {
                        // Intro runs only when intro text is assigned. Otherwise the countdown
                        // starts at once.
                        if (m_introText != null)
                        {
                            SetState(GameState.Intro);
                        }
                        else
                        {
                            SetState(GameState.Countdown);
                        }
                    }
                }
                break;
            case GameState.PauseBeforePlay:
                if (Time.time > m_startStateTime + m_endCountdownPauseTime)
                {
                    SetState(GameState.StartTargetPause);
                }
                break;
            case GameState.Play:

                // Nothing runs while no target exists or while the current one is waiting out its
                // spawn delay.
                if (m_targetObject != null)
                {
                    if (!m_targetPaused)
                    {
                        if (!GameSystem.IsSmoothPursuitTest(m_gameMode))
                        {
                            //If object displayed long enough, destroy then move onto next target
                            if (!Mathf.Approximately(m_currentGameplayData.m_targetData[m_currentTargetIndex].m_showTime, 0f) &&
                                Singleton<GameSystem>.Instance.GetCurrentGameTime() > m_targetOnScreenTime + m_currentGameplayData.m_targetData[m_currentTargetIndex].m_showTime)
                            {
                                DestroyCurrentTarget();
                            }

                            // The ray starts 10000 units behind the tracker point along the
                            // camera's forward axis and reaches exactly that point. A target on
                            // the TargetObject layer anywhere along it counts as a hit.
                            if (m_currentGameplayData.m_extraData.m_enableFiring)
                            {
                                // raycast forward from the user and check if we are looking at the target
                                Ray ray = new Ray(Singleton<GameSystem>.Instance.GetCurrentController().GetTrackerPosition3D() - Camera.main.transform.forward * 10000f, Camera.main.transform.forward);
                                // Drawn only in the editor's scene view.
                                Debug.DrawRay(ray.origin, ray.direction * 10000f, Color.red);

                                if (Physics.Raycast(ray, 10000f, 1 << LayerMask.NameToLayer("TargetObject")))
                                {
                                    //If stared at for long enough, destroy then move onto next target
                                    m_hitTimer += Time.deltaTime;

                                    if (m_hitTimer > m_stareTime)
                                    {
                                        DestroyCurrentTarget();
                                    }
                                }
                            }
                        }
                        //For Smooth Pursuit destroy the target after the time is expired for this trial
                        else
                        {
                            // Moving time has run out. With one target entry in the round data,
                            // DestroyCurrentTarget then ends the round.
                            if(totalSmoothPursuitTimer > smoothPursuitTimer)
                            {
                                DestroyCurrentTarget();
                            }
                            else
                            {
                                //Have the delay happen before the target starts moving in smooth pursuit
                                smoothPursuitTestDelayTimer += Time.deltaTime;
                                if (smoothPursuitTestDelayTimer > smoothPursuitTestDelay)
                                {
                                    // Checked before the timer is lowered. The frame that takes it
                                    // below zero places the target with a progress just over 1,
                                    // which Vector3.Lerp clamps to the end point.
                                    if(workingSmoothPursuitTimer < 0.0f)
                                    {
                                        //Time to turn around, take into account we can "speed up" the target as it moves (the seconds variable changes)
                                        workingSmoothPursuitSpeedFactor = Mathf.Lerp(smoothPursuitSpeedFactor, smoothPursuitSpeedFactor2, totalSmoothPursuitTimer / smoothPursuitTimer);
                                        workingTimeToDoArc = initialTimeToDoArc / workingSmoothPursuitSpeedFactor; //Number of seconds goes down so the ball goes fast, up so the ball goes slow
                                        goingRight = !goingRight;
                                        workingSmoothPursuitTimer = workingTimeToDoArc;
                                    }

                                    totalSmoothPursuitTimer += Time.deltaTime;
                                    workingSmoothPursuitTimer -= Time.deltaTime;

                                    // Share of the sweep elapsed, from 0 at the start to 1 at the
                                    // end.
                                    float smoothPursuitDot = (workingTimeToDoArc - workingSmoothPursuitTimer) / workingTimeToDoArc;
                                    // The parabola 1 − (2e/T − 1)², with e the elapsed time and T
                                    // the sweep time. It is 0 at both ends and 1 mid-sweep. With T
                                    // = 4 and e = 1: (0.5 − 1)² = 0.25, so yStep = 0.75.
                                    float yStep = (1.0f - Mathf.Pow((1.0f / (workingTimeToDoArc / 2f)) * (workingTimeToDoArc - workingSmoothPursuitTimer) - 1f, 2f));
                                    if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.ARC)
                                    {
                                        if (goingRight)
                                        {
                                            m_targetObject.transform.localPosition = Vector3.Lerp(leftSidePositionOfSmoothPursuitTrail, rightSidePositionOfSmoothPursuitTrail, smoothPursuitDot);
                                        }
                                        else
                                        {
                                            m_targetObject.transform.localPosition = Vector3.Lerp(rightSidePositionOfSmoothPursuitTrail, leftSidePositionOfSmoothPursuitTrail, smoothPursuitDot);
                                            // Uses the remaining time instead of the elapsed time.
                                            // Because the parabola is symmetric around mid-sweep,
                                            // this gives the same height as the line above.
                                            yStep = (1.0f - Mathf.Pow((1.0f / (workingTimeToDoArc / 2f)) * (workingTimeToDoArc - (workingTimeToDoArc - workingSmoothPursuitTimer)) - 1f, 2f));
                                        }

                                        // Maps 0..1 to -400..+400 for an 800-unit curve: yStep
                                        // 0.75 gives y = 200.
                                        float yCoord = yStep * heightOfCurve - (heightOfCurve / 2.0f);

                                        m_targetObject.transform.localPosition = new Vector3(m_targetObject.transform.localPosition.x, yCoord, m_targetObject.transform.localPosition.z);
                                    }
                                    else if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.HORIZONTAL_LINE)
                                    {
                                        if (goingRight)
                                        {
                                            m_targetObject.transform.localPosition = Vector3.Lerp(leftSidePositionOfSmoothPursuitTrail, rightSidePositionOfSmoothPursuitTrail, smoothPursuitDot);
                                        }
                                        else
                                        {
                                            m_targetObject.transform.localPosition = Vector3.Lerp(rightSidePositionOfSmoothPursuitTrail, leftSidePositionOfSmoothPursuitTrail, smoothPursuitDot);
                                        }

                                        //Horizontal line instead of an curve
                                        m_targetObject.transform.localPosition = new Vector3(m_targetObject.transform.localPosition.x, 0.0f, m_targetObject.transform.localPosition.z);
                                    }
                                }

                                // One target point each frame until the trial ends, including
                                // during the start delay, taken from the world position.
                                PerformanceTracking.Instance.GetPerformanceRecorder().AddTargetPoint(m_targetObject.transform.position, Singleton<GameSystem>.Instance.GetCurrentGameTime());
                            }
                        }
                    }
                }
                break;
            case GameState.FinishWait:
                if (m_includeResults)
                {
                    // Only m_includeResults lets the run move on from here.
                    if (Time.time > m_startStateTime + m_finishPauseTime)
                    {
                        SetState(GameState.FinishFade);
                    }
                }
                break;
            case GameState.FinishFade:
                // EndTest starts only once the fade-out has finished.
                if (!Singleton<FadeManager>.Instance.IsFading())
                {
                    SetState(GameState.EndTest);
                }
                break;
            case GameState.EndTestWait:
                // Needs both the minimum time and a silent audio source, so a completion clip
                // longer than m_completeTestTime extends the wait.
                if (Time.time > m_startStateTime + m_completeTestTime)
                {
                    if(!m_audioSource || !m_audioSource.isPlaying)
                    {
                        SetState(GameState.ResultsFade);
                    }
                }
                break;
            case GameState.ResultsFade:
                if (!Singleton<FadeManager>.Instance.IsFading())
                {
                    // Either the next round loads and starts at WaitToStart, or the run ends.
                    if (MoveOntoNextRound())
                    {
                        SetState(GameState.WaitToStart);
                    }
                    else
                    {
                        SetState(GameState.Finish);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Removes the current target and moves on, either to the next target or to FinishWait once the
    /// index reaches the number of targets. Only called during Play.
    /// </summary>
    void DestroyCurrentTarget()
    {
        m_hitTimer = 0f;

        if (m_explosion)
        {
            GameObject explosion = GameObject.Instantiate(m_explosion);
            explosion.transform.SetParent(this.transform);
            // Placed 20 units from the target toward the camera so it is drawn in front.
            explosion.transform.position = m_targetObject.transform.position - Camera.main.transform.forward * 20f;
        }

        Destroy(m_targetObject);
        m_targetObject = null;

        m_currentTargetIndex++;
        // Equality works because the index grows by one for each target. With 5 targets, removing
        // index 4 makes it 5 and ends the round.
        if (m_currentTargetIndex == m_currentGameplayData.m_targetData.Length)
        {
            SetState(GameState.FinishWait);
        }
        else
        {
            ShowTarget(m_currentTargetIndex);
        }
    }

    /// <summary>
    /// The completion clip plays only when the completion text is also assigned.
    /// </summary>
    void EndTest()
    {
        if (m_completeText)
        {
            m_completeText.enabled = true;

            if (m_audioSource)
            {
                m_audioSource.PlayOneShot(completeClip);
            }
        }

        Singleton<FadeManager>.Instance.FadeIn(0.5f);
    }

    /// <summary>
    /// SetParent keeps the world position by default, so local position, rotation and scale are all
    /// set afterwards to put the target exactly at its grid cell.
    /// </summary>
    void ShowTarget(int targetIndex)
    {
        m_targetObject = GameObject.Instantiate(m_currentGameplayData.m_targetData[targetIndex].m_prefab);
        m_targetObject.transform.SetParent(m_canvas.transform);

        Vector3 targetPos = GetTargetPosition(m_currentGameplayData.m_targetData[targetIndex].m_xCoord, m_currentGameplayData.m_targetData[targetIndex].m_yCoord);
        m_targetObject.transform.localPosition = targetPos;
        m_targetObject.transform.localRotation = Quaternion.identity;
        m_targetObject.transform.localScale = Vector3.one;
        // A delayed target spawns hidden and paused. PauseTargetSpawn starts it after m_waitTime,
        // and its show time counts from that point.
        if(m_currentGameplayData.m_targetData[targetIndex].m_waitTime > 0.0f)
        {
            //Don't start the target until the delay on this step is over
            m_targetPaused = true;
            m_targetObject.SetActive(false);
            StartCoroutine(PauseTargetSpawn(targetIndex));
        }
        else
        {
            StartTarget();
        }
    }

    /// <summary>
    /// Uses only the first target entry. Its grid x sets the start point, and y is forced to the
    /// bottom of the arc (-400) or to 0 for the line, matching the sweep's first frame.
    /// </summary>
    void ShowSmoothPursuitTarget()
    {
        m_targetObject = GameObject.Instantiate(m_currentGameplayData.m_targetData[0].m_prefab);
        m_targetObject.transform.SetParent(m_canvas.transform);
        Vector3 targetPos = GetTargetPosition(m_currentGameplayData.m_targetData[0].m_xCoord, m_currentGameplayData.m_targetData[0].m_yCoord);
        m_targetObject.transform.localPosition = targetPos;
        if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.ARC)
        {
            m_targetObject.transform.localPosition = new Vector3(m_targetObject.transform.localPosition.x, -(heightOfCurve / 2f), m_targetObject.transform.localPosition.z);
        }
        else if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.HORIZONTAL_LINE)
        {
            m_targetObject.transform.localPosition = new Vector3(m_targetObject.transform.localPosition.x, 0.0f, m_targetObject.transform.localPosition.z);
        }
        m_targetObject.transform.localRotation = Quaternion.identity;
        m_targetObject.transform.localScale = Vector3.one;

        // From here the tracker object field is the moving target, so FinishWait hides the target
        // and MoveOntoNextRound shows it.
        m_trackerObject = m_targetObject;

        if (m_currentGameplayData.m_targetData[0].m_waitTime > 0.0f)
        {
            //Don't start the target until the delay on this step is over
            m_targetPaused = true;
            m_targetObject.SetActive(false);
            StartCoroutine(PauseTargetSpawn(0));
        }
        else
        {
            StartTarget();
        }
    }

    /// <summary>
    /// Activates the target and records both the on-screen time and a first target point at the
    /// same game time.
    /// </summary>
    void StartTarget()
    {

        m_targetPaused = false;
        m_targetObject.SetActive(true);
        m_targetOnScreenTime = Singleton<GameSystem>.Instance.GetCurrentGameTime();

        PerformanceTracking.Instance.GetPerformanceRecorder().AddTargetPoint(m_targetObject.transform.position, Singleton<GameSystem>.Instance.GetCurrentGameTime());
    }

    /// <summary>
    /// When the recorder sets a wait, the fake target is shown at the start point and the sweep
    /// ends are computed before waiting. Play starts either way.
    /// </summary>
    IEnumerator StartTargetAndWait()
    {
        if (m_targetRecorder.GetWaitTimeBeforeRecord() > 0.0f)
        {

            //Display the gray circle when running smooth pursuit
            if (GameSystem.IsSmoothPursuitTest(m_gameMode))
            {
                // Grid cell (0, 0), then y is forced to the path's start height, so the fake
                // target sits where the real one will first appear.
                m_fakeStartTarget.transform.localPosition = GetTargetPosition(0, 0);
                if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.ARC)
                {
                    m_fakeStartTarget.transform.localPosition = new Vector3(m_fakeStartTarget.transform.localPosition.x, -(heightOfCurve / 2f), m_fakeStartTarget.transform.localPosition.z);
                }
                else if (smoothPursuitTargetPathSetting == SmoothPursuitTargetPath.HORIZONTAL_LINE)
                {
                    m_fakeStartTarget.transform.localPosition = new Vector3(m_fakeStartTarget.transform.localPosition.x, 0.0f, m_fakeStartTarget.transform.localPosition.z);
                }
            }
            m_fakeStartTarget.SetActive(true);

            if (GameSystem.IsSmoothPursuitTest(m_gameMode))
            {
                //Calculate the left and right side of the trail of the dot used in smooth pursuit (Works for the start)
                leftSidePositionOfSmoothPursuitTrail = GetTargetPosition(0, 0); //0, y coordinate location of dot trail in grid form
                // Both ends are cell centres: column 0 and the last column, m_xGridSize − 1, both
                // at row 0.
                rightSidePositionOfSmoothPursuitTrail = GetTargetPosition(m_currentGameplayData.m_coordinateData.m_xGridSize - 1, 0);
            }
            yield return new WaitForSeconds(m_targetRecorder.GetWaitTimeBeforeRecord());
        }

        SetState(GameState.Play);
    }

    /// <summary>
    /// Runs StartTarget once the target's own m_waitTime has passed.
    /// </summary>
    IEnumerator PauseTargetSpawn(int index)
    {
        yield return new WaitForSeconds(m_currentGameplayData.m_targetData[index].m_waitTime);

        StartTarget();
    }

    /// <summary>
    /// Splits a 1920-wide area, scaled by m_xScale and m_yScale and centred on 0, into grid cells
    /// and returns the centre of the cell plus the offsets. With xScale 0.8 and xGridSize 5, the
    /// width is 1536 and cells are 307.2 wide. Column 0 sits at -614.4 and column 4 at +614.4,
    /// before m_xOffset.
    /// </summary>
    Vector3 GetTargetPosition(int xCoord, int yCoord)
    {
        // calculate x and y position given grid and scale
        // start with how much screen space is being used
        float xSize = 1920f * m_currentGameplayData.m_coordinateData.m_xScale;
        float xSide = -(xSize * 0.5f);

        float ySize = GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * m_currentGameplayData.m_coordinateData.m_yScale;
        float ySide = -(ySize * 0.5f);

        float xLength = xSize / m_currentGameplayData.m_coordinateData.m_xGridSize;
        float yLength = ySize / m_currentGameplayData.m_coordinateData.m_yGridSize;

        float xPos = xSide + (xCoord * xLength) + m_currentGameplayData.m_coordinateData.m_xOffset + (xLength * 0.5f);
        float yPos = ySide + (yCoord * yLength) + m_currentGameplayData.m_coordinateData.m_yOffset + (yLength * 0.5f);

        return new Vector3(xPos, yPos, 0);
    }

    /// <summary>
    /// Waits one frame, then stops the loop source if it still exists.
    /// </summary>
    IEnumerator StopLoopedAudioSource()
    {
        yield return null;

        if (m_loopAudioSource != null)
        {
            m_loopAudioSource.Stop();
        }
    }

    /// <summary>
    /// Keeps the old value and writes it back into the field when the text does not parse as a
    /// float, using the current culture.
    /// </summary>
    public void SmoothPursuitTimeFieldChange()
    {
        float currentValue = smoothPursuitTimer;
        float x = 0;
        if (float.TryParse(smoothPursuitTimeField.text, out x))
        {
            smoothPursuitTimer = x;
        }
        else
        {
            smoothPursuitTimeField.text = currentValue.ToString();
        }
    }

    /// <summary>
    /// 1 edits the starting speed factor and 2 the ending one. Any other number does nothing. Both
    /// are read at each turnaround, so an edit applies from the next sweep.
    /// </summary>
    public void SmoothPursuitSpeedFactorFieldChange(int speedFactorNumber)
    {
        float x = 0;
        float currentValue = 0;
        if (speedFactorNumber == 1)
        {
            currentValue = smoothPursuitSpeedFactor;
            if (float.TryParse(smoothPursuitSpeedFactorField.text, out x))
            {
                smoothPursuitSpeedFactor = x;
            }
            else
            {
                smoothPursuitSpeedFactorField.text = currentValue.ToString();
            }
        }
        else if (speedFactorNumber == 2)
        {
            currentValue = smoothPursuitSpeedFactor2;
            if (float.TryParse(smoothPursuitSpeedFactor2Field.text, out x))
            {
                smoothPursuitSpeedFactor2 = x;
            }
            else
            {
                smoothPursuitSpeedFactor2Field.text = currentValue.ToString();
            }
        }
    }
}
