using System;

/// <summary>
/// The assessment modes and profile usages, and each gameplay mode's target-data file prefix.
/// </summary>
public class ModeSetupTool
{
    public enum ModeType
    {
        None,
        Assessment_Horizontal,
        Assessment_Vertical,
        Assessment_Center,
        Assessment_Reading,
        Assessment_Reading_2,
        Assessment_Reading_Playback,
        Assessment_Smooth_Pursuit,
        Assessment_Smooth_Pursuit_Auditory,
        Assessment_Smooth_Pursuit_Visual,
        Assessment_Smooth_Pursuit_Auditory_Visual,
        Assessment_Gaze_Stimulus_Playback,
        LoadAssessmentData
    }

    public enum ProfileUsage
    {
        None,
        IDAndAge
    }

    public class SetupData
    {
        public string m_dataPrefix;
    }

    public static readonly ModeSetupTool Instance = new ModeSetupTool();

    private const string k_assessmentPrefix = "Assessment_";

    /// <summary>
    /// Turns a mode's name back into the mode; any other text, numbers included, gives None.
    /// </summary>
    public static ModeType GetModeType(string modeName)
    {
        foreach (ModeType modeType in Enum.GetValues(typeof(ModeType)))
        {
            if (modeType.ToString() == modeName)
            {
                return modeType;
            }
        }

        return ModeType.None;
    }

    /// <summary>
    /// The prefix is the mode's name without "Assessment_", e.g. "Smooth_Pursuit" for Assessment_Smooth_Pursuit.
    /// </summary>
    public SetupData GetSetupData(ModeType mode)
    {
        string modeName = mode.ToString();

        SetupData setupData = new SetupData();
        setupData.m_dataPrefix = modeName.StartsWith(k_assessmentPrefix) ? modeName.Substring(k_assessmentPrefix.Length) : modeName;

        return setupData;
    }
}
