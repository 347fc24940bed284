/*
 * Runs the hub reached after login. On start it makes sure the eye tracker exists, turns off
 * tracker updates on the current controller, shows the cursor and fades in. Its buttons open the
 * account search popup, or a user ID popup that loads the user home scene on confirm. Logout
 * clears the static session values shared by the eye-tracking scenes, destroys the tracker and
 * returns to login.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EyeTrackingSearchHub : MonoBehaviour
{ 
    public SearchEyeTrackingAccountsManager searchEyeTrackingAccountsManager = null;
    private int maxRetryNumber = 5;
    void Start()
    {
        // Arriving from login, the tracker already exists; this guard starts it only when the hub
        // is entered without one.
        if (!Singleton<ZingTobiiEyeTracker>.InstanceCreated())
            Singleton<ZingTobiiEyeTracker>.Instance.Startup();

        Singleton<GameSystem>.Instance.GetCurrentController().SetTrackerUpdate(false);

        Cursor.visible = true;

        Singleton<FadeManager>.Instance.FadeIn(0.5f);
    }

    public void SearchForUser()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        searchEyeTrackingAccountsManager.OpenSearchEyeTrackingAccountsPopup();
    }

    public void FindUserWithUserID()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        UserIDPopup.OpenUserIDPopupWithAction(delegate ()
        {
            SceneManager.LoadScene("EyeTrackingUserHome");
        });
    }

    public void Logout()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        // Session data lives in statics that survive scene loads, so each value is reset here to
        // keep it from carrying over into the next login.
        GameSystem.loginResponseInfoZing = null;
        GameSystem.assessmentFilesInfo = null;
        GameSystem.userAssessmentSessions = null;
        GameSystem.assessmentSessionInfo = null;
        GameSystem.rawAssessmentData = "";
        GameSystem.reportAssessmentData = "";
        Singleton<GameSystem>.Instance.MentorID = string.Empty;
        Singleton<GameSystem>.Instance.MentorName = string.Empty;
        Singleton<GameSystem>.Instance.MentorEmail = string.Empty;
        EyeTrackingUserHome.ResetGameSystemAndUserRelatedVariables();
        ViewAssessmentsManager.userIDFocusedOn = "";
        ViewAssessmentsResultsManager.sessionGUIDFocusedOn = "";
        
        EyeTrackingUserHome.loadAssessmentSession = false;
        EyeTrackingUserHome.instructionsDone = false;
        EyeTrackingUserHome.calibrationDone = false;
        EyeTrackingUserHome.testCalibrationDone = false;
        EyeTrackingUserHome.backFromDataViewing = false;
        EyeTrackingUserHome.viewAssessmentsResultsRefreshState = EyeTrackingUserHome.ViewAssessmentsResultsRefreshAction.NO_REFRESH;
        EyeTrackingUserHome.shouldViewAssessmentsAfterChecklist = false;

        // Destroyed so that the login scene's Start brings up a fresh tracker.
        Singleton<ZingTobiiEyeTracker>.Destroy();

        SceneManager.LoadScene("EyeTrackingLogin");
    }
}
