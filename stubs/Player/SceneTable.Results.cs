// Stands in for the engine's scene files of the results: the graph viewer and the gaze stimulus playback
// with the performance tracking their code reads, and the playback part of the reading scene.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    // A prefab field's blank placeholder replaced by a prefab asset of that name (its clones are named after it).
    static void Prefab(object holder, string field, string resource)
    {
        UnityEngine.Object.Destroy(Get<GameObject>(holder, field));
        Set(holder, field, Resources.Load<GameObject>(resource));
    }

    // The parts of a [Serializable] group of scene objects, moved under a panel.
    static void NestParts(object group, Transform parent)
    {
        foreach (var f in group.GetType().GetFields())
            if (f.GetValue(group) is Component part) part.transform.SetParent(parent);
    }

    // The results display: the overview panels with their stats, the overall graph (traces and marks in its
    // scrolled root, axis labels and toggles beside it), the two bar graphs, and prefabs for every mark.
    static PerformanceDisplay GraphDisplay()
    {
        var display = Add<PerformanceDisplay>("PerformanceDisplay");
        Transform graph = Get<Transform>(display, "m_graphRoot"), root = Get<Transform>(display, "m_root");
        // The viewer tells the graph page from the others by this object being shown.
        graph.name = "Overall Graph";
        root.SetParent(graph);
        foreach (string f in new[] { "m_trackerLine", "m_trackerLineLeft", "m_trackerLineRight", "m_targetLine", "m_axis1", "m_axis2",
            "m_reactionRoot", "m_preEmptRoot", "m_overshootRoot", "m_undershootRoot", "m_thresholdRoot", "m_overallGraphScrollCanvas" })
            Nest(display, f, root);
        foreach (string f in new[] { "m_timeText", "m_movementText", "overallGraphToggles" })
            foreach (Component part in Get<Component[]>(display, f)) part.transform.SetParent(graph);
        Transform overview = Get<GameObject>(display, "m_mainOverviewRoot").transform;
        Nest(display, "m_mainOverviewTitleText", overview);
        foreach (object stats in Get<Array>(display, "m_overviewStatData")) NestParts(stats, overview);
        foreach (object stats in Get<Array>(display, "m_overviewCentreStatData")) NestParts(stats, Get<GameObject>(display, "m_centreOverviewRoot").transform);
        foreach (string f in new[] { "m_reactionGraphData", "m_accuracyGraphData" })
        {
            object bars = Get<object>(display, f);
            Get<Transform>(bars, "m_scrollRoot").SetParent(Get<Transform>(bars, "m_graphRoot"));
            Get<Transform>(bars, "m_scrollCanvas").SetParent(Get<Transform>(bars, "m_scrollRoot"));
            Prefab(bars, "m_barPrefab", "Bar");
            Prefab(bars, "m_textObject", "BarNumber");
        }
        Prefab(display, "m_saccadeTextPrefab", "NumberedSaccade");
        foreach (string f in new[] { "m_reactionLine", "m_preEmptLine", "m_overshootLine", "m_undershootLine", "m_undershootThresholdLine", "m_overshootThresholdLine" })
            Prefab(display, f, f.Substring(2));
        return display;
    }

    // A playback's controls: the centre trace and the spotlights start shown (toggles 0 and 3 of centre,
    // left, right and spotlights), and the indicator runs along the time bar.
    static void PlaybackControls(object playback)
    {
        Get<Toggle[]>(playback, "gazeToggles")[0].isOn = true;
        Get<Toggle[]>(playback, "gazeToggles")[3].isOn = true;
        Set(Get<object>(playback, "m_playbackData"), "m_xPosMinMax", new Vector2(-800f, 800f));
    }

    [Scene("GraphViewer")]
    static void GraphViewerScene()
    {
        // The display first: its Start shows the empty graph, then the viewer's Start loads the data into it.
        GraphDisplay();
        Object("PerformanceTracking", typeof(PerformanceTracking), typeof(PerformanceRecorder), typeof(PerformanceStats));
        Add<GraphViewer>("GraphViewer");
    }

    [Scene("GazeStimulusPlayback")]
    static void GazeStimulusPlaybackScene()
    {
        // The distraction manager first: its Start makes its list of active distractions before the playback's Start clears it.
        DistractionManager();
        var playback = Add<GazeStimulusPlayback>("GazeStimulusPlayback");
        Put(playback, "stimulusTargetPrefab", Resources.Load<Transform>("Targets/Target"));
        PlaybackControls(playback);
        TrackingWithoutGraph();
    }

    // The performance tracking of a scene that shows no graph: the recorder and stats on their own object,
    // and the display, which the code still assesses with, switched off.
    static void TrackingWithoutGraph()
    {
        Object("PerformanceTracking", typeof(PerformanceTracking), typeof(PerformanceRecorder), typeof(PerformanceStats));
        Object("PerformanceDisplay", typeof(PerformanceDisplay)).SetActive(false);
    }

    // The reading scene's playback part: its traces, spotlights and controls live under the playback UI root.
    static void ReadingPlayback(ReadingGameplay reading)
    {
        Transform ui = Get<GameObject>(reading, "m_playbackUIRoot").transform;
        foreach (string f in new[] { "m_playbackTracker_Centre", "m_playbackTracker_Left", "m_playbackTracker_Right", "m_currentSpeedText", "m_readingTime",
            "m_playbackDisplayTimeTitle", "m_playbackDisplayTimeText", "togglePauseButtonImage", "playbackBackButton", "spotlightPoolObj" })
            Nest(reading, f, ui);
        NestParts(Get<object>(reading, "m_playbackData"), ui);
        foreach (Toggle toggle in Get<Toggle[]>(reading, "gazeToggles")) toggle.transform.SetParent(ui);
        PlaybackControls(reading);
    }
}
