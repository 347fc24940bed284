/*
 * Loads a saved session file into the shared performance recorder and shows the resulting gaze
 * report text in an input field, all once in Start after a half-second fade-in. The file's lines
 * are joined and passed to the recorder's Load, whose returned mode picks the report path: reading
 * assessments save the report directly, while other modes first run the combined, left and right
 * graph assessments on the performance display.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TMPro;

public class ReportFileGenerator : MonoBehaviour
{
    
    /// <summary>
    /// Receives the report string produced by SaveGazeDataReport, so the report is visible and
    /// copyable in the scene.
    /// </summary>
    public TMP_InputField jsonField;
    // The saved session file to report on, set on the component.
    public String textFile = "";
    // Start is called before the first frame update
    
    void Start()
    {
        // default fade in length
        Singleton<FadeManager>.Instance.FadeIn(0.5f);

        List<String> FileLines = new List<String>();
        
        String collectedStringForDeserialize = "";

        // With no file set, nothing is loaded or reported.
        if (textFile.Length > 0)
        {
            // The file is read as UTF-8 line by line; FileMode.Open throws if the path does not
            // exist.
            using (StreamReader sr = new StreamReader(new FileStream(textFile, FileMode.Open, FileAccess.Read), System.Text.Encoding.UTF8))
            {
                string line;
                while((line = sr.ReadLine()) != null)
                {
                    FileLines.Add(line);
                }
            }


            // Lines are appended with no separator, so line breaks are dropped before
            // deserializing; "{" and "}" on two lines become "{}".
            foreach (String lines in FileLines)
            {
                collectedStringForDeserialize += lines;
            }
                
            // Load returns the session's mode type, which chooses the branch below; the recorder
            // keeps the loaded data for the calls that follow.
            ModeSetupTool.ModeType modeType = PerformanceTracking.Instance.GetPerformanceRecorder().Load(collectedStringForDeserialize, null);
            PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
            
            if (modeType == ModeSetupTool.ModeType.Assessment_Reading)
            {
                String resultMode = "Reading";
                
                
                String reportFilenameReading;
                String reportOutputStringReading;
                
                PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeDataReport("", modeType, out reportFilenameReading, out reportOutputStringReading, resultMode, false);
                jsonField.text = reportOutputStringReading;
            }
            else
            {
                String resultMode = "";
                // Only Assessment_Center gets a named result mode; every other non-reading mode
                // passes an empty string.
                if (modeType == ModeSetupTool.ModeType.Assessment_Center)
                {
                    resultMode = "Center";
                }
                
                // The three assessments run before SaveGazeDataReport in this order, so the report
                // is built after the display has assessed both eyes together and each eye alone.
                PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Combined, false); 
                PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Left, false);
                PerformanceTracking.Instance.GetPerformanceDisplay().AssessGraph(PerformanceDisplay.AssessType.Right, false);
                
                String reportFilename;
                String reportOutputString;
                PerformanceTracking.Instance.GetPerformanceRecorder().SaveGazeDataReport("", modeType, out reportFilename, out reportOutputString, resultMode, false);
                jsonField.text = reportOutputString;
            }   

        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
