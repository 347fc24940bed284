/*
 * Checks whether the eye-tracker configuration app is installed at or above a per-platform minimum
 * version, records that in the shared system-check checklist, and opens its download link or
 * launches it. On Windows it scans the current user's Uninstall registry entries for a matching
 * DisplayName and version, then resolves an executable path. On macOS it reads the version string
 * from the app bundle's Info.plist. Update re-runs the check every frame, but only while the
 * services item is ticked and the app item is not, so it stops once the app is detected. The
 * detection also stores the executable path that OpenTobiiConfigurationApp launches, so it has to
 * run before Process.Start.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TobiiConfigurationAppManager : MonoBehaviour
{
    /// <summary>
    /// Checklist whose statuses this component sets and whose popups it closes.
    /// </summary>
    public EyeTrackingSystemCheck eyeTrackingSystemCheck;

    /// <summary>
    /// Written by IsTobiiConfigurationAppInstalled when a matching entry is found, and null until
    /// then.
    /// </summary>
    private string windowsTobiiConfigExecutableFilePath;
    private string macTobiiConfigAppExecutableFilePath;

    /// <summary>
    /// Anything older than these counts as not installed. System.Version compares each component as
    /// a number, so 2.1.10 is above 2.1.6.
    /// </summary>
    private System.Version windowsTobiiConfigAppMinimumVersion = new System.Version("2.1.6");
    private System.Version macOSTobiiConfigAppMinimumVersion = new System.Version("0.1.8");

    private void Update()
    {
        // Services must already be ticked and the app not yet ticked. Once the app status is set
        // to 1, the registry or file scan no longer runs each frame.
        if (EyeTrackingSystemCheck.CheckSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED) &&
            !EyeTrackingSystemCheck.CheckSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED) &&
            IsTobiiConfigurationAppInstalled())
        {
            eyeTrackingSystemCheck.SetSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_CONFIGURATION_APP_INSTALLED, 1);
        }
    }

    /// <summary>
    /// Opens the download link for the current platform from the app link table, then hides the
    /// install popup. On any other platform only the popup closes.
    /// </summary>
    public void InstallTobiiConfigurationApp()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        if (GameSystem.IsWindowsBuild())
        {
            Application.OpenURL(GameSystem.GetAppLinkByID("updateTobiiConfigurationAppWindowsURL"));
        }
        else if (GameSystem.IsMacOSBuild())
        {
            Application.OpenURL(GameSystem.GetAppLinkByID("updateTobiiConfigurationAppMacOSURL"));
        }

        eyeTrackingSystemCheck.ToggleTobiiConfigurationInstallPopup(false);
    }

    public void OpenTobiiConfigurationCertifyPopup()
    {
        eyeTrackingSystemCheck.ToggleTobiiConfigurationCertifyPopup(false);
    }

    /// <summary>
    /// Stores the user's confirmation as the certified checklist item and closes the certify popup.
    /// </summary>
    public void TobiiConfigurationCertify()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);

        eyeTrackingSystemCheck.SetSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_CONFIGURATION_CERTIFIED, 1);
        eyeTrackingSystemCheck.ToggleTobiiConfigurationCertifyPopup(false);
    }

    /// <summary>
    /// Returns true only when a matching entry at or above the platform minimum exists and its
    /// executable file is present. On a platform that is neither Windows nor macOS it returns
    /// false.
    /// </summary>
    public bool IsTobiiConfigurationAppInstalled()
    {
        bool foundTobiiConfigAppIsInstalled = false;

        if (GameSystem.IsWindowsBuild())
        {
            string uninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // Per-user uninstall entries; each subkey describes one installed program.
            using (RegistryKey parentKey = Registry.CurrentUser.OpenSubKey(uninstallRegKey))
            {
                foreach (string subKeyName in parentKey.GetSubKeyNames())
                {
                    using (RegistryKey subKey = parentKey.OpenSubKey(subKeyName))
                    {
                        string appNameResult = (string)subKey.GetValue("DisplayName");
                        string appVersionResult = (string)subKey.GetValue("DisplayVersion");

                        // The null test runs before Contains, so entries without a DisplayName are
                        // skipped. With the minimum at 2.1.6, a DisplayVersion of 2.2.0 passes and
                        // 2.1.5 does not.
                        if (appNameResult != null && appNameResult.Contains("TobiiTechConfigurationApplication") && (new System.Version(appVersionResult)).CompareTo(windowsTobiiConfigAppMinimumVersion) >= 0)
                        {
                            // InstallLocation is read from the subkey name placed directly under
                            // SOFTWARE in the current user hive.
                            string appInstallLocationRegKey = @"SOFTWARE\" + subKeyName;
                            string appInstallLocation = (string)Registry.CurrentUser.OpenSubKey(appInstallLocationRegKey).GetValue("InstallLocation");

                            windowsTobiiConfigExecutableFilePath = appInstallLocation + @"\TobiiTechConfigurationApplication.exe";
                            // A version match alone does not count; the executable must exist at
                            // that location. The loop keeps running after a hit, so a later
                            // matching entry overwrites the stored path.
                            if (File.Exists(windowsTobiiConfigExecutableFilePath))
                            {
                                Debug.Log("Tobii Configuration App Version " + windowsTobiiConfigAppMinimumVersion.ToString() + " or Higher Installed - Windows - Name: " + appNameResult + ", Version: " + appVersionResult + ", Installed Executable File Path: " + windowsTobiiConfigExecutableFilePath);
                                foundTobiiConfigAppIsInstalled = true;
                            }
                        }
                    }
                }
            }

            if (!foundTobiiConfigAppIsInstalled)
            {
                Debug.Log("Tobii Configuration App Version " + windowsTobiiConfigAppMinimumVersion.ToString() + " or Higher Not Installed - Windows");
            }
        }
        else if (GameSystem.IsMacOSBuild())
        {
            // The bundle is looked for only at this fixed location; its version comes from
            // CFBundleShortVersionString.
            string appInstallLocation = "/Applications/tobii_config.app";
            if (Directory.Exists(appInstallLocation))
            {
                // Spaces, tabs and newlines are removed first so the key and string tags can be matched
                // as one run, whatever the plist's indentation.
                Match versionMatch = Regex.Match(File.ReadAllText(appInstallLocation + "/Contents/Info.plist").Replace(" ", "").Replace("\t", "").Replace("\n", ""), "<key>CFBundleShortVersionString</key><string>(.+?)</string>");
                if (versionMatch.Groups.Count > 0)
                {
                    // Group 1 is the lazily captured text between the string tags. For example,
                    // 0.2.0 passes the 0.1.8 minimum.
                    string appVersionResult = versionMatch.Groups[1].Value;
                    if (!string.IsNullOrEmpty(appVersionResult) && ((new System.Version(appVersionResult)).CompareTo(macOSTobiiConfigAppMinimumVersion) >= 0))
                    {
                        // Binary inside the bundle that OpenTobiiConfigurationApp starts.
                        macTobiiConfigAppExecutableFilePath = appInstallLocation + @"/Contents/MacOS/tobii_config";
                        if (File.Exists(macTobiiConfigAppExecutableFilePath))
                        {
                            Debug.Log("Tobii Configuration App Version " + macOSTobiiConfigAppMinimumVersion + " or Higher Installed - MacOS - Version: " + appVersionResult + ", Installed App File Path: " + macTobiiConfigAppExecutableFilePath);
                            foundTobiiConfigAppIsInstalled = true;
                        }
                    }
                }
            }

            if (!foundTobiiConfigAppIsInstalled)
            {
                Debug.Log("Tobii Configuration App Version " + macOSTobiiConfigAppMinimumVersion + " or Higher Not Installed - MacOS");
            }
        }

        return foundTobiiConfigAppIsInstalled;
    }

    /// <summary>
    /// Detection runs again first, so the stored path is current. Any non-Windows build uses the
    /// macOS path, but detection only succeeds on Windows or macOS, so nothing launches elsewhere.
    /// </summary>
    public void OpenTobiiConfigurationApp()
    {
        if (IsTobiiConfigurationAppInstalled())
        {
            if (GameSystem.IsWindowsBuild())
            {
                Process.Start(windowsTobiiConfigExecutableFilePath);
            }
            else
            {
                Process.Start(macTobiiConfigAppExecutableFilePath);
            }
        }
    }
}
