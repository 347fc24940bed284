/*
 * Plays a pre-assessment instruction clip after a one-second pause, then records in the assessment
 * session info that instructions are done. It then fades out and loads EyeTrackingUserHome with
 * loadAssessmentSession set. The record goes through GameSystem.UpdateAssessmentSessionInfo with
 * this class's success and failure callbacks. Failures resubmit until the retry number exceeds
 * maxRetryNumber, after which a server error popup offers a retry that restarts the count at zero.
 * Pressing Escape leaves at once, without fading or recording.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PreAssessmentInstructions : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip instructionsClip;
    public Transform skipButton;

    private const float PAUSE_BEFORE_INSTRUCTION_AUDIO = 1f;

    // Start is called before the first frame update
    void Start()
    {
        Singleton<FadeManager>.Instance.FadeIn(0.5f);
        StartCoroutine(PlayInstructions());
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            QuitAssessmentInstructions();
        }

        // The skip button is shown only in debug builds, and this is re-applied every frame.
        skipButton.gameObject.SetActive(Debug.isDebugBuild);
    }



    IEnumerator PlayInstructions()
    {
        // first pause before talking
        float timer = PAUSE_BEFORE_INSTRUCTION_AUDIO;
        while (timer > 0f)
        {
            // Counts the pause down with smoothed frame deltas, advancing one frame per loop.
            timer -= Time.smoothDeltaTime;
            yield return null;
        }

        // play instructions
        audioSource.PlayOneShot(instructionsClip);
        // Waits the clip length plus one second, but once the source stops the remaining wait
        // becomes two seconds. For example, a 30-second clip skipped at 10 seconds ends about 2
        // seconds later instead of 21.
        timer = instructionsClip.length + 1f;
        bool audioWasStopped = false;
        while (timer > 0f)
        {
            timer -= Time.smoothDeltaTime;
            if (!audioSource.isPlaying && !audioWasStopped)
            {
                timer = 2f;
                audioWasStopped = true;
            }
            yield return null;
        }

        // The request is sent only when the key is missing or not "true"; otherwise the success
        // path runs directly.
        if (!GameSystem.assessmentSessionInfo.sessionInfo.ContainsKey("instructions_done") || GameSystem.assessmentSessionInfo.sessionInfo["instructions_done"] != "true")
        {
            StartCoroutine(GameSystem.UpdateAssessmentSessionInfo(UpdateAssessmentSessionInfoSuccess, UpdateAssessmentSessionInfoFailed, new GameSystem.UpdateAssessmentSessionInfoValues(Singleton<GameSystem>.Instance.UserID, Singleton<GameSystem>.Instance.CurrentSessionGUID, "instructions_done", "true"), 0));
        }
        else
        {
            UpdateAssessmentSessionInfoSuccess();
        }
    }

    void QuitAssessmentInstructions()
    {
        EyeTrackingUserHome.loadAssessmentSession = true;
        SceneManager.LoadScene("EyeTrackingUserHome");
    }

    public void SkipPreAssessmentInstructions()
    {
        // Stopping the source in a debug build lets PlayInstructions cut its wait short.
        if (audioSource.isPlaying && Debug.isDebugBuild)
        {
            audioSource.Stop();
        }
    }

    IEnumerator QuitProcess()
    {
        Singleton<FadeManager>.Instance.FadeOut(0.5f);

        while (Singleton<FadeManager>.Instance.IsFading())
        {
            yield return null;
        }

        QuitAssessmentInstructions();
    }

    // callback for when session has been recorded in database
    public void UpdateAssessmentSessionInfoSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // continue into assessment
        StartCoroutine(QuitProcess());
    }

    public void RetryUpdateAssessmentSessionInfo(GameSystem.UpdateAssessmentSessionInfoValues values, System.Action success)
    {
        UpdateAssessmentSessionInfoFailed(0, values, success);
    }

    public void UpdateAssessmentSessionInfoFailed(int _retryNumber, GameSystem.UpdateAssessmentSessionInfoValues values, System.Action success)
    {
        // Resubmits while the number passed in is maxRetryNumber or less. Only a larger number
        // removes the loading popup and shows the server error popup.
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<GameSystem.UpdateAssessmentSessionInfoValues, System.Action>(RetryUpdateAssessmentSessionInfo, values, success);
        }
        else
        {
            // The given success action is passed through, so a retry started from the popup still
            // completes through the original success callback.
            StartCoroutine(GameSystem.UpdateAssessmentSessionInfo(success, UpdateAssessmentSessionInfoFailed, values, _retryNumber));
        }
    }

    int maxRetryNumber = 5;
}
