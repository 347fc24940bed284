/*
 * Drives a practice round as a state machine that Update advances once per frame. It fades in,
 * plays instruction audio over the intro text, fades out and back in, then unpauses the Gameplay
 * countdown and watches it. If Gameplay reaches FinishWait before the practice timeout, it plays
 * the full-assessment audio and then loads the scene named by GameSystem's SceneFollowingPractice,
 * setting GameSystem.CurrentMode to match. If the timeout passes first, it plays the slow audio
 * and returns to EyeTrackingUserHome. Each timed wait compares Time.time with a stored start time,
 * and each fade step waits until FadeManager stops reporting a fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PracticeMode : MonoBehaviour
{
    /// <summary>
    /// States run in the listed order, except that Practice branches to either TooSlow or
    /// FinishText, and both of those lead to WaitForFadeFinish.
    /// </summary>
    private enum PracticeState
    {
        WaitForFadeStart,          // initial black screen, waiting for fade to start
        IntroWaitForFadeStart,
        Intro,                     // show instructional text and voice over
        IntroFadeDown,             // fade to black and remove text
        IntroFadeUp,               // fade from black and start game
        Practice,                  // run practice mode (only intended 1 successful category, others should raise tooslow and/or timeout)
        TooSlow,                   // response times too slow (return to user home at finish)
        FinishText,                // show finish text/audio (load following assessment at finish)
        WaitForFadeFinish          // wait for wipe to full alpha before changing scene (if required)
    }



    /// <summary>
    /// Minimum number of seconds that the Intro, TooSlow and FinishText states are held. Each of
    /// those states also waits for its audio to stop, so a clip longer than this value extends the
    /// hold.
    /// </summary>
    [SerializeField]
    [Tooltip("Time to show instructions for")]
    float m_introTimer = 5f;
    /// <summary>
    /// Seconds allowed after the intro fade-up before Practice switches to TooSlow. For example,
    /// with 20, a practice that starts at Time.time 12 times out on the first frame after 32.
    /// </summary>
    [SerializeField]
    [Tooltip("Amount of time to play practice mode")]
    float m_practiceTimeout = 20f;

    /// <summary>
    /// Paused in Start and unpaused when Practice begins; its GetState is polled for FinishWait to
    /// detect a completed practice.
    /// </summary>
    [SerializeField]
    private Gameplay m_gameplay = null;
    [SerializeField]
    private GameObject m_practiceIntroTextRoot = null;
    [SerializeField]
    private GameObject m_practiceTooSlowTextRoot = null;
    [SerializeField]
    private GameObject m_practiceFinishTextRoot = null;


    /// <summary>
    /// Groups the single AudioSource with the three clips that are swapped into it. Each transition
    /// assigns a clip and then calls Play, so the new clip replaces whatever was playing.
    /// </summary>
    [System.Serializable]
    class AudioData
    {
        public AudioSource m_audioSource = null;
        public AudioClip m_instructionAudio = null;
        public AudioClip m_slowAudio = null;
        public AudioClip m_fullAssessmentAudio = null;
    }
    [SerializeField]
    private AudioData m_audioData = null;


    // member data
    PracticeState m_state;
    /// <summary>
    /// Time.time at which the current timed state began. It is reset on entry to Intro, TooSlow and
    /// FinishText.
    /// </summary>
    float m_currentTime = 0f;
    float m_startPracticeTime = 0f;
    /// <summary>
    /// Set only when the practice timeout fires. WaitForFadeFinish reads it to choose between
    /// returning home and continuing to the following assessment.
    /// </summary>
    bool tooSlowEncountered = false;

    string m_sceneToLoad = "";

    // Start is called before the first frame update
    void Start()
    {
        // hide text
        m_practiceTooSlowTextRoot.SetActive(false);
        // The finish and too-slow texts are hidden and the intro text is shown, so only the intro
        // is visible while the first fade-in runs.
        m_practiceFinishTextRoot.SetActive(false);

        // This fade-in is what WaitForFadeStart waits on before the intro audio begins.
        Singleton<FadeManager>.Instance.FadeIn(0.5f);
        m_state = PracticeState.WaitForFadeStart;

        m_practiceIntroTextRoot.SetActive(true);

        // Keeps the gameplay countdown from running during the intro; IntroFadeUp releases it.
        m_gameplay.PauseCountdown(true);

        // Hides the cursor only outside debug builds; WaitForFadeFinish makes it visible again
        // just before the scene changes.
        if (!Debug.isDebugBuild)
        {
            Cursor.visible = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_state)
        {
            case PracticeState.WaitForFadeStart:                    // initial black, wait for fade to start
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {                       
                        m_currentTime = Time.time;
                        m_state = PracticeState.IntroWaitForFadeStart;
                    }
                }
                break;

            case PracticeState.IntroWaitForFadeStart:               // play instruction audio
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {
                        // Instruction audio starts only once no fade is running, and m_currentTime
                        // marks the start of the intro hold.
                        m_audioData.m_audioSource.clip = m_audioData.m_instructionAudio;
                        m_audioData.m_audioSource.Play();

                        m_currentTime = Time.time;
                        m_state = PracticeState.Intro;
                    }
                }
                break;

            case PracticeState.Intro:                               // show text and play audio
                {
                    // Both conditions must hold: at least m_introTimer seconds have passed since
                    // the audio began, and the audio has stopped.
                    if (Time.time > m_currentTime + m_introTimer)
                    {
                        if (!m_audioData.m_audioSource.isPlaying)
                        {
                            Singleton<FadeManager>.Instance.FadeOut(0.5f);
                            m_state = PracticeState.IntroFadeDown;
                        }
                    }
                }
                break;

            case PracticeState.IntroFadeDown:
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {
                        // The intro text is removed while the screen is fully faded out, so its
                        // removal is not seen, and then the fade back in begins.
                        Singleton<FadeManager>.Instance.FadeIn(0.5f);
                        m_practiceIntroTextRoot.SetActive(false);
                        m_state = PracticeState.IntroFadeUp;
                    }
                }
                break;

            case PracticeState.IntroFadeUp:
                {
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {
                        m_state = PracticeState.Practice;
                        // The practice timeout is measured from here, after the fade-up, rather
                        // than from scene start.
                        m_startPracticeTime = Time.time;

                        m_gameplay.PauseCountdown(false);
                        m_gameplay.IncludeResultsScreen(false);
                    }

                }
                break;

            case PracticeState.Practice:
                {
                    // The timeout is checked before the Gameplay state, so if both hold on the
                    // same frame the run counts as too slow.
                    if (Time.time > m_startPracticeTime + m_practiceTimeout)
                    {
                        m_audioData.m_audioSource.clip = m_audioData.m_slowAudio;
                        m_audioData.m_audioSource.Play();

                        m_currentTime = Time.time;
                        m_state = PracticeState.TooSlow;
                        m_practiceTooSlowTextRoot.SetActive(true);

                        tooSlowEncountered = true;
                    }
                    else
                    {
                        // Reaching FinishWait within the timeout counts as a completed practice.
                        if (m_gameplay.GetState() == Gameplay.GameState.FinishWait)
                        {
                            m_audioData.m_audioSource.clip = m_audioData.m_fullAssessmentAudio;
                            m_audioData.m_audioSource.Play();

                            m_currentTime = Time.time;
                            m_state = PracticeState.FinishText;
                            m_practiceFinishTextRoot.SetActive(true);
                        }
                    }
                }
                break;

            case PracticeState.TooSlow:
                {
                    // Same rule as Intro: the too-slow text is held for at least m_introTimer
                    // seconds and until the slow audio ends.
                    if (Time.time > m_currentTime + m_introTimer)
                    {
                        if (!m_audioData.m_audioSource.isPlaying)
                        {
                            Singleton<FadeManager>.Instance.FadeOut(0.5f);
                            m_state = PracticeState.WaitForFadeFinish;
                        }
                    }
                }
                break;

            case PracticeState.FinishText:
                {
                    // Same rule as Intro: the finish text is held for at least m_introTimer
                    // seconds and until the full-assessment audio ends.
                    if (Time.time > m_currentTime + m_introTimer)
                    {
                        if (!m_audioData.m_audioSource.isPlaying)
                        {
                            Singleton<FadeManager>.Instance.FadeOut(0.5f);
                            m_state = PracticeState.WaitForFadeFinish;
                        }
                    }
                }
                break;

            case PracticeState.WaitForFadeFinish:
                {
                    // The scene change waits until the fade-out completes, so the load happens on
                    // a fully faded screen.
                    if (!Singleton<FadeManager>.Instance.IsFading())
                    {
                        // if too slow encountered, go to user home, if not load following assessment scene
                        if (tooSlowEncountered == true)
                        {
                            // The static flag is set before the home scene loads; what it triggers
                            // lives in EyeTrackingUserHome.
                            EyeTrackingUserHome.loadAssessmentSession = true;
                            SceneManager.LoadScene("EyeTrackingUserHome");
                        }
                        else
                        {
                            // find out what to set CurrentMode as
                            if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Horizontal")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Horizontal;
                            }
                            else if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Vertical")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Vertical;
                            }
                            else if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Smooth_Pursuit")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Smooth_Pursuit;
                            }
                            else if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Smooth_Pursuit_Auditory")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory;
                            }
                            else if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Smooth_Pursuit_Visual")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual;
                            }
                            else if (Singleton<GameSystem>.Instance.SceneFollowingPractice == "Assessment_Smooth_Pursuit_Auditory_Visual")
                            {
                                GameSystem.CurrentMode = ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual;
                            }

                            // The scene is loaded by name even when no branch matched, in which
                            // case CurrentMode keeps its previous value.
                            SceneManager.LoadScene(Singleton<GameSystem>.Instance.SceneFollowingPractice);
                        }
                        // The cursor is made visible again on both paths, after LoadScene has been
                        // called.
                        Cursor.visible = true;
                    }
                }
                break;
        }
    }
}
