/*
 * Replays a recorded gaze session as four streams against one shared playback clock: the centre,
 * left and right gaze tracks and the stimulus target. Each frame, Update advances the clock by
 * deltaTime times the speed and moves the timeline indicator. It then starts one coroutine for
 * each stream that has not finished. Each coroutine consumes every sample whose timestamp is at or
 * before the clock, extending a Line2D track or moving the target; the centre stream also lays
 * trails of spotlights taken from a pool of 300. Once all four streams finish, StopPlayback stops
 * the distraction audio and visuals and destroys the target, and Restart rewinds everything and
 * calls StartPlayback again.
 */
using System.Collections;
using System.Collections.Generic;
using Line2D;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GazeStimulusPlayback : MonoBehaviour
{
    public Canvas gameplayCanvas;
    public Canvas uiCanvas;

    /// <summary>
    /// One line renderer per gaze stream; UpdatePlaybackControls shows or hides each from
    /// gazeToggles 0, 1 and 2 every frame.
    /// </summary>
    [SerializeField]
    private Line2DRenderer m_playbackTracker_Centre = null;
    [SerializeField]
    private Line2DRenderer m_playbackTracker_Left = null;
    [SerializeField]
    private Line2DRenderer m_playbackTracker_Right = null;

    [SerializeField]
    private TextMeshProUGUI m_currentSpeedText = null;

    // Used to generate a playback indicator
    [System.Serializable]
    class PlaybackData
    {
        public Image m_playbackIndicator = null;
        /// <summary>
        /// x is the indicator's local x at time zero and y its local x at the end;
        /// SetPlaybackIndicator interpolates between them.
        /// </summary>
        public Vector2 m_xPosMinMax = Vector2.zero;
    }

    [SerializeField]
    private PlaybackData m_playbackData;

    [SerializeField]
    private AudioSource m_audioSource;
    [SerializeField]
    private AudioSource m_loopedAudioSource;

    [SerializeField]
    private VisualDistractionManager m_visualDistractionManager;

    [SerializeField]
    private GameObject m_playbackUIRoot = null;

    [SerializeField]
    private Image togglePauseButtonImage = null;
    /// <summary>
    /// Needs at least two entries: index 0 is shown while playing and index 1 while paused.
    /// </summary>
    [SerializeField]
    private Sprite[] pauseButtonSprites = null;
    [SerializeField]
    private Transform playbackBackButton = null;
    /// <summary>
    /// Indices 0, 1 and 2 drive the centre, left and right lines, and index 3 drives spotlight
    /// visibility, so the array needs at least four toggles.
    /// </summary>
    [SerializeField]
    private Toggle[] gazeToggles = null;

    /// <summary>
    /// Created by ShowStimulusTarget on every StartPlayback and destroyed by StopPlayback, so a
    /// restart always gets a fresh instance.
    /// </summary>
    private GameObject m_stimulusTargetObject;

    public Transform stimulusTargetPrefab;

    /// <summary>
    /// Next unread sample per stream. These persist across frames so each coroutine resumes where
    /// the previous pass stopped, and only Restart sets them back to 0.
    /// </summary>
    private int m_playbackIndex_Left = 0;
    private int m_playbackIndex_Right = 0;
    private int m_playbackIndex_Centre = 0;
    private int m_playbackIndex_Stimulus = 0;

    /// <summary>
    /// Minimum distance a new gaze sample must be from the last placed line point before it is
    /// added. StartPlayback switches it between the two constants below depending on the test type.
    /// </summary>
    private float currentMinimumDistanceTrackerLinePointThreshold = MINIMUM_DISTANCE_TRACKER_LINE_POINT_THRESHOLD;
    private const float MINIMUM_DISTANCE_TRACKER_LINE_POINT_THRESHOLD = 0.8f;
    private const float MINIMUM_DISTANCE_TRACKER_LINE_POINT_SMOOTH_PURSUIT_THRESHOLD = 4.0f;

    /// <summary>
    /// Vector3.zero stands for "no point placed yet", so the first sample of each stream is always
    /// drawn.
    /// </summary>
    private Vector3 previousLeftTrackerLinePointPlaced = Vector3.zero;
    private Vector3 previousRightTrackerLinePointPlaced = Vector3.zero;
    private Vector3 previousCentreTrackerLinePointPlaced = Vector3.zero;

    /// <summary>
    /// Minimum distance between successive spotlight segment ends, switched by StartPlayback in the
    /// same way as the line threshold.
    /// </summary>
    private float currentMinimumDistanceSpotlightThreshold = MINIMUM_DISTANCE_SPOTLIGHT_THRESHOLD;
    private const float MINIMUM_DISTANCE_SPOTLIGHT_THRESHOLD = 4.0f;
    private const float MINIMUM_DISTANCE_SPOTLIGHT_SMOOTH_PURSUIT_THRESHOLD = 20.0f;

    private Vector3 previousSpotlightEndPlaced = Vector3.zero;

    /// <summary>
    /// Multiplies deltaTime when advancing the clock. ChangeSpeed only steps when this exactly
    /// equals one of the k_speedData speeds.
    /// </summary>
    private float playbackSpeed = 1.0f;

    private float currentPlaybackTime = 0.0f;
    private bool playbackRunning = false;
    private bool playbackPaused = false;

    /// <summary>
    /// Each flag is set once its stream's index passes its last sample; playback stops when all
    /// four are set.
    /// </summary>
    private bool m_finishCentre = false;
    private bool m_finishLeft = false;
    private bool m_finishRight = false;
    private bool m_finishTarget = false;

    /// <summary>
    /// Update starts a new coroutine for a stream only while that stream's flag is false.
    /// </summary>
    private bool processingLeftTracker = false;
    private bool processingRightTracker = false;
    private bool processingCentreTracker = false;
    private bool processingStimulusTracker = false;

    /// <summary>
    /// Ordered from slowest to fastest; ChangeSpeed moves one entry at a time, and the last entry
    /// matches the initial speed of 1.0.
    /// </summary>
    private PlaybackSpeedData[] k_speedData = { new PlaybackSpeedData(0.15f, "15%"),
                                                new PlaybackSpeedData(0.25f, "25%"),
                                                new PlaybackSpeedData(0.5f, "50%"),
                                                new PlaybackSpeedData(1.0f, "100%")};

    private List<Transform> spotlightPool;
    public Transform spotlightPoolObj;
    /// <summary>
    /// Handed to every pooled spotlight's SpotlightDecay in Start.
    /// </summary>
    private const float SPOTLIGHT_DECAY_TIME = 0.4f;

    /// <summary>
    /// Spotlights spread along each accepted centre-gaze segment.
    /// </summary>
    private const int NUM_SPOTLIGHTS_PER_GAZE_LINE = 5;

    private struct PlaybackSpeedData
    {
        public float m_speed;
        public string m_text;

        public PlaybackSpeedData(float speed, string text)
        {
            this.m_speed = speed;
            this.m_text = text;
        }
    }

    /// <summary>
    /// Order matters here: the recorder is loaded and the spotlight pool is built before
    /// StartPlayback reads the graph data and the centre coroutine draws from the pool.
    /// </summary>
    void Start()
    {
        // Turn off the performance display as we are on the set results page
        PerformanceTracking.Instance.GetPerformanceDisplay().TurnOff();
        Singleton<GameSystem>.Instance.TrackerObject = null;

        // Fade into the menu
        Singleton<FadeManager>.Instance.FadeIn(0.5f);

        // Hidden only until the next Update, where UpdatePlaybackControls sets each line from its
        // toggle.
        m_playbackTracker_Left.gameObject.SetActive(false);
        m_playbackTracker_Right.gameObject.SetActive(false);

        m_finishCentre = false;
        m_finishLeft = false;
        m_finishRight = false;

        // Turn tracker update off
        Singleton<GameSystem>.Instance.GetCurrentController().SetTrackerUpdate(false);

        // Shows the label of the last speed entry, "100%", to match the starting playbackSpeed of
        // 1.0.
        m_currentSpeedText.text = k_speedData[k_speedData.Length - 1].m_text;

        PerformanceTracking.Instance.GetPerformanceRecorder().Load(null, null);

        // Clear the points
        m_playbackTracker_Centre.points.Clear();
        m_playbackTracker_Left.points.Clear();
        m_playbackTracker_Right.points.Clear();

        spotlightPool = new List<Transform>();
        Transform spotlightPrefab = Resources.Load<Transform>("Spotlight");
        // The pool is fixed at 300. When all of them are active, GetSpotlightFromPool returns null
        // and the extra spotlights are skipped.
        for (int i = 0; i < 300; ++i)
        {
            Transform newSpotlight = Instantiate(spotlightPrefab);
            newSpotlight.SetParent(spotlightPoolObj);
            newSpotlight.name = "Spotlight-Unused";
            newSpotlight.localPosition = Vector3.zero;
            newSpotlight.localScale = Vector3.one;
            newSpotlight.gameObject.SetActive(false);
            newSpotlight.GetComponent<SpotlightDecay>().Setup(this, SPOTLIGHT_DECAY_TIME);
            spotlightPool.Add(newSpotlight);
        }

        // Start playback
        StartPlayback();
    }

    /// <summary>
    /// Indices and finish flags are not reset here; they start at their defaults on the first run,
    /// and Restart clears them before calling this.
    /// </summary>
    private void StartPlayback()
    {
        // Clear the points
        m_playbackTracker_Centre.points.Clear();
        m_playbackTracker_Left.points.Clear();
        m_playbackTracker_Right.points.Clear();

        ShowStimulusTarget();

        // Set the playback time to be 0
        this.currentPlaybackTime = 0;
        // Zeroing these makes the first sample of each stream pass the distance filters.
        previousLeftTrackerLinePointPlaced = Vector3.zero;
        previousRightTrackerLinePointPlaced = Vector3.zero;
        previousCentreTrackerLinePointPlaced = Vector3.zero;
        previousSpotlightEndPlaced = Vector3.zero;

        PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
        // Smooth pursuit tests use sparser thresholds: for example, a new centre line point must
        // be 4.0 units from the last one instead of 0.8.
        if (GameSystem.IsSmoothPursuitTest(ModeSetupTool.GetModeType(graphData.m_assessmentMode)))
        {
            currentMinimumDistanceTrackerLinePointThreshold = MINIMUM_DISTANCE_TRACKER_LINE_POINT_SMOOTH_PURSUIT_THRESHOLD;
            currentMinimumDistanceSpotlightThreshold = MINIMUM_DISTANCE_SPOTLIGHT_SMOOTH_PURSUIT_THRESHOLD;

            if(m_loopedAudioSource != null && !string.IsNullOrEmpty(graphData.m_smoothPursuitAudioDistractionClip))
            {
                // The clip is loaded by name from Resources/Audio and loops on its own source
                // until StopPlayback or a pause.
                m_loopedAudioSource.clip = Resources.Load<AudioClip>("Audio/" + graphData.m_smoothPursuitAudioDistractionClip);
                m_loopedAudioSource.Play();
            }

            if(m_visualDistractionManager != null && !string.IsNullOrEmpty(graphData.m_visualDistractionsVersion))
            {
                m_visualDistractionManager.StartVisualDistractionGeneration(graphData.m_visualDistractionsVersion, this);
            }
        }
        else
        {
            currentMinimumDistanceTrackerLinePointThreshold = MINIMUM_DISTANCE_TRACKER_LINE_POINT_THRESHOLD;
            currentMinimumDistanceSpotlightThreshold = MINIMUM_DISTANCE_SPOTLIGHT_THRESHOLD;
        }

        // Update advances the clock only while this is true.
        playbackRunning = true;
    }

    /// <summary>
    /// Lines and spotlights are left in place, so the finished trace stays visible after playback
    /// ends.
    /// </summary>
    private void StopPlayback()
    {
        playbackRunning = false;

		// If the loop audio source contains any audio, stop it
        if(m_loopedAudioSource != null && m_loopedAudioSource.clip != null && m_loopedAudioSource.isPlaying)
        {
            m_loopedAudioSource.Stop();
        }

        if(m_visualDistractionManager != null && m_visualDistractionManager.HasStarted())
        {
            m_visualDistractionManager.RemoveDistractions();
        }

        if(m_stimulusTargetObject != null)
        {
            Destroy(m_stimulusTargetObject);
        }
    }

    /// <summary>
    /// Runs every frame, even when playback is stopped, so the toggles and pause sprite always
    /// reflect the current state.
    /// </summary>
    void Update()
    {
        if(GameSystem.IsWebGL() && !GameSystem.IsUnityEditor())
        {
            playbackBackButton.gameObject.SetActive(false);
        }

        UpdatePlaybackControls();

        togglePauseButtonImage.sprite = playbackPaused ? pauseButtonSprites[1] : pauseButtonSprites[0];

        if (playbackRunning && !playbackPaused)
        {
            PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

            // Increment by the delta time
            currentPlaybackTime += Time.deltaTime * playbackSpeed;

            // Keeps the clock within 0 to m_totalTime, so the indicator stops at the end of the
            // bar.
            currentPlaybackTime = Mathf.Clamp(currentPlaybackTime, 0, graphData.m_totalTime);

            // Set the playback indicator
            SetPlaybackIndicator(currentPlaybackTime, graphData.m_totalTime);

            // Each coroutine receives the clock value at the moment it is started, not the value
            // after its one-frame wait.
            if(!m_finishTarget && !this.processingStimulusTracker)
            {
                StartCoroutine(UpdateStimulusTracker(this.currentPlaybackTime));
            }

            if(!m_finishCentre && !this.processingCentreTracker)
            {
                StartCoroutine(UpdateCentreTracker(this.currentPlaybackTime));
            }

            if(!m_finishLeft && !this.processingLeftTracker)
            {
                StartCoroutine(UpdateLeftTracker(this.currentPlaybackTime));
            }

            if(!m_finishRight && !this.processingRightTracker)
            {
                StartCoroutine(UpdateRightTracker(this.currentPlaybackTime));
            }

            // All four streams must be finished; a stream that is still behind keeps playback
            // running.
            if (m_finishLeft && m_finishRight && m_finishCentre && m_finishTarget)
            {
                StopPlayback();
            }
        }
    }

    /// <summary>
    /// Places the target at the centre of the UI canvas; SetAsLastSibling makes it draw above its
    /// sibling UI elements.
    /// </summary>
    private void ShowStimulusTarget()
	{
        m_stimulusTargetObject = Instantiate(this.stimulusTargetPrefab).gameObject;
        m_stimulusTargetObject.transform.SetParent(this.uiCanvas.transform);
        m_stimulusTargetObject.transform.localPosition = Vector3.zero;
        m_stimulusTargetObject.transform.localRotation = Quaternion.identity;
        m_stimulusTargetObject.transform.localScale = Vector3.one;
        m_stimulusTargetObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Freezing the clock is enough to stop the streams, because Update skips the advance and the
    /// coroutines while paused. The looped audio is paused only when a clip is assigned.
    /// </summary>
    public void TogglePause()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        playbackPaused = !playbackPaused;

        if (m_loopedAudioSource != null && m_loopedAudioSource.clip != null)
        {
            if (playbackPaused)
            {
                m_loopedAudioSource.Pause();
            }
            else
            {
                m_loopedAudioSource.UnPause();
            }
        }

        if(m_visualDistractionManager != null)
        {
            m_visualDistractionManager.SetPauseActiveVisualDistractionsAnimation(playbackPaused);
        }
    }

    public bool IsPlaybackPaused()
    {
        return playbackPaused;
    }

    public float GetPlaybackSpeed()
    {
        return playbackSpeed;
    }

    /// <summary>
    /// Unpauses first so the audio and distraction animations are running before StopPlayback tears
    /// them down. StartPlayback then rebuilds the target and audio.
    /// </summary>
    public void Restart()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        if (playbackPaused)
        {
            TogglePause();
        }

        // Clear the points
        m_playbackTracker_Centre.points.Clear();
        m_playbackTracker_Left.points.Clear();
        m_playbackTracker_Right.points.Clear();

        m_playbackIndex_Left = 0;
        m_playbackIndex_Right = 0;
        m_playbackIndex_Centre = 0;
        m_playbackIndex_Stimulus = 0;

        processingLeftTracker = false;
        processingRightTracker = false;
        processingCentreTracker = false;
        processingStimulusTracker = false;

        m_finishCentre = false;
        m_finishLeft = false;
        m_finishRight = false;
        m_finishTarget = false;

        StopPlayback();

        // Only active spotlights are returned, which puts the whole pool back in its unused state
        // for GetSpotlightFromPool.
        foreach (Transform spotlight in this.spotlightPool)
        {
            if (spotlight.gameObject.activeInHierarchy)
            {
                ResetSpotlight(spotlight);
            }
        }

        this.currentPlaybackTime = 0;
        Singleton<GameSystem>.Instance.ResetGameplayTimers();
        StartPlayback();
    }

    /// <summary>
    /// Finds the current speed in k_speedData and moves one step. For example, at 0.5 speeding up
    /// gives 1.0 "100%", while at 1.0 speeding up finds no match because the last index is
    /// excluded, so nothing changes. Slowing down from 0.15 does nothing in the same way.
    /// </summary>
    public void ChangeSpeed(bool speedUp)
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if (speedUp)
        {
            for(int i = 0; i < k_speedData.Length; ++i)
            {
                // Found the current index
                if (i < k_speedData.Length - 1 && playbackSpeed == k_speedData[i].m_speed)
                {
                    m_currentSpeedText.text = k_speedData[i + 1].m_text;
                    playbackSpeed = k_speedData[i + 1].m_speed;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < k_speedData.Length; ++i)
            {
                // Found the current index
                if (i > 0 && playbackSpeed == k_speedData[i].m_speed)
                {
                    m_currentSpeedText.text = k_speedData[i-1].m_text;
                    playbackSpeed = k_speedData[i-1].m_speed;
                    break;
                }
            }
        }

        // Update the audio pitch
        if(m_loopedAudioSource != null && m_loopedAudioSource.clip != null)
        {
            // AudioSource pitch also changes the playback rate, so the distraction audio keeps
            // pace with the replay; for example, 0.5 plays at half rate.
            m_loopedAudioSource.pitch = playbackSpeed;
        }

        // Update the animations speed
        if(m_visualDistractionManager != null)
        {
            m_visualDistractionManager.UpdateActiveVisualDistractionsAnimationSpeed(playbackSpeed);
        }
    }

    /// <summary>
    /// Reapplied every frame, so toggle changes take effect immediately even while paused.
    /// </summary>
    private void UpdatePlaybackControls()
    {
        //Show or hide the gaze lines based on the toggles
        m_playbackTracker_Centre.gameObject.SetActive(this.gazeToggles[0].isOn);
        m_playbackTracker_Left.gameObject.SetActive(this.gazeToggles[1].isOn);
        m_playbackTracker_Right.gameObject.SetActive(this.gazeToggles[2].isOn);

        //Show or hide the spotlights based on the toggles
        for (int i = 0; i < this.spotlightPoolObj.childCount; ++i)
        {
            // The enabled state is only written when it differs from the toggle.
            if (this.spotlightPoolObj.GetChild(i).GetComponent<Image>().enabled != this.gazeToggles[3].isOn)
            {
                this.spotlightPoolObj.GetChild(i).GetComponent<Image>().enabled = this.gazeToggles[3].isOn;
            }
        }
    }

    /// <summary>
    /// For example, with m_xPosMinMax (-400, 400), a time of 3 of 12 seconds gives a ratio of 0.25,
    /// so x = -400 + 800 × 0.25 = -200. Only x changes; y and z are kept.
    /// </summary>
    private void SetPlaybackIndicator(float indicatorTime, float totalTime)
    {
        float ratio = Mathf.Clamp01(indicatorTime / totalTime);

        float xPos = m_playbackData.m_xPosMinMax.x + (m_playbackData.m_xPosMinMax.y - m_playbackData.m_xPosMinMax.x) * ratio;

        m_playbackData.m_playbackIndicator.rectTransform.localPosition = new Vector3(xPos, m_playbackData.m_playbackIndicator.rectTransform.localPosition.y, m_playbackData.m_playbackIndicator.rectTransform.localPosition.z);
    }

    /// <summary>
    /// Waits one frame, then draws left-eye samples up to the given time onto the left line.
    /// </summary>
    IEnumerator UpdateLeftTracker(float currentPlaybackTime)
    {
        yield return null;
        processingLeftTracker = true;

        // An index of 0 means the stream is starting over, so any points left from a previous run
        // are cleared.
        if (m_playbackIndex_Left == 0)
        {
            // Clear the points
            m_playbackTracker_Left.points.Clear();
        }

        PerformanceRecorder.GraphData gazeData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

        // Retrieve the display width and height for scaling
        float displayWidth = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f;
        float displayHeight = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f;

        // Set the playback tracker line points
        m_playbackIndex_Left = Mathf.Clamp(m_playbackIndex_Left, 0, gazeData.m_trackerPointLeftData.Count - 1);

        // Consumes every sample at or before the clock, so a long frame or a high speed catches up
        // several samples in one pass.
        while (!m_finishLeft && currentPlaybackTime >= gazeData.m_trackerPointLeftData[m_playbackIndex_Left].m_time)
        {
            Vector3 newPoint = new Vector3(gazeData.m_trackerPointLeftData[m_playbackIndex_Left].m_position.x * displayWidth, gazeData.m_trackerPointLeftData[m_playbackIndex_Left].m_position.y * displayHeight, -5.0f);
            // Samples closer than the threshold to the last placed point are skipped, but the
            // index still advances. For example, with a threshold of 0.8, a point 0.5 units away
            // is not drawn.
            if(previousLeftTrackerLinePointPlaced == Vector3.zero || Vector3.Distance(newPoint, previousLeftTrackerLinePointPlaced) >= this.currentMinimumDistanceTrackerLinePointThreshold)
            {
                Line2DPoint p = new Line2DPoint();

                p.pos = newPoint;
                p.width = 0.5f;
                p.color = Color.white;

                m_playbackTracker_Left.points.Add(p);

                previousLeftTrackerLinePointPlaced = newPoint;

                m_playbackTracker_Left.Apply();
            }

            // Stepping past the last sample sets the finish flag, which also ends the loop before
            // an out-of-range read.
            m_playbackIndex_Left++;
            if(m_playbackIndex_Left >= gazeData.m_trackerPointLeftData.Count)
            {
                m_finishLeft = true;
            }
        }

        processingLeftTracker = false;
    }

    /// <summary>
    /// Same logic as UpdateLeftTracker, applied to m_trackerPointRightData with its own index,
    /// previous point and flags.
    /// </summary>
    IEnumerator UpdateRightTracker(float currentPlaybackTime)
    {
        yield return null;
        processingRightTracker = true;

        if (m_playbackIndex_Right == 0)
        {
            // Clear the points
            m_playbackTracker_Right.points.Clear();
        }

        PerformanceRecorder.GraphData gazeData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

        // Retrieve the display width and height for scaling
        float displayWidth = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f;
        float displayHeight = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f;

        // Set the playback tracker line points
        m_playbackIndex_Right = Mathf.Clamp(m_playbackIndex_Right, 0, gazeData.m_trackerPointRightData.Count - 1);

        while (!m_finishRight && currentPlaybackTime >= gazeData.m_trackerPointRightData[m_playbackIndex_Right].m_time)
        {
            Vector3 newPoint = new Vector3(gazeData.m_trackerPointRightData[m_playbackIndex_Right].m_position.x * displayWidth, gazeData.m_trackerPointRightData[m_playbackIndex_Right].m_position.y * displayHeight, -5.0f);

            if(previousRightTrackerLinePointPlaced == Vector3.zero || Vector3.Distance(newPoint, previousRightTrackerLinePointPlaced) >= this.currentMinimumDistanceTrackerLinePointThreshold)
            {
                Line2DPoint p = new Line2DPoint();

                p.pos = newPoint;
                p.width = 0.5f;
                p.color = Color.white;

                m_playbackTracker_Right.points.Add(p);

                previousRightTrackerLinePointPlaced = newPoint;

                m_playbackTracker_Right.Apply();
            }

            m_playbackIndex_Right++;
            if (m_playbackIndex_Right >= gazeData.m_trackerPointRightData.Count)
            {
                m_finishRight = true;
            }
        }

        processingRightTracker = false;
    }

    /// <summary>
    /// Same line logic as UpdateLeftTracker on m_trackerPointData, and it also lays spotlight
    /// trails between consecutive samples.
    /// </summary>
    IEnumerator UpdateCentreTracker(float currentPlaybackTime)
    {
        yield return null;
        processingCentreTracker = true;

        if (m_playbackIndex_Centre == 0)
        {
            // Clear the points
            m_playbackTracker_Centre.points.Clear();
        }

        PerformanceRecorder.GraphData gazeData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

        // Retrieve the display width and height for scaling
        float displayWidth = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxWidth * 0.5f;
        float displayHeight = PerformanceTracking.Instance.GetPerformanceDisplay().m_maxHeight * 0.5f;

        // Set the playback tracker line points
        m_playbackIndex_Centre = Mathf.Clamp(m_playbackIndex_Centre, 0, gazeData.m_trackerPointData.Count - 1);

        while (!m_finishCentre && currentPlaybackTime >= gazeData.m_trackerPointData[m_playbackIndex_Centre].m_time)
        {
            Vector3 newPoint = new Vector3(gazeData.m_trackerPointData[m_playbackIndex_Centre].m_position.x * displayWidth, gazeData.m_trackerPointData[m_playbackIndex_Centre].m_position.y * displayHeight, -5.0f);

            if (previousCentreTrackerLinePointPlaced == Vector3.zero || Vector3.Distance(newPoint, previousCentreTrackerLinePointPlaced) >= this.currentMinimumDistanceTrackerLinePointThreshold)
            {
                Line2DPoint p = new Line2DPoint();

                p.pos = newPoint;
                p.width = 0.5f;
                p.color = Color.white;

                m_playbackTracker_Centre.points.Add(p);

                previousCentreTrackerLinePointPlaced = newPoint;

                m_playbackTracker_Centre.Apply();
            }

            // A segment needs the previous sample as its start, so the first sample lays no
            // spotlights. Nothing is laid while the spotlight pool object is inactive in the
            // hierarchy.
            if (m_playbackIndex_Centre > 0 && this.spotlightPoolObj.gameObject.activeInHierarchy)
            {
                // Spotlights use a 1920-wide reference space with its matching height, halved; for
                // example, a sample x of 0.5 gives 480.
                Vector3 newSpotlightEndLocation = new Vector3(1920f * gazeData.m_trackerPointData[m_playbackIndex_Centre].m_position.x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * gazeData.m_trackerPointData[m_playbackIndex_Centre].m_position.y / 2, 0);
                Vector3 newSpotlightStartLocation = new Vector3(1920f * gazeData.m_trackerPointData[m_playbackIndex_Centre-1].m_position.x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * gazeData.m_trackerPointData[m_playbackIndex_Centre-1].m_position.y / 2, 0);

                // The end point is compared only against the last accepted segment end, so closely
                // spaced samples accumulate until one is far enough away.
                if (previousSpotlightEndPlaced == Vector3.zero || Vector3.Distance(newSpotlightEndLocation, previousSpotlightEndPlaced) >= this.currentMinimumDistanceSpotlightThreshold)
                {
                    for (int i = 1; i <= NUM_SPOTLIGHTS_PER_GAZE_LINE; ++i)
                    {
                        Transform newSpotlight = GetSpotlightFromPool();
                        if (newSpotlight != null)
                        {
                            // t runs 0.2, 0.4, 0.6, 0.8, 1.0, which excludes the start and
                            // includes the end. For example, a segment from (0,0) to (100,0) gives
                            // x = 20, 40, 60, 80, 100.
                            newSpotlight.localPosition = Vector3.Lerp(newSpotlightStartLocation, newSpotlightEndLocation, i / (float)NUM_SPOTLIGHTS_PER_GAZE_LINE);
                            newSpotlight.gameObject.SetActive(true);
                            newSpotlight.name = "Spotlight";
                            newSpotlight.GetComponent<SpotlightDecay>().StartSpotlight();
                        }
                    }
                    previousSpotlightEndPlaced = newSpotlightEndLocation;
                }
            }

            m_playbackIndex_Centre++;

            if (m_playbackIndex_Centre >= gazeData.m_trackerPointData.Count)
            {
                m_finishCentre = true;
            }
        }

        processingCentreTracker = false;
    }

    /// <summary>
    /// Moves the target through every sample at or before the clock in one pass, so only the last
    /// of those positions remains visible.
    /// </summary>
    IEnumerator UpdateStimulusTracker(float currentPlaybackTime)
    {
        yield return null;
        processingStimulusTracker = true;

        PerformanceRecorder.GraphData gazeData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();

        // Set the playback tracker line points
        m_playbackIndex_Stimulus = Mathf.Clamp(m_playbackIndex_Stimulus, 0, gazeData.m_targetPointData.Count - 1);

        while (!m_finishTarget && currentPlaybackTime >= gazeData.m_targetPointData[m_playbackIndex_Stimulus].m_time)
        {
            // Uses the same 1920-wide reference mapping as the spotlights, at z -20.
            Vector3 newTargetLocation = new Vector3(1920f * gazeData.m_targetPointData[m_playbackIndex_Stimulus].m_position.x / 2,
                GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * gazeData.m_targetPointData[m_playbackIndex_Stimulus].m_position.y / 2, -20.0f);

            m_stimulusTargetObject.transform.localPosition = newTargetLocation;

            m_playbackIndex_Stimulus++;

            if (m_playbackIndex_Stimulus >= gazeData.m_targetPointData.Count)
            {
                m_finishTarget = true;
            }
        }

        processingStimulusTracker = false;
    }

    /// <summary>
    /// WebGL builds return to the WebGL graph playback scene, and other builds return to the user
    /// home scene.
    /// </summary>
    public void QuitPlayback()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if (GameSystem.IsWebGL())
        {
            SceneManager.LoadScene("WebGLGraphPlayback");
        }
        else
        {
            SceneManager.LoadScene("EyeTrackingUserHome");
        }
    }

    /// <summary>
    /// Linear scan that returns the first inactive spotlight, or null when every pooled spotlight
    /// is active.
    /// </summary>
    public Transform GetSpotlightFromPool()
    {
        Transform spotlight = null;
        foreach (Transform spot in spotlightPool)
        {
            if (!spot.gameObject.activeInHierarchy)
            {
                spotlight = spot;
                break;
            }
        }

        return spotlight;
    }

    /// <summary>
    /// Restores the pooled state. Deactivating the spotlight is what makes it selectable again by
    /// GetSpotlightFromPool.
    /// </summary>
    public void ResetSpotlight(Transform spotlightToReset)
    {
        spotlightToReset.GetComponent<SpotlightDecay>().StopSpotlight();
        spotlightToReset.gameObject.SetActive(false);
        spotlightToReset.SetParent(this.spotlightPoolObj);
        spotlightToReset.localPosition = Vector3.zero;
        spotlightToReset.name = "Spotlight-Unused";
    }
}
