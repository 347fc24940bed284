/*
 * Samples gaze positions and pupil sizes on a timer while recording is on, keeps them with session
 * metadata in two data objects, and turns them into minified JSON strings and file names for raw
 * data and summary reports. StartRecordingGazeData stamps the metadata and launches the
 * RecordGazeData coroutine. Each tick, that coroutine appends one combined, left and right gaze
 * sample plus left and right pupil sizes, until StopRecordingGazeData clears the shared flag. The
 * report builders hand the recorded lists to the PerformanceDisplay and PerformanceStats reached
 * through PerformanceTracking.Instance, and copy the metadata beside their results. Load goes the
 * other way, rebuilding the graph data and, for some modes, the report stats from JSON.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Component whose instance state is the two sample buffers, the four report-stat objects and the
/// recording flag; the coroutine, the save methods and Load work only on these fields and on the
/// singletons they call.
/// </summary>
public class PerformanceRecorder : MonoBehaviour
{
    /// <summary>
    /// Kind of graph being recorded; only XAxis changes the file-name postfix (to "X-"), every
    /// other value yields "Y-", and Load forces Distance for centre assessments.
    /// </summary>
    public enum TrackingType
    {
        XAxis,
        YAxis,
        Distance,
        SmoothPursuit_Tracking
    };

    /// <summary>
    /// Selects which of the three gaze lists in GraphData a sample is appended to.
    /// </summary>
    public enum TrackerPointType
    {
        CombinedEyes,
        LeftEye,
        RightEye
    };

    /// <summary>
    /// Selects the left or right pupil-size list; there is no combined pupil value.
    /// </summary>
    public enum TrackerPupilSizeType
    {
        LeftEye,
        RightEye
    };

    /// <summary>
    /// Live buffer that the coroutine appends to and the save methods serialise. Load replaces this
    /// object with a newly deserialised one, so a reference taken earlier through GetGraphData
    /// keeps pointing at the old instance.
    /// </summary>
    PerformanceRecorder.GraphData m_graphData = new GraphData();
    /// <summary>
    /// Pupil samples kept apart from gaze data so they serialise to their own raw JSON and report;
    /// start and stop times, mode and controller are copied into it from m_graphData by the start
    /// and stop methods.
    /// </summary>
    PerformanceRecorder.PupilSizeData m_pupilSizeData = new PupilSizeData();

    /// <summary>
    /// Seconds waited between samples in modes that are neither reading nor smooth pursuit.
    /// WaitForSeconds resumes on a frame, so the real spacing is never shorter than one frame,
    /// which is why every sample carries its own timestamp.
    /// </summary>
    private const float k_recordingGazeDataInterval = 0.0161f;
    /// <summary>
    /// Reading-test interval, half the default one (0.00805 × 2 = 0.0161), so these modes request
    /// twice as many samples per second.
    /// </summary>
    private const float k_recordingReadingGazeDataInterval = 0.00805f;
    /// <summary>
    /// Smooth-pursuit interval; same value as reading, and only reached in RecordGazeData when the
    /// reading test is false.
    /// </summary>
    private const float k_recordingSmoothPursuitGazeDataInterval = 0.00805f;

    /// <summary>
    /// Serialises as an object with plain x and y fields; GetVector2 converts back for Unity vector
    /// math.
    /// </summary>
    [System.Serializable]
    public class GazePosition
    {
        public float x;
        public float y;

        public GazePosition() { }

        public GazePosition(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public GazePosition(Vector2 _vector)
        {
            x = _vector.x;
            y = _vector.y;
        }

        public Vector2 GetVector2()
        {
            return new Vector2(x, y);
        }
    };

    /// <summary>
    /// One timestamped sample. Because GazePosition is a class, copies of this struct share the
    /// same position object, so changing x or y through one copy changes it for all of them.
    /// </summary>
    [System.Serializable]
    public struct GazeDataInfo
    {
        public GazePosition m_position;
        public float m_time;

        public GazeDataInfo(GazePosition position, float time)
        {
            m_position      = position;
            m_time          = time;
        }
    };

    /// <summary>
    /// One pupil-size value paired with the game time it was read at.
    /// </summary>
    [System.Serializable]
    public struct PupilSizeInfo
    {
        public float m_size_mm;
        public float m_time;

        public PupilSizeInfo(float size_mm, float time)
        {
            m_size_mm = size_mm;
            m_time = time;
        }
    };

    /// <summary>
    /// Everything one recording produces: four timed point lists plus session, reading and screen
    /// metadata. The whole object is serialised as the raw graph JSON and deserialised back in
    /// Load, so field names are the JSON keys and renaming one changes the format.
    /// </summary>
    public class GraphData
    {
        /// <summary>
        /// Combined-eye gaze samples; when filled by RecordGazeData this list and the left and
        /// right lists each gain one entry per pass with the same timestamp, so they grow together.
        /// </summary>
        public List<GazeDataInfo> m_trackerPointData = new List<GazeDataInfo>();
        /// <summary>
        /// Target positions from AddTargetPoint, scaled against a 1920-wide reference rather than
        /// taken from the controller.
        /// </summary>
        public List<GazeDataInfo> m_targetPointData = new List<GazeDataInfo>();
        public List<GazeDataInfo> m_trackerPointLeftData = new List<GazeDataInfo>();
        public List<GazeDataInfo> m_trackerPointRightData = new List<GazeDataInfo>();

        /// <summary>
        /// Not touched by Reset; set through SetTrackingType or by Load, and read when building
        /// file names.
        /// </summary>
        public TrackingType m_trackingType;

        public string m_assessmentCollectionType;
        public string m_assessmentMode;
        public string m_profileUsageMode;
        public string m_eyetracking_controller;

        /// <summary>
        /// Nothing in this class writes a value here apart from Reset setting it to 0.
        /// </summary>
        public float m_totalTime;

        /// <summary>
        /// These strings start as empty strings, so they serialise as "" rather than null until
        /// StartRecordingGazeData fills them.
        /// </summary>
        public string m_profileAge              = "";
        public string m_profileID               = "";
        public string m_mentorID                = "";
        public string m_mentorName              = "";

        public string m_graphingDataStartTime   = "";
        public string m_graphingDataStopTime    = "";

        public float m_readingTime;
        public string m_readingPassage          = "";
        /// <summary>
        /// Written by SaveGazeData just before serialisation, so the raw JSON carries the round
        /// index passed in there.
        /// </summary>
        public int m_currentReadingRoundIndex;

        /// <summary>
        /// Screen data is kept as strings; StartRecordingGazeData fills the actual values from
        /// Screen and the converted ones from a fixed 1920 width.
        /// </summary>
        public string m_actualScreenResolutionWidth             = "";
        public string m_actualScreenResolutionHeight            = "";
        public string m_actualScreenAspectRatio                 = "";

        public string m_convertedScreenResolutionWidth          = "";
        public string m_convertedScreenResolutionHeight         = "";

        public string m_smoothPursuitAudioDistractionClip       = "";
        public string m_visualDistractionsVersion               = "";


        /// <summary>
        /// Clears the four lists and blanks the metadata, but leaves m_trackingType and
        /// m_eyetracking_controller as they were; StartRecordingGazeData sets the controller again
        /// on the next run.
        /// </summary>
        public void Reset()
        {
            m_trackerPointData.Clear();
            m_trackerPointLeftData.Clear();
            m_trackerPointRightData.Clear();
            m_targetPointData.Clear();

           m_assessmentCollectionType               = "";
           m_assessmentMode                         = "";
           m_profileUsageMode                       = "";

           m_totalTime                              = 0;

           m_profileAge                             = "";
           m_profileID                              = "";
           m_mentorID                               = "";
           m_mentorName                             = "";

           m_graphingDataStartTime                  = "";
           m_graphingDataStopTime                   = "";

           m_readingTime                            = 0.0f;
           m_readingPassage                         = "";
           m_currentReadingRoundIndex               = 0;

           m_actualScreenResolutionWidth            = "";
           m_actualScreenResolutionHeight           = "";
           m_actualScreenAspectRatio                = "";

           m_convertedScreenResolutionWidth         = "";
           m_convertedScreenResolutionHeight        = "";

           m_smoothPursuitAudioDistractionClip      = "";
           m_visualDistractionsVersion              = "";
        }

        /// <summary>
        /// Gives the screen fields a value only when they are null, as can happen after Load
        /// deserialises JSON holding null for them. Order matters: the actual values are defaulted
        /// first, so a null converted width copies the now-filled actual width; with both null,
        /// both end up "1920". Empty strings are not null and are left alone.
        /// </summary>
        public void CheckScreenResolutionAndAspectRatioData()
        {
            if (m_actualScreenResolutionWidth == null) { m_actualScreenResolutionWidth = 1920.ToString(); }
            if (m_actualScreenResolutionHeight == null) { m_actualScreenResolutionHeight = 1080.ToString(); }
            // Formatted with float ToString under the current culture, giving the decimal form of
            // 16/9 (about 1.778) rather than a "16:9" style string.
            if (m_actualScreenAspectRatio == null) { m_actualScreenAspectRatio = (16.0f / 9.0f).ToString(); }

            if (m_convertedScreenResolutionWidth == null) { m_convertedScreenResolutionWidth = m_actualScreenResolutionWidth; }
            if (m_convertedScreenResolutionHeight == null) { m_convertedScreenResolutionHeight = m_actualScreenResolutionHeight; }
        }

        /// <summary>
        /// Replaces only null with an empty string, so code reading these two fields after Load
        /// gets "" instead of null.
        /// </summary>
        public void DataCheck()
        {
            if (m_smoothPursuitAudioDistractionClip == null) { m_smoothPursuitAudioDistractionClip = ""; }
            if (m_visualDistractionsVersion == null) { m_visualDistractionsVersion = ""; }
        }
    };

    /// <summary>
    /// Per-target results for one eye source, copied from PerformanceStats in SaveGazeDataReport;
    /// the counts stay 0 and the arrays stay null when that source reported no targets.
    /// </summary>
    [System.Serializable]
    public class ReportStatsAxis
    {
        public int m_score;
        public int m_totalNumberOfTargets;
        public float m_percentage;

        public int m_numSlowReactions;
        public int m_numOvershoots;
        public int m_numUndershoots;
        public int m_numPreEmpts;

        public float[] m_reactionTimeList;
        public float[] m_accuracyList;
        public bool[] m_premptTargets;
        public bool[] m_overshootTargets;
        public bool[] m_undershootTargets;
        public bool[] m_slowReactionsTargets;
    };

    /// <summary>
    /// Distance-from-centre statistics for one eye source, written through the out parameters of
    /// PerformanceDisplay.GetGazeDataReportCentreDistanceData.
    /// </summary>
    [System.Serializable]
    public class ReportStatsCentre
    {
        public float m_meanDistanceFromCentre;
        public float m_sumSquaredDifferencesFromMeanDistanceFromCentre;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int m_totalNumberOfDistanceDataPoints;
        public List<float> m_distancesFromCentre;

    };

    /// <summary>
    /// Distance-from-stimulus statistics filled by PerformanceDisplay for the smooth-pursuit
    /// report; only one combined instance is used.
    /// </summary>
    public class ReportStatsSmoothPursuit
    {
        public float m_meanDistanceFromStimuli;
        public float m_sumSquaredDifferencesFromMeanDistanceFromStimuli;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int m_totalNumberOfDistanceDataPoints;
        public List<float> m_distancesFromStimuli;

    };

    /// <summary>
    /// Report for the horizontal and vertical target assessments: per-source target stats,
    /// left/right distance statistics, session metadata and the reading fields. Built by
    /// SaveGazeDataReport and read back by Load.
    /// </summary>
    [System.Serializable]
    public class OverallReportStats
    {
        public ReportStatsAxis m_combinedStats;
        public ReportStatsAxis m_leftStats;
        public ReportStatsAxis m_rightStats;

        public string m_assessmentCollectionType;
        public string m_assessmentMode;
        public string m_profileUsageMode;
        public string m_eyetracking_controller;

        public string m_graphingDataStartTime   = "";
        public string m_graphingDataStopTime    = "";

        public string m_profileAge              = "";
        public string m_profileID               = "";
        public string m_mentorID                = "";
        public string m_mentorName              = "";

        public float m_meanDistanceBetweenLeftAndRight;
        public float m_sumSquaredDifferencesFromMeanDistanceBetweenLeftAndRight;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int   m_totalNumberOfDistanceDataPoints;

        public float m_readingTime;
        public string m_readingPassage;
        public int m_currentReadingRoundIndex;

        public List<float> m_distancesBetweenLeftAndRight;

        /// <summary>
        /// Creates the three per-source objects up front, so SaveGazeDataReport can write into them
        /// without null checks.
        /// </summary>
        public OverallReportStats()
        {
            m_combinedStats = new ReportStatsAxis();
            m_leftStats     = new ReportStatsAxis();
            m_rightStats    = new ReportStatsAxis();
        }
    };

    /// <summary>
    /// Centre-assessment report with one distance block per eye source; it has no left/right
    /// comparison and no reading fields.
    /// </summary>
    [System.Serializable]
    public class OverallReportStatsCentre
    {
        public ReportStatsCentre m_combinedStats;
        public ReportStatsCentre m_leftStats;
        public ReportStatsCentre m_rightStats;

        public string m_assessmentCollectionType;
        public string m_assessmentMode;
        public string m_profileUsageMode;
        public string m_eyetracking_controller;

        public string m_graphingDataStartTime   = "";
        public string m_graphingDataStopTime    = "";

        public string m_profileAge              = "";
        public string m_profileID               = "";
        public string m_mentorID                = "";
        public string m_mentorName              = "";

        public OverallReportStatsCentre()
        {
            m_combinedStats = new ReportStatsCentre();
            m_leftStats     = new ReportStatsCentre();
            m_rightStats    = new ReportStatsCentre();
        }
    };

    /// <summary>
    /// Smooth-pursuit report: a combined stimulus-distance block plus the same left/right
    /// comparison fields the axis report carries.
    /// </summary>
    [System.Serializable]
    public class OverallReportStatsSmoothPursuit
    {
        public ReportStatsSmoothPursuit m_combinedStats;

        public string m_assessmentCollectionType;
        public string m_assessmentMode;
        public string m_profileUsageMode;
        public string m_eyetracking_controller;

        public string m_graphingDataStartTime = "";
        public string m_graphingDataStopTime = "";

        public string m_profileAge = "";
        public string m_profileID = "";
        public string m_mentorID = "";
        public string m_mentorName = "";

        public float m_meanDistanceBetweenLeftAndRight;
        public float m_sumSquaredDifferencesFromMeanDistanceBetweenLeftAndRight;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int m_totalNumberOfDistanceDataPoints;

        public List<float> m_distancesBetweenLeftAndRight;

        public OverallReportStatsSmoothPursuit()
        {
            m_combinedStats = new ReportStatsSmoothPursuit();
        }
    };

    /// <summary>
    /// Raw pupil samples and their metadata, serialised whole by SavePupilSizeData.
    /// </summary>
    public class PupilSizeData
    {
        public List<PupilSizeInfo> m_pupilSizeLeftData = new List<PupilSizeInfo>();
        public List<PupilSizeInfo> m_pupilSizeRightData = new List<PupilSizeInfo>();

        public string m_eyetracking_controller;

        public float m_totalTime;

        public string m_assessmentMode;

        public string m_graphingDataStartTime = "";
        public string m_graphingDataStopTime = "";

        /// <summary>
        /// Clears the samples, total time and start/stop times; assessment mode and controller are
        /// kept until the next StartRecordingGazeData overwrites them.
        /// </summary>
        public void Reset()
        {
            m_pupilSizeLeftData.Clear();
            m_pupilSizeRightData.Clear();

            m_totalTime = 0;

            m_graphingDataStartTime = "";
            m_graphingDataStopTime = "";
        }
    };

    /// <summary>
    /// Statistics over one eye's pupil sizes, filled by
    /// PerformanceDisplay.GetIndividualPupilSizeReportData.
    /// </summary>
    public class ReportStatsPupilSize
    {
        public float m_meanPupilSize;
        public float m_sumSquaredDifferencesFromMeanPupilSize;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int m_totalNumberOfPupilSizeDataPoints;
        public List<float> m_pupilSizes;

    };

    /// <summary>
    /// Pupil report with left and right blocks plus statistics of the left/right size difference.
    /// </summary>
    [System.Serializable]
    public class OverallReportStatsPupilSize
    {
        public ReportStatsPupilSize m_leftStats;
        public ReportStatsPupilSize m_rightStats;

        public string m_assessmentMode;
        public string m_eyetracking_controller;

        public string m_graphingDataStartTime = "";
        public string m_graphingDataStopTime = "";

        public float m_meanSizeDifferenceBetweenLeftAndRight;
        public float m_sumSquaredDifferencesFromMeanSizeDifferenceBetweenLeftAndRight;
        public float m_standardDeviation;
        public float m_coefficientOfVariation;
        public int m_totalNumberOfDifferenceDataPoints;

        public List<float> m_sizeDifferencesBetweenLeftAndRight;

        public OverallReportStatsPupilSize()
        {
            m_leftStats = new ReportStatsPupilSize();
            m_rightStats = new ReportStatsPupilSize();
        }
    };

    /// <summary>
    /// Load is the only method here that replaces these objects. The save-report methods build
    /// fresh report objects and leave these fields unchanged, so the getters return loaded data, or
    /// empty defaults if Load has not run for that mode.
    /// </summary>
    OverallReportStats                  m_overallReportStats            = new OverallReportStats();
    OverallReportStatsCentre            m_overallReportStatsCentre      = new OverallReportStatsCentre();
    OverallReportStatsSmoothPursuit     m_overallReportStatsSmoothPursuit = new OverallReportStatsSmoothPursuit();
    OverallReportStatsPupilSize         m_overallReportStatsPupilSize     = new OverallReportStatsPupilSize();
    

    /// <summary>
    /// Stored on the graph data, so it is serialised with it and survives Reset.
    /// </summary>
    public void SetTrackingType(TrackingType trackingType) { m_graphData.m_trackingType = trackingType; }

    /// <summary>
    /// Shared between Start/Stop and the coroutine; the coroutine reads it only at the end of each
    /// loop pass.
    /// </summary>
    private bool m_RecordGazeData = false;

    /// <summary>
    /// Wraps one sample with its time and appends it to the list chosen by trackerPointType. The
    /// cast to Vector2 drops z, and the point is stored as given, without the 1920 scaling that
    /// AddTargetPoint applies.
    /// </summary>
    public void RecordGazePointForTrackerType(TrackerPointType trackerPointType, Vector3 normalizePoint, float currentTime)
    {
        GazeDataInfo newPointData = new GazeDataInfo(new GazePosition((Vector2)normalizePoint),
                                                    currentTime);

        switch (trackerPointType)
        {
            case TrackerPointType.CombinedEyes:
                m_graphData.m_trackerPointData.Add(newPointData);
                break;
            case TrackerPointType.LeftEye:
                m_graphData.m_trackerPointLeftData.Add(newPointData);
                break;
            case TrackerPointType.RightEye:
                m_graphData.m_trackerPointRightData.Add(newPointData);
                break;
        }
    }

    /// <summary>
    /// Routes like the gaze method but into the pupil lists; a value outside LeftEye and RightEye
    /// matches no case and the sample is dropped.
    /// </summary>
    public void RecordPupilSizeForType(TrackerPupilSizeType trackerPupilSizeType, float pupilSizeMM, float currentTime)
    {
        PupilSizeInfo newPupilSizeData = new PupilSizeInfo(pupilSizeMM, currentTime);

        switch (trackerPupilSizeType)
        {
            case TrackerPupilSizeType.LeftEye:
                m_pupilSizeData.m_pupilSizeLeftData.Add(newPupilSizeData);
                break;
            case TrackerPupilSizeType.RightEye:
                m_pupilSizeData.m_pupilSizeRightData.Add(newPupilSizeData);
                break;
        }
    }

    /// <summary>
    /// Stores a target position given in screen units as a value scaled to a 1920-wide reference
    /// and doubled.
    /// </summary>
    public void AddTargetPoint(Vector3 position, float currentTime)
    {
        // Hardcoded to 1920x1080 - the GenerateGraphs website assumes a 1920x1080 screen resolution and converts accordingly
        // We record the screen resolution and aspect ratio of the current screen, and the converted screen resolution, in our JSON files
        // in case we need this data in the future
        const int hardCodedScreenWidth = 1920;
        // x is divided by 1920 and doubled, so x = 960 gives 1.0 and x = 1920 gives 2.0. y uses
        // the height GameSystem derives for width 1920; for a height of 1080, y = 540 gives 1.0.
        // The z component is ignored.
        Vector2 normalisedPosition = new Vector2(position.x / hardCodedScreenWidth * 2, position.y / GameSystem.GetResolutionHeightForWidthAndAspectRatio(hardCodedScreenWidth) * 2);
        
        GazeDataInfo newPointData = new GazeDataInfo(new GazePosition(normalisedPosition), currentTime);

        m_graphData.m_targetPointData.Add(newPointData);
    }

    /// <summary>
    /// With the default true, both sample buffers are cleared; with false they are kept. Either way
    /// the flag is passed on to the PerformanceDisplay reset, so the display follows the same
    /// choice.
    /// </summary>
    public void Reset(bool clearPointData = true)
    {
        if (clearPointData)
        {
            m_graphData.Reset();
            m_pupilSizeData.Reset();
        }
        
        PerformanceTracking.Instance.GetPerformanceDisplay().Reset(clearPointData);
    }

    public GraphData GetGraphData() { return m_graphData; }
    public OverallReportStats GetOverallReportStats() { return m_overallReportStats; }
    public OverallReportStatsCentre GetOverallReportStatsCentre() { return m_overallReportStatsCentre; }
    public OverallReportStatsSmoothPursuit GetOverallReportStatsSmoothPursuit() { return m_overallReportStatsSmoothPursuit; }
    public OverallReportStatsPupilSize GetOverallReportStatsPupilSize() { return m_overallReportStatsPupilSize; }
    public PupilSizeData GetPupilSizeData() { return m_pupilSizeData; }

    /// <summary>
    /// Serialises the whole graph buffer, including all four lists, and returns it minified
    /// together with a file name; nothing here writes to disk.
    /// </summary>
    public void SaveGazeData(string newAssessmentGUID, int readingCurrentRoundIndex, out string rawDataFilename, out string rawDataJSONUnpretty, string filePrefix = "")
    {
        // Set before ToJson, so the round index is part of the serialised data.
        m_graphData.m_currentReadingRoundIndex = readingCurrentRoundIndex;
        
        string rawData = LitJson.JsonMapper.ToJson(m_graphData);
        rawDataJSONUnpretty = MinifyJson(rawData);
            
        // An empty prefix falls back to the tracking type: XAxis gives "X-" and every other type
        // gives "Y-", while a given prefix gets a dash appended. For id abc, an empty prefix with
        // XAxis gives "Graph-X-abc.json" and prefix "Read" gives "Graph-Read-abc.json".
        string postfix = filePrefix;
        if (postfix.Length == 0)
        {
            postfix = m_graphData.m_trackingType == PerformanceRecorder.TrackingType.XAxis ? "X-" : "Y-";
        }
        else
        {
            postfix += "-";
        }

        rawDataFilename         = "Graph-" + postfix + newAssessmentGUID + ".json";
    }

    /// <summary>
    /// Builds one of three report shapes chosen by mode, fills its statistics from
    /// PerformanceDisplay and PerformanceStats, copies metadata from the recorded graph data, and
    /// returns the minified JSON. The file name stays empty unless saveFile is true, and nothing is
    /// written to disk here.
    /// </summary>
    public void SaveGazeDataReport(string newAssessmentGUID, ModeSetupTool.ModeType mode, out string reportFilename, out string reportJSONUnpretty, string filePrefix = "", bool saveFile=true)
    {
        reportFilename = "";

        // The graph data is read through the PerformanceTracking singleton, while the file-name
        // postfix below reads this component's own m_graphData and tracking type.
        PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
        PerformanceStats        performanceStats        = PerformanceTracking.Instance.GetPerformanceStats();
        PerformanceDisplay      performanceDisplay      = PerformanceTracking.Instance.GetPerformanceDisplay();

        string                  reportData              = "";

        // Smooth pursuit is tested first, so a mode that counts as smooth pursuit never reaches
        // the centre or axis branches.
        if (GameSystem.IsSmoothPursuitTest(mode))
        {
            PerformanceRecorder.OverallReportStatsSmoothPursuit reportStatsSmoothPursuit = new PerformanceRecorder.OverallReportStatsSmoothPursuit();

            // The lists are passed by ref, so PerformanceDisplay can reach the graphData fields
            // themselves; its results arrive through out parameters straight into the report's
            // combined block.
            performanceDisplay.GetGazeDataReportSmoothPursuitDistanceData(          ref graphData.m_trackerPointData,
                                                                                    ref graphData.m_trackerPointLeftData,
                                                                                    ref graphData.m_trackerPointRightData,
                                                                                    ref graphData.m_targetPointData,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_meanDistanceFromStimuli,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_sumSquaredDifferencesFromMeanDistanceFromStimuli,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_standardDeviation,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_coefficientOfVariation,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_totalNumberOfDistanceDataPoints,
                                                                                    out reportStatsSmoothPursuit.m_combinedStats.m_distancesFromStimuli);

            // The left/right comparison lands in the report's top-level fields, not in
            // m_combinedStats.
            performanceDisplay.GetGazeDataReportLeftRightDistanceComparisonData(ref graphData.m_trackerPointLeftData,
                                                                                            ref graphData.m_trackerPointRightData,
                                                                                            out reportStatsSmoothPursuit.m_meanDistanceBetweenLeftAndRight,
                                                                                            out reportStatsSmoothPursuit.m_sumSquaredDifferencesFromMeanDistanceBetweenLeftAndRight,
                                                                                            out reportStatsSmoothPursuit.m_standardDeviation,
                                                                                            out reportStatsSmoothPursuit.m_coefficientOfVariation,
                                                                                            out reportStatsSmoothPursuit.m_totalNumberOfDistanceDataPoints,
                                                                                            out reportStatsSmoothPursuit.m_distancesBetweenLeftAndRight);

            // Reading fields are not copied in this branch; OverallReportStatsSmoothPursuit has
            // none.
            reportStatsSmoothPursuit.m_graphingDataStartTime = graphData.m_graphingDataStartTime;
            reportStatsSmoothPursuit.m_graphingDataStopTime = graphData.m_graphingDataStopTime;
            reportStatsSmoothPursuit.m_mentorID = graphData.m_mentorID;
            reportStatsSmoothPursuit.m_mentorName = graphData.m_mentorName;
            reportStatsSmoothPursuit.m_eyetracking_controller = graphData.m_eyetracking_controller;
            reportStatsSmoothPursuit.m_profileID = graphData.m_profileID;
            reportStatsSmoothPursuit.m_profileAge = graphData.m_profileAge;
            reportStatsSmoothPursuit.m_assessmentCollectionType = graphData.m_assessmentCollectionType;
            reportStatsSmoothPursuit.m_assessmentMode = graphData.m_assessmentMode;
            reportStatsSmoothPursuit.m_profileUsageMode = graphData.m_profileUsageMode;

            reportData = LitJson.JsonMapper.ToJson(reportStatsSmoothPursuit);
            reportJSONUnpretty = MinifyJson(reportData);
        }
        else if (mode == ModeSetupTool.ModeType.Assessment_Center)
        {
            // The same centre-distance calculation runs three times below, once per eye source
            // list, each writing into its own block.
            PerformanceRecorder.OverallReportStatsCentre reportStatsCentre = new PerformanceRecorder.OverallReportStatsCentre();

            performanceDisplay.GetGazeDataReportCentreDistanceData(     ref graphData.m_trackerPointData,
                                                                        out reportStatsCentre.m_combinedStats.m_meanDistanceFromCentre,
                                                                        out reportStatsCentre.m_combinedStats.m_sumSquaredDifferencesFromMeanDistanceFromCentre,
                                                                        out reportStatsCentre.m_combinedStats.m_standardDeviation,
                                                                        out reportStatsCentre.m_combinedStats.m_coefficientOfVariation,
                                                                        out reportStatsCentre.m_combinedStats.m_totalNumberOfDistanceDataPoints,
                                                                        out reportStatsCentre.m_combinedStats.m_distancesFromCentre);

            performanceDisplay.GetGazeDataReportCentreDistanceData(     ref graphData.m_trackerPointLeftData,
                                                                        out reportStatsCentre.m_leftStats.m_meanDistanceFromCentre,
                                                                        out reportStatsCentre.m_leftStats.m_sumSquaredDifferencesFromMeanDistanceFromCentre,
                                                                        out reportStatsCentre.m_leftStats.m_standardDeviation,
                                                                        out reportStatsCentre.m_leftStats.m_coefficientOfVariation,
                                                                        out reportStatsCentre.m_leftStats.m_totalNumberOfDistanceDataPoints,
                                                                        out reportStatsCentre.m_leftStats.m_distancesFromCentre);

            performanceDisplay.GetGazeDataReportCentreDistanceData(     ref graphData.m_trackerPointRightData,
                                                                        out reportStatsCentre.m_rightStats.m_meanDistanceFromCentre,
                                                                        out reportStatsCentre.m_rightStats.m_sumSquaredDifferencesFromMeanDistanceFromCentre,
                                                                        out reportStatsCentre.m_rightStats.m_standardDeviation,
                                                                        out reportStatsCentre.m_rightStats.m_coefficientOfVariation,
                                                                        out reportStatsCentre.m_rightStats.m_totalNumberOfDistanceDataPoints,
                                                                        out reportStatsCentre.m_rightStats.m_distancesFromCentre);

            reportStatsCentre.m_graphingDataStartTime           = graphData.m_graphingDataStartTime;
            reportStatsCentre.m_graphingDataStopTime            = graphData.m_graphingDataStopTime;

            reportStatsCentre.m_mentorID                        = graphData.m_mentorID;
            reportStatsCentre.m_mentorName                      = graphData.m_mentorName;

            reportStatsCentre.m_eyetracking_controller          = graphData.m_eyetracking_controller;
            reportStatsCentre.m_profileID                       = graphData.m_profileID;
            reportStatsCentre.m_profileAge                      = graphData.m_profileAge;
            reportStatsCentre.m_assessmentCollectionType        = graphData.m_assessmentCollectionType;
            reportStatsCentre.m_assessmentMode                  = graphData.m_assessmentMode;
            reportStatsCentre.m_profileUsageMode                = graphData.m_profileUsageMode;

            reportData = LitJson.JsonMapper.ToJson(reportStatsCentre);
            reportJSONUnpretty = MinifyJson(reportData);
        }
        else
        {
            PerformanceRecorder.OverallReportStats reportStats = new PerformanceRecorder.OverallReportStats();
            // Indices 0 to 2 are matched against PerformanceDisplay.AssessType values cast to int;
            // each index must equal one of the three cases, otherwise axis stays null.
            for (int i = 0; i < 3; i++)
            {
                PerformanceRecorder.ReportStatsAxis axis = null;

                switch (i)
                {
                    case ((int)PerformanceDisplay.AssessType.Combined):
                    {
                        axis = reportStats.m_combinedStats;
                    }
                    break;
                    case ((int)PerformanceDisplay.AssessType.Left):
                    {
                        axis = reportStats.m_leftStats;
                    }
                    break;
                    case ((int)PerformanceDisplay.AssessType.Right):
                    {
                        axis = reportStats.m_rightStats;
                    }
                    break;
                }

                // Score and total are set for every source; the remaining fields are filled only
                // when the total is above zero, otherwise they keep their defaults (zeros and null
                // arrays).
                axis.m_score = performanceStats.GetScore((PerformanceDisplay.AssessType)i);
                axis.m_totalNumberOfTargets = performanceStats.GetOverallTotal((PerformanceDisplay.AssessType)i);
                if (axis.m_totalNumberOfTargets > 0)
                {
                    // The percentage divides by one less than the target count: a score of 9 with
                    // 11 targets gives 9 / 10 × 100 = 90. The float cast keeps the division from
                    // truncating to an integer.
                    axis.m_percentage = ((float)axis.m_score / (axis.m_totalNumberOfTargets - 1)) * 100;

                    axis.m_numSlowReactions = performanceStats.GetNumSlowReactions((PerformanceDisplay.AssessType)i);
                    axis.m_numOvershoots = performanceStats.GetNumOverShoots((PerformanceDisplay.AssessType)i);
                    axis.m_numUndershoots = performanceStats.GetNumUnderShoots((PerformanceDisplay.AssessType)i);
                    axis.m_numPreEmpts = performanceStats.GetNumPreEmpts((PerformanceDisplay.AssessType)i);
                    axis.m_reactionTimeList = performanceStats.GetReactionTimesList((PerformanceDisplay.AssessType)i);
                    axis.m_accuracyList = performanceStats.GetAccuracyList((PerformanceDisplay.AssessType)i);
                    axis.m_premptTargets = performanceStats.GetPreemptsBooleanList((PerformanceDisplay.AssessType)i);
                    axis.m_overshootTargets = performanceStats.GetOvershootsBooleanList((PerformanceDisplay.AssessType)i);
                    axis.m_undershootTargets = performanceStats.GetUndershootsBooleanList((PerformanceDisplay.AssessType)i);
                    axis.m_slowReactionsTargets = performanceStats.GetSlowReactionsBooleanList((PerformanceDisplay.AssessType)i);
                }
            }

            // Computed once after the per-source loop and stored in the report's top-level fields.
            performanceDisplay.GetGazeDataReportLeftRightDistanceComparisonData(    ref graphData.m_trackerPointLeftData,
                                                                                            ref graphData.m_trackerPointRightData,
                                                                                            out reportStats.m_meanDistanceBetweenLeftAndRight,
                                                                                            out reportStats.m_sumSquaredDifferencesFromMeanDistanceBetweenLeftAndRight,
                                                                                            out reportStats.m_standardDeviation,
                                                                                            out reportStats.m_coefficientOfVariation,
                                                                                            out reportStats.m_totalNumberOfDistanceDataPoints,
                                                                                            out reportStats.m_distancesBetweenLeftAndRight);

            reportStats.m_graphingDataStartTime         = graphData.m_graphingDataStartTime;
            reportStats.m_graphingDataStopTime          = graphData.m_graphingDataStopTime;

            reportStats.m_mentorID                      = graphData.m_mentorID;
            reportStats.m_mentorName                    = graphData.m_mentorName;

            reportStats.m_eyetracking_controller        = graphData.m_eyetracking_controller;
            reportStats.m_profileID                     = graphData.m_profileID;
            reportStats.m_profileAge                    = graphData.m_profileAge;
            reportStats.m_assessmentCollectionType      = graphData.m_assessmentCollectionType;
            reportStats.m_assessmentMode                = graphData.m_assessmentMode;
            reportStats.m_profileUsageMode              = graphData.m_profileUsageMode;

            // Only the axis report carries the reading fields, copied from the graph data.
            reportStats.m_readingTime                   = graphData.m_readingTime;
            reportStats.m_readingPassage                = graphData.m_readingPassage;
            reportStats.m_currentReadingRoundIndex      = graphData.m_currentReadingRoundIndex;

            reportData = LitJson.JsonMapper.ToJson(reportStats);
            reportJSONUnpretty = MinifyJson(reportData);
        }
            
        // Same postfix rule as SaveGazeData, so the graph and report names for one recording share
        // a postfix, e.g. "Graph-X-abc.json" and "Report-X-abc.json".
        string postfix = filePrefix;
        if (postfix.Length == 0)
        {
            postfix = m_graphData.m_trackingType == PerformanceRecorder.TrackingType.XAxis ? "X-" : "Y-";
        }
        else
        {
            postfix += "-";
        }

        // When saveFile is false, the JSON is still built but reportFilename stays empty.
        if (saveFile == true)
        {
            reportFilename         = "Report-" + postfix + newAssessmentGUID + ".json";
        }
    }

    /// <summary>
    /// Serialises all pupil samples and metadata; the name is "RawDataPupilSize-" plus the id, with
    /// no prefix or tracking-type postfix, and nothing is written to disk here.
    /// </summary>
    public void SavePupilSizeData(string newAssessmentGUID, out string rawDataFilename, out string rawDataJSONUnpretty)
    {
        string rawData = LitJson.JsonMapper.ToJson(m_pupilSizeData);
        rawDataJSONUnpretty = MinifyJson(rawData);

        rawDataFilename = "RawDataPupilSize-" + newAssessmentGUID + ".json";
    }

    /// <summary>
    /// Builds the pupil report from per-eye statistics plus a left/right difference block, copying
    /// times, mode and controller from the pupil data; the file name likewise has no prefix or
    /// postfix.
    /// </summary>
    public void SavePupilSizeDataReport(string newAssessmentGUID, out string reportFilename, out string reportJSONUnpretty, bool saveFile = true)
    {
        reportFilename = "";

        // The pupil data is read through the singleton rather than through this component's own
        // field.
        PerformanceRecorder.PupilSizeData pupilSizeData = PerformanceTracking.Instance.GetPerformanceRecorder().GetPupilSizeData();
        PerformanceStats performanceStats = PerformanceTracking.Instance.GetPerformanceStats();
        PerformanceDisplay performanceDisplay = PerformanceTracking.Instance.GetPerformanceDisplay();

        string reportData = "";

        PerformanceRecorder.OverallReportStatsPupilSize reportStatsPupilSize = new PerformanceRecorder.OverallReportStatsPupilSize();

        performanceDisplay.GetIndividualPupilSizeReportData(ref pupilSizeData.m_pupilSizeLeftData,
            out reportStatsPupilSize.m_leftStats.m_meanPupilSize,
            out reportStatsPupilSize.m_leftStats.m_sumSquaredDifferencesFromMeanPupilSize,
            out reportStatsPupilSize.m_leftStats.m_standardDeviation,
            out reportStatsPupilSize.m_leftStats.m_coefficientOfVariation,
            out reportStatsPupilSize.m_leftStats.m_totalNumberOfPupilSizeDataPoints,
            out reportStatsPupilSize.m_leftStats.m_pupilSizes);

        performanceDisplay.GetIndividualPupilSizeReportData(ref pupilSizeData.m_pupilSizeRightData,
            out reportStatsPupilSize.m_rightStats.m_meanPupilSize,
            out reportStatsPupilSize.m_rightStats.m_sumSquaredDifferencesFromMeanPupilSize,
            out reportStatsPupilSize.m_rightStats.m_standardDeviation,
            out reportStatsPupilSize.m_rightStats.m_coefficientOfVariation,
            out reportStatsPupilSize.m_rightStats.m_totalNumberOfPupilSizeDataPoints,
            out reportStatsPupilSize.m_rightStats.m_pupilSizes);

        // Both lists go in by ref in left-then-right order, and the difference statistics land in
        // the report's top-level fields.
        performanceDisplay.GetLeftAndRightPupilSizeDifferenceReportData(ref pupilSizeData.m_pupilSizeLeftData,
            ref pupilSizeData.m_pupilSizeRightData,
            out reportStatsPupilSize.m_meanSizeDifferenceBetweenLeftAndRight,
            out reportStatsPupilSize.m_sumSquaredDifferencesFromMeanSizeDifferenceBetweenLeftAndRight,
            out reportStatsPupilSize.m_standardDeviation,
            out reportStatsPupilSize.m_coefficientOfVariation,
            out reportStatsPupilSize.m_totalNumberOfDifferenceDataPoints,
            out reportStatsPupilSize.m_sizeDifferencesBetweenLeftAndRight);

        reportStatsPupilSize.m_graphingDataStartTime = pupilSizeData.m_graphingDataStartTime;
        reportStatsPupilSize.m_graphingDataStopTime = pupilSizeData.m_graphingDataStopTime;

        reportStatsPupilSize.m_eyetracking_controller = pupilSizeData.m_eyetracking_controller;
        reportStatsPupilSize.m_assessmentMode = pupilSizeData.m_assessmentMode;

        reportData = LitJson.JsonMapper.ToJson(reportStatsPupilSize);
        reportJSONUnpretty = MinifyJson(reportData);

        if (saveFile == true)
        {
            reportFilename = "ReportPupilSize-" + newAssessmentGUID + ".json";
        }
    }

    /// <summary>
    /// Removes whitespace that lies outside JSON string literals. Quoted strings, including escaped
    /// characters such as \" inside them, match the first branch whole and are put back through $1.
    /// Whitespace runs match the second branch, where group 1 is empty, so they are replaced by
    /// nothing; { "a b" : 1 } becomes {"a b":1}.
    /// </summary>
    public string MinifyJson(string json)
    {
        //Regex Description:
        //(       \"              - Match a quotation mark.
        //        (?:[^\"\\]      - Then match a character that is not a backslash or quote
        //        | \\.)          - Or match a backslash and any character following it
        //        *               - Repeat the above subpattern any number of times
        //        \"              - Match the terminating quotation mark.
        // )                      - End grouping. This is what we intend to capture and put back later
        //| \s+                   - Or match any whitespace character, one or more repeated times
        return System.Text.RegularExpressions.Regex.Replace(json, "(\"(?:[^\"\\\\]|\\\\.)*\")|\\s+", "$1");
    }

    /// <summary>
    /// Rebuilds state from JSON: the graph data comes from forceGazeDataJSON when given, else from
    /// GameSystem.rawAssessmentData. Report stats are loaded from GameSystem.reportAssessmentData
    /// only when no gaze JSON is passed in. Returns the mode named in the loaded data after
    /// notifying the display.
    /// </summary>
    public ModeSetupTool.ModeType Load(string forceGazeDataJSON = null, string forcePupilSizeDataJSON = null)
    {
        // Replaces m_graphData with a new object, so lists recorded so far in this component are
        // dropped and references obtained earlier through GetGraphData keep the old object.
        m_graphData = LitJson.JsonMapper.ToObject<PerformanceRecorder.GraphData>((forceGazeDataJSON != null) ? forceGazeDataJSON : GameSystem.rawAssessmentData);
        // Null screen and distraction fields are filled before anything below reads them.
        m_graphData.CheckScreenResolutionAndAspectRatioData();
        m_graphData.DataCheck();

        // The mode string from the loaded data picks which report type to deserialise.
        ModeSetupTool.ModeType loadedModeType = ModeSetupTool.GetModeType(m_graphData.m_assessmentMode);
        if (forceGazeDataJSON == null)
        {
            if (loadedModeType == ModeSetupTool.ModeType.Assessment_Center)
            {
                // Overrides the deserialised tracking type with Distance for centre assessments;
                // other modes keep the value from the JSON.
                m_graphData.m_trackingType = TrackingType.Distance;
                m_overallReportStatsCentre = LitJson.JsonMapper.ToObject<PerformanceRecorder.OverallReportStatsCentre>(GameSystem.reportAssessmentData);
            }
            else if (loadedModeType == ModeSetupTool.ModeType.Assessment_Horizontal ||
                loadedModeType == ModeSetupTool.ModeType.Assessment_Vertical)
            {
                // Horizontal and vertical assessments share the axis report type.
                m_overallReportStats = LitJson.JsonMapper.ToObject<PerformanceRecorder.OverallReportStats>(GameSystem.reportAssessmentData);
            }
            else if (GameSystem.IsSmoothPursuitTest(loadedModeType) == true)
            {
                // Modes matching none of these branches leave all four report fields as they were.
                m_overallReportStatsSmoothPursuit = LitJson.JsonMapper.ToObject<PerformanceRecorder.OverallReportStatsSmoothPursuit>(GameSystem.reportAssessmentData);
            }
        }

        // Set global values
        GameSystem.Instance.UserID = m_graphData.m_profileID;
        // Together with the line above, the loaded profile id and age replace GameSystem's current
        // user values, and StartRecordingGazeData copies them into the next recording.
        GameSystem.Instance.UserAge = m_graphData.m_profileAge;

        // Same lookup as loadedModeType above, repeated on the same string.
        ModeSetupTool.ModeType result = ModeSetupTool.GetModeType(m_graphData.m_assessmentMode);

        // The display is notified only after the graph data and any report stats are in place.
        PerformanceTracking.Instance.GetPerformanceDisplay().Loaded(result);

        return result;
    }

    public bool IsTrackerRecordingGazeData() { return m_RecordGazeData; }

    /// <summary>
    /// Sets the flag, stamps the start time to the millisecond into both data objects, and copies
    /// session, profile and screen metadata from GameSystem and Screen before starting the sampling
    /// coroutine. The buffers are not cleared here, so emptying them between runs relies on Reset.
    /// Each call starts another coroutine instance.
    /// </summary>
    public void StartRecordingGazeData() 
    {
        m_RecordGazeData = true;
        m_graphData.m_graphingDataStartTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        // The pupil data reuses the same string, so both outputs share one start time.
        m_pupilSizeData.m_graphingDataStartTime = m_graphData.m_graphingDataStartTime;

        m_graphData.m_assessmentCollectionType = GameSystem.CurrentAssessmentType.ToString();
        m_graphData.m_assessmentMode = GameSystem.CurrentMode.ToString();
        m_pupilSizeData.m_assessmentMode = m_graphData.m_assessmentMode;

        m_graphData.m_profileUsageMode = GameSystem.CurrentProfileUsage.ToString();

        m_graphData.m_eyetracking_controller = GameSystem.Instance.GetControllerType().ToString();
        m_pupilSizeData.m_eyetracking_controller = GameSystem.Instance.GetControllerType().ToString();

        m_graphData.m_profileAge = GameSystem.Instance.UserAge;
        m_graphData.m_profileID = GameSystem.Instance.UserID;
        m_graphData.m_mentorID = GameSystem.Instance.MentorID;
        m_graphData.m_mentorName = GameSystem.Instance.MentorName;

        m_graphData.m_actualScreenResolutionWidth = Screen.width.ToString();
        m_graphData.m_actualScreenResolutionHeight = Screen.height.ToString();
        // Float division: 1920 / 1080 gives about 1.778, whereas integer division would give 1.
        m_graphData.m_actualScreenAspectRatio = ((float)Screen.width / Screen.height).ToString();

        // Hardcoded to 1920x1080 - the GenerateGraphs website assumes a 1920x1080 screen resolution and converts accordingly
        // We record the screen resolution and aspect ratio of the current screen, and the converted screen resolution, in our JSON files
        // in case we need this data in the future
        const int hardCodedScreenWidth = 1920;
        // The converted width is fixed at 1920 and the height comes from GameSystem for that
        // width, the same reference AddTargetPoint scales target positions against.
        m_graphData.m_convertedScreenResolutionWidth = hardCodedScreenWidth.ToString();
        m_graphData.m_convertedScreenResolutionHeight = GameSystem.GetResolutionHeightForWidthAndAspectRatio(hardCodedScreenWidth).ToString();

        // StartCoroutine runs the coroutine up to its first yield, so the first sample is taken
        // one interval after this call, not immediately.
        StartCoroutine(RecordGazeData()); 
    }
    /// <summary>
    /// Clears the flag and stamps the stop time into both data objects.
    /// </summary>
    public void StopRecordingGazeData()
    {
        // The coroutine notices this only after its current wait ends, and it records that pass's
        // samples first, so one more set of samples can follow the stop time.
        m_RecordGazeData = false;
        m_graphData.m_graphingDataStopTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        m_pupilSizeData.m_graphingDataStopTime = m_graphData.m_graphingDataStopTime;
    }

    /// <summary>
    /// Sampling loop: wait, read the controller, append three gaze samples and two pupil samples
    /// with one timestamp, then test the flag. Because it is a do-while, it records at least one
    /// set of samples even if stopping came before the first wait ended.
    /// </summary>
    IEnumerator RecordGazeData()
    {
        do
        {
            // The mode is checked on every pass, so a mode change during recording switches the
            // interval from the next wait onward.
            if (GameSystem.IsReadingTest(GameSystem.CurrentMode) == true)
            {
                yield return new WaitForSeconds(k_recordingReadingGazeDataInterval);
            }
            else if (GameSystem.IsSmoothPursuitTest(GameSystem.CurrentMode) == true)
            {
                yield return new WaitForSeconds(k_recordingSmoothPursuitGazeDataInterval);
            }
            else
            {
                yield return new WaitForSeconds(k_recordingGazeDataInterval);
            }

            // One time value is shared by all five samples of a pass, so entries at the same index
            // in the lists line up by time.
            float currentTime = GameSystem.Instance.GetCurrentGameTime();
            // The controller is fetched again on every pass, so a controller change during
            // recording is used from the next sample onward.
            ControllerBase controllerBase = GameSystem.Instance.GetCurrentController();

            RecordGazePointForTrackerType(TrackerPointType.CombinedEyes, controllerBase.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.OVERALL), currentTime);
            RecordGazePointForTrackerType(TrackerPointType.LeftEye, controllerBase.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.LEFT), currentTime);
            RecordGazePointForTrackerType(TrackerPointType.RightEye, controllerBase.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.RIGHT), currentTime);

            RecordPupilSizeForType(TrackerPupilSizeType.LeftEye, controllerBase.GetPupilSize(ControllerBase.PupilSizeType.LEFT), currentTime);
            RecordPupilSizeForType(TrackerPupilSizeType.RightEye, controllerBase.GetPupilSize(ControllerBase.PupilSizeType.RIGHT), currentTime);

        } while (m_RecordGazeData == true);
    }
}
