/*
 * Runs a nine-point eye tracker calibration: StartCalibration checks the tracker, starts its
 * calibration, swaps to the calibration screen and launches the CalibrationProcess coroutine. The
 * coroutine steps a shrinking dot through the points, running each data collection on a worker
 * thread while yielding frames. Update ends a run by clearing calibrationRunning on Escape or lost
 * connection. The coroutine then computes and applies the calibration on another thread, always
 * calls StopCalibration, and shows a failure message or returns to the menu and runs the success
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Tobii.StreamEngine;
using TMPro;

public class TobiiCalibrationManager : MonoBehaviour
{
    // Gameobjects
    public GameObject m_fullMenuRoot;
    public GameObject m_calibrationRoot;
    public GameObject m_calibrationResultScreenRoot;
    public Transform calibrationDot;
    public TextMeshProUGUI m_resultText; // Scene specific Text field to display results
    

    /// <summary>
    /// Shared between Update, the coroutine and StopCalibration; clearing it is the only way a
    /// running calibration loop is told to stop.
    /// </summary>
    private bool calibrationRunning = false;
    private bool calibrationSuccessful = false;
    private bool calibrationAborting = false;

    private void Start(){
    }

    public void Setup(){
        m_resultText.text = "";
    }

    private void Update(){
        // Escape marks the run as aborted, which later picks the "aborted" message; a lost
        // connection below clears running without this flag.
        if(Input.GetKey(KeyCode.Escape) && calibrationRunning){
            calibrationAborting = true;
            if(calibrationRunning){
                calibrationRunning = false;
            }
        }

        if(calibrationRunning && !Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting()){
            calibrationRunning = false;
        }
    }

    public void ExitCalibration(){
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        
        m_fullMenuRoot.SetActive(true);
        m_calibrationRoot.gameObject.SetActive(false);
        m_calibrationResultScreenRoot.SetActive(false);
    }

    // entry point to start calibration 
    public void StartCalibration(System.Action onSuccess){
        // Starts calibration
        if(Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting()){
            // If the tracker refuses to start, no screen or state changes and the method returns.
            if(Singleton<ZingTobiiEyeTracker>.Instance.StartCalibration(tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH)){
                SetResultsText("");
                m_fullMenuRoot.gameObject.SetActive(false);
                m_calibrationRoot.gameObject.SetActive(true);
                m_calibrationResultScreenRoot.gameObject.SetActive(false);

                // setup seed variables
                calibrationSuccessful = false;
                calibrationRunning = true;
                calibrationAborting = false;

                // The cursor is hidden in release builds only. It is shown again when the
                // calibration process ends.
                if(!Debug.isDebugBuild)
                {
                    Cursor.visible = false;
                }

                // start coroutine to even out calibration process 
                StartCoroutine(CalibrationProcess(onSuccess));
            }
            // Returning here means the error logs below run only when the tracker is not set up or
            // is reconnecting.
            return;
        }

        if(!Singleton<ZingTobiiEyeTracker>.Instance.IsSetup()){
            Debug.LogError("Zing Tobii Eye Tracker is not setup");
        }else if(Singleton<ZingTobiiEyeTracker>.Instance.IsReconnecting()){
            Debug.LogError("Zing Tobii Eye Tracker needs reconnecting");
        }
    }
    
    /// <summary>
    /// Points go top row, bottom row, middle sides, then centre; before the loop the dot is placed
    /// at (0, 0), the top-left corner.
    /// </summary>
    private IEnumerator CalibrationProcess(System.Action onSuccess){

        // 9 calibration points across the entire screen
        Vector2[] normalizedCalibrationPoints = {
            new Vector2(0.2f, 0.2f),
            new Vector2(0.5f, 0.2f),
            new Vector2(0.8f, 0.2f),
            new Vector2(0.2f, 0.8f),
            new Vector2(0.5f, 0.8f),
            new Vector2(0.8f, 0.8f),
            new Vector2(0.2f, 0.5f),
            new Vector2(0.8f, 0.5f),
            new Vector2(0.5f, 0.5f)
        };

        // setup initial starting point (unseen by player)
        PlaceCalibrationPoint(new Vector2(0.0f, 0.0f));

        // process calibration
        int collectionErrors = 0;
        foreach(Vector2 point in normalizedCalibrationPoints){
            // Stops early when the run was ended or after 5 failed collections; the loop's end
            // then skips the compute step if the run was ended.
            if(calibrationRunning == false || collectionErrors >= 5){
                calibrationDot.gameObject.SetActive(false);
                break;
            }

            calibrationDot.gameObject.SetActive(true);
            calibrationDot.localScale = Vector3.one;
            PlaceCalibrationPoint(point);

            // For one point the dot shrinks from scale 1.0 toward 0.1 as the timer falls: timer
            // 0.5 gives Lerp(0.1, 1.0, 0.5) = 0.55.
            float timer = 1.0f;
            while(timer > 0.0f){
                Debug.Log(timer);
                if(calibrationRunning == false){
                    calibrationDot.gameObject.SetActive(false);
                    break;
                }

                calibrationDot.localScale = new Vector3(Mathf.Lerp(0.1f, 1.0f, timer), Mathf.Lerp(0.1f, 1.0f, timer), 1.0f);

                // The timer drops by one frame's deltaTime per collection round, while a round may
                // last several frames, so the time spent on a point depends on how long
                // collections take.
                timer -= Time.deltaTime;
                tobii_error_t collectionResult = tobii_error_t.TOBII_ERROR_NO_ERROR;
                bool collectCalibrationDataThreadDone = false;
                (new Thread(() => {
                    collectionResult = Singleton<ZingTobiiEyeTracker>.Instance.CollectCalibrationData(point.x, point.y);
                    collectCalibrationDataThreadDone = true;
                })).Start();

                while(collectCalibrationDataThreadDone == false){
                    if(calibrationRunning == false){
                        // When the run is ended the wait ends without the worker finishing, so
                        // collectionResult may still read no-error; the next timer round then sees
                        // the cleared flag and leaves.
                        collectCalibrationDataThreadDone = true;
                    }

                    yield return null;
                }

                // Only OPERATION_FAILED counts toward the 5-error limit; any other error just
                // starts the next timer round for the same point.
                if(collectionResult != tobii_error_t.TOBII_ERROR_NO_ERROR){
                    if(collectionResult == tobii_error_t.TOBII_ERROR_OPERATION_FAILED){
                        if(++collectionErrors >= 5){
                            break;
                        }
                    }
                    continue;
                }
            }
        }
        calibrationDot.gameObject.SetActive(false);

        GameSystem.CreateLoadingPopup();
        // Computing runs only if the run was not ended; otherwise calibrationSuccessful stays
        // false from StartCalibration and a failure message follows.
        if(calibrationRunning){
            bool computeAndApplyCalibrationThreadDone = false;
            (new Thread(() => {
                    calibrationSuccessful = (Singleton<ZingTobiiEyeTracker>.Instance.ComputeAndApplyCalibrationData() == tobii_error_t.TOBII_ERROR_NO_ERROR);
                    computeAndApplyCalibrationThreadDone = true;
                })).Start();
            while(computeAndApplyCalibrationThreadDone == false){
                yield return null;
            }
        }
        GameSystem.RemoveLoadingPopup();

        // The tracker's calibration is stopped and the cursor shown on every outcome.
        StopCalibration();
        Cursor.visible = true;
        if(!calibrationSuccessful){
            // Connection loss is checked before aborting, so a dropped device shows the connection
            // message even if Escape was also pressed.
            if(Singleton<ZingTobiiEyeTracker>.Instance.IsReconnecting()){
                Debug.LogError("Calibration stopped - Device connection lost");
                SetResultsText("Calibration stopped - Device connection lost!");

                m_fullMenuRoot.gameObject.SetActive(false);
                m_calibrationRoot.gameObject.SetActive(false);
                m_calibrationResultScreenRoot.gameObject.SetActive(true);
            }else if(calibrationAborting){
                SetResultsText("Calibration was aborted!");
                m_fullMenuRoot.gameObject.SetActive(false);
                m_calibrationRoot.gameObject.SetActive(false);
                m_calibrationResultScreenRoot.gameObject.SetActive(true);
            }else{
                Debug.LogError("Calibration was unsuccessful");
                SetResultsText("Calibration was unsuccessful!");
                m_fullMenuRoot.gameObject.SetActive(false);
                m_calibrationRoot.gameObject.SetActive(false);
                m_calibrationResultScreenRoot.gameObject.SetActive(true);
            }
        }else{
            m_fullMenuRoot.gameObject.SetActive(true);
            m_calibrationRoot.gameObject.SetActive(false);
            m_calibrationResultScreenRoot.gameObject.SetActive(false);

            // Records calibration as done before the caller's success action runs.
            EyeTrackingUserHome.calibrationDone = true;     // update calibration state done
            onSuccess();
        }
    }

    public void StopCalibration(){
        Singleton<ZingTobiiEyeTracker>.Instance.StopCalibration();
        calibrationRunning = false;
    }

    private void PlaceCalibrationPoint(Vector2 normalizedCalibrationPoint)
    {
        // Convert from normalized coordinate with origin in top left to Unity specific screen coordinate with origin in middle
        calibrationDot.transform.localPosition = new Vector3(1920.0f * (normalizedCalibrationPoint.x - 0.5f), GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * (-normalizedCalibrationPoint.y + 0.5f), 0.0f);
    }

    public bool IsCalibrationRunning()
    {
        return calibrationRunning;
    }

    private void SetResultsText(string resultsText)
    {
        // Also shows the result screen; StartCalibration clears the text this way and then hides
        // that screen again, so that order matters.
        m_resultText.text = resultsText;
        m_calibrationResultScreenRoot.SetActive(true);
    }
}
