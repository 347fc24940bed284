// Stands in for the engine's scene files of the user home and the pre-assessment instructions:
// the components they hold, how their panels nest and which start hidden.
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
    // A field's placeholder moved under another panel, as the scene nests it.
    static void Nest(object component, string field, Transform parent) => Get<Component>(component, field).transform.SetParent(parent);

    // A field pointed at an object another component holds; its own placeholder goes.
    static void Repoint(object component, string field, Component value)
    {
        object own = Get<object>(component, field);
        UnityEngine.Object.Destroy(own as GameObject ?? ((Component)own).gameObject);
        Set(component, field, own is GameObject ? value.gameObject : value);
    }

    [Scene("EyeTrackingUserHome")]
    static void UserHomeScene()
    {
        var home = Add<EyeTrackingUserHome>("UserHome");
        Transform full = home.fullMenuRoot;
        foreach (string f in new[] { "mainMenu", "assessmentSession", "userHomeBackButton", "userHomeAssessmentsButton",
            "userProfileParticipantInfoText", "userProfileParticipantFooterText" })
            Nest(home, f, full);
        Nest(home, "assessmentSessionParticipantNameText", home.assessmentSession);
        Nest(home, "assessmentChecklistContainer", home.assessmentSession);
        Hide(home, "assessmentSession", "testEyeTracking");

        var views = Object("ViewAssessments", typeof(ViewAssessmentsManager), typeof(ViewAssessmentsResultsManager));
        views.transform.SetParent(full);
        var list = views.GetComponent<ViewAssessmentsManager>();
        var results = views.GetComponent<ViewAssessmentsResultsManager>();
        Hide(list, "viewAssessmentsManagerPopup", "assessementTypeSelectorPopup");
        Nest(list, "assessmentsInfoContainer", list.viewAssessmentsManagerPopup);
        Nest(list, "scrollbar", list.viewAssessmentsManagerPopup);
        Nest(list, "typeSelectorDropdown", list.assessementTypeSelectorPopup);
        Hide(results, "viewAssessmentsResultsPopup");
        Nest(results, "assessmentFilesInfoContainer", results.viewAssessmentsResultsPopup);
        Nest(results, "scrollbar", results.viewAssessmentsResultsPopup);

        var calibration = Add<TobiiCalibrationManager>("Calibration");
        Repoint(home, "calibration", calibration.transform);
        Repoint(calibration, "m_fullMenuRoot", full);
        Hide(calibration, "m_calibrationRoot", "m_calibrationResultScreenRoot");
        Nest(calibration, "calibrationDot", calibration.m_calibrationRoot.transform);
        Nest(calibration, "m_resultText", calibration.m_calibrationResultScreenRoot.transform);
        Repoint(home, "calibrationResultText", calibration.m_resultText);

        // The tracker test: the gaze dots beside the "Canvas" they are scaled by, and the position guide.
        Transform test = home.testEyeTracking;
        var gaze = Object("TestTobiiGaze", typeof(TestTobiiGaze)).GetComponent<TestTobiiGaze>();
        gaze.transform.SetParent(test);
        test.Find("Canvas");
        Repoint(gaze, "m_fullMenuRoot", full);
        Repoint(gaze, "m_tobiiTestRoot", test);
        // Three dots: both eyes together, left and right.
        var dots = Get<Transform[]>(gaze, "m_gazePoints");
        UnityEngine.Object.Destroy(dots[3].gameObject);
        Set(gaze, "m_gazePoints", dots[..3]);
        var guide = Object("UserPositionGuide", typeof(UserPositionGuideManager)).GetComponent<UserPositionGuideManager>();
        guide.transform.SetParent(test);
        // The box's colours: right distance, slightly off, too close or too far.
        guide.positionHelperColours = new[] { Color.green, new Color(1f, 1f, 0f), Color.red };

        // The ticks' colours: done (Secondary) and not done (Grey).
        Resources.Load<ColourBank>("ColourBank").appColours.colourBankData = new List<ColourBank.ColourBankDataEntry>
        {
            new ColourBank.ColourBankDataEntry { colourType = ColourBank.ColourType.Secondary, colour = Color.green },
            new ColourBank.ColourBankDataEntry { colourType = ColourBank.ColourType.Grey, colour = new Color(0.5f, 0.5f, 0.5f) },
        };
        // Checklist rows: their parts exist before the code hides each row's children in turn.
        Shape("AssessmentChecklistItem", "TickArea/Tick", "TextArea/Text", "ActionButton");
    }

    [Scene("PreAssessmentInstructions")]
    static void PreAssessmentInstructionsScene() => Add<PreAssessmentInstructions>("Instructions");
}
