// Stands in for the engine's scene files of the assessments: practice, saccades, centre gaze, smooth
// pursuit and reading, with the scene values their jobs cannot run without.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable
{
    // Where the reading scene's start button and every passage's last word sit (world units are pixels
    // from the screen centre, y up): the start button at gaze (0.25, 0.25), the last word at (0.75, 0.75).
    static readonly Vector3 StartButtonPosition = new Vector3(-480f, 270f, 0f), LastWordPosition = new Vector3(480f, -270f, 0f);

    // A scene object put in a field in place of the blank placeholder made for it.
    static void Put(Component component, string field, Component value)
    {
        if (Get<object>(component, field) is Component blank && blank.transform.parent == component.transform)
            UnityEngine.Object.Destroy(blank.gameObject);
        Set(component, field, value);
    }

    // A Gameplay scene: its canvases found by name, the gameplay with its target recorder, and the
    // performance tracking with its recorder and stats apart from the display (which is switched off).
    static Gameplay GameplayScene(ModeSetupTool.ModeType mode)
    {
        var canvas = Object("Gameplay Canvas", typeof(Canvas), typeof(CanvasScaler));
        Object("UI Canvas", typeof(Canvas), typeof(CanvasScaler));
        var gameplay = Object("Gameplay", typeof(Gameplay), typeof(TargetRecorder)).GetComponent<Gameplay>();
        gameplay.m_gameMode = mode;
        Put(gameplay, "m_canvas", canvas.GetComponent<Canvas>());
        Object("PerformanceTracking", typeof(PerformanceTracking), typeof(PerformanceRecorder), typeof(PerformanceStats));
        // The results display is not shown during a test.
        Object("PerformanceDisplay", typeof(PerformanceDisplay)).SetActive(false);

        // The target prefab's collider on the "TargetObject" layer, which the stare ray looks for.
        GameObject target = Resources.Load<GameObject>("Targets/Target");
        if (!target.TryGetComponent(out BoxCollider _))
        {
            target.layer = LayerMask.NameToLayer("TargetObject");
            target.AddComponent<BoxCollider>().size = new Vector3(150f, 150f, 10f);
        }
        return gameplay;
    }

    // Smooth pursuit shows the grey start target for a second, which also sets the ends of the sweep.
    static Gameplay SmoothPursuitScene(ModeSetupTool.ModeType mode)
    {
        Gameplay gameplay = GameplayScene(mode);
        Set(gameplay.GetComponent<TargetRecorder>(), "m_waitTimeBeforeRecord", 1f);
        return gameplay;
    }

    // The visual distractions: the entry whose ID the schedule in SmoothPursuitVisualDistractionVersions names,
    // its prefab animating the one sprite collection there is. A plain object: the manager fills its own lists.
    static void VisualDistractions(Gameplay gameplay) => gameplay.visualDistractionManager = DistractionManager();

    static VisualDistractionManager DistractionManager()
    {
        Transform prefab = Resources.Load<Transform>("VisualDistractions/Distraction1");
        if (!prefab.TryGetComponent(out SpriteAnimate _))
            prefab.gameObject.AddComponent<SpriteAnimate>().spriteCollectionNeeded = "visualDistraction1";
        var manager = new GameObject("VisualDistractionManager").AddComponent<VisualDistractionManager>();
        manager.visualDistractionsParent = new GameObject("VisualDistractions").transform;
        manager.visualDistractions = new List<VisualDistractionManager.VisualDistractionResourceInfo>
        {
            new VisualDistractionManager.VisualDistractionResourceInfo { id = "Distraction1", prefab = prefab, possibleColours = new[] { Color.red, Color.green, Color.blue } },
        };
        return manager;
    }

    [Scene("PracticeAssessment")]
    static void PracticeAssessmentScene()
    {
        GameplayScene(ModeSetupTool.ModeType.None);
        Add<PracticeMode>("PracticeMode");
    }

    [Scene("Assessment_Horizontal")]
    static void HorizontalScene() => GameplayScene(ModeSetupTool.ModeType.Assessment_Horizontal);

    [Scene("Assessment_Vertical")]
    static void VerticalScene() => GameplayScene(ModeSetupTool.ModeType.Assessment_Vertical);

    [Scene("Assessment_Centre")]
    static void CentreScene() => GameplayScene(ModeSetupTool.ModeType.Assessment_Center);

    [Scene("Assessment_Smooth_Pursuit")]
    static void SmoothPursuitPlainScene() => SmoothPursuitScene(ModeSetupTool.ModeType.Assessment_Smooth_Pursuit);

    [Scene("Assessment_Smooth_Pursuit_Auditory")]
    static void SmoothPursuitAuditoryScene() => SmoothPursuitScene(ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory);

    [Scene("Assessment_Smooth_Pursuit_Visual")]
    static void SmoothPursuitVisualScene() => VisualDistractions(SmoothPursuitScene(ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual));

    [Scene("Assessment_Smooth_Pursuit_Auditory_Visual")]
    static void SmoothPursuitAuditoryVisualScene() => VisualDistractions(SmoothPursuitScene(ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual));

    // Reading: two passages per age band (texts as in ReadingPassageData, last-word collider IDs 1 to 6),
    // the start button with its collider, and one last-word collider per passage.
    [Scene("Assessment_Reading")]
    static void ReadingScene()
    {
        Object("UI Canvas", typeof(Canvas), typeof(CanvasScaler));
        Object("PerformanceTracking", typeof(PerformanceTracking), typeof(PerformanceRecorder), typeof(PerformanceStats));
        Object("PerformanceDisplay", typeof(PerformanceDisplay));
        var reading = Add<ReadingGameplay>("ReadingGameplay");
        reading.m_gameMode = ModeSetupTool.ModeType.Assessment_Reading;

        var passages = LitJson.JsonMapper.ToObject<List<ReadingGameplay.ReadingPassageData>>(Resources.Load<TextAsset>("ReadingPassageData").text);
        Type dataType = typeof(ReadingGameplay).GetNestedType("ReadingData", BindingFlags.NonPublic);
        int[] maxAges = { 9, 12, 200 };
        var data = Array.CreateInstance(dataType, maxAges.Length);
        for (int band = 0; band < maxAges.Length; band++)
        {
            object entry = Activator.CreateInstance(dataType, true);
            Set(entry, "m_readingPassage", new[] { passages[band * 2].text, passages[band * 2 + 1].text });
            Set(entry, "m_maxAge", maxAges[band]);
            data.SetValue(entry, band);
        }
        Set(reading, "m_readingData", data);

        GameObject startButton = Object("StartButton", typeof(BoxCollider));
        startButton.transform.position = StartButtonPosition;
        startButton.GetComponent<BoxCollider>().size = new Vector3(300f, 120f, 10f);
        Put(reading, "m_startButton", startButton.transform);

        Transform lastWords = Object("LastWordColliders").transform;
        foreach (var passage in passages)
        {
            GameObject lastWord = Object("LastWordCollider" + passage.lastWordColliderID, typeof(BoxCollider));
            lastWord.transform.SetParent(lastWords);
            lastWord.transform.position = LastWordPosition;
            lastWord.GetComponent<BoxCollider>().size = new Vector3(160f, 80f, 10f);
        }
        Put(reading, "lastWordCollidersParent", lastWords);
        ReadingPlayback(reading);
    }
}
