/*
 * Drives the login screen. On start it fetches the app links, prefills the remembered email and
 * then checks the app version; keyboard navigation and Enter-to-login work only after a valid
 * version answer. Logging in disables the inputs, then saves or clears the remember-me prefs when
 * the answer arrives. On success it copies the mentor details into GameSystem, records login
 * analytics and moves to the search hub. Each server call has a Failed handler that reissues the
 * request with the current retry number, and a Retry handler behind a server error popup that
 * starts again from zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class EyeTrackingLogin : MonoBehaviour
{
    public Canvas localCanvas = null;
    public TMP_InputField emailField = null;
    public TMP_InputField passwordField = null;
    public Toggle rememberMeObj = null;
    public Button loginButton = null;
    /// <summary>
    /// Debug-only handler, since Update hides these buttons in release builds; it switches the
    /// server target to staging.
    /// </summary>
    public void SetToStaging()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetAppTypeBuild(GameSystem.AppTypeBuild.Staging);
    }
    public void SetToProduction()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SetAppTypeBuild(GameSystem.AppTypeBuild.Production);
    }
    /// <summary>
    /// Does nothing when the requested build is already active. Otherwise it chains three async
    /// steps: GameSystem switches the API target and calls getAppLinks, which fetches the links and
    /// runs appLinksSuccess, which then rechecks the version. Unlike startup, this path skips the
    /// remember-me prefill.
    /// </summary>
    private void SetAppTypeBuild(GameSystem.AppTypeBuild build)
    {
        if (GameSystem.appTypeBuild != build)
        {
            Action appLinksSuccess = delegate ()
            {
                StartCoroutine(GameSystem.CheckVersionForUpdate(CheckVersionForUpdateSuccess, CheckVersionForUpdateFailed, new GameSystem.CheckVersionForUpdateValues(GameSystem.appVersion)));
            };

            // Call API to get the links first
            Action getAppLinks = delegate ()
            {
                StartCoroutine(GameSystem.GetAppLinks(appLinksSuccess, GetAppLinksFailed));
            };

            // Set the API link
            GameSystem.SetAppTypeBuild(build,getAppLinks);
        }
    }
    public TextMeshProUGUI versionText = null;
    public TextMeshProUGUI cortexVersionText = null;
    public Button stagingButton = null;
    public Button productionButton = null;
    /// <summary>
    /// rememberMe is loaded from prefs on start and taken from the toggle at login, then read by
    /// CheckLoginSuccess to decide what to persist.
    /// </summary>
    bool rememberMe = false;
    /// <summary>
    /// True only while the password field holds a value loaded from prefs; while it is set, Update
    /// clears both fields on the first focus of either one.
    /// </summary>
    bool storedPassword = false;
    private string usernameToUse = "";
    private string passwordToUse = "";
    /// <summary>
    /// Set by CheckVersionForUpdateSuccess; until then Update ignores Tab, Return and the
    /// stored-credentials reset.
    /// </summary>
    bool versionValid = false;

    void Start()
    {
        // The tracker is started here at login; the search hub starts it only when no instance
        // exists yet.
        Singleton<ZingTobiiEyeTracker>.Instance.Startup();
        versionText.text = "v1.07.020";
        cortexVersionText.text = "Cortex: 1.0.0.0.5_EyeTracking";
        Singleton<FadeManager>.Instance.FadeIn(0.5f);
        // Startup chain: app links, then GetAppLinksSuccess, which prefills credentials and only
        // then starts the version check.
        StartCoroutine(GameSystem.GetAppLinks(GetAppLinksSuccess, GetAppLinksFailed));
    }

    private void GetAppLinksSuccess()
    {
        // Remember me enable
        if (PlayerPrefs.HasKey(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.REMEMBER_ME)) && PlayerPrefs.GetInt(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.REMEMBER_ME)) == 1)
        {
            rememberMe = true;
            // Fill in username
            if (PlayerPrefs.HasKey(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.USERNAME)))
            {
                usernameToUse = PlayerPrefs.GetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.USERNAME));
                emailField.text = usernameToUse;
                // Fill in password
                if (PlayerPrefs.HasKey(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.PASSWORD)))
                {
                    passwordToUse = PlayerPrefs.GetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.PASSWORD));
                    passwordField.text = passwordToUse;
                    storedPassword = true;
                }
            }

        }
        // Syncs the toggle with the prefs, so it shows unchecked when nothing was remembered.
        rememberMeObj.isOn = rememberMe;
        StartCoroutine(GameSystem.CheckVersionForUpdate(CheckVersionForUpdateSuccess, CheckVersionForUpdateFailed, new GameSystem.CheckVersionForUpdateValues(GameSystem.appVersion)));
    }

    private void RetryGetAppLinks(Action success)
    {
        GetAppLinksFailed(0, success);
    }

    /// <summary>
    /// GameSystem calls this with the retry number of the failed attempt. While that number is at
    /// most maxRetryNumber (5), the request is reissued with it. Once it exceeds 5, the loading
    /// popup is removed and a server error popup offers RetryGetAppLinks, which restarts from 0
    /// with the same success callback.
    /// </summary>
    private void GetAppLinksFailed(int _retryNumber, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<Action>(RetryGetAppLinks, success);
        }
        else
            StartCoroutine(GameSystem.GetAppLinks(success, GetAppLinksFailed, _retryNumber));
    }

    private void CheckVersionForUpdateSuccess()
    {
        GameSystem.RemoveLoadingPopup();
        // Any response other than the string "0" marks the version valid and unlocks keyboard
        // input in Update; the update popup is created in both cases.
        if (GameSystem.updateVersionResponse != "0")
            versionValid = true;
        GameSystem.CreateUpdateAppPopup(null);
    }

    private void RetryCheckVersionForUpdate(GameSystem.CheckVersionForUpdateValues values, Action success)
    {
        CheckVersionForUpdateFailed(0, values, success); 
    }

    /// <summary>
    /// Same retry scheme as GetAppLinksFailed, carrying the original version values so a retry
    /// resends the same request.
    /// </summary>
    private void CheckVersionForUpdateFailed(int _retryNumber, GameSystem.CheckVersionForUpdateValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<GameSystem.CheckVersionForUpdateValues,Action>(RetryCheckVersionForUpdate, values, success);
        }
        else
            StartCoroutine(GameSystem.CheckVersionForUpdate(success, CheckVersionForUpdateFailed, values, _retryNumber));
    }

    void Update()
    {
        // Re-evaluated every frame, so the debug label and server switches stay hidden in release
        // builds even if they are enabled in the scene.
        cortexVersionText.gameObject.SetActive(Debug.isDebugBuild);
        stagingButton.gameObject.SetActive(Debug.isDebugBuild);
        productionButton.gameObject.SetActive(Debug.isDebugBuild);
        if (versionValid)
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Shift+Tab from the password field moves focus back to the email field.
                if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    if(passwordField.isFocused)
                    {
                        emailField.ActivateInputField();
                    }
                }
            }
            // Plain Tab moves from email to password. Return is checked only when plain Tab was
            // not pressed this frame, and only while loginButton is enabled, so Enter cannot start
            // a second request while Login's first one is pending.
            if (Input.GetKeyDown(KeyCode.Tab) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
            {
                if (emailField.isFocused)
                {
                    passwordField.ActivateInputField();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Return) && loginButton.enabled)
            {
                Login();
            }
            // REMEMBER_ME is on and the user is trying to modify the prefilled username or password
            if (storedPassword)
            {
                // The first focus on either field wipes both fields and all three prefs and turns
                // the toggle off; setting storedPassword to false makes this run only once.
                if (emailField.isFocused || passwordField.isFocused)
                {
                    passwordField.text = string.Empty;
                    emailField.text = string.Empty;
                    PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.REMEMBER_ME), "0");
                    PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.USERNAME), string.Empty);
                    PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.PASSWORD), string.Empty);
                    rememberMeObj.isOn = false;
                    rememberMe = false;
                    storedPassword = false;
                }
            }
        }
    }

    /// <summary>
    /// Disables both fields and the button until an answer arrives: a rejected login re-enables
    /// them from the popup's close action, and an accepted one leaves the scene. The toggle is read
    /// at submit time because CheckLoginSuccess uses rememberMe later.
    /// </summary>
    public void Login()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        emailField.enabled = false;
        passwordField.enabled = false;
        loginButton.enabled = false;
        rememberMe = rememberMeObj.isOn;
        StartCoroutine(GameSystem.CheckLoginZing(CheckLoginSuccess, CheckLoginFailed, new GameSystem.CheckLoginValues(emailField.text, passwordField.text)));
    }

    public void GoToSetupChecklist()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        SceneManager.LoadScene("EyeTrackingSystemCheck");
    }

    public void QuitApp()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        Application.Quit();
    }

    public void OpenForgottenPasswordLink()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        // A link equal to "NOT_SET_YET" is treated as absent, so a popup is shown instead of
        // opening a URL.
        if (GameSystem.GetAppLinkByID("forgottenPasswordURL") != "NOT_SET_YET")
            Application.OpenURL(GameSystem.GetAppLinkByID("forgottenPasswordURL"));
        else
            GameSystem.CreateGeneralPopup("FORGOTTEN PASSWORD", "If you can not remember your login details or password, please contact your administrator", null, true);
    }

    public void OpenSupportLink()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
        Application.OpenURL(GameSystem.GetAppLinkByID("supportAppURL"));
    }

    /// <summary>
    /// Called for both accepted and rejected credentials: loginDone tells them apart, and
    /// errorMessage carries the server's text when they are rejected. The remember-me prefs are
    /// written before that check, so they follow the toggle even when the login fails.
    /// </summary>
    public void CheckLoginSuccess(bool loginDone, string errorMessage = "")
    {
        GameSystem.RemoveLoadingPopup();
        if (rememberMe)
        {
            PlayerPrefs.SetInt(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.REMEMBER_ME), 1);
            PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.USERNAME), emailField.text);
            // Only the email is remembered; the password is never stored.
            PlayerPrefs.DeleteKey(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.PASSWORD));
        }
        // Forget user login credentials
        else
        {
            PlayerPrefs.SetInt(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.REMEMBER_ME), 0);
            PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.USERNAME), string.Empty);
            PlayerPrefs.SetString(GameSystem.PlayerPrefsManager.GetPlayerPrefsIdenfier(GameSystem.PlayerPrefsManager.PlayerPrefsIdenifier.PASSWORD), string.Empty);
        }

        // The mentor fields must be set before the analytics call, because its values are built
        // from MentorID.
        if (loginDone)
        {
            Singleton<GameSystem>.Instance.MentorID = GameSystem.loginResponseInfoZing.mentor_id;
            Singleton<GameSystem>.Instance.MentorName = GameSystem.loginResponseInfoZing.mentor_name;
            Singleton<GameSystem>.Instance.MentorEmail = GameSystem.loginResponseInfoZing.mentor_email;
            StartCoroutine(GameSystem.UpdateLoginAnalytics(UpdateLoginAnalyticsSuccess, UpdateLoginAnalyticsFailed, new GameSystem.UpdateLoginAnalyticsValues(Singleton<GameSystem>.Instance.MentorID)));
        }
        else
        {
            // The close action re-enables the inputs that Login disabled.
            GameSystem.CreateGeneralPopup("LOGIN PROBLEM", errorMessage, delegate () {
                emailField.enabled = true;
                passwordField.enabled = true;
                loginButton.enabled = true;
            }, true);
        }
    }

    /// <summary>
    /// The scene changes only after analytics is recorded, so a failing analytics call holds the
    /// user on this screen through its retries.
    /// </summary>
    private void UpdateLoginAnalyticsSuccess()
    {
        SceneManager.LoadScene("EyeTrackingSearchHub");
    }

    /// <summary>
    /// Shared by all four Failed handlers in this class.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// Re-enables the inputs, shows the loading popup and resends the same credentials from retry
    /// 0.
    /// </summary>
    public void RetryCheckLogin(GameSystem.CheckLoginValues values, Action<bool,string> success)
    {
        emailField.enabled = true;
        passwordField.enabled = true;
        loginButton.enabled = true;
        GameSystem.CreateLoadingPopup();
        CheckLoginFailed(0, values, success);
    }

    public void CheckLoginFailed(int _retryNumber, GameSystem.CheckLoginValues values, Action<bool, string> success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<GameSystem.CheckLoginValues, Action<bool, string>>(RetryCheckLogin, values, success);
        }
        else
            StartCoroutine(GameSystem.CheckLoginZing(success, CheckLoginFailed, values, _retryNumber));
    }

    public void RetryUpdateLoginAnalytics(GameSystem.UpdateLoginAnalyticsValues values, Action success)
    {
        GameSystem.CreateLoadingPopup();
        UpdateLoginAnalyticsFailed(0, values, success);
    }

    /// <summary>
    /// Same retry scheme, passing the analytics values and success callback through unchanged.
    /// </summary>
    public void UpdateLoginAnalyticsFailed(int _retryNumber, GameSystem.UpdateLoginAnalyticsValues values, Action success)
    {
        if (_retryNumber > maxRetryNumber)
        {
            GameSystem.RemoveLoadingPopup();
            GameSystem.CreateServerErrorPopup<GameSystem.UpdateLoginAnalyticsValues, Action>(RetryUpdateLoginAnalytics, values, success);
        }
        else
            StartCoroutine(GameSystem.UpdateLoginAnalytics(success, UpdateLoginAnalyticsFailed, values, _retryNumber));
    }

}
