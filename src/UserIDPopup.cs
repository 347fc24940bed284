/*
 * Popup that takes a user ID, verifies it on the server through GameSystem.VerifyUserID, and
 * copies the returned profile into the GameSystem singleton. It then runs the caller's next step
 * and destroys itself. Failed requests retry through VerifyUserIDFailed until the count exceeds
 * maxRetryNumber. A server-error popup then offers a manual retry that starts the count again at
 * zero.
 */
using System;
using UnityEngine;

public class UserIDPopup : MonoBehaviour
{
    public Action continueNextStepAction;
    public TMPro.TMP_InputField userIdField;
    public Transform noUserIDButton;

    /// <summary>
    /// Never assigned here, so it stays false and any non-empty text skips the GUID format check.
    /// </summary>
    private bool checkGUIDValidity;

    private int maxRetryNumber = 5;

    private void Start()
    {
        // The get-new-ID button appears only when a real link, not the NOT_SET_YET placeholder, is
        // configured.
        noUserIDButton.gameObject.SetActive(GameSystem.GetAppLinkByID("getNewUserIDFromSystemURL") != "NOT_SET_YET");
    }

    void Update()
    {
        // Enter behaves like the continue button, click sound included.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            ContinueProcess();
        }
    }

    public void ContinueProcess()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        if (!String.IsNullOrEmpty(userIdField.text))
        {
            Guid userGUID;
            if (Guid.TryParse(userIdField.text, out userGUID) || !checkGUIDValidity)
            {
                // The typed ID is stored before verification; on success it is replaced by the ID
                // the server returns.
                Singleton<GameSystem>.Instance.UserID = userIdField.text;
                StartCoroutine(GameSystem.VerifyUserID(VerifyUserIDSuccess, VerifyUserIDFailed, new GameSystem.VerifyUserIDValues(userIdField.text)));
            }
            else
            {
                GameSystem.CreateGeneralPopup("USER DETAILS ERROR", "User ID is not valid - please check the User ID field and try again");
            }
        }
        else
        {
            GameSystem.CreateGeneralPopup("USER DETAILS ERROR", "User ID not provided");
        }
    }

    public void VerifyUserIDSuccess()
    {
        GameSystem.RemoveLoadingPopup();

        // A completed request can still report an unknown ID; only verified == 1 moves on.
        if (GameSystem.verifyUserIDResult.verified == 1)
        {
            Singleton<GameSystem>.Instance.UserID = GameSystem.verifyUserIDResult.userID;
            Singleton<GameSystem>.Instance.UserName = GameSystem.verifyUserIDResult.userName;
            Singleton<GameSystem>.Instance.UserDOB = GameSystem.verifyUserIDResult.userDOB;
            Singleton<GameSystem>.Instance.UserEmail = GameSystem.verifyUserIDResult.userEmail;

            if (continueNextStepAction != null)
            {
                continueNextStepAction();
            }

            // The popup is destroyed only after the next step has run.
            Destroy(gameObject);
        }
        else
        {
            GameSystem.CreateGeneralPopup("USER DETAILS ERROR", "User ID not found - please check the User ID field and try again");
        }
    }

    public void RetryVerifyUserID(GameSystem.VerifyUserIDValues values, Action success)
    {
        VerifyUserIDFailed(0, values, success);
    }

    /// <summary>
    /// A retry count up to and including maxRetryNumber starts another request. For example, with
    /// 5, a count of 6 stops and shows the server-error popup.
    /// </summary>
    public void VerifyUserIDFailed(int _retryNumber, GameSystem.VerifyUserIDValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<GameSystem.VerifyUserIDValues, Action>(RetryVerifyUserID, values, success);
        }
        else
        {
            // Retries call back the success action they were given; from ContinueProcess that is
            // VerifyUserIDSuccess.
            StartCoroutine(GameSystem.VerifyUserID(success, VerifyUserIDFailed, values, _retryNumber));
        }
    }

    public void OpenSystemToGetNewUserIDLink()
    {
        Application.OpenURL(GameSystem.GetAppLinkByID("getNewUserIDFromSystemURL"));
    }

    /// <summary>
    /// Session and user fields are cleared before the new popup opens, so the next step sees only
    /// freshly verified details.
    /// </summary>
    public static void OpenUserIDPopupWithAction(System.Action nextAction)
    {
        EyeTrackingUserHome.ResetGameSystemAndUserRelatedVariables();
        GameSystem.CreateUserIDPopup(nextAction);
    }
}
