/*
 * Spawns timed sprite distractions from a schedule stored as JSON in the
 * SmoothPursuitVisualDistractionVersions text resource. StartVisualDistractionGeneration clears
 * earlier distractions and starts a coroutine. That coroutine loads the schedule once, advances a
 * timer each frame (scaled by an optional playback's speed and frozen while it is paused) and
 * starts AddVisualDistraction for each entry once the timer passes its time. AddVisualDistraction
 * instantiates the prefab whose id matches the entry, places it under visualDistractionsParent,
 * sets its colour and animation and records it in activeVisualDistractions, which the speed and
 * pause methods walk. With testScene set, generation starts on Start and the C key restarts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class VisualDistractionManager : MonoBehaviour
{
    public GazeStimulusPlayback gazeStimulusPlayback;

    public Transform localCanvas;

    public Transform visualDistractionsParent;

    /// <summary>
    /// The versionID used when a test scene starts or restarts generation.
    /// </summary>
    public const string CURRENT_VISUAL_DISTRACTION_VERSION = "v1.02";

    public bool testScene;

    /// <summary>
    /// Lookup from resource id to prefab and colour choices; a schedule entry's colour is an index
    /// into possibleColours.
    /// </summary>
    public List<VisualDistractionResourceInfo> visualDistractions;

    [System.Serializable]
    public class VisualDistractionResourceInfo
    {
        public string id;
        public Transform prefab;
        public Color[] possibleColours;
    }

    public List<VisualDistractionGenerationVersion> visualDistractionGenerationVersions;

    /// <summary>
    /// Filled by LitJson from the schedule resource, so public field names must match the JSON
    /// keys.
    /// </summary>
    public class VisualDistractionGenerationVersion
    {
        public string versionID;
        public List<DistractionGenerationInfo> distractionGenerationData;
    }

    /// <summary>
    /// One scheduled spawn: x and y are the local position under visualDistractionsParent, time is
    /// the timer value in seconds after which it appears, and the remaining fields configure its
    /// SpriteAnimate.
    /// </summary>
    public class DistractionGenerationInfo
    {
        public string resourceID;
        public float x;
        public float y;
        public float time;
        public int colour;
        public float animationTime;
        public bool playAnimationInReverse;
    }

    /// <summary>
    /// Every distraction spawned since the last RemoveDistractions; the animation methods assume
    /// each one carries a SpriteAnimate.
    /// </summary>
    public List<Transform> activeVisualDistractions;

    /// <summary>
    /// Seconds of scaled playback time since generation began; reset to 0 by RemoveDistractions.
    /// </summary>
    private float distractionTimer;

    private bool setup;

    private bool started;

    private Coroutine visualDistractionGenerationCoroutine;

    private void Start()
    {
        activeVisualDistractions = new List<Transform>();

        if (testScene)
        {
            StartVisualDistractionGeneration(CURRENT_VISUAL_DISTRACTION_VERSION);
        }
    }

    /// <summary>
    /// Runs once per component, guarded by setup; a playback passed here becomes the component's
    /// default only when it is non-null.
    /// </summary>
    private void Setup(GazeStimulusPlayback _gazeStimulusPlayback)
    {
        visualDistractionGenerationVersions = JsonMapper.ToObject<List<VisualDistractionGenerationVersion>>(Resources.Load<TextAsset>("SmoothPursuitVisualDistractionVersions").text);

        if (_gazeStimulusPlayback != null)
        {
            gazeStimulusPlayback = _gazeStimulusPlayback;
        }

        setup = true;
    }

    private void Update()
    {
        if (testScene)
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                RemoveDistractions();
                StartVisualDistractionGeneration(CURRENT_VISUAL_DISTRACTION_VERSION);
            }
        }
    }

    public void StartVisualDistractionGeneration (string version, GazeStimulusPlayback gazeStimulusPlayback = null)
    {
        RemoveDistractions();

        visualDistractionGenerationCoroutine = StartCoroutine(StartVisualDistractionGenerationProcess(version, gazeStimulusPlayback));
    }

    /// <summary>
    /// The version must match a loaded versionID and have at least one entry, or the lookups below
    /// throw. Entries are expected in time order, since the last one decides when the loop ends.
    /// </summary>
    private IEnumerator StartVisualDistractionGenerationProcess (string version, GazeStimulusPlayback gazeStimulusPlayback)
    {
        if (!setup)
        {
            Setup(gazeStimulusPlayback);
        }

        // A playback set on the component counts when none is passed.
        gazeStimulusPlayback = gazeStimulusPlayback ?? this.gazeStimulusPlayback;

        started = true;

        VisualDistractionGenerationVersion versionData = GetVisualDistractionGenerationVersionData(version);

        float lastDistractionTime = versionData.distractionGenerationData[versionData.distractionGenerationData.Count - 1].time;

        List<DistractionGenerationInfo> completedGenerations = new List<DistractionGenerationInfo>();

        // Runs until one second past the last scheduled time. Example: with a playback at speed 2
        // and a 0.016 s frame, the timer gains 0.032 s. While the playback is paused the timer
        // does not move and nothing spawns, but the loop still yields each frame.
        while (distractionTimer < lastDistractionTime + 1f)
        {
            if (gazeStimulusPlayback == null || (gazeStimulusPlayback != null && !gazeStimulusPlayback.IsPlaybackPaused()))
            {
                float timeSpeed = gazeStimulusPlayback != null ? gazeStimulusPlayback.GetPlaybackSpeed() : 1f;

                distractionTimer += Time.deltaTime * timeSpeed;

                foreach (DistractionGenerationInfo generation in versionData.distractionGenerationData)
                {
                    // Because the comparison is strict, an entry at time 0 appears on the first
                    // frame that advances the timer. completedGenerations keeps each entry from
                    // spawning twice, and several entries can spawn in one frame if the timer
                    // passes them together.
                    if (distractionTimer > generation.time && !completedGenerations.Contains(generation))
                    {
                        completedGenerations.Add(generation);

                        StartCoroutine(AddVisualDistraction(generation));
                    }
                }
            }

            yield return null;
        }

        Debug.Log("COMPLETED VISUAL DISTRACTIONS - " + version);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so iterating by index over childCount reaches
    /// every child. Stopping the schedule coroutine and zeroing the timer lets the next start
    /// replay from time 0.
    /// </summary>
    public void RemoveDistractions()
    {
        for (int i = 0; i < visualDistractionsParent.childCount; i++)
        {
            Destroy(visualDistractionsParent.GetChild(i).gameObject);
        }
        activeVisualDistractions.Clear();

        if (visualDistractionGenerationCoroutine != null)
        {
            StopCoroutine(visualDistractionGenerationCoroutine);
            visualDistractionGenerationCoroutine = null;
        }

        distractionTimer = 0f;

        started = false;
    }

    /// <summary>
    /// Waits one frame before spawning; the entry's resourceID must match an id in
    /// visualDistractions.
    /// </summary>
    private IEnumerator AddVisualDistraction (DistractionGenerationInfo distractionGenerationInfo, System.Action onCompletion = null)
    {
        yield return null;

        VisualDistractionResourceInfo visualDistractionResourceInfo = GetVisualDistractionResourceInfo(distractionGenerationInfo.resourceID);

        Transform visualDistraction = Instantiate(visualDistractionResourceInfo.prefab);
        visualDistraction.name = "VisualDistraction-" + distractionGenerationInfo.resourceID;
        visualDistraction.SetParent(visualDistractionsParent);
        visualDistraction.localPosition = new Vector3(distractionGenerationInfo.x, distractionGenerationInfo.y, 0f);
        visualDistraction.localRotation = Quaternion.identity;
        visualDistraction.localScale = Vector3.one;

        SpriteAnimate spriteAnimate = visualDistraction.GetComponent<SpriteAnimate>();
        if (spriteAnimate != null)
        {
            // When a resource lists colours, the entry's colour index must fall within
            // possibleColours; a resource with no colours is shown white.
            if (visualDistractionResourceInfo.possibleColours.Length > 0)
            {
                spriteAnimate.SetColour(visualDistractionResourceInfo.possibleColours[distractionGenerationInfo.colour]);
            }
            else
            {
                spriteAnimate.SetColour(Color.white);
            }

            spriteAnimate.spriteAnimationTime = distractionGenerationInfo.animationTime;
            spriteAnimate.playAnimationInReverse = distractionGenerationInfo.playAnimationInReverse;
        }

        activeVisualDistractions.Add(visualDistraction);

        onCompletion?.Invoke();
    }

    private VisualDistractionResourceInfo GetVisualDistractionResourceInfo (string id)
    {
        foreach (VisualDistractionResourceInfo visualDistractionResourceInfo in visualDistractions)
        {
            if (visualDistractionResourceInfo.id == id)
            {
                return visualDistractionResourceInfo;
            }
        }
        return null;
    }

    private VisualDistractionGenerationVersion GetVisualDistractionGenerationVersionData (string version)
    {
        foreach (VisualDistractionGenerationVersion visualDistractionGenerationVersion in visualDistractionGenerationVersions)
        {
            if (visualDistractionGenerationVersion.versionID == version)
            {
                return visualDistractionGenerationVersion;
            }
        }
        return null;
    }

    /// <summary>
    /// True from the start of generation until RemoveDistractions, and it stays true after the
    /// schedule finishes.
    /// </summary>
    public bool HasStarted()
    {
        return started;
    }

    /// <summary>
    /// Passes the speed to each spawned SpriteAnimate; distractions spawned after this call are not
    /// updated by it.
    /// </summary>
    public void UpdateActiveVisualDistractionsAnimationSpeed (float speed)
    {
        foreach (Transform activeVisualDistraction in activeVisualDistractions)
        {
            activeVisualDistraction.GetComponent<SpriteAnimate>().SetSpriteSpeed(speed);
        }
    }

    public void SetPauseActiveVisualDistractionsAnimation (bool paused)
    {
        foreach (Transform activeVisualDistraction in activeVisualDistractions)
        {
            activeVisualDistraction.GetComponent<SpriteAnimate>().SetPaused(paused);
        }
    }
}
