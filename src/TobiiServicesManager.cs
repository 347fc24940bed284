/*
 * Runs the bundled install and uninstall scripts for the eye-tracking services, then judges the
 * outcome from state files the scripts leave under the app's data folder. Each public entry point
 * deletes both state files and destroys the ZingTobiiEyeTracker singleton. It then starts a
 * platform coroutine that shows a loading popup, runs the script, waits three seconds and shows a
 * popup. That popup's callback reads the state files. A successful install restarts the tracker
 * and ticks the services checklist item. A successful uninstall restarts the tracker, resets every
 * checklist status and reloads the system-check scene. All state-file paths are built in Start, so
 * the entry points depend on Start having run.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

public class TobiiServicesManager : MonoBehaviour
{
    /// <summary>
    /// Checklist that receives the services status, or is reset after an uninstall.
    /// </summary>
    public EyeTrackingSystemCheck eyeTrackingSystemCheck;

    /// <summary>
    /// Text files written by the scripts; success is decided by searching their contents for marker
    /// words.
    /// </summary>
    private string windowsTobiiServicesInstallationStateFilePath;
    private string windowsTobiiServicesUninstallationStateFilePath;

    private string macOSTobiiServicesInstallationStateFilePath;
    private string macOSTobiiServicesUninstallationStateFilePath;

    /// <summary>
    /// Paths are fixed per platform under Application.dataPath, next to the bundled scripts.
    /// </summary>
    private void Start()
    {
        windowsTobiiServicesInstallationStateFilePath = Application.dataPath + "/TobiiPlatformRuntimeWindowsConfig/installation_state.txt";
        windowsTobiiServicesUninstallationStateFilePath = Application.dataPath + "/TobiiPlatformRuntimeWindowsConfig/uninstallation_state.txt";
        macOSTobiiServicesInstallationStateFilePath = Application.dataPath + "/Tobii4LPlatformRuntime/MacOS/installation_state.txt";
        macOSTobiiServicesUninstallationStateFilePath = Application.dataPath + "/Tobii4LPlatformRuntime/MacOS/uninstallation_state.txt";
    }

    /// <summary>
    /// Returns true only when the current platform's install file exists and contains
    /// INSTALLATION_SUCCESSFUL. A missing file, or a platform that is neither Windows nor macOS,
    /// gives false. Because this is a substring test, a file reading UNINSTALLATION_SUCCESSFUL also
    /// passes.
    /// </summary>
    private bool IsTobiiServicesInstallationStateSuccessful()
    {
        bool isTobiiServicesInstallationStateSuccessful = false;

        if (GameSystem.IsWindowsBuild())
        {
            if (File.Exists(windowsTobiiServicesInstallationStateFilePath))
            {
                string installationStateFileContents = File.ReadAllText(windowsTobiiServicesInstallationStateFilePath);
                Debug.Log("IsTobiiServicesInstallationStateSuccessful - Windows - Contents: " + installationStateFileContents);
                isTobiiServicesInstallationStateSuccessful = installationStateFileContents.Contains("INSTALLATION_SUCCESSFUL");
            }
        }
        else if (GameSystem.IsMacOSBuild())
        {
            if (File.Exists(macOSTobiiServicesInstallationStateFilePath))
            {
                string installationStateFileContents = File.ReadAllText(macOSTobiiServicesInstallationStateFilePath);
                Debug.Log("IsTobiiServicesInstallationStateSuccessful - MacOS - Contents: " + installationStateFileContents);
                isTobiiServicesInstallationStateSuccessful = installationStateFileContents.Contains("INSTALLATION_SUCCESSFUL");
            }
        }

        Debug.Log("IsTobiiServicesInstallationStateSuccessful - Result: " + isTobiiServicesInstallationStateSuccessful.ToString());
        return isTobiiServicesInstallationStateSuccessful;
    }

    /// <summary>
    /// Same pattern for the uninstall file, with the UNINSTALLATION_SUCCESSFUL marker.
    /// </summary>
    private bool IsTobiiServicesUninstallationStateSuccessful()
    {
        bool isTobiiServicesUninstallationStateSuccessful = false;

        if (GameSystem.IsWindowsBuild())
        {
            if (File.Exists(windowsTobiiServicesUninstallationStateFilePath))
            {
                string uninstallationStateFileContents = File.ReadAllText(windowsTobiiServicesUninstallationStateFilePath);
                Debug.Log("IsTobiiServicesUninstallationStateSuccessful - Windows - Contents: " + uninstallationStateFileContents);
                isTobiiServicesUninstallationStateSuccessful = uninstallationStateFileContents.Contains("UNINSTALLATION_SUCCESSFUL");
            }
        }
        else if (GameSystem.IsMacOSBuild())
        {
            if (File.Exists(macOSTobiiServicesUninstallationStateFilePath))
            {
                string uninstallationStateFileContents = File.ReadAllText(macOSTobiiServicesUninstallationStateFilePath);
                Debug.Log("IsTobiiServicesUninstallationStateSuccessful - MacOS - Contents: " + uninstallationStateFileContents);
                isTobiiServicesUninstallationStateSuccessful = uninstallationStateFileContents.Contains("UNINSTALLATION_SUCCESSFUL");
            }
        }

        Debug.Log("IsTobiiServicesUninstallationStateSuccessful - Result: " + isTobiiServicesUninstallationStateSuccessful.ToString());
        return isTobiiServicesUninstallationStateSuccessful;
    }

    /// <summary>
    /// Starts from the Windows path and switches only on macOS, so any other platform checks the
    /// Windows path.
    /// </summary>
    private bool InstallationStateFileExists()
    {
        string tobiiServicesInstallationStateFilePath = windowsTobiiServicesInstallationStateFilePath;
        if (GameSystem.IsMacOSBuild())
        {
            tobiiServicesInstallationStateFilePath = macOSTobiiServicesInstallationStateFilePath;
        }
        return File.Exists(tobiiServicesInstallationStateFilePath);
    }

    private bool UninstallationStateFileExists()
    {
        string tobiiServicesUninstallationStateFilePath = windowsTobiiServicesUninstallationStateFilePath;
        if (GameSystem.IsMacOSBuild())
        {
            tobiiServicesUninstallationStateFilePath = macOSTobiiServicesUninstallationStateFilePath;
        }
        return File.Exists(tobiiServicesUninstallationStateFilePath);
    }

    private void DeleteTobiiServicesInstallationStateFile()
    {
        string tobiiServicesInstallationStateFilePath = windowsTobiiServicesInstallationStateFilePath;
        if (GameSystem.IsMacOSBuild())
        {
            tobiiServicesInstallationStateFilePath = macOSTobiiServicesInstallationStateFilePath;
        }
        // The existence check resolves the same platform path again, so Delete runs only when that
        // file is present.
        if (InstallationStateFileExists())
        {
            File.Delete(tobiiServicesInstallationStateFilePath);
        }
    }

    private void DeleteTobiiServicesUninstallationStateFile()
    {
        string tobiiServicesUninstallationStateFilePath = windowsTobiiServicesUninstallationStateFilePath;
        if (GameSystem.IsMacOSBuild())
        {
            tobiiServicesUninstallationStateFilePath = macOSTobiiServicesUninstallationStateFilePath;
        }
        if (UninstallationStateFileExists())
        {
            File.Delete(tobiiServicesUninstallationStateFilePath);
        }
    }

    public void InstallTobiisService()
    {
        CheckTobiiServicesSetupProcess();
    }

    /// <summary>
    /// Starts the install or update run for the current platform.
    /// </summary>
    private void CheckTobiiServicesSetupProcess()
    {
        // Clearing both files first stops a file left by an earlier attempt from being read as
        // this attempt's result.
        DeleteTobiiServicesUninstallationStateFile();
        DeleteTobiiServicesInstallationStateFile();

        // The tracker stays destroyed until a success check calls Startup. After a failed run it
        // is not restarted here.
        Singleton<ZingTobiiEyeTracker>.Destroy();
        if (GameSystem.IsWindowsBuild())
        {
            StartCoroutine(WindowsInstallUpdateTobiiServices());
        }
        else if (GameSystem.IsMacOSBuild())
        {
            StartCoroutine(MacOSInstallUpdateTobiiServices());
        }
    }

    public void UninstallTobiiServices()
    {
        UninstallTobiiServicesProcess();
    }

    /// <summary>
    /// Same preparation as the install path, followed by the uninstall coroutine for the platform.
    /// </summary>
    private void UninstallTobiiServicesProcess()
    {
        DeleteTobiiServicesUninstallationStateFile();
        DeleteTobiiServicesInstallationStateFile();

        Singleton<ZingTobiiEyeTracker>.Destroy();
        if (GameSystem.IsWindowsBuild())
        {
            StartCoroutine(WindowsUninstallTobiiServices());
        }
        else if (GameSystem.IsMacOSBuild())
        {
            StartCoroutine(MacOSUninstallTobiiServices());
        }
    }

    /// <summary>
    /// An install counts as successful only when both checks pass. The uninstall file must
    /// therefore also be present and report success after an install run.
    /// </summary>
    private void TobiiServicesInstallationSuccessCheck()
    {
        if (!IsTobiiServicesUninstallationStateSuccessful() || !IsTobiiServicesInstallationStateSuccessful())
        {
            if (GameSystem.IsWindowsBuild())
            {
                GameSystem.CreateGeneralPopup("TOBII SERVICES SETUP", "Tobii Services installation not successful. Make sure to select 'Yes' to any User Account Control requests and follow all the steps in the guide.");
            }
            else if (GameSystem.IsMacOSBuild())
            {
                GameSystem.CreateGeneralPopup("TOBII SERVICES MACOS SETUP", "Tobii Services installation not successful. Make sure to provide your Mac login password to the install popup and follow all the steps in the guide.");
            }
            // Returning here skips Startup and leaves the checklist unchanged.
            return;
        }

        Singleton<ZingTobiiEyeTracker>.Instance.Startup();
        eyeTrackingSystemCheck.SetSystemCheckStatus(EyeTrackingSystemCheck.SystemCheckChecklistItemType.TOBII_SERVICES_INSTALLED, 1);
    }

    /// <summary>
    /// Only the uninstall file is consulted for this result.
    /// </summary>
    private void TobiiServicesUninstallationSuccessCheck()
    {
        if (!IsTobiiServicesUninstallationStateSuccessful())
        {
            if (GameSystem.IsWindowsBuild())
            {
                GameSystem.CreateGeneralPopup("TOBII SERVICES SETUP", "Tobii Services uninstallation not successful. Make sure to select 'Yes' to any User Account Control requests and follow all the steps in the guide.");
            }
            else if (GameSystem.IsMacOSBuild())
            {
                GameSystem.CreateGeneralPopup("TOBII SERVICES MACOS SETUP", "Tobii Services uninstallation not successful. Make sure to provide your Mac login password to the uninstall popup and follow all the steps in the guide.");
            }
            return;
        }

        Singleton<ZingTobiiEyeTracker>.Instance.Startup();
        // Statuses are reset before the scene reloads, so the check flow starts again from an
        // empty checklist.
        eyeTrackingSystemCheck.ResetSystemCheckStatuses();
        SceneManager.LoadScene("EyeTrackingSystemCheck");
    }

    /// <summary>
    /// The batch file runs without a window, with its output redirected. ReadToEnd blocks until the
    /// script closes its output, which happens before the first yield, so the frame does not
    /// advance while the script runs.
    /// </summary>
    IEnumerator WindowsInstallUpdateTobiiServices()
    {
        GameSystem.CreateLoadingPopup();

        Process p = new Process();
        p.StartInfo = new ProcessStartInfo()
        {
            FileName = Application.dataPath + "/TobiiPlatformRuntimeWindowsConfig/install.bat",
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true
        };
        p.Start();

        // Output is read before WaitForExit, so the child process never stalls on a full output
        // pipe.
        string result = "Install Windows Output" + p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Debug.Log(result);

        // Here the pause starts only after the script has already exited.
        yield return new WaitForSeconds(3f);

        GameSystem.RemoveLoadingPopup();

        // The success check is the popup's callback, so the state files are read when the user
        // dismisses it.
        GameSystem.CreateGeneralPopup("TOBII SERVICES SETUP", "Tobii Services installation attempted", TobiiServicesInstallationSuccessCheck);
    }

    IEnumerator MacOSInstallUpdateTobiiServices()
    {
        GameSystem.CreateLoadingPopup();

        // The script's own folder, quoted so that spaces survive, is passed as its single
        // argument.
        ProcessStartInfo startInfo = new ProcessStartInfo()
        {
            FileName = Application.dataPath + "/Tobii4LPlatformRuntime/MacOS/install.sh",
            Arguments = "\"" + Application.dataPath + "/Tobii4LPlatformRuntime/MacOS\"",
        };
        // The process is started but not waited on. Only the three-second wait and the user's
        // confirmation separate this start from the read of the state files.
        new Process() { StartInfo = startInfo }.Start();

        yield return new WaitForSeconds(3f);

        GameSystem.RemoveLoadingPopup();

        GameSystem.CreateGeneralPopup("TOBII SERVICES MACOS SETUP", "Tobii Services installation attempted", TobiiServicesInstallationSuccessCheck);
    }

    IEnumerator WindowsUninstallTobiiServices()
    {
        GameSystem.CreateLoadingPopup();

        Process p = new Process();
        p.StartInfo = new ProcessStartInfo()
        {
            FileName = Application.dataPath + "/TobiiPlatformRuntimeWindowsConfig/uninstall.bat",
            UseShellExecute = false,
            RedirectStandardOutput = true,
            CreateNoWindow = true
        };
        p.Start();

        string result = "Uninstall Windows Output" + p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        Debug.Log(result);

        yield return new WaitForSeconds(3f);

        GameSystem.RemoveLoadingPopup();

        // The callback checks only the uninstall state file.
        GameSystem.CreateGeneralPopup("TOBII SERVICES SETUP", "Tobii Services uninstallation attempted", TobiiServicesUninstallationSuccessCheck);
    }

    IEnumerator MacOSUninstallTobiiServices()
    {
        GameSystem.CreateLoadingPopup();

        ProcessStartInfo startInfo = new ProcessStartInfo()
        {
            FileName = Application.dataPath + "/Tobii4LPlatformRuntime/MacOS/uninstall.sh",
            Arguments = "\"" + Application.dataPath + "/Tobii4LPlatformRuntime/MacOS\"",
        };
        new Process() { StartInfo = startInfo }.Start();

        yield return new WaitForSeconds(3f);

        GameSystem.RemoveLoadingPopup();

        GameSystem.CreateGeneralPopup("TOBII SERVICES MACOS SETUP", "Tobii Services uninstallation attempted", TobiiServicesUninstallationSuccessCheck);
    }

    /// <summary>
    /// Clears every checklist status and reloads the system-check scene.
    /// </summary>
    private void ResetChecklistAfterFailure()
    {
        eyeTrackingSystemCheck.ResetSystemCheckStatuses();
        SceneManager.LoadScene("EyeTrackingSystemCheck");
    }
}
