/*
 * Boots the app by fixing the culture, going full screen and setting up sprite animation and
 * sound, then asks the platform whether this app has access. A granted answer opens the login
 * scene if the Tobii configuration item is already certified, and the system check scene
 * otherwise. A refused answer shows the server's error and quits when the popup closes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EntryPoint : MonoBehaviour
{
    private int maxRetryNumber = 5;

    void Start()
    {
        GameSystem.SetCultureToEnglishUSA();
        Screen.fullScreen = true;
        SpriteAnimationManager.Setup();
        Singleton<SoundManager>.Instance.SetupManager();
        StartCoroutine(GameSystem.HasPlatformGotAccess(HasPlatformGotAccessSuccess, HasPlatformGotAccessFailed));
    }

    private void HasPlatformGotAccessSuccess()
    {
        GameSystem.RemoveLoadingPopup();
        // Only the exact string "1" counts as access; any other value goes to the error popup.
        if (GameSystem.platformAppAccessData["hasAccess"] == "1")
        {
            if (EyeTrackingSystemCheck.CheckSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_CONFIGURATION_CERTIFIED))
                SceneManager.LoadScene("EyeTrackingLogin");
            else
            {
                SceneManager.LoadScene("EyeTrackingSystemCheck");
            }
        }
        else
        {
            GameSystem.CreateGeneralPopup(GameSystem.platformAppAccessData["error_title"],GameSystem.platformAppAccessData["error_message"],delegate() {
                Application.Quit();
            },true);
        }
    }

    private void RetryHasPlatformGotAccess(System.Action success)
    {
        GameSystem.CreateLoadingPopup();
        HasPlatformGotAccessFailed(0,success);
    }

    private void HasPlatformGotAccessFailed(int _retryNumber, System.Action success)
    {
        // The retry number comes from GameSystem; up to maxRetryNumber (5) the check is reissued,
        // past it a server error popup lets the user restart from 0.
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<System.Action>(RetryHasPlatformGotAccess, success);
        }
        else
            StartCoroutine(GameSystem.HasPlatformGotAccess(success, HasPlatformGotAccessFailed, _retryNumber));
    }
}
