using UnityEngine;

/// <summary>
/// Gives the scene's recorder, display and stats, held as the scene's references because the display's
/// object is switched off and could no longer be found; the recorder must not sit on that object.
/// </summary>
public class PerformanceTracking : MonoBehaviour
{
    public static PerformanceTracking Instance { get; private set; }

    [SerializeField]
    private PerformanceRecorder m_performanceRecorder;
    [SerializeField]
    private PerformanceDisplay m_performanceDisplay;
    [SerializeField]
    private PerformanceStats m_performanceStats;

    private void Awake()
    {
        Instance = this;
    }

    public PerformanceRecorder GetPerformanceRecorder()
    {
        return m_performanceRecorder;
    }

    public PerformanceDisplay GetPerformanceDisplay()
    {
        return m_performanceDisplay;
    }

    public PerformanceStats GetPerformanceStats()
    {
        return m_performanceStats;
    }
}
