/*
 * Drives the home screen for one participant in the eye-tracking flow. It shows the selected
 * user's profile, opens an assessment session when Start finds loadAssessmentSession set, and
 * builds a checklist that controls which step can be started next. Progress comes from three
 * static flags that outlive scene loads, from session info, and from per-test statuses held on
 * GameSystem. Every change ends in UpdateChecklist, which rebuilds the rows from scratch. Rows
 * route to calibration, the tracker test panel, the instructions scene, a results view, or
 * StartEyeTrackingAssessment, which picks the scene for the next test. Server requests run as
 * GameSystem coroutines; the failure handlers here retry them and, past a limit, show an error
 * popup that has its own retry action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine.SceneManagement;

public class EyeTrackingUserHome : MonoBehaviour
{
    
    /// <summary>
    /// Parent of the whole menu; it is hidden while the tracker test panel is shown, and
    /// ExitTestEyeTracker restores it.
    /// </summary>
    public Transform fullMenuRoot;
    /// <summary>
    /// mainMenu and assessmentSession are swapped as a pair: OpenSessionForParticipant hides the
    /// main menu and shows the session, and CloseDownAssessmentSession does the reverse.
    /// </summary>
    public Transform mainMenu;
    public Transform assessmentSession;
    public Transform calibration;
    public Transform testEyeTracking;

    public Button userHomeBackButton;
    public Button userHomeAssessmentsButton;
    public TextMeshProUGUI userProfileParticipantInfoText;
    public TextMeshProUGUI userProfileParticipantFooterText;
    public TextMeshProUGUI assessmentSessionParticipantNameText;
    /// <summary>
    /// Every child of each collection listed here is shown only in debug builds; Update re-applies
    /// this every frame.
    /// </summary>
    public Transform[] debugButtonsCollections;
    public TextMeshProUGUI calibrationResultText;
    public TobiiCalibrationManager tobiiCalibrationManager;
    public ViewAssessmentsManager viewAssessmentsManager;
    /// <summary>
    /// Holds the checklist rows; UpdateChecklist destroys and recreates all of its children on
    /// every call.
    /// </summary>
    public Transform assessmentChecklistContainer;

    /// <summary>
    /// Static fields keep their values across scene loads, so these flags carry state from one
    /// visit of this scene to the next; Start clears loadAssessmentSession as soon as it reads it,
    /// so the session state is requested once per setting.
    /// </summary>
    public static bool loadAssessmentSession = false;
    public static bool instructionsDone = false;
    /// <summary>
    /// Within this class, calibrationDone is set true only by ForceCalibrationDone.
    /// testCalibrationDone is set by ExitTestEyeTracker and ForceTestCalibrationDone.
    /// instructionsDone is overwritten from session info on every checklist build. All three are
    /// cleared when leaving the session or this user.
    /// </summary>
    public static bool calibrationDone = false;
    public static bool testCalibrationDone = false;
    public static bool backFromDataViewing = false;
    /// <summary>
    /// Retry numbers 0 through 5 start another request; only a number above this value shows the
    /// server error popup.
    /// </summary>
    private int maxRetryNumber = 5;
    /// <summary>
    /// Identifies a checklist row and decides which listener its action button gets; the row order
    /// comes from GetAssessmentChecklistItemsData, not from these numbers.
    /// </summary>
    public enum AssessmentChecklistItemType
    {
        INSTRUCTIONS = 0,
        CALIBRATE_EYE_TRACKER = 1,
        TEST_CALIBRATION = 2,
        READING_TEST = 3,
        HORIZONTAL_TEST = 4,
        VERTICAL_TEST = 5,
        CENTER_GAZE_TEST = 6,
        VIEW_RESULTS = 7,
        SMOOTH_PURSUIT_TEST = 8,
        SMOOTH_PURSUIT_AUDITORY_TEST = 9,
        SMOOTH_PURSUIT_VISUAL_TEST = 10,
        SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST = 11,
    }
    
    public enum ViewAssessmentsResultsRefreshAction
    {
        NO_REFRESH = 0,
        REFRESH_ALL_OPEN_ASSESSMENTS = 1,
        REFRESH_ALL_OPEN_ASSESSMENTS_AND_RESULTS = 2,
    }
    public static ViewAssessmentsResultsRefreshAction viewAssessmentsResultsRefreshState = ViewAssessmentsResultsRefreshAction.NO_REFRESH;
    /// <summary>
    /// Set by ChecklistItemViewResults just before it reloads this scene; the next Start opens the
    /// assessments popup once and clears the flag.
    /// </summary>
    public static bool shouldViewAssessmentsAfterChecklist = false;

    private void Start()
    {
		// Startup is called only when InstanceCreated returns false, so a tracker created in an
		// earlier scene is not started a second time.
		if(!Singleton<ZingTobiiEyeTracker>.InstanceCreated()){			
			Singleton<ZingTobiiEyeTracker>.Instance.Startup();
		}

        Singleton<GameSystem>.Instance.GetCurrentController().SetTrackerUpdate(true);
        tobiiCalibrationManager.Setup();

        //Reset game modes
        GameSystem.CurrentMode = ModeSetupTool.ModeType.None;
        GameSystem.CurrentProfileUsage = ModeSetupTool.ProfileUsage.None;
        Singleton<GameSystem>.Instance.SetReadingPlayback = false;

        userProfileParticipantInfoText.text = GetParticipantUserProfileInfo();
        // This footer is shown in place of the info text while an assessments popup is open (see
        // Update).
        userProfileParticipantFooterText.text = "Name: " + Singleton<GameSystem>.Instance.UserName + " GUID: " + Singleton<GameSystem>.Instance.UserID;

        if (loadAssessmentSession)
        {
            // Cleared before the request so that a later reload of this scene does not fetch the
            // session again unless the flag is set anew.
            loadAssessmentSession = false;

            assessmentSessionParticipantNameText.text = (!String.IsNullOrEmpty(Singleton<GameSystem>.Instance.UserName)) ? Singleton<GameSystem>.Instance.UserName : "";

            // Requests state for the current session GUID and assessment type, starting at retry
            // number 0. Success fills in the user details and opens the session panel; failure
            // goes to GetAssessmentSessionStateFailed.
            StartCoroutine(GameSystem.GetAssessmentSessionState(GetAssessmentSessionStateSuccess, GetAssessmentSessionStateFailed, new GameSystem.GetAssessmentSessionStateValues(Singleton<GameSystem>.Instance.CurrentSessionGUID, (int)GameSystem.CurrentAssessmentType), 0));
        }

        if (shouldViewAssessmentsAfterChecklist){
            viewAssessmentsManager.OpenViewAssessmentsPopup();
            shouldViewAssessmentsAfterChecklist = false;
        }

        // This flag is not reset here, so the popup opens on every Start for as long as it stays
        // set.
        if(backFromDataViewing){
            viewAssessmentsManager.OpenViewAssessmentsPopup();
        }

        Cursor.visible = true;
        Singleton<FadeManager>.Instance.FadeIn(0.5f);
    }

    public void CloseUserHomeAndGoToSearchHub()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // The user ID is copied before ResetGameSystemAndUserRelatedVariables clears UserID;
        // swapping these two lines would store an empty ID.
        ViewAssessmentsManager.userIDFocusedOn = Singleton<GameSystem>.Instance.UserID;
        ResetGameSystemAndUserRelatedVariables();
        // Checklist flags are cleared so that the next participant starts with nothing ticked.
        instructionsDone = false;
        calibrationDone = false;
        testCalibrationDone = false;

        SceneManager.LoadScene("EyeTrackingSearchHub");
    }
    private void Update(){
        foreach(Transform debugButtonsCollection in debugButtonsCollections){
            for (int i = 0; i < debugButtonsCollection.childCount; i++){
                debugButtonsCollection.GetChild(i).gameObject.SetActive(Debug.isDebugBuild);
            }
        }

        // The profile info, back button and assessments button show only while neither the
        // assessments popup nor its results popup is open. The footer shows in the opposite case,
        // so exactly one of the two profile texts is visible at a time.
        bool showVisibleUserSelectButtons = (!viewAssessmentsManager.IsViewAssessmentsPopupOpen() && !viewAssessmentsManager.viewAssessmentsResultsManager.IsViewAssessmentsResultsPopupOpen());
        userProfileParticipantInfoText.gameObject.SetActive(showVisibleUserSelectButtons);
        userHomeBackButton.gameObject.SetActive(showVisibleUserSelectButtons);
        userHomeAssessmentsButton.gameObject.SetActive(showVisibleUserSelectButtons);
        userProfileParticipantFooterText.gameObject.SetActive(!showVisibleUserSelectButtons);
    }
    public void TakeAssessment()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        bool validAge = false;

        // DateTime.Parse throws on a null or unparseable date of birth, and the catch treats that
        // as invalid. A date giving age 6 leaves validAge false; age 7 or more sets it true.
        try { 
            if(GameSystem.GetAge(DateTime.Parse(Singleton<GameSystem>.Instance.UserDOB)) >= 7)
                validAge = true;
        }
        catch(Exception e){
            validAge = false;
            Debug.Log("Take Assessment Age Exception: " + e.Message + ", STACK TRACE: " + e.StackTrace);
        }

        // Only a valid age opens the assessments popup; otherwise a general popup states the
        // date-of-birth rule.
        if(validAge == true) {

            viewAssessmentsManager.OpenViewAssessmentsPopup();    
        }
        else { 
            GameSystem.CreateGeneralPopup("DATE OF BIRTH INVALID", "Please check this user's date of birth in the Zing Admin System. Users must have a date of birth set and be 7 years old or above to complete an eye tracking assessment.", null, true);
        }
    }
    public void CloseAssessmentSession()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        CloseDownAssessmentSession();
    }

    /// <summary>
    /// Clears the session GUID and every stored user field on the GameSystem instance and turns off
    /// UseProfileAge. It does not touch the three checklist flags, so callers clear those
    /// themselves.
    /// </summary>
    public static void ResetGameSystemAndUserRelatedVariables()
    {
        Singleton<GameSystem>.Instance.CurrentSessionGUID = "";
        Singleton<GameSystem>.Instance.UserAge = "";
        Singleton<GameSystem>.Instance.UserDOB = "";
        Singleton<GameSystem>.Instance.UserEmail = "";
        Singleton<GameSystem>.Instance.UserTaskID = "";
        Singleton<GameSystem>.Instance.UserID = "";
        Singleton<GameSystem>.Instance.UserName = "";
        Singleton<GameSystem>.Instance.UseProfileAge = false;
    }

    private void CloseDownAssessmentSession()
    {
        // The flags are reset before the panels swap back, so a reopened session starts from an
        // unticked checklist.
        instructionsDone = false;
        calibrationDone = false;
        testCalibrationDone = false;

        assessmentSession.gameObject.SetActive(false);

        mainMenu.gameObject.SetActive(true);
    }
    public void CalibrateEyeTracker(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        // Calibration starts only if the device connection check passes; UpdateChecklist is handed
        // to the calibration manager as its callback.
        if(Singleton<GameSystem>.Instance.CheckEyeTrackingDeviceConnection(null)){
            tobiiCalibrationManager.StartCalibration(UpdateChecklist);
        }    
    }
    public void TestEyeTracker(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        if(Singleton<GameSystem>.Instance.CheckEyeTrackingDeviceConnection(null)){
            // The whole menu is hidden while the test panel is up; ExitTestEyeTracker reverses
            // this.
            fullMenuRoot.gameObject.SetActive(false);
            testEyeTracking.gameObject.SetActive(true);
        } 
    }
    public void ExitTestEyeTracker(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        // Leaving the test panel counts as completing the test-calibration step. The flag is set
        // before UpdateChecklist so that the rebuilt list shows the step ticked.
        testCalibrationDone = true;
        UpdateChecklist();

        testEyeTracking.gameObject.SetActive(false);
        fullMenuRoot.gameObject.SetActive(true);    
    }

    public void LoadEyeTrackingAssessment()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // The session state number is cast straight to ModeType, so the test that starts comes
        // from the reported session state, not from which row was pressed; every test row shares
        // this handler.
        StartEyeTrackingAssessment((ModeSetupTool.ModeType)GameSystem.assessmentSessionStateInfo.assessmentSessionState);
    }

    public void LoadPreAssessmentInstructions()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        SceneManager.LoadScene("PreAssessmentInstructions");
    }

    public void GetAssessmentSessionStateSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // The user name is always overwritten. The date of birth and age are updated only when the
        // session gives a non-empty date of birth, so an empty value keeps whatever was stored
        // before. The age is stored as a string, such as "9".
        Singleton<GameSystem>.Instance.UserName = GameSystem.assessmentSessionInfo.userName;
        if (!String.IsNullOrEmpty(GameSystem.assessmentSessionInfo.userDOB))
        {
            Singleton<GameSystem>.Instance.UserDOB = GameSystem.assessmentSessionInfo.userDOB;
            int age = GameSystem.GetAge((DateTime.Parse(Singleton<GameSystem>.Instance.UserDOB)));
            Singleton<GameSystem>.Instance.UserAge = age.ToString();
        }

        OpenSessionForParticipant();
    }

    private void OpenSessionForParticipant()
    {
        // The checklist is built before the session panel is shown, so the panel never appears
        // with stale rows.
        UpdateChecklist();

        mainMenu.gameObject.SetActive(false);

        assessmentSession.gameObject.SetActive(true);
    }

    /// <summary>
    /// Expects the child path TickArea/Tick holding an Image. A completed row gets the Secondary
    /// palette colour and any other row gets Grey, both at full alpha.
    /// </summary>
    private void SetAssessmentChecklistTick(Transform tick, bool value){
        ColourBank cb = ColourBank.GetColourBank();
        tick.Find("TickArea").Find("Tick").GetComponent<Image>().color = (value) ? cb.GetColourFromPalette(ColourBank.ColourType.Secondary, 1.0f) : cb.GetColourFromPalette(ColourBank.ColourType.Grey, 1.0f);
    }

    /// <summary>
    /// Data for one checklist row. canBeRedone defaults to false; when true, the row's action
    /// button stays enabled after completion.
    /// </summary>
    public class AssessmentChecklistItem
    {
        public string label;
        public AssessmentChecklistItemType type;
        public bool isCompleted;
        public bool canBeRedone;

        public AssessmentChecklistItem(string _label, AssessmentChecklistItemType _type, bool _isCompleted, bool _canBeRedone = false)
        {
            label = _label;
            type = _type;
            isCompleted = _isCompleted;
            canBeRedone = _canBeRedone;
        }
    }

    /// <summary>
    /// Builds the rows in display order. pass is ANDed cumulatively, so a row counts as completed
    /// only if it and every row before it are done. For example, with instructions done,
    /// calibration not done and test calibration done, only Instructions is ticked; every later row
    /// stays unticked even if its own status is true.
    /// </summary>
    public List<AssessmentChecklistItem> GetAssessmentChecklistItemsData(){

        List<AssessmentChecklistItem> assessmentChecklistItemsData = new List<AssessmentChecklistItem>();

        // Only the exact value "true" counts as done; a missing key or any other value gives
        // false, replacing any earlier in-memory value.
        if (GameSystem.assessmentSessionInfo.sessionInfo.ContainsKey("instructions_done"))
            instructionsDone = (GameSystem.assessmentSessionInfo.sessionInfo["instructions_done"] == "true") ? true : false;
        else
            instructionsDone = false;

        // The reading row needs both reading parts done.
        bool reading1status = CheckTestStatus("doneReading1");
        bool reading2status = CheckTestStatus("doneReading2");
        bool readingStatus = ((reading1status && reading2status) ? true : false);

        bool horizontalStatus = CheckTestStatus("doneHorizontal");
        bool verticalStatus = CheckTestStatus("doneVertical");
        bool centerStatus = CheckTestStatus("doneCenter");

        bool smoothPursuitStatus = CheckTestStatus("doneSmoothPursuit");
        bool smoothPursuitAuditoryStatus = CheckTestStatus("doneSmoothPursuitAuditory");
        bool smoothPursuitVisualStatus = CheckTestStatus("doneSmoothPursuitVisual");
        bool smoothPursuitAuditoryVisualStatus = CheckTestStatus("doneSmoothPursuitAuditoryVisual");

        bool pass = instructionsDone;
        assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Instructions", AssessmentChecklistItemType.INSTRUCTIONS, pass, true));
        pass = pass && calibrationDone;
        assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Calibrate Eye Tracker", AssessmentChecklistItemType.CALIBRATE_EYE_TRACKER, pass, true));
        pass = pass && testCalibrationDone;
        assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Test Calibration", AssessmentChecklistItemType.TEST_CALIBRATION, pass, true));

        // Neither part done gives "Reading"; only part 1 done gives "Continue Reading"; any other
        // combination gives "Reading".
        string readingTestLabel = (!reading1status && !reading2status) ? "Reading" : (reading1status && !reading2status) ? "Continue Reading" : "Reading";
        // The test rows depend on CurrentAssessmentType. A type not listed adds none, leaving the
        // three setup rows plus View Results.
        switch(GameSystem.CurrentAssessmentType){
            case GameSystem.AssessmentType.Initial_Standard_Assessment:
            case GameSystem.AssessmentType.Six_Month_Assessment:
            case GameSystem.AssessmentType.Additional_Standard_Assessment:
                pass = pass && readingStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem(readingTestLabel, AssessmentChecklistItemType.READING_TEST, pass));
                pass = pass && horizontalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Horizontal Saccades", AssessmentChecklistItemType.HORIZONTAL_TEST, pass));
                pass = pass && verticalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Vertical Saccades", AssessmentChecklistItemType.VERTICAL_TEST, pass));
                pass = pass && centerStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Center Gaze", AssessmentChecklistItemType.CENTER_GAZE_TEST, pass));
                break;

            case GameSystem.AssessmentType.Smooth_Pursuit_Assessment:
                pass = pass && smoothPursuitStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit", AssessmentChecklistItemType.SMOOTH_PURSUIT_TEST, pass));
                pass = pass && smoothPursuitAuditoryStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit Auditory", AssessmentChecklistItemType.SMOOTH_PURSUIT_AUDITORY_TEST, pass));
                pass = pass && smoothPursuitVisualStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit Visual", AssessmentChecklistItemType.SMOOTH_PURSUIT_VISUAL_TEST, pass));
                pass = pass && smoothPursuitAuditoryVisualStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit - Distractions", AssessmentChecklistItemType.SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST, pass));
                break;

            case GameSystem.AssessmentType.Standard_Assessment_Smooth_Pursuit:
                pass = pass && readingStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem(readingTestLabel, AssessmentChecklistItemType.READING_TEST, pass));
                pass = pass && horizontalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Horizontal Saccades", AssessmentChecklistItemType.HORIZONTAL_TEST, pass));
                pass = pass && verticalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Vertical Saccades", AssessmentChecklistItemType.VERTICAL_TEST, pass));
                pass = pass && centerStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Center Gaze", AssessmentChecklistItemType.CENTER_GAZE_TEST, pass));
                pass = pass && smoothPursuitStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit", AssessmentChecklistItemType.SMOOTH_PURSUIT_TEST, pass));
                break;

            case GameSystem.AssessmentType.Sport_Assessment_Smooth_Pursuit:
                pass = pass && horizontalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Horizontal Saccades", AssessmentChecklistItemType.HORIZONTAL_TEST, pass));
                pass = pass && verticalStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Vertical Saccades", AssessmentChecklistItemType.VERTICAL_TEST, pass));
                pass = pass && centerStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Center Gaze", AssessmentChecklistItemType.CENTER_GAZE_TEST, pass));
                pass = pass && smoothPursuitStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit", AssessmentChecklistItemType.SMOOTH_PURSUIT_TEST, pass));
                pass = pass && smoothPursuitAuditoryVisualStatus;
                assessmentChecklistItemsData.Add(new AssessmentChecklistItem("Smooth Pursuit - Distractions", AssessmentChecklistItemType.SMOOTH_PURSUIT_AUDITORY_VISUAL_TEST, pass));
                break;
        }
    
        // View Results is never completed, so its button stays enabled. Its content becomes
        // visible only once the row before it is complete.
        assessmentChecklistItemsData.Add(new AssessmentChecklistItem("View Results", AssessmentChecklistItemType.VIEW_RESULTS, false));

        return assessmentChecklistItemsData;
    }

    

    /// <summary>
    /// An identifier missing from the statuses counts as not done.
    /// </summary>
    private bool CheckTestStatus(string identifier){
        if(!GameSystem.assessmentSessionStateInfo.assessmentsStatuses.ContainsKey(identifier))
            return false;
        return GameSystem.assessmentSessionStateInfo.assessmentsStatuses[identifier];
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount and GetChild stay valid while
    /// this loop walks the old rows.
    /// </summary>
    private void ResetChecklist(){
        for(int i = 0; i < assessmentChecklistContainer.childCount; i++){
            Destroy(assessmentChecklistContainer.GetChild(i).gameObject);
        }
    }
    public void UpdateChecklist(){
        ResetChecklist();
        List<AssessmentChecklistItem> assessmentChecklistItemsData = GetAssessmentChecklistItemsData();
        
        foreach(var item in assessmentChecklistItemsData){
            // Each row receives the row before it so it can hide its content until that row is
            // complete; the first row receives null. IndexOf finds the right position because
            // every item is a separate instance.
            AddChecklistItem(item, (assessmentChecklistItemsData.IndexOf(item) != 0) ? assessmentChecklistItemsData[(assessmentChecklistItemsData.IndexOf(item) - 1)] : null);
        }
    }
    private void AddChecklistItem(AssessmentChecklistItem checklistItemData, AssessmentChecklistItem previousChecklistItemData){
        // Loads the row prefab from Resources and resets its local transform after parenting, so
        // it sits in the container's layout. The row is named from its type, such as
        // READING_TEST_CHECKLIST_ITEM.
        Transform newChecklistItem = Instantiate(Resources.Load<Transform>("AssessmentChecklistItem"));
    
        newChecklistItem.SetParent(assessmentChecklistContainer);
        newChecklistItem.localPosition = Vector3.zero;
        newChecklistItem.localRotation = Quaternion.identity;
        newChecklistItem.localScale = Vector3.one;

        newChecklistItem.name = checklistItemData.type.ToString() + "_CHECKLIST_ITEM";
        
        SetAssessmentChecklistTick(newChecklistItem, checklistItemData.isCompleted);
        
        // for visibility and to fix reset
        newChecklistItem.gameObject.SetActive(true);
        // Children are visible only for the first row or when the previous row is completed. For
        // example, with Instructions complete and calibration not, the Calibrate row shows but the
        // Test Calibration row's children are hidden.
        for(int i = 0; i < newChecklistItem.childCount; i++){
            newChecklistItem.GetChild(i).gameObject.SetActive(((previousChecklistItemData == null) || (previousChecklistItemData != null && previousChecklistItemData.isCompleted == true)) ? true : false);
        }
        
        newChecklistItem.Find("TextArea").Find("Text").GetComponent<TextMeshProUGUI>().text = checklistItemData.label;
        
        Button actionButton = newChecklistItem.Find("ActionButton").GetComponent<Button>();
        // Existing listeners are removed first so that each row has exactly one handler.
        actionButton.onClick.RemoveAllListeners();
        // The three setup rows are always clickable. A completed test row is disabled. View
        // Results is always enabled because it is never completed.
        actionButton.enabled = (!checklistItemData.isCompleted || checklistItemData.canBeRedone) ? true : false;
        switch(checklistItemData.type){
            case AssessmentChecklistItemType.INSTRUCTIONS:
                actionButton.onClick.AddListener(LoadPreAssessmentInstructions);
                break;
            case AssessmentChecklistItemType.CALIBRATE_EYE_TRACKER:
                actionButton.onClick.AddListener(CalibrateEyeTracker);
                break;
            case AssessmentChecklistItemType.TEST_CALIBRATION:
                actionButton.onClick.AddListener(TestEyeTracker);
                break;
            case AssessmentChecklistItemType.VIEW_RESULTS:
                actionButton.onClick.AddListener(ChecklistItemViewResults);
                break;
            // Every test row, whatever its type, uses LoadEyeTrackingAssessment.
            default:
                actionButton.onClick.AddListener(LoadEyeTrackingAssessment);
                break;
        }
    }
    private void ChecklistItemViewResults(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // Stores the user ID and reloads this scene with shouldViewAssessmentsAfterChecklist set,
        // so the new Start opens the assessments popup. The cleared flags make the checklist start
        // over.
        ViewAssessmentsManager.userIDFocusedOn = Singleton<GameSystem>.Instance.UserID;
        shouldViewAssessmentsAfterChecklist = true;
        instructionsDone = false;
        calibrationDone = false;
        testCalibrationDone = false;

        SceneManager.LoadScene("EyeTrackingUserHome");
    }

    public void RetryGetAssessmentSessionState(GameSystem.GetAssessmentSessionStateValues values, Action success)
    {
        // Used as the retry action of the server error popup; it restarts the retry cycle at
        // number 0.
        GetAssessmentSessionStateFailed(0, values, success);
    }

    public void GetAssessmentSessionStateFailed(int _retryNumber, GameSystem.GetAssessmentSessionStateValues values, Action success)
    {
        // Example: a failure reported with number 5 starts another request with 5; a failure
        // reported with 6 removes the loading popup and shows the error popup instead.
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryGetAssessmentSessionState, values, success);
        }
        else
            StartCoroutine(GameSystem.GetAssessmentSessionState(success, GetAssessmentSessionStateFailed, values, _retryNumber));
    }

    public void StartEyeTrackingAssessment(ModeSetupTool.ModeType testType)
    {
        // Nothing happens unless the device check passes. Horizontal and vertical tests go through
        // PracticeAssessment with the follow-on scene name stored, and CurrentMode is not set for
        // them here. Center, reading and smooth pursuit tests set CurrentMode and load their own
        // scene directly.
        if (Singleton<GameSystem>.Instance.CheckEyeTrackingDeviceConnection(null))
        {
            switch (testType){
                case ModeSetupTool.ModeType.Assessment_Horizontal:
                    Singleton<GameSystem>.Instance.SceneFollowingPractice = "Assessment_Horizontal";
                break;
                case ModeSetupTool.ModeType.Assessment_Vertical:
                    Singleton<GameSystem>.Instance.SceneFollowingPractice = "Assessment_Vertical";
                break;
            }

            if (testType == ModeSetupTool.ModeType.Assessment_Horizontal || testType == ModeSetupTool.ModeType.Assessment_Vertical)
            {
                SceneManager.LoadScene("PracticeAssessment");
            }
            else if(testType == ModeSetupTool.ModeType.Assessment_Center)
            {
                GameSystem.CurrentMode = testType;
                SceneManager.LoadScene("Assessment_Centre");
            }
            else if (GameSystem.IsReadingTest(testType))
            {
                GameSystem.CurrentMode = testType;
                SceneManager.LoadScene("Assessment_Reading");
            }
            else if (GameSystem.IsSmoothPursuitTest(testType))
            {
                GameSystem.CurrentMode = testType;
                switch (testType)
                {
                    case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit:
                        SceneManager.LoadScene("Assessment_Smooth_Pursuit");
                        break;
                    case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory:
                        SceneManager.LoadScene("Assessment_Smooth_Pursuit_Auditory");
                        break;
                    case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual:
                        SceneManager.LoadScene("Assessment_Smooth_Pursuit_Visual");
                        break;
                    case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual:
                        SceneManager.LoadScene("Assessment_Smooth_Pursuit_Auditory_Visual");
                        break;
                }
            }

            // LoadScene completes on the next frame, so this assignment still runs before the new
            // scene starts. It is applied even when testType matched no branch.
            GameSystem.CurrentProfileUsage = ModeSetupTool.ProfileUsage.IDAndAge;
        }
    }

    public void ForceInstructionsDone()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // Writes instructions_done = "true" to the session info for the current user and session.
        // Success removes the loading popup and rebuilds the checklist.
        StartCoroutine(GameSystem.UpdateAssessmentSessionInfo(UpdateAssessmentSessionInfoSuccess, UpdateAssessmentSessionInfoFailed, new GameSystem.UpdateAssessmentSessionInfoValues(Singleton<GameSystem>.Instance.UserID, Singleton<GameSystem>.Instance.CurrentSessionGUID, "instructions_done", "true"), 0));
    }

    public void UpdateAssessmentSessionInfoSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        UpdateChecklist();
    }

    public void RetryUpdateAssessmentSessionInfo(GameSystem.UpdateAssessmentSessionInfoValues values, Action success)
    {
        UpdateAssessmentSessionInfoFailed(0, values, success);
    }

    public void UpdateAssessmentSessionInfoFailed(int _retryNumber, GameSystem.UpdateAssessmentSessionInfoValues values, Action success)
    {
        // Uses the same retry limit and popup flow as GetAssessmentSessionStateFailed.
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup(RetryUpdateAssessmentSessionInfo, values, success);
        }
        else
            StartCoroutine(GameSystem.UpdateAssessmentSessionInfo(success, UpdateAssessmentSessionInfoFailed, values, _retryNumber));
            
    }

    public void ForceCalibrationDone()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // Marks the step done without running calibration, then rebuilds the checklist.
        calibrationDone = true;
        UpdateChecklist();
    }

    public void ForceTestCalibrationDone()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        testCalibrationDone = true;
        UpdateChecklist();
    }

    public void ForceAssessment(string forcedTestType)
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        // The string is converted through ModeSetupTool.GetModeType, then goes through the same
        // device check and scene routing as a normal start.
        ModeSetupTool.ModeType forcedTestModeType = ModeSetupTool.GetModeType(forcedTestType);
        StartEyeTrackingAssessment(forcedTestModeType);
    }

    string GetParticipantUserProfileInfo()
    {
        string toReturn = "";

        toReturn += "Name: " + Singleton<GameSystem>.Instance.UserName + "\n\n";

        toReturn += "GUID: " + Singleton<GameSystem>.Instance.UserID + "\n\n";

        toReturn += "Email: " + Singleton<GameSystem>.Instance.UserEmail + "\n\n";

        DateTime dateOfBirth;
        // TryParse means an unparseable date of birth leaves the date and age fields blank instead
        // of throwing; a parsed date is shown in MM/dd/yyyy form.
        bool hasDateOfBirth = DateTime.TryParse(Singleton<GameSystem>.Instance.UserDOB, out dateOfBirth);

        toReturn += "Date of Birth: " + (hasDateOfBirth ? dateOfBirth.ToString("MM/dd/yyyy") : "") + "\n\n";

        toReturn += "Age: " + (hasDateOfBirth ? GameSystem.GetAge(dateOfBirth).ToString() : "");

        return toReturn;
    }
}
