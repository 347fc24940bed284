using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using LitJson;

#if UNITY_WEBGL && !UNITY_EDITOR
#endif

public class GameSystem : Singleton<GameSystem>
{
    #region Version Info
    public const string cortexVersion = "1.0.0.0.5_EyeTracking";
    public const string appVersion = "1.07.020";

    public const string companyName = "Example Vision Ltd.";
    public const string productName = "ZingEyeTracking";
    public const string productNameWebGLViewer = "ZingEyeTrackingWebGLViewer";
    public const string bundleIdentifier = "com.melrazo.zpeyetracking";

    public static int FixedScreenWidth = 1920;
    public static int FixedScreenHeight = 1080;
    #endregion

    #region App Variables
    public static ModeSetupTool.ModeType CurrentMode = ModeSetupTool.ModeType.Assessment_Horizontal;
    public static AssessmentType CurrentAssessmentType = AssessmentType.Initial_Standard_Assessment;
    public static ModeSetupTool.ProfileUsage CurrentProfileUsage = ModeSetupTool.ProfileUsage.None;
    public static string CurrentAssessmentGUID;
    [NonSerialized] public static AppTypeBuild appTypeBuild = AppTypeBuild.Production;

    public static Dictionary<string, string> platformAppAccessData;

    public static LoginResponseInfoZing loginResponseInfoZing;

    public static string updateVersionResponse;

    public static List<UserAssessmentSession> userAssessmentSessions;
    public static UserAssessmentSession assessmentSessionInfo;
    public static AssessmentFilesInfo assessmentFilesInfo;
    public static string rawAssessmentData;
    public static string reportAssessmentData;
    public static AssessmentSessionStateInfo assessmentSessionStateInfo;
    public static VerifyUserIDResult verifyUserIDResult;
    public static SearchEyeTrackingAccountsResult searchEyeTrackingAccountsResult;
    public static AssessmentPermissionsData assessmentPermissionsData;
    public static AppLinksData appLinksData;
    #endregion

    #region Server URLs
    public static string debugAppServerURL = "http://app.dev.example/";
    public static string stagingAppServerURL = "http://app.staging.example/";
    public static string productionAppServerURL = "https://app.service.example/";
    public static string debugPortalURL = "http://portal.dev.example/";
    public static string stagingPortalURL = "http://portal.staging.example/";
    public static string productionPortalURL = "https://portal.service.example/";
    public static string debugAdminSystemURL = "http://admin.dev.example/";
    public static string stagingAdminSystemURL = "http://admin.staging.example/";
    public static string productionAdminSystemURL = "https://admin.service.example/";

    public static string debugCortexURL = debugAppServerURL + "cortex/" + cortexVersion + "/";
    public static string stagingCortexURL = stagingAppServerURL + "cortex/" + cortexVersion + "/";
    public static string productionCortexURL = productionAppServerURL + "cortex/"+ cortexVersion + "/";

    public static string GetAppServerURL()
    {
        switch (appTypeBuild)
        {
            case AppTypeBuild.Dev:
                return debugAppServerURL;
            case AppTypeBuild.Staging:
                return stagingAppServerURL;
            case AppTypeBuild.Production:
            default:
                return productionAppServerURL;
        }
    }
    public static string GetCortexURL()
    {
        switch (appTypeBuild)
        {
            case AppTypeBuild.Dev:
                return debugCortexURL;
            case AppTypeBuild.Staging:
                return stagingCortexURL;
            case AppTypeBuild.Production:
            default:
                return productionCortexURL;
        }
    }
    public static string GetPortalURL()
    {
        switch (appTypeBuild)
        {
            case AppTypeBuild.Dev:
                return debugPortalURL;
            case AppTypeBuild.Staging:
                return stagingPortalURL;
            case AppTypeBuild.Production:
            default:
                return productionPortalURL;
        }
    }
    public static string GetAdminSystemURL()
    {
        switch (appTypeBuild)
        {
            case AppTypeBuild.Dev:
                return debugAdminSystemURL;
            case AppTypeBuild.Staging:
                return stagingAdminSystemURL;
            case AppTypeBuild.Production:
            default:
                return productionAdminSystemURL;
        }
    }

    public static void SetAppTypeBuild(AppTypeBuild build, Action afterBuildChange = null)
    {
        Debug.Log("Debug - Change App Type Build - " + build.ToString());
        appTypeBuild = build;

        if (afterBuildChange != null) afterBuildChange();
    }
    #endregion

    #region Gameplay Properties
    public string UserID { get; set; }
    public string UserName { get; set; }
    public string UserDOB { get; set; }
    public string UserEmail { get; set; }
    public string UserTaskID { get; set; }
    public string UserAge { get; set; }
    public string MentorID { get; set; }
    public string MentorName { get; set; }
    public string MentorEmail { get; set; }
    public string CurrentSessionGUID { get; set; }
    public bool UseProfileAge { get; set; } // Gameplay Setting
    public string SceneFollowingProfile { get; set; }  // Gameplay Setting
    public string SceneFollowingPractice { get; set; } // Gameplay Setting
    public string LastFilePath { get; set; } // Last selected file path from the data directory
    public bool ComeFromBootstrap { get; set; } // Used for the calibration screen when we come from the bootstrap
    public GameObject TrackerObject { get; set; } // Holds the tracker prefeb
    public float GameplayStartTime { get; set; } // Time at the begining of gameplay

    [NonSerialized] public bool SetReadingPlayback;
    [NonSerialized] public bool SetInMainMenu;
    #endregion

    #region Control Variables
    public enum ControllerType
    {
        None = -1,
        Mouse = 0,
        Tobii = 1,
        Gazepoint = 2
    };
    ControllerType m_cachedControllerType = ControllerType.None;

    [SerializeField]
    ControllerData[] m_controllerData;
    [Serializable]
    struct ControllerData
    {
        public ControllerType m_controllerType;
        public ControllerBase m_controller;

        public ControllerData(ControllerType type, ControllerBase baseScript)
        {
            m_controllerType = type;
            m_controller = baseScript;
        }
    }
    [SerializeField] ControllerType m_controllerType;

    float m_endGameplayTime;
    #endregion

    #region Singleton Implementation
    // unless explicitly destroyed - these dont get removed - they follow between scenes

    ///////////////////
    // Awake
    //
    //
    /////////////////// 
    void Awake()
    {
        if (Instance != this)
        {
            GameObject.Destroy(this.gameObject);
        }

        Application.targetFrameRate = 65;

        // keeps the singleton instance on the scene change
        DontDestroyOnLoad(gameObject);

        // Default variables
        LastFilePath = Application.dataPath;
        MentorID = "";
        MentorName = "";
        MentorEmail = "";
        UserTaskID = "";
    }

    ///////////////////
    // Update
    //
    //
    /////////////////// 
    void Update()
    {
        if (m_controllerType != m_cachedControllerType)
        {
            UpdateControllerType();
            m_cachedControllerType = m_controllerType;

            if (m_cachedControllerType == ControllerType.Mouse)
                Cursor.visible = true;
        }
    }
    #endregion

    #region Controller Functions
    ///////////////////
    // SetControllerType
    //
    //
    ///////////////////
    public void SetControllerType(ControllerType newType)
    {
        m_controllerType = newType;
    }

    ///////////////////
    // GetControllerType
    //
    //
    /////////////////// 
    public ControllerType GetControllerType()
    {
        return m_controllerType;
    }

    ///////////////////
    // UpdateControllerType
    //
    //
    /////////////////// 
    public void UpdateControllerType()
    {
        foreach (var controllerData in m_controllerData)
        {
            EnableControllerType(controllerData.m_controllerType, false);
        }

        EnableControllerType(m_controllerType, true);
    }

    ///////////////////
    // GetCurrentController
    //
    //
    /////////////////// 
    public ControllerBase GetCurrentController()
    {
        return m_controllerData[(int)m_controllerType].m_controller;
    }
    #endregion

    #region Timing
    ///////////////////
    // ResetGameplayTimers
    //
    //
    /////////////////// 
    public void ResetGameplayTimers()
    {
        m_endGameplayTime = 0.0f;
        GameplayStartTime = 0.0f;
    }

    ///////////////////
    // GetCurrentGameTime
    //
    //
    /////////////////// 
    public float GetCurrentGameTime()
    {
        if (m_endGameplayTime == 0.0f)
        {
            return (Time.time - GameplayStartTime);
        }
        else
        {
            return m_endGameplayTime;
        }
    }

    ///////////////////
    // StopGameTime
    //
    //
    /////////////////// 
    public void StopGameTime()
    {
        m_endGameplayTime = (Time.time - GameplayStartTime);
    }
    #endregion

    #region Utility Functions
    ///////////////////
    // EnableControllerType
    //
    //
    /////////////////// 
    void EnableControllerType(ControllerType controllerType, bool enable)
    {
        int index = FindControllerTypeIndex(controllerType);

        m_controllerData[index].m_controller.enabled = enable;
    }

    ///////////////////
    // FindControllerTypeIndex
    //
    //
    /////////////////// 
    int FindControllerTypeIndex(ControllerType controllerType)
    {
        for (int index = 0; index < m_controllerData.Length; index++)
        {
            if (m_controllerData[index].m_controllerType == controllerType)
            {
                return index;
            }
        }

        Debug.LogError("GameSystem::FindControllerTypeIndex - Cannot find controllerType: " + controllerType.ToString());
        return 0;
    }
    #endregion

    #region Network
    public static System.Collections.IEnumerator HasPlatformGotAccess(Action callbackSuccess, Action<int, Action> callbackFailed, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("platform", GetPlatformString()));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/HasPlatformGotAccess.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        platformAppAccessData = JsonMapper.ToObject<Dictionary<string, string>>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator CheckLoginZing(Action<bool, string> callbackSuccess, Action<int, CheckLoginValues, Action<bool, string>> callbackFailed, CheckLoginValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("loginToken", Crypto_MELNETRA.ENCRYPT(JsonMapper.ToJson(new LoginToken(data.email, data.password)))));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/checkLoginZing.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    string requestDataString = "";

                    try
                    {
                        requestDataString = Crypto_MELNETRA.DECRYPT(request.downloadHandler.text);
                    }
                    catch (Exception ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                    char[] charsToTrim = { ' ', '\t', '\r', '\n', '\0' };
                    var responseString = requestDataString.Trim(charsToTrim);

                    try
                    {
                        var response = JsonMapper.ToObject<LoginResponseInfoZing>(responseString);

                        loginResponseInfoZing = response;

                        if (response.status == "success")
                        {
                            if (callbackSuccess != null)
                                callbackSuccess(true, "");
                        }
                        else if (response.status == "error")
                        {
                            Debug.Log(response.error_message);

                            if (callbackSuccess != null)
                                callbackSuccess(false, response.error_message);
                        }

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator UpdateLoginAnalytics(Action callbackSuccess, Action<int, UpdateLoginAnalyticsValues, Action> callbackFailed, UpdateLoginAnalyticsValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("tester_guid", data.testerGUID));
        formData.Add(new MultipartFormDataSection("loginTime", SQLDateTime(DateTime.Now)));
        formData.Add(new MultipartFormDataSection("build_version", appVersion));
        formData.Add(new MultipartFormDataSection("cortex_version", cortexVersion));
        formData.Add(new MultipartFormDataSection("device_platform", GetPlatformString()));
        formData.Add(new MultipartFormDataSection("device_model", SystemInfo.deviceModel));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/UpdateLoginAnalytics.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                    if (callbackSuccess != null)
                        callbackSuccess();
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator CheckVersionForUpdate(Action callbackSuccess, Action<int, CheckVersionForUpdateValues, Action> callbackFailed, CheckVersionForUpdateValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("appVersion", data.appVersion));
        formData.Add(new MultipartFormDataSection("platform", GetPlatformString()));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/CheckVersionForUpdate.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                    updateVersionResponse = request.downloadHandler.text;

                    if (callbackSuccess != null)
                        callbackSuccess();
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator PostEyeTrackingAssessmentData(Action callbackSuccess, Action<int, PostEyeTrackingAssessmentDataValues, Action> callbackFailed, PostEyeTrackingAssessmentDataValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("sessionGUID", data.sessionGUID));
        formData.Add(new MultipartFormDataSection("assessmentGUID", data.newAssessmentGUID));
        formData.Add(new MultipartFormDataSection("assessmentType", data.assessmentType.ToString()));
        formData.Add(new MultipartFormDataSection("testType", data.testType));
        if (!string.IsNullOrEmpty(data.rawDataFilename)) formData.Add(new MultipartFormDataSection("rawDataFilename", data.rawDataFilename));
        if (!string.IsNullOrEmpty(data.reportDataFilename)) formData.Add(new MultipartFormDataSection("reportDataFilename", data.reportDataFilename));
        if (!string.IsNullOrEmpty(data.rawData)) formData.Add(new MultipartFormDataSection("rawData", data.rawData));
        if (!string.IsNullOrEmpty(data.reportData)) formData.Add(new MultipartFormDataSection("reportData", data.reportData));
        if (!string.IsNullOrEmpty(data.userID)) formData.Add(new MultipartFormDataSection("userID", data.userID));
        if (!string.IsNullOrEmpty(data.userName)) formData.Add(new MultipartFormDataSection("userName", data.userName));
        if (!string.IsNullOrEmpty(data.userDOB)) formData.Add(new MultipartFormDataSection("userDOB", data.userDOB));
        if (!string.IsNullOrEmpty(data.userEmail)) formData.Add(new MultipartFormDataSection("userEmail", data.userEmail));
        if (!string.IsNullOrEmpty(data.mentorID)) formData.Add(new MultipartFormDataSection("mentorID", data.mentorID));
        if (!string.IsNullOrEmpty(data.mentorName)) formData.Add(new MultipartFormDataSection("mentorName", data.mentorName));
        if (!string.IsNullOrEmpty(data.mentorEmail)) formData.Add(new MultipartFormDataSection("mentorEmail", data.mentorEmail));
        if (!string.IsNullOrEmpty(data.taskID)) formData.Add(new MultipartFormDataSection("taskID", data.taskID));
        formData.Add(new MultipartFormDataSection("debug", data.debug.ToString()));
        formData.Add(new MultipartFormDataSection("logType", data.logType));
        formData.Add(new MultipartFormDataSection("deviceTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/PostEyeTrackingAssessmentData.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                webGLcoroutineMethodName = "PostEyeTrackingAssessmentData";
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    webGLcoroutineMethodName = "PostEyeTrackingAssessmentData";
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                    if (callbackSuccess != null)
                        callbackSuccess();
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator PostPupilSizeData(Action callbackSuccess, Action<int, PostPupilSizeDataValues, Action> callbackFailed, PostPupilSizeDataValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("sessionGUID", data.sessionGUID));
        formData.Add(new MultipartFormDataSection("assessmentGUID", data.newAssessmentGUID));
        formData.Add(new MultipartFormDataSection("testType", data.testType));
        if (!string.IsNullOrEmpty(data.rawDataFilename)) formData.Add(new MultipartFormDataSection("rawDataFilename", data.rawDataFilename));
        if (!string.IsNullOrEmpty(data.reportDataFilename)) formData.Add(new MultipartFormDataSection("reportDataFilename", data.reportDataFilename));
        if (!string.IsNullOrEmpty(data.rawData)) formData.Add(new MultipartFormDataSection("rawData", data.rawData));
        if (!string.IsNullOrEmpty(data.reportData)) formData.Add(new MultipartFormDataSection("reportData", data.reportData));
        if (!string.IsNullOrEmpty(data.userID)) formData.Add(new MultipartFormDataSection("userID", data.userID));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/PostPupilSizeData.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                webGLcoroutineMethodName = "PostPupilSizeData";
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    webGLcoroutineMethodName = "PostPupilSizeData";
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    
                    if (callbackSuccess != null)
                        callbackSuccess();
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetUserAssessmentSessions(Action callbackSuccess, Action<int, GetUserAssessmentSessionsValues, Action> callbackFailed, GetUserAssessmentSessionsValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));
        formData.Add(new MultipartFormDataSection("getHasResultsData", "1"));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetUserAssessmentSessions.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        userAssessmentSessions = JsonMapper.ToObject<List<UserAssessmentSession>>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAssessmentSessionInfo(Action callbackSuccess, Action<int, GetAssessmentSessionInfoValues, Action> callbackFailed, GetAssessmentSessionInfoValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));
        formData.Add(new MultipartFormDataSection("sessionGUID", data.sessionGUID));
        formData.Add(new MultipartFormDataSection("getHasResultsData", "1"));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetAssessmentSessionInfo.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        assessmentSessionInfo = JsonMapper.ToObject<UserAssessmentSession>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator AddNewAssessmentSessionInfo(Action callbackSuccess, Action<int, AddNewAssessmentSessionInfoValues, Action> callbackFailed, AddNewAssessmentSessionInfoValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));
        formData.Add(new MultipartFormDataSection("getHasResultsData", "1"));
        formData.Add(new MultipartFormDataSection("logType", data.logType));
        formData.Add(new MultipartFormDataSection("assessmentType", ((int)data.assessmentType).ToString()));
        formData.Add(new MultipartFormDataSection("deviceTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/AddNewAssessmentSessionInfo.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        assessmentSessionInfo = JsonMapper.ToObject<UserAssessmentSession>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator UpdateAssessmentSessionInfo(Action callbackSuccess, Action<int, UpdateAssessmentSessionInfoValues, Action> callbackFailed, UpdateAssessmentSessionInfoValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));
        formData.Add(new MultipartFormDataSection("sessionGUID", data.sessionGUID));
        formData.Add(new MultipartFormDataSection("getHasResultsData", "1"));
        formData.Add(new MultipartFormDataSection("key", data.key));
        formData.Add(new MultipartFormDataSection("value", data.value));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/UpdateAssessmentSessionInfo.php", formData))
        {
            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        assessmentSessionInfo = JsonMapper.ToObject<UserAssessmentSession>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAssessmentFilesInfo(Action callbackSuccess, Action<int, GetAssessmentFilesInfoValues, Action> callbackFailed, GetAssessmentFilesInfoValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        assessmentFilesInfo = new AssessmentFilesInfo();
        assessmentFilesInfo.fileInfoCollections = new Dictionary<string, FilesInfoCollection>();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));
        if (!string.IsNullOrEmpty(data.mentorID)) formData.Add(new MultipartFormDataSection("mentorID", data.mentorID));
        formData.Add(new MultipartFormDataSection("addLastTestResultTimestamp", data.addLastTestResultTimestamp ? "1" : "0"));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetAssessmentFilesInfo.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        if (request.downloadHandler.text == "NO_RESULTS")
                        {
                            assessmentFilesInfo = new AssessmentFilesInfo();
                            assessmentFilesInfo.fileInfoCollections = new Dictionary<string, FilesInfoCollection>();
                        }
                        else
                        {
                            assessmentFilesInfo = JsonMapper.ToObject<AssessmentFilesInfo>(request.downloadHandler.text);
                        }
                        
                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetWebGLAssessmentFilesInfo(Action<GetWebGLAssessmentFilesInfoValues> callbackSuccess, Action<int, GetWebGLAssessmentFilesInfoValues, Action<GetWebGLAssessmentFilesInfoValues>> callbackFailed, GetWebGLAssessmentFilesInfoValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("assessmentGUID", data.assessmentGUID));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetWebGLAssessmentFilesInfo.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                webGLcoroutineMethodName = "GetWebGLAssessmentFilesInfo";
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        if (request.downloadHandler.text == "NO_RESULTS")
                        {
                            assessmentFilesInfo = new AssessmentFilesInfo();
                            assessmentFilesInfo.fileInfoCollections = new Dictionary<string, FilesInfoCollection>();
                        }
                        else
                        {
                            assessmentFilesInfo = JsonMapper.ToObject<AssessmentFilesInfo>(request.downloadHandler.text);
                        }

                        if (callbackSuccess != null)
                            callbackSuccess(data);

                        webGLcoroutineMethodName = "GetWebGLAssessmentFilesInfo";
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken, null, Debug.isDebugBuild);
                    }
                    catch (JsonException ex)
                    {
                        webGLcoroutineMethodName = "GetWebGLAssessmentFilesInfo";
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAssessmentFile(Action<GetAssessmentFileValues> callbackSuccess, Action<int, GetAssessmentFileValues, Action<GetAssessmentFileValues>> callbackFailed, GetAssessmentFileValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mode", data.mode));
        formData.Add(new MultipartFormDataSection("fileType", data.fileType));
        if (!string.IsNullOrEmpty(data.rawDataFullRemoteURL)) formData.Add(new MultipartFormDataSection("rawDataFullRemoteURL", data.rawDataFullRemoteURL));
        if (!string.IsNullOrEmpty(data.reportDataFullRemoteURL)) formData.Add(new MultipartFormDataSection("reportDataFullRemoteURL", data.reportDataFullRemoteURL));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetAssessmentFile.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                webGLcoroutineMethodName = "GetAssessmentFile";
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    if (request.downloadHandler.text == "ERROR_ASSESSMENT_DOES_NOT_EXIST" || request.downloadHandler.text == "ERROR_FILE_DOES_NOT_EXIST")
                    {
                        webGLcoroutineMethodName = "GetAssessmentFile";
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                        CreateGeneralPopup("ASSESSMENT FILE DOWNLOAD ERROR", "Assessment or data can not be found and downloaded", null);

                        if (callbackSuccess != null)
                            callbackSuccess(null);
                    }
                    else
                    {
                        webGLcoroutineMethodName = "GetAssessmentFile";
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                        if (data.fileType == "raw_data")
                        {
                            rawAssessmentData = request.downloadHandler.text;
                        }
                        else if (data.fileType == "report_data")
                        {
                            reportAssessmentData = request.downloadHandler.text;
                        }

                        if (callbackSuccess != null)
                            callbackSuccess(data);
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAssessmentSessionState(Action callbackSuccess, Action<int, GetAssessmentSessionStateValues, Action> callbackFailed, GetAssessmentSessionStateValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("assessmentSessionGUID", data.assessmentSessionGUID));
        formData.Add(new MultipartFormDataSection("assessmentType", data.assessmentType.ToString()));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetAssessmentSessionState.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        assessmentSessionStateInfo = JsonMapper.ToObject<AssessmentSessionStateInfo>(request.downloadHandler.text);

                        Debug.Log("GetAssessmentSessionState::Success (" + timeTaken + ") " + request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator VerifyUserID(Action callbackSuccess, Action<int, VerifyUserIDValues, Action> callbackFailed, VerifyUserIDValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        verifyUserIDResult = null;

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("userID", data.userID));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/VerifyUserID.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        verifyUserIDResult = JsonMapper.ToObject<VerifyUserIDResult>(request.downloadHandler.text);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }

                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                    if (callbackSuccess != null)
                        callbackSuccess();
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator SearchEyeTrackingAccounts(Action<bool, string> callbackSuccess, Action<int, SearchEyeTrackingAccountValues, Action<bool, string>> callbackFailed, SearchEyeTrackingAccountValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("mentorID", data.mentorID));
        formData.Add(new MultipartFormDataSection("page", data.page.ToString()));
        if (!string.IsNullOrEmpty(data.searchKeyword)) formData.Add(new MultipartFormDataSection("searchKeyword", data.searchKeyword));
        formData.Add(new MultipartFormDataSection("testAccounts", data.testAccounts.ToString()));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/SearchEyeTrackingAccounts.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        searchEyeTrackingAccountsResult = JsonMapper.ToObject<SearchEyeTrackingAccountsResult>(request.downloadHandler.text);

                        if (searchEyeTrackingAccountsResult.status == "success")
                        {
                            if (callbackSuccess != null)
                                callbackSuccess(true, "");
                        }
                        else if (searchEyeTrackingAccountsResult.status == "error")
                        {
                            Debug.Log(searchEyeTrackingAccountsResult.error_message);

                            if (callbackSuccess != null)
                                callbackSuccess(false, searchEyeTrackingAccountsResult.error_message);
                        }

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAssessmentPermissionsData(Action callbackSuccess, Action<int, GetAssessmentPermissionsDataValues, Action> callbackFailed, GetAssessmentPermissionsDataValues data, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("tester_guid", data.testerGUID));
        formData.Add(new MultipartFormDataSection("gather_assessment_type_options", "1"));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "EyeTracking/GetAssessmentPermissionsData.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, data, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        assessmentPermissionsData = JsonMapper.ToObject<AssessmentPermissionsData>(request.downloadHandler.text);

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);

                        if (callbackSuccess != null)
                            callbackSuccess();
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, data, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, data, callbackSuccess);
                }
            }
        }
    }

    public static System.Collections.IEnumerator GetAppLinks(Action callbackSuccess, Action<int, Action> callbackFailed, int _retryNumber = 0)
    {
        CreateLoadingPopup();

        var startTime = DateTime.Now;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("app", "EYE_TRACKING"));

        using (UnityWebRequest request = UnityWebRequest.Post(GetCortexURL() + "Links/GetAppLinks.php", formData))
        {
            request.chunkedTransfer = false;

            yield return request.SendWebRequest();

            var timeTaken = DateTime.Now.Subtract(startTime);

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.FAILED, request, timeTaken);

                if (callbackFailed != null)
                    callbackFailed(++_retryNumber, callbackSuccess);
            }
            else
            {
                if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
                {
                    try
                    {
                        appLinksData = JsonMapper.ToObject<AppLinksData>(request.downloadHandler.text);

                        if (callbackSuccess != null)
                            callbackSuccess();

                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.SUCCESS, request, timeTaken);
                    }
                    catch (JsonException ex)
                    {
                        LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.EXCEPTION, request, timeTaken, ex);

                        if (callbackFailed != null)
                            callbackFailed(++_retryNumber, callbackSuccess);

                        yield break;
                    }
                }
                else
                {
                    LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus.NO_RESPONSE, request, timeTaken);

                    if (callbackFailed != null)
                        callbackFailed(++_retryNumber, callbackSuccess);
                }
            }
        }
    }
    #endregion

    #region Generic UI
    // Server Error
    private static Transform GetNewServerErrorPopup()
    {
        var serverErrorTransform = Instantiate(Resources.Load<Transform>("ServerErrorPopup"));

        serverErrorTransform.transform.SetAsLastSibling();
        serverErrorTransform.transform.localScale = Vector3.one;
        serverErrorTransform.transform.localRotation = Quaternion.identity;
        serverErrorTransform.transform.localPosition = Vector3.zero;

        return serverErrorTransform;
    }
    // Generic
    private static Transform GetGeneralPopup()
    {
        var generalTransform = Instantiate(Resources.Load<Transform>("GeneralPopup"));

        generalTransform.transform.SetAsLastSibling();
        generalTransform.transform.localScale = Vector3.one;
        generalTransform.transform.localRotation = Quaternion.identity;
        generalTransform.transform.localPosition = Vector3.zero;

        return generalTransform;
    }
    // Update App
    private static Transform GetUpdateAppPopup()
    {
        var updateTransform = Instantiate(Resources.Load<Transform>("UpdatePopup"));

        updateTransform.transform.SetAsLastSibling();
        updateTransform.transform.localScale = Vector3.one;
        updateTransform.transform.localRotation = Quaternion.identity;
        updateTransform.transform.localPosition = Vector3.zero;

        // Download link

        var contentTextUI = updateTransform.Find("AlphaBackground").Find("Background").Find("Content").GetComponent<TextMeshProUGUI>();
        contentTextUI.text = contentTextUI.text.Replace("<downloads_link>", GetAppLinkByID("updateAppURL"));
        contentTextUI.text = contentTextUI.text.Replace("\\n", "\n");

        return updateTransform;
    }
    // User ID
    private static Transform GetUserIDPopup()
    {
        var userIDTransform = Instantiate(Resources.Load<Transform>("UserIDPopup"));

        userIDTransform.transform.SetAsLastSibling();
        userIDTransform.transform.localScale = Vector3.one;
        userIDTransform.transform.localRotation = Quaternion.identity;
        userIDTransform.transform.localPosition = Vector3.zero;

        return userIDTransform;
    }
    // Loading
    private static Transform GetLoadingPopup()
    {
        var loadingTransform = Instantiate(Resources.Load<Transform>("LoadingPopup"));

        loadingTransform.transform.SetAsLastSibling();
        loadingTransform.transform.localScale = Vector3.one;
        loadingTransform.transform.localRotation = Quaternion.identity;
        loadingTransform.transform.localPosition = Vector3.zero;

        return loadingTransform;
    }

    public static Transform loadingPopup = null;

    public static void CreateLoadingPopup()
    {
         if (loadingPopup == null)
        {
            loadingPopup = GetLoadingPopup();
        }
    }
    public static void RemoveLoadingPopup()
    {
        if (loadingPopup != null)
        {
            GameObject.Destroy(loadingPopup.gameObject);
            loadingPopup = null;
        }
    }

    public static void CreateServerErrorPopup(Action retryFunc)
    {
        var serverErrorPopup = GetNewServerErrorPopup();

        var retryButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("RetryButton").GetComponent<Button>();
        var quitButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("QuitButton").GetComponent<Button>();

        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            retryFunc();
            Destroy(serverErrorPopup.gameObject);
        });

        quitButton.onClick.RemoveAllListeners();
        quitButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            Application.Quit();
        });
    }

    public static void CreateServerErrorPopup<T>(Action<T> retryFunc, T var)
    {
        var serverErrorPopup = GetNewServerErrorPopup();

        var retryButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("RetryButton").GetComponent<Button>();
        var quitButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("QuitButton").GetComponent<Button>();

        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            retryFunc(var);
            Destroy(serverErrorPopup.gameObject);
        });

        quitButton.onClick.RemoveAllListeners();
        quitButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            Application.Quit();
        });
    }

    public static void CreateServerErrorPopup<T, D>(Action<T, D> retryFunc, T var, D var2)
    {
        var serverErrorPopup = GetNewServerErrorPopup();

        var retryButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("RetryButton").GetComponent<Button>();
        var quitButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("QuitButton").GetComponent<Button>();

        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(delegate
        {
            retryFunc(var, var2);
            Destroy(serverErrorPopup.gameObject);
        });

        quitButton.onClick.RemoveAllListeners();
        quitButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            Application.Quit();
        });
    }

    public static void CreateServerErrorPopup<T, D, U>(Action<T, D, U> retryFunc, T var, D var2, U var3)
    {
        var serverErrorPopup = GetNewServerErrorPopup();

        var retryButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("RetryButton").GetComponent<Button>();
        var quitButton = serverErrorPopup.Find("AlphaBackground").Find("Background").Find("QuitButton").GetComponent<Button>();

        retryButton.onClick.RemoveAllListeners();
        retryButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            retryFunc(var, var2, var3);
            Destroy(serverErrorPopup.gameObject);
        });

        quitButton.onClick.RemoveAllListeners();
        quitButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            Application.Quit();
        });
    }

    public static void CreateGeneralPopup(string titleText, string errorContentText, Action okDismissAction = null, bool showOkDismissButton = true)
    {
        var generalPopup = GetGeneralPopup();

        var titleUI = generalPopup.Find("AlphaBackground").Find("Background").Find("Title").GetComponent<TextMeshProUGUI>();
        titleUI.text = titleText;

        var contentTextUI = generalPopup.Find("AlphaBackground").Find("Background").Find("Content").GetComponent<TextMeshProUGUI>();
        contentTextUI.text = errorContentText;

        var okButton = generalPopup.Find("AlphaBackground").Find("Background").Find("OkButton").GetComponent<Button>();

        if (showOkDismissButton)
        {
            okButton.onClick.RemoveAllListeners();
            if (okDismissAction != null)
            {
                okButton.onClick.AddListener(delegate
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                    okDismissAction();
                    Destroy(generalPopup.gameObject);
                });
            }
            else
            {
                okButton.onClick.AddListener(delegate
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                    Destroy(generalPopup.gameObject);
                });
            }
        }
        else
        {
            okButton.gameObject.SetActive(false);
        }
    }

    public static void UpdateApp()
    {
        Application.OpenURL(GetAppLinkByID("updateAppURL"));

        Application.Quit();
    }

    public static void CreateUpdateAppPopup(Action dismissAction)
    {
        if (updateVersionResponse == "1")
            return;

        var updatePopup = GetUpdateAppPopup();

        var updateButton = updatePopup.Find("AlphaBackground").Find("Background").Find("UpdateButton").GetComponent<Button>();
        var dismissButton = updatePopup.Find("AlphaBackground").Find("Background").Find("DismissButton").GetComponent<Button>();

        updateButton.onClick.RemoveAllListeners();
        updateButton.onClick.AddListener(delegate
        {
            Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
            UpdateApp();
        });

        if (updateVersionResponse == "0")
        {
            dismissButton.gameObject.SetActive(false);
        }
        else if (updateVersionResponse == "2")
        {
            dismissButton.onClick.RemoveAllListeners();
            if (dismissAction != null)
            {
                dismissButton.onClick.AddListener(delegate
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                    dismissAction();
                    Destroy(updatePopup.gameObject);
                });
            }
            else
            {
                dismissButton.onClick.AddListener(delegate
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                    Destroy(updatePopup.gameObject);
                });
            }
        }
    }

    public bool CheckEyeTrackingDeviceConnection(Action okDismissAction = null)
    {
        if (m_controllerType == ControllerType.Tobii)
        {
            if (Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting())
            {
                return true;
            }
            else
            {
                CreateDeviceNotConnectedPopup(okDismissAction);
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    public static void CreateDeviceNotConnectedPopup(Action okDismissAction)
    {
        CreateGeneralPopup("EYE TRACKER NOT CONNECTED",
           "The eye tracking device is not connected or can not be detected. Please check your system and try again.",
           okDismissAction);
    }

    public static void CreateUserIDPopup(Action continueNextStepAction, Action dismissAction = null)
    {
        var userIDPopup = GetUserIDPopup();

        if(continueNextStepAction != null)
        {
            userIDPopup.GetComponent<UserIDPopup>().continueNextStepAction = continueNextStepAction;
        }

        var dismissButton = userIDPopup.Find("AlphaBackground").Find("Background").Find("DismissButton").GetComponent<Button>();

        dismissButton.onClick.RemoveAllListeners();
        if (dismissAction != null)
        {
            dismissButton.onClick.AddListener(delegate
            {
                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                dismissAction();
                Destroy(userIDPopup.gameObject);
            });
        }
        else
        {
            dismissButton.onClick.AddListener(delegate
            {
                Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
                Destroy(userIDPopup.gameObject);
            });
        }
    }
    #endregion

    #region Utility
    public enum NetworkCortexAfterRequestLogStatus
    {
        SUCCESS,
        FAILED,
        EXCEPTION,
        NO_RESPONSE
    }

    public static void LogAfterNetworkCortexRequest(NetworkCortexAfterRequestLogStatus status, UnityWebRequest request, TimeSpan timeTaken, Exception exception = null, bool outputExtraDetail = true)
    {
        string full = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().ReflectedType.Name;
        var name = full.Substring(full.IndexOf('<') + 1, full.IndexOf('>') - 1);

        string debugText = "";
        string debugExtra = "";

        switch (status)
        {
            case NetworkCortexAfterRequestLogStatus.SUCCESS:
                debugText = name + "() Success (" + timeTaken.TotalMilliseconds.ToString() + " ms)";
                debugExtra = (outputExtraDetail && !string.IsNullOrEmpty(request.downloadHandler.text)) ? " - Received: " + request.downloadHandler.text : "";
                break;
            case NetworkCortexAfterRequestLogStatus.FAILED:
                debugText = name + "() Failed (" + timeTaken.TotalMilliseconds.ToString() + " ms)";
                if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
                {
                    debugExtra = (outputExtraDetail && !string.IsNullOrEmpty(request.error)) ? " - Error: " + request.error : "";
                }
                else
                {
                    debugExtra = (outputExtraDetail && !string.IsNullOrEmpty(request.downloadHandler.text)) ? " - Received: " + request.downloadHandler.text : "";
                }
                break;
            case NetworkCortexAfterRequestLogStatus.EXCEPTION:
                debugText = name + "() Exception (" + timeTaken.TotalMilliseconds.ToString() + " ms)";
                debugExtra = (outputExtraDetail && exception != null) ? " - Exception: " + exception.Message + ", Stack Trace: " + exception.StackTrace : "";
                break;
            case NetworkCortexAfterRequestLogStatus.NO_RESPONSE:
                debugText = name + "() Failed No Response (" + timeTaken.TotalMilliseconds.ToString() + " ms)";
                break;
        }

        Debug.Log(debugText+debugExtra);
    }

    public static int GetAge(DateTime dob)
    {
        int numOfYears = DateTime.Now.Year - dob.Year;

        if (DateTime.Now.Month < dob.Month || (DateTime.Now.Month == dob.Month && DateTime.Now.Day < dob.Day))
        {
            numOfYears--;
        }

        Debug.Log("AGE CALCULATED AS: " + numOfYears);

        return numOfYears;
    }

    public static void SetCultureToEnglishUSA()
    {
        Debug.Log("CURRENT THREAD CULTURE SETTINGS: Culture = " + Thread.CurrentThread.CurrentCulture.Name + ", UI Culture = " + Thread.CurrentThread.CurrentUICulture.Name);
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        Debug.Log("NEW CURRENT THREAD CULTURE SETTINGS: Culture = " + Thread.CurrentThread.CurrentCulture.Name + ", UI Culture = " + Thread.CurrentThread.CurrentUICulture.Name);
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
        Debug.Log("DEFAULT CULTURE SETTINGS: Culture = " + CultureInfo.DefaultThreadCurrentCulture.Name + ", UI Culture = " + CultureInfo.DefaultThreadCurrentUICulture.Name);
    }

    public static string SQLDateTime(DateTime dateTime)
    {
        return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

    #endregion

    #region Utility Platform
    public static bool IsMobileBuild()
    {
        return IsIOSBuild() || IsAndroidBuild();
    }

    public static bool IsIOSBuild()
    {
        #if UNITY_IOS
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsAndroidBuild()
    {
        #if UNITY_ANDROID
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsDesktopBuild()
    {
        return IsWindowsBuild() || IsMacOSBuild() || IsLinuxBuild();
    }

    public static bool IsWindowsBuild()
    {
        #if UNITY_STANDALONE_WIN
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsMacOSBuild()
    {
        #if UNITY_STANDALONE_OSX
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsLinuxBuild()
    {
        #if UNITY_STANDALONE_LINUX
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsUnityEditor()
    {
        return IsUnityEditorWindows() || IsUnityEditorMacOS() || IsUnityEditorLinux();
    }

    public static bool IsUnityEditorWindows()
    {
        #if UNITY_EDITOR_WIN
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsUnityEditorMacOS()
    {
        #if UNITY_EDITOR_OSX
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsUnityEditorLinux()
    {
        #if UNITY_EDITOR_LINUX
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsWebGL()
    {
        #if UNITY_WEBGL
        return true;
        #else
        return false;
        #endif
    }

    public static string GetPlatformString()
    {
        if (IsWindowsBuild())
            return "Windows";
        else if (IsMacOSBuild())
            return "MacOS";
        else if (IsWebGL())
            return "WebGL";
        else
            return "Unknown";
    }
    #endregion

    #region Utility Device
    public static int GetResolutionHeightForWidthAndAspectRatio(int width)
    {
        return ((int)(width / ((float)Screen.width / Screen.height)));
    }
    #endregion

    #region App Data Classes
    public class LoginResponseInfoZing
    {
        public string status;
        public int error_code;
        public string error_message;
        public string mentor_id;
        public string mentor_email;
        public string mentor_name;
        public int user_type;
    }

    //////////////////////////////////////////////////////////////////////////////
    // API Call Data Types
    //////////////////////////////////////////////////////////////////////////////
    public class CheckLoginValues
    {
        public string email;
        public string password;

        public CheckLoginValues(string _email, string _password)
        {
            email = _email;
            password = _password;
        }
    }

    public class LoginToken
    {
        public string user;
        public string password;

        public LoginToken(string _user, string _password)
        {
            user = _user;
            password = _password;
        }
    }

    public class UpdateLoginAnalyticsValues
    {
        public string testerGUID;

        public UpdateLoginAnalyticsValues(string _testerGUID)
        {
            testerGUID = _testerGUID;
        }
    }

    public class CheckVersionForUpdateValues
    {
        public string appVersion;

        public CheckVersionForUpdateValues(string _appVersion)
        {
            appVersion = _appVersion;
        }
    }

    public class PostEyeTrackingAssessmentDataValues
    {
        public string newAssessmentGUID;
        public string sessionGUID;
        public int assessmentType;
        public string testType;
        public string rawDataFilename;
        public string reportDataFilename;
        public string rawData;
        public string reportData;
        public string userID;
        public string userName;
        public string userDOB;
        public string userEmail;
        public string mentorID;
        public string mentorName;
        public string mentorEmail;
        public int debug;
        public string taskID;
        public string logType;

        public PostEyeTrackingAssessmentDataValues(string _newAssessmentGUID, 
            string _sessionGUID, 
            int _assessmentType, 
            string _testType,
            string _rawDataFilename,
            string _reportDataFilename,
            string _rawData,
            string _reportData,
            string _userID, 
            string _userName,
            string _userDOB,
            string _userEmail,
            string _mentorID, 
            string _mentorName,
            string _mentorEmail,
            int _debug,
            string _taskID,
            string _logType)
        {
            newAssessmentGUID = _newAssessmentGUID;
            sessionGUID = _sessionGUID;
            assessmentType = _assessmentType;
            testType = _testType;
            rawDataFilename = _rawDataFilename;
            reportDataFilename = _reportDataFilename;
            rawData = _rawData;
            reportData = _reportData;
            userID = _userID;
            userName = _userName;
            userDOB = _userDOB;
            userEmail = _userEmail;
            mentorID = _mentorID;
            mentorName = _mentorName;
            mentorEmail = _mentorEmail;
            debug = _debug;
            taskID = _taskID;
            logType = _logType;
        }
    }

    public class PostPupilSizeDataValues
    {
        public string newAssessmentGUID;
        public string sessionGUID;
        public string testType;
        public string rawDataFilename;
        public string reportDataFilename;
        public string rawData;
        public string reportData;
        public string userID;

        public PostPupilSizeDataValues(string _newAssessmentGUID,
            string _sessionGUID,
            string _testType,
            string _rawDataFilename,
            string _reportDataFilename,
            string _rawData,
            string _reportData,
            string _userID)
        {
            newAssessmentGUID = _newAssessmentGUID;
            sessionGUID = _sessionGUID;
            testType = _testType;
            rawDataFilename = _rawDataFilename;
            reportDataFilename = _reportDataFilename;
            rawData = _rawData;
            reportData = _reportData;
            userID = _userID;
        }
    }

    public class UserAssessmentSession
    {
        public string userID;
        public string taskID;
        public string userName;
        public string userDOB;
        public string sessionGUID;
        public Dictionary<string, string> sessionInfo;
        public string dateTimeAdded;
        public string logType;
        public string userEmail;
        public int assessmentType;
        public string assessmentTypeName;
        public int complete;
        public int hasResultsData;
    }

    public class GetUserAssessmentSessionsValues
    {
        public string userID;

        public GetUserAssessmentSessionsValues(string _userID)
        {
            userID = _userID;
        }
    }

    public class GetAssessmentSessionInfoValues
    {
        public string userID;
        public string sessionGUID;

        public GetAssessmentSessionInfoValues(string _userID, string _sessionGUID)
        {
            userID = _userID;
            sessionGUID = _sessionGUID;
        }
    }

    public class AddNewAssessmentSessionInfoValues
    {
        public string userID;
        public string logType;
        public AssessmentType assessmentType;

        public AddNewAssessmentSessionInfoValues(string _userID, string _logType, AssessmentType _assessmentType)
        {
            userID = _userID;
            logType = _logType;
            assessmentType = _assessmentType;
        }
    }

    public class UpdateAssessmentSessionInfoValues
    {
        public string userID;
        public string sessionGUID;
        public string key;
        public string value;

        public UpdateAssessmentSessionInfoValues(string _userID, string _sessionGUID, string _key, string _value)
        {
            userID = _userID;
            sessionGUID = _sessionGUID;
            key = _key;
            value = _value;
        }
    }

    public class AssessmentFilesInfo
    {
        public Dictionary<string, FilesInfoCollection> fileInfoCollections;
    }
    
    public class FilesInfo
    {
        public string dateTimeAdded;
        public string testType;
        public string assessmentGUID;
        public string serverRawDataFile;
        public string serverReportDataFile;
    }
    
    public class FilesInfoCollection
    {
        public int assessmentType;
        public string assessmentTypeName;
        public string userName;
        public string userDOB;
        public string userID;
        public string mentorID;
        public int debug;
        public string reportLink;
        public string sessionStarted;
        public string sessionLastTestResult;
        public int resultsReportVersion;
        public List<FilesInfo> filesInfo;
    }

    public class GetAssessmentFilesInfoValues
    {
        public string userID;
        public string mentorID;
        public bool addLastTestResultTimestamp;

        public GetAssessmentFilesInfoValues(string _userID, string _mentorID, bool _addLastTestResultTimestamp)
        {
            userID = _userID;
            mentorID = _mentorID;
            addLastTestResultTimestamp = _addLastTestResultTimestamp;
        }
    }

    public class GetWebGLAssessmentFilesInfoValues
    {
        public string assessmentGUID;
        public bool manualProcess;

        public GetWebGLAssessmentFilesInfoValues(string _assessmentGUID, bool _manualProcess)
        {
            assessmentGUID = _assessmentGUID;
            manualProcess = _manualProcess;
        }
    }

    public class GetAssessmentFileValues
    {
        public string mode;
        public string fileType;
        public string rawDataFullRemoteURL;
        public string reportDataFullRemoteURL;
        public string testType;
        public bool loadPlayback;

        public GetAssessmentFileValues(string mode, string type, string rawDataFullRemoteURL, string reportDataFullRemoteURL, string testType, bool loadPlayback)
        {
            this.mode = mode;
            fileType = type;
            this.rawDataFullRemoteURL = rawDataFullRemoteURL;
            this.reportDataFullRemoteURL = reportDataFullRemoteURL;
            this.testType = testType;
            this.loadPlayback = loadPlayback;
        }
    }

    public class AssessmentSessionStateInfo
    {
        public int assessmentSessionState;
        public Dictionary<string, bool> assessmentsStatuses;
    }
    
    public class GetAssessmentSessionStateValues
    {
        public string assessmentSessionGUID;
        public int assessmentType;
        public GetAssessmentSessionStateValues(string _assessmentSessionGUID, int _assessmentType)
        {
            assessmentSessionGUID = _assessmentSessionGUID;
            assessmentType= _assessmentType;
        }
    }
    
    public class VerifyUserIDValues
    {
        public string userID;

        public VerifyUserIDValues(string _userID)
        {
            userID = _userID;
        }
    }
    
    public class VerifyUserIDResult
    {
        public string userID;
        public string userName;
        public string userDOB;
        public string userCreatedDateTime;
        public string userEmail;
        public int verified;
    }

    public class SearchEyeTrackingAccountValues
    {
        public string mentorID;
        public int page;
        public string searchKeyword;
        public int testAccounts;

        public SearchEyeTrackingAccountValues(string _mentorID, int _page, string _searchKeyword, int _testAccounts)
        {
            mentorID = _mentorID;
            page = _page;
            searchKeyword = _searchKeyword;
            testAccounts = _testAccounts;
        }
    }

    public class SearchEyeTrackingAccountEntry
    {
        public string userID;
        public string userName;
        public string userDOB;
        public string userCreatedDateTime;
        public string userEmail;
    }
    
    public class SearchEyeTrackingAccountsResult
    {
        public string status;
        public int error_code;
        public string error_message;
        public List<SearchEyeTrackingAccountEntry> search_result;
        public int no_of_search_results;
        public int entries_per_page;
    }

    public enum EyeTrackingDataAccessLevel
    {
        PLAYBACKS,
        PLAYBACKS_TABLES,
        PLAYBACKS_TABLES_GRAPHS
    }

    public class GetAssessmentPermissionsDataValues
    {
        public string testerGUID;

        public GetAssessmentPermissionsDataValues(string _testerGUID)
        {
            testerGUID = _testerGUID;
        }
    }

    public class AssessmentPermissionsData
    {
        public AssessmentTypePermissionsData assessmentTypePermissions;
        public EyeTrackingDataAccessLevel dataAccessLevel;
    }
    
    public class AssessmentTypePermissionsData
    {
        public List<int> assessmentTypes;
        public List<string> assessmentTypesOptions;
        public List<string> assessmentTypesNameIdentifiers;
        public List<string> assessmentTypesDescriptions;
        public int defaultPermissions;
    }
    
    public class AppLink
    {
        public string linkID;
        public string link;
    }
    
    public class AppLinksData
    {
        public List<AppLink> appLinks;
        public string serverURLReplaceKeyword;
        public string portalURLReplaceKeyword;
        public string adminSystemURLReplaceKeyword;
    }

    public enum AppTypeBuild
    {
        Dev,
        Staging,
        Production
    }

    public enum AssessmentType
    {
        Initial_Standard_Assessment,
        Six_Month_Assessment,
        Additional_Standard_Assessment,
        Smooth_Pursuit_Assessment,
        Standard_Assessment_Smooth_Pursuit,
        Sport_Assessment_Smooth_Pursuit
    }

    public static class PlayerPrefsManager
    {
        public enum PlayerPrefsIdenifier
        {
            REMEMBER_ME,
            USERNAME,
            PASSWORD
        }

        public static string GetPlayerPrefsIdenfier(PlayerPrefsIdenifier idenifier)
        {
            switch (idenifier)
            {
                case PlayerPrefsIdenifier.REMEMBER_ME:
                    return "ZingEyeTracking_RememberMe";
                case PlayerPrefsIdenifier.USERNAME:
                    return "ZingEyeTracking_UserName";
                case PlayerPrefsIdenifier.PASSWORD:
                    return "ZingEyeTracking_Password";
                default:
                    return "ERROR";
            }
        }
    }
    #endregion

    #region App Verify Function
    public static string GetAppLinkByID(string id)
    {
        var linkFound = false;
        var linkValue = string.Empty;

        foreach (AppLink _appLink in appLinksData.appLinks)
        {
            if (_appLink.linkID.Equals(id))
            {
                linkFound = true;
                linkValue = _appLink.link;

                linkValue = linkValue.Replace(appLinksData.serverURLReplaceKeyword, GetAppServerURL());
                linkValue = linkValue.Replace(appLinksData.portalURLReplaceKeyword, GetPortalURL());
                linkValue = linkValue.Replace(appLinksData.adminSystemURLReplaceKeyword, GetAdminSystemURL());

                break;
            }
        }

        if (linkFound)
        {
            Debug.Log("GetAppLinkByID() - " + id + " - " + linkValue);

            return linkValue;
        }
        else
        {
            return "ERROR";      
        }
    }

    // Web GL (To Temp Block Coroutines)

    public static string webGLcoroutineMethodName;
    #endregion

    #region Utility Assessment
    public static bool IsReadingTest(ModeSetupTool.ModeType testType)
    {
        return (testType == ModeSetupTool.ModeType.Assessment_Reading ||
            testType == ModeSetupTool.ModeType.Assessment_Reading_2);
    }

    public static bool IsSmoothPursuitTest(ModeSetupTool.ModeType testType)
    {
        return (testType == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit ||
            GameSystem.IsSmoothPursuitTestWithAuditoryDistractions(testType) ||
            GameSystem.IsSmoothPursuitTestWithVisualDistractions(testType));
    }

    public static bool IsSmoothPursuitTestWithAuditoryDistractions(ModeSetupTool.ModeType testType)
    {
        return (testType == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory ||
            testType == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual);
    }

    public static bool IsSmoothPursuitTestWithVisualDistractions(ModeSetupTool.ModeType testType)
    {
        return (testType == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual ||
            testType == ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual);
    }

    public static bool IsTesterEyeTrackingDataAccessLevel(EyeTrackingDataAccessLevel accessLevel)
    {
        return ((int)assessmentPermissionsData.dataAccessLevel >= (int)accessLevel);
    }
    #endregion
}
