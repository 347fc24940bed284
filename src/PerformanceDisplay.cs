using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerformanceDisplay : MonoBehaviour
{
	[Serializable]
	private class OverviewStatData
	{
		public TextMeshProUGUI m_totalTrialsText;

		public TextMeshProUGUI m_totalErrorsText;

		public TextMeshProUGUI m_slowReactionText;

		public TextMeshProUGUI m_overshootText;

		public TextMeshProUGUI m_undershootText;

		public TextMeshProUGUI m_preEmptText;
	}

	[Serializable]
	private class OverviewCentreStatData
	{
		public TextMeshProUGUI m_sdText;

		public TextMeshProUGUI m_coefficientText;
	}

	[Serializable]
	private class ReactionGraphData
	{
		public Transform m_graphRoot;

		public Transform m_scrollRoot;

		public Transform m_scrollCanvas;

		public GameObject m_barPrefab;

		public GameObject m_textObject;

		public float m_barPosY = 144f;

		public ColourBank.ColourType m_guessColour = ColourBank.ColourType.Red;

		public ColourBank.ColourType m_goodColour = ColourBank.ColourType.White;

		public ColourBank.ColourType m_slowColour = ColourBank.ColourType.Secondary;
	}

	[Serializable]
	private class AccuracyGraphData
	{
		public Transform m_graphRoot;

		public Transform m_scrollRoot;

		public Transform m_scrollCanvas;

		public GameObject m_barPrefab;

		public GameObject m_textObject;

		public float m_barPosY = 144f;

		public ColourBank.ColourType m_underColour = ColourBank.ColourType.Blue;

		public ColourBank.ColourType m_overColour = ColourBank.ColourType.Brown;

		public ColourBank.ColourType m_goodColour = ColourBank.ColourType.White;
	}

	public enum AssessType
	{
		Combined,
		Left,
		Right,
		Max
	}

	/// <summary>
	/// Overview, OverallGraph, ReactionGraph and AccuracyGraph are 0 to 3, and Max is 4. Start and
	/// the two End values are aliases used only as paging limits.
	/// </summary>
	private enum DisplayType
	{
		Overview,
		Start = 0,
		OverallGraph,
		ReactionGraph,
		/// <summary>
		/// Centre and smooth pursuit tests stop paging before ReactionGraph, so they only ever show
		/// OverallGraph.
		/// </summary>
		CentreAssessmentEnd = 2,
		SmoothPursuitAssessmentEnd = 2,
		AccuracyGraph,
		Max
	}

	public enum PlottingGraphContext
	{
		Target_Stimuli,
		Gaze_Combined,
		Gaze_Left,
		Gaze_Right
	}

	private enum ShootType
	{
		Undershoot,
		Overshoot
	}

	[SerializeField]
	public float m_maxWidth = 1600f;

	[SerializeField]
	public float m_maxHeight = 800f;

	[SerializeField]
	private OverviewStatData[] m_overviewStatData;

	[SerializeField]
	private ReactionGraphData m_reactionGraphData;

	[SerializeField]
	private AccuracyGraphData m_accuracyGraphData;

	[SerializeField]
	private OverviewCentreStatData[] m_overviewCentreStatData;

	[SerializeField]
	private Transform m_root;

	[SerializeField]
	private Transform m_graphRoot;

	[SerializeField]
	private Transform m_reactionRoot;

	[SerializeField]
	private Transform m_preEmptRoot;

	[SerializeField]
	private Transform m_overshootRoot;

	[SerializeField]
	private Transform m_undershootRoot;

	[SerializeField]
	private Transform m_thresholdRoot;

	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLine;

	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLineLeft;

	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLineRight;

	[SerializeField]
	private Line2D.Line2DRenderer m_targetLine;

	[SerializeField]
	private Line2D.Line2DRenderer m_axis1;

	[SerializeField]
	private Line2D.Line2DRenderer m_axis2;

	[SerializeField]
	private TextMeshProUGUI[] m_timeText;

	[SerializeField]
	private TextMeshProUGUI[] m_movementText;

	[SerializeField]
	private TextMeshProUGUI m_title;

	[SerializeField]
	private GameObject m_reactionLine;

	[SerializeField]
	private GameObject m_preEmptLine;

	[SerializeField]
	private GameObject m_overshootLine;

	[SerializeField]
	private GameObject m_undershootLine;

	[SerializeField]
	private GameObject m_undershootThresholdLine;

	[SerializeField]
	private GameObject m_overshootThresholdLine;

	[SerializeField]
	[Tooltip("Root object for main overview UI")]
	private GameObject m_mainOverviewRoot;

	[SerializeField]
	[Tooltip("Root object for overview in Centre assessment")]
	private GameObject m_centreOverviewRoot;

	[SerializeField]
	[Tooltip("Prefab used to render saccade text info")]
	private GameObject m_saccadeTextPrefab;

	[SerializeField]
	[Tooltip("Canvas used to display text in scroll root on overall graph")]
	private Transform m_overallGraphScrollCanvas;

	[SerializeField]
	private TextMeshProUGUI m_mainOverviewTitleText;

	[SerializeField]
	private Button previousPageButton;

	[SerializeField]
	private Button nextPageButton;

	[SerializeField]
	private Transform[] overallGraphToggles;

	[SerializeField]
	private Transform zoomUI;

	/// <summary>
	/// m_zoom is the requested zoom and m_currentZoom the applied one. m_scrolling is the requested
	/// scroll and m_currentScroll the applied one. The geometry is rebuilt when they differ.
	/// </summary>
	private float m_zoom = 1f;

	private float m_scrolling = 0.5f;

	private float m_currentScroll = 0.5f;

	private List<GameObject> m_displayObjects = new List<GameObject>();

	private List<GameObject> m_reactionGraphObjects = new List<GameObject>();

	private List<GameObject> m_accuracyGraphObjects = new List<GameObject>();

	private List<GameObject> m_textObjects = new List<GameObject>();

	private const float k_renderZValue = 0f;

	/// <summary>
	/// Hold the same values as the literal thresholds in AssessGraph, SetupShoot and the bar
	/// colouring. Change both together, or the charts and the marks will disagree.
	/// </summary>
	public const float k_reactionGuessTolerance = 0.1f;

	public const float k_reactionTimeToleranceSlow = 0.3f;

	private const float k_overshootMovementTolerance = 1.1f;

	private const float k_undershootMovementTolerance = 0.75f;

	private const float k_preEmptMinTolerance = 0.05f;

	private const float k_preEmptEarlyDetection = 0.4f;

	private const float k_reactionMovementTolerance = 0.1f;

	private const float k_allowShootTolerance = 0.3f;

	private const float k_shootMovementTolerance = 0.08f;

	private const float k_undershootStraightLineCheckTolerance = 0.3f;

	private const float k_undershootTimeTolerance = 0.1f;

	private const float k_overshootStraightLineCheckTolerance = 0.35f;

	private const float k_overshootTimeTolerance = 0.06f;

	private bool m_playbackMode;

	private float m_currentZoom;

	private float m_originalTime;

	private float m_maxScrollX;

	private float m_currentMaxWidth;

	private float m_previousYCoordinate;

	private DisplayType m_displayType;

	private bool m_showMultiTrackerLineLeft;

	private bool m_showMultiTrackerLineRight;

	private bool m_isCentreAssessment;

	private bool m_isSmoothPursuitAssessment;

	private ModeSetupTool.ModeType m_targetTestType;

	private bool zoomChanged;

	private int maxRetryNumber = 5;

	private float k_scrollSpeed = 0.2f;

	private float k_fastScrollSpeed = 0.5f;

	private void Start()
	{
		m_trackerLine.Init();
		m_targetLine.Init();
		m_trackerLineLeft.Init();
		m_trackerLineRight.Init();
		m_mainOverviewRoot.SetActive(false);
		m_centreOverviewRoot.SetActive(false);
		// In these modes the recording is complete, so total time is left alone in Update and
		// saccade numbers are drawn.
		m_playbackMode = GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Reading_Playback || GameSystem.CurrentMode == ModeSetupTool.ModeType.LoadAssessmentData || GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Gaze_Stimulus_Playback;
		SetDisplayType(DisplayType.OverallGraph);
	}

	public void TurnOff()
	{
		base.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Clears all traces and destroys every drawn mark and label. Each trace gets a flat line
	/// across the full width at height 0, which keeps it valid until the next plot.
	/// </summary>
	public void Reset(bool clearPointData = true)
	{
		m_previousYCoordinate = 0f;
		m_targetLine.points.Clear();
		m_trackerLine.points.Clear();
		m_trackerLineLeft.points.Clear();
		m_trackerLineRight.points.Clear();
		if (m_displayObjects.Count > 0)
		{
			for (int i = 0; i < m_displayObjects.Count; i++)
			{
				UnityEngine.Object.Destroy(m_displayObjects[i]);
			}
			m_displayObjects.Clear();
		}
		Line2D.Line2DPoint line2DPoint = new Line2D.Line2DPoint();
		line2DPoint.pos = new Vector3((0f - m_currentMaxWidth) * 0.5f, 0f, 0f);
		line2DPoint.width = 0.5f;
		line2DPoint.color = Color.white;
		m_targetLine.points.Add(line2DPoint);
		Line2D.Line2DPoint line2DPoint2 = new Line2D.Line2DPoint();
		line2DPoint2.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
		line2DPoint2.width = 0.5f;
		line2DPoint2.color = Color.white;
		m_targetLine.points.Add(line2DPoint2);
		for (int j = 0; j < 3; j++)
		{
			Line2D.Line2DPoint line2DPoint3 = new Line2D.Line2DPoint();
			line2DPoint3.pos = new Vector3((0f - m_currentMaxWidth) * 0.5f, 0f, 0f);
			line2DPoint3.width = 0.5f;
			line2DPoint3.color = Color.white;
			if (j == 0)
			{
				m_trackerLine.points.Add(line2DPoint3);
			}
			else if (j == 1)
			{
				m_trackerLineLeft.points.Add(line2DPoint3);
			}
			else
			{
				m_trackerLineRight.points.Add(line2DPoint3);
			}
			Line2D.Line2DPoint line2DPoint4 = new Line2D.Line2DPoint();
			line2DPoint4.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
			line2DPoint4.width = 0.5f;
			line2DPoint4.color = Color.white;
			if (j == 0)
			{
				m_trackerLine.points.Add(line2DPoint4);
			}
			else if (j == 1)
			{
				m_trackerLineLeft.points.Add(line2DPoint4);
			}
			else
			{
				m_trackerLineRight.points.Add(line2DPoint4);
			}
		}
	}

	public void Loaded(ModeSetupTool.ModeType neededTestTypeForLoad)
	{
		m_currentZoom = m_zoom;
		m_originalTime = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_totalTime;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		m_targetTestType = neededTestTypeForLoad;
		m_isCentreAssessment = neededTestTypeForLoad == ModeSetupTool.ModeType.Assessment_Center;
		m_isSmoothPursuitAssessment = GameSystem.IsSmoothPursuitTest(neededTestTypeForLoad);
		// Saccade tests open on the overview page. Centre and smooth pursuit tests go straight to
		// the graph.
		if (m_isCentreAssessment || m_isSmoothPursuitAssessment)
		{
			SetDisplayType(DisplayType.OverallGraph);
		}
		else
		{
			SetDisplayType(DisplayType.Overview);
		}
	}

	/// <summary>
	/// RenderGraph turns all traces on, so the left and right traces are turned back off unless
	/// their toggles are set.
	/// </summary>
	public void UpdateGraph(AssessType assessDisplayType)
	{
		SetupText(assessDisplayType);
		RenderGraph();
		if (!m_showMultiTrackerLineLeft && m_trackerLineLeft.gameObject.activeSelf)
		{
			m_trackerLineLeft.gameObject.SetActive(value: false);
		}
		if (!m_showMultiTrackerLineRight && m_trackerLineRight.gameObject.activeSelf)
		{
			m_trackerLineRight.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Every page change resets zoom to 1 and scroll to the centre.
	/// </summary>
	private void SetDisplayType(DisplayType displayType)
	{
		m_displayType = displayType;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		m_zoom = 1f;
		m_currentZoom = 1f;
		// Scroll range is the extra width beyond one screen, split either side. Zoom 3 on a width
		// of 1600 gives ±1600.
		m_maxScrollX = m_maxWidth * 0.5f * (m_currentZoom - 1f);
		m_currentMaxWidth = m_maxWidth * m_currentZoom;
		switch (displayType)
		{
		case DisplayType.Overview:
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(value: false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(value: false);
			ToggleGraphElements(toggle: false);
			if (m_isCentreAssessment)
			{
				m_centreOverviewRoot.SetActive(value: true);
				m_mainOverviewRoot.SetActive(value: false);
				CreateCentreOverviewStats();
			}
			else
			{
				m_mainOverviewRoot.SetActive(value: true);
				m_centreOverviewRoot.SetActive(value: false);
				switch (PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_trackingType)
				{
				case PerformanceRecorder.TrackingType.XAxis:
					m_mainOverviewTitleText.text = "Horizontal Saccades";
					break;
				case PerformanceRecorder.TrackingType.YAxis:
					m_mainOverviewTitleText.text = "Vertical Saccades";
					break;
				}
				// All three eye sources are assessed without drawing before their counts are
				// shown.
				AssessGraph(AssessType.Combined, renderGraph: false);
				AssessGraph(AssessType.Left, renderGraph: false);
				AssessGraph(AssessType.Right, renderGraph: false);
				CreateOverviewStats(AssessType.Combined);
				CreateOverviewStats(AssessType.Left);
				CreateOverviewStats(AssessType.Right);
			}
			break;
		case DisplayType.OverallGraph:
		{
			m_mainOverviewRoot.SetActive(value: false);
			m_centreOverviewRoot.SetActive(value: false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(value: false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(value: false);
			ToggleGraphElements(toggle: true);
			m_scrolling = 0.5f;
			m_currentScroll = 0.5f;
			// Maps scroll 0..1 to −1..1. At scroll 1 the root moves left by m_maxScrollX, which
			// shows the end of the run.
			float num = m_currentScroll * 2f - 1f;
			m_root.localPosition = new Vector3(m_maxScrollX * (0f - num), 0f, 0f);
			// Reset destroys the previous arrows and labels. It has to run before AssessGraph
			// draws new ones, or the new ones would be destroyed too.
			Reset(clearPointData: false);
			AssessGraph(AssessType.Combined, renderGraph: true);
			UpdateGraph(AssessType.Combined);
			SetupText(AssessType.Combined);
			break;
		}
		case DisplayType.ReactionGraph:
			m_mainOverviewRoot.SetActive(value: false);
			m_centreOverviewRoot.SetActive(value: false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(value: false);
			ToggleGraphElements(toggle: false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(value: true);
			ResetReactionGraph();
			AssessReactionGraph(AssessType.Combined);
			SetupText(AssessType.Combined);
			break;
		case DisplayType.AccuracyGraph:
			m_mainOverviewRoot.SetActive(value: false);
			m_centreOverviewRoot.SetActive(value: false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(value: false);
			ToggleGraphElements(toggle: false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(value: true);
			ResetAccuracyGraph();
			AssessAccuracyGraph(AssessType.Combined);
			SetupText(AssessType.Combined);
			break;
		}
	}

	private void SetupText(AssessType assessDisplayType)
	{
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		switch (m_displayType)
		{
		case DisplayType.OverallGraph:
		{
			if (m_isCentreAssessment)
			{
				m_title.text = "Center Gaze";
			}
			else if (m_isSmoothPursuitAssessment)
			{
				switch (m_targetTestType)
				{
				case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit:
					m_title.text = "Smooth Pursuit";
					break;
				case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory:
					m_title.text = "Smooth Pursuit Auditory";
					break;
				case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Visual:
					m_title.text = "Smooth Pursuit Visual";
					break;
				case ModeSetupTool.ModeType.Assessment_Smooth_Pursuit_Auditory_Visual:
					m_title.text = "Smooth Pursuit - Distractions";
					break;
				}
			}
			else
			{
				m_title.text = ((graphData.m_trackingType == PerformanceRecorder.TrackingType.XAxis) ? "Horizontal Saccades" : "Vertical Saccades");
			}
			switch (graphData.m_trackingType)
			{
			case PerformanceRecorder.TrackingType.XAxis:
			case PerformanceRecorder.TrackingType.SmoothPursuit_Tracking:
				m_movementText[0].text = "Left";
				m_movementText[1].text = "Right";
				break;
			case PerformanceRecorder.TrackingType.YAxis:
				m_movementText[0].text = "Up";
				m_movementText[1].text = "Down";
				break;
			case PerformanceRecorder.TrackingType.Distance:
				m_movementText[0].text = "Distance from Centre";
				m_movementText[1].text = "";
				break;
			}
			// Time axis labels for the visible slice. num3 is half the visible time span and num4
			// is its centre. For a 10 s run at zoom 5, num3 is 1 s. At scroll 0.5 the centre is 8
			// × 0.5 + 1 = 5 s, so the labels span 4 s to 6 s.
			float num = m_maxWidth / m_currentMaxWidth;
			float num2 = graphData.m_totalTime * 0.5f;
			float num3 = (graphData.m_totalTime - num2) * num;
			float num4 = (graphData.m_totalTime - num3 * 2f) * m_scrolling + num3;
			float num5 = num4 - num3;
			// Needs at least two labels, since the step divides by one less than the label count.
			float num6 = (num4 + num3 - num5) / (float)(m_timeText.Length - 1);
			for (int i = 0; i < m_timeText.Length; i++)
			{
				m_timeText[i].text = (num6 * (float)i + num5).ToString("F2");
			}
			if (m_playbackMode && !m_isSmoothPursuitAssessment)
			{
				// Old saccade numbers are found by the clone name of m_saccadeTextPrefab. Renaming
				// the prefab would leave old numbers behind. Destroy takes effect at the end of
				// the frame, so childCount stays stable during this loop.
				for (int j = 0; j < m_overallGraphScrollCanvas.childCount; j++)
				{
					if (m_overallGraphScrollCanvas.GetChild(j).name == "NumberedSaccade(Clone)")
					{
						UnityEngine.Object.Destroy(m_overallGraphScrollCanvas.GetChild(j).gameObject);
					}
				}
				// Target 0 is the start position, so numbering begins at 1. The labels are also
				// tracked in m_displayObjects, so Reset removes them.
				for (int k = 1; k < graphData.m_targetPointData.Count; k++)
				{
					Vector2 graphCoordinates = GetGraphCoordinates((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? graphData.m_targetPointData[k].m_position.y : graphData.m_targetPointData[k].m_position.x, graphData.m_targetPointData[k].m_time);
					GameObject gameObject = UnityEngine.Object.Instantiate(m_saccadeTextPrefab);
					m_displayObjects.Add(gameObject);
					gameObject.transform.SetParent(m_overallGraphScrollCanvas);
					gameObject.transform.localPosition = new Vector3(graphCoordinates.x, graphCoordinates.y, 5f);
					TextMeshProUGUI component = gameObject.GetComponent<TextMeshProUGUI>();
					if ((bool)component)
					{
						component.text = k.ToString();
					}
				}
			}
			break;
		}
		default:
			if (m_textObjects.Count > 0)
			{
				for (int l = 0; l < m_textObjects.Count; l++)
				{
					UnityEngine.Object.Destroy(m_textObjects[l]);
				}
				m_textObjects.Clear();
			}
			if (m_displayType == DisplayType.ReactionGraph)
			{
				// One label per bar. Bars start at target 1, so label m+1 sits under
				// m_reactionGraphObjects[m]. The bars must already exist, which is why
				// SetDisplayType builds them before calling this.
				for (int m = 0; m < PerformanceTracking.Instance.GetPerformanceStats().GetOverallTotal(assessDisplayType) - 1; m++)
				{
					GameObject gameObject2 = UnityEngine.Object.Instantiate(m_reactionGraphData.m_textObject);
					TextMeshProUGUI component2 = gameObject2.GetComponent<TextMeshProUGUI>();
					component2.rectTransform.SetParent(m_reactionGraphData.m_scrollCanvas);
					component2.text = (m + 1).ToString();
					gameObject2.transform.localPosition = new Vector3(m_reactionGraphObjects[m].transform.localPosition.x, -450f, 0f);
					m_textObjects.Add(gameObject2);
				}
			}
			else if (m_displayType == DisplayType.AccuracyGraph)
			{
				for (int n = 0; n < PerformanceTracking.Instance.GetPerformanceStats().GetOverallTotal(assessDisplayType) - 1; n++)
				{
					GameObject gameObject3 = UnityEngine.Object.Instantiate(m_accuracyGraphData.m_textObject);
					TextMeshProUGUI component3 = gameObject3.GetComponent<TextMeshProUGUI>();
					component3.rectTransform.SetParent(m_accuracyGraphData.m_scrollCanvas);
					component3.text = (n + 1).ToString();
					gameObject3.transform.localPosition = new Vector3(m_accuracyGraphObjects[n].transform.localPosition.x, -450f, 0f);
					m_textObjects.Add(gameObject3);
				}
			}
			break;
		}
	}

	private void RenderGraph()
	{
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		EnableGraph(enable: true);
		PlotGraphPoints(ref m_targetLine, ref graphData, graphData.m_trackingType, PlottingGraphContext.Target_Stimuli, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLine, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Combined, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLineLeft, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Left, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLineRight, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Right, graphData.m_totalTime);
	}

	/// <summary>
	/// Marks reaction times, pre-empts, overshoots and undershoots for one eye source. Stats for
	/// that source are rebuilt from scratch. Arrows are drawn only when renderGraph is set. Centre
	/// and smooth pursuit tests are skipped because they have no target jumps.
	/// </summary>
	public void AssessGraph(AssessType assessDisplayType, bool renderGraph = false)
	{
		if (m_isCentreAssessment || m_isSmoothPursuitAssessment)
		{
			return;
		}
		PerformanceTracking.Instance.GetPerformanceStats().Reset(assessDisplayType);
		float time = 0f;
		float time2 = 0f;
		float num = 0f;
		float num2 = 0f;
		float num3 = 0f;
		bool flag = false;
		List<PerformanceRecorder.GazeDataInfo> list = new List<PerformanceRecorder.GazeDataInfo>();
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		List<PerformanceRecorder.GazeDataInfo> targetPointData = graphData.m_targetPointData;
		PerformanceTracking.Instance.GetPerformanceStats().SetTotal(targetPointData.Count, assessDisplayType);
		// First pass: each target's window runs from its own time to the next target's time. The
		// last window runs to the total time.
		for (int i = 0; i < targetPointData.Count; i++)
		{
			time = targetPointData[i].m_time;
			if (i + 1 == targetPointData.Count)
			{
				time2 = graphData.m_totalTime;
			}
			else
			{
				time2 = targetPointData[i + 1].m_time;
			}
			time2 = Mathf.Clamp(time2, 0f, graphData.m_totalTime);
			// Every tracking type other than XAxis reads the y component.
			num = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[i].m_position.y : targetPointData[i].m_position.x);
			PerformanceRecorder.GazeDataInfo[] allDataWithinTimeRange = GetAllDataWithinTimeRange(time, time2, assessDisplayType);
			// A target with no gaze samples in its window gets no reaction data and an empty entry
			// in list, so list keeps one entry per target. The next window still measures from
			// this target's position.
			if (allDataWithinTimeRange == null || allDataWithinTimeRange.Length == 0)
			{
				list.Add(default);
				num3 = num;
				continue;
			}
			list.Add(allDataWithinTimeRange[0]);
			for (int j = 0; j < allDataWithinTimeRange.Length; j++)
			{
				float num4 = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? allDataWithinTimeRange[j].m_position.y : allDataWithinTimeRange[j].m_position.x);
				// The reaction is the first sample that has moved more than 0.1 away from the
				// previous target's position. Samples still near the old target are skipped.
				if (!(Mathf.Abs(num4 - num3) > 0.1f))
				{
					continue;
				}
				// The entry for this target is replaced by a new GazeDataInfo built from the
				// reacting sample.
				List<PerformanceRecorder.GazeDataInfo> list2 = list;
				int index = list.Count - 1;
				PerformanceRecorder.GazeDataInfo gazeDataInfo = allDataWithinTimeRange[j];
				list2[index] = new PerformanceRecorder.GazeDataInfo(gazeDataInfo.m_position, gazeDataInfo.m_time);
				// Latency from target onset, in seconds. For example, a target at 2.00 s with the
				// first moving sample at 2.35 s gives 0.35, which is slow.
				float num5 = allDataWithinTimeRange[j].m_time - time;
				if (num5 > 0.3f)
				{
					PerformanceTracking.Instance.GetPerformanceStats().SetSlowReaction(i, assessDisplayType, true);
					PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, num5, assessDisplayType);
					if (renderGraph)
					{
						CreateArrow(time, num4, allDataWithinTimeRange[j].m_time, ref m_reactionLine);
					}
					break;
				}
				if (num5 < 0.1f)
				{
					// A sample at the same instant as the target onset is not taken as a pre-empt.
					// The scan for this target stops here.
					if (Mathf.Approximately(time, allDataWithinTimeRange[j].m_time))
					{
						break;
					}
					PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, num5, assessDisplayType);
					PerformanceTracking.Instance.GetPerformanceStats().SetPreEmpt(i, assessDisplayType);
					if (renderGraph)
					{
						CreateArrow(time, num4, allDataWithinTimeRange[j].m_time, ref m_preEmptLine, isPreEmpt: true);
					}
					break;
				}
				PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, num5, assessDisplayType);
				if (renderGraph)
				{
					CreateArrow(time, num4, allDataWithinTimeRange[j].m_time, ref m_reactionLine);
				}
				break;
			}
			// The window for the next target measures movement away from this target's position.
			num3 = num;
		}
		// list holds one entry per target, so this bound is the target count.
		for (int k = 0; k < targetPointData.Count && k < list.Count; k++)
		{
			flag = false;
			// The first target is treated as a jump from position 0.
			if (k == 0)
			{
				num = 0f;
			}
			else
			{
				num = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[k - 1].m_position.y : targetPointData[k - 1].m_position.x);
			}
			num2 = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[k].m_position.y : targetPointData[k].m_position.x);
			time = targetPointData[k].m_time;
			if (k + 1 == targetPointData.Count)
			{
				time2 = graphData.m_totalTime;
			}
			else
			{
				time2 = targetPointData[k + 1].m_time;
			}
			// Second pass: finds where the gaze settled after each jump, and finds gaze that
			// reached the target and then left it early.
			PerformanceRecorder.GazeDataInfo[] allDataWithinTimeRange2 = GetAllDataWithinTimeRange(time, time2, assessDisplayType);
			int num6 = -1;
			float shootStartPos = 0f;
			int num7 = -1;
			float num8 = 0f;
			float num9 = 0f;
			for (int l = 0; l < allDataWithinTimeRange2.Length; l++)
			{
				float num10 = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? allDataWithinTimeRange2[l].m_position.y : allDataWithinTimeRange2[l].m_position.x);
				PerformanceRecorder.GazeDataInfo gazeDataInfo2 = allDataWithinTimeRange2[l];
				float num11 = Mathf.Abs(num10 - num2);
				if (l < allDataWithinTimeRange2.Length - 1)
				{
					float num12 = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? allDataWithinTimeRange2[l + 1].m_position.y : allDataWithinTimeRange2[l + 1].m_position.x);
					PerformanceRecorder.GazeDataInfo gazeDataInfo3 = allDataWithinTimeRange2[l + 1];
					// Step between consecutive samples. Steps above 0.3 mean a saccade is under
					// way. Steps under 0.08 mean the eye has settled.
					float num13 = Mathf.Abs(num10 - num12);
					// Once a saccade has been seen, the first still step marks the start of a
					// fixation. Its position is the landing point handed to SetupShoot.
					if (flag && num13 < 0.08f)
					{
						if (num6 == -1)
						{
							num6 = l;
							shootStartPos = num10;
						}
					}
					else
					{
						if (!flag && num13 > 0.3f)
						{
							flag = true;
						}
						// Movement has resumed after a fixation, so that fixation ends here and is
						// classified.
						if (num6 != -1)
						{
							bool preEmpttDetected = PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k];
							SetupShoot(ref allDataWithinTimeRange2, l, num6, num, num2, time, time2, shootStartPos, k, renderGraph, preEmpttDetected, assessDisplayType);
							num6 = -1;
						}
					}
				}
				// Pre-empt check: the gaze first has to come within 0.05 of the target.
				if (num7 == -1)
				{
					if (num11 < 0.05f)
					{
						num7 = l;
						num8 = num10;
						num9 = allDataWithinTimeRange2[l].m_time;
					}
				}
				else
				{
					// After reaching the target, a move more than 0.4 away within the same window
					// is taken as anticipating the next target.
					if (!(num11 > 0.4f))
					{
						continue;
					}
					// The guard stops a target from being counted twice. Its reaction time becomes
					// 0, and a slow mark it already had is cleared.
					if (!PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k])
					{
						PerformanceTracking.Instance.GetPerformanceStats().SetPreEmpt(k, assessDisplayType);
						PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(k, 0f, assessDisplayType);
						if (PerformanceTracking.Instance.GetPerformanceStats().GetSlowReactionsBooleanList(assessDisplayType)[k])
						{
							PerformanceTracking.Instance.GetPerformanceStats().SetSlowReaction(k, assessDisplayType, value: false);
						}
						if (renderGraph)
						{
							CreateArrow(num9, num8, time2, ref m_preEmptLine, isPreEmpt: true);
						}
					}
					// Clearing this lets the check start again for a later return to the target.
					num7 = -1;
				}
			}
			// A fixation still open when the window ends is classified against the last sample.
			if (num6 != -1)
			{
				bool preEmpttDetected2 = PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k];
				SetupShoot(ref allDataWithinTimeRange2, allDataWithinTimeRange2.Length - 1, num6, num, num2, time, time2, shootStartPos, k, renderGraph, preEmpttDetected2, assessDisplayType);
			}
		}
	}

	/// <summary>
	/// Classifies one settled fixation for target targetIndex as an overshoot or undershoot and
	/// draws its marks. Returns true only when one is recorded. A target already marked as a
	/// pre-empt is never classified.
	/// </summary>
	private bool SetupShoot(ref PerformanceRecorder.GazeDataInfo[] data, int dataIndex, int shootIndex, float startPosition1, float startPosition2, float timeRange1, float timeRange2, float shootStartPos, int targetIndex, bool renderGraph, bool preEmpttDetected, AssessType assessDisplayType)
	{
		if (preEmpttDetected)
		{
			return false;
		}
		ShootType shootType = ShootType.Overshoot;
		PerformanceRecorder.GazeDataInfo gazeDataInfo = data[dataIndex - 1];
		PerformanceRecorder.GazeDataInfo gazeDataInfo2 = data[shootIndex];
		// Signed amplitude of the jump, from the previous target to the current target.
		float num = startPosition2 - startPosition1;
		// Gain is how far along the jump the eye settled. With the previous target at 0, the
		// target at 0.5 and the eye settling at 0.6, the gain is 1.2. Settling at 0.3 gives 0.6.
		float num2 = (shootStartPos - startPosition1) / num;
		// With no jump the division above yields infinity or NaN. That result is replaced by a
		// neutral gain of 1.
		if (Mathf.Approximately(num, 0f))
		{
			num2 = 1f;
		}
		bool flag = startPosition2 - startPosition1 < 0f;
		float num3 = shootStartPos - startPosition2;
		float num4 = 0f;
		float num5 = Mathf.Abs(((PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? data[dataIndex].m_position.y : data[dataIndex].m_position.x) - shootStartPos);
		// True when the landing lies past the target in the direction of travel. Only that case
		// can become an overshoot. Every other landing goes to the undershoot branch.
		if ((flag && num3 < 0f) || (!flag && num3 > 0f))
		{
			// Only the first overshoot or undershoot per target is kept. Later fixations in the
			// same window return here without changing anything.
			if (PerformanceTracking.Instance.GetPerformanceStats().GetOvershootsBooleanList(assessDisplayType)[targetIndex] || PerformanceTracking.Instance.GetPerformanceStats().GetUndershootsBooleanList(assessDisplayType)[targetIndex])
			{
				return false;
			}
			// A landing past the target that is still under 1.1 of the amplitude counts as
			// accurate. Only its gain is stored.
			if (num2 < 1.1f)
			{
				PerformanceTracking.Instance.GetPerformanceStats().SetAccuracy(targetIndex, num2, assessDisplayType);
				return false;
			}
			PerformanceTracking.Instance.GetPerformanceStats().SetOverShoot(targetIndex, num2, assessDisplayType);
			// Sign of the landing relative to the target. It is passed as the arrow's starting
			// height, so the arrow drops from the graph's top or bottom edge onto the landing
			// point.
			num4 = ((!(num3 < 0f)) ? 1 : (-1));
			shootType = ShootType.Overshoot;
		}
		else
		{
			if (PerformanceTracking.Instance.GetPerformanceStats().GetOvershootsBooleanList(assessDisplayType)[targetIndex] || PerformanceTracking.Instance.GetPerformanceStats().GetUndershootsBooleanList(assessDisplayType)[targetIndex])
			{
				return false;
			}
			// A landing short of the target but above 0.75 of the amplitude counts as accurate.
			if (num2 > 0.75f)
			{
				PerformanceTracking.Instance.GetPerformanceStats().SetAccuracy(targetIndex, num2, assessDisplayType);
				return false;
			}
			PerformanceTracking.Instance.GetPerformanceStats().SetUnderShoot(targetIndex, num2, assessDisplayType);
			num4 = ((!(num3 < 0f)) ? 1 : (-1));
			shootType = ShootType.Undershoot;
		}
		if (renderGraph)
		{
			CreateShootLine(data[shootIndex].m_time, num4, shootStartPos, shootType);
		}
		// The threshold line sits at the previous target plus 1.1 or 0.75 of the amplitude. These
		// are the same factors as the tests above, so the drawn line marks the exact cut-off used.
		float num6 = startPosition1;
		if (shootType == ShootType.Overshoot)
		{
			num6 += num * 1.1f;
		}
		else if (shootType == ShootType.Undershoot)
		{
			num6 += num * 0.75f;
		}
		if (renderGraph)
		{
			CreateThresholdLine(timeRange1, timeRange2, num6, shootType);
		}
		shootIndex = -1;
		return true;
	}

	public Vector2 GetGraphCoordinates(float pos, float time)
	{
		float num = 0f;
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		// Every tracking type maps pos the same way, with pos 1 at half the graph height. With the
		// default height of 800, pos 0.5 plots at y 200.
		num = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? ((graphData.m_trackingType != PerformanceRecorder.TrackingType.YAxis) ? (pos * (m_maxHeight * 0.5f)) : (pos * (m_maxHeight * 0.5f))) : (pos * (m_maxHeight * 0.5f)));
		// Time 0 maps to the left edge and total time maps to the right edge of the zoomed width.
		// With a width of 1600 at zoom 3 (4800 wide), the midpoint of the run is at x 0 and the
		// end is at x 2400.
		return new Vector2((time / graphData.m_totalTime * 2f - 1f) * (m_currentMaxWidth * 0.5f), num);
	}

	/// <summary>
	/// Draws a horizontal arrow at height pos from startTime to time, with a head 10.5 units long
	/// and 10.5 units wide on each side.
	/// </summary>
	private void CreateArrow(float startTime, float pos, float time, ref GameObject reactionLine, bool isPreEmpt = false)
	{
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		zero = GetGraphCoordinates(pos, startTime);
		zero2 = GetGraphCoordinates(pos, time);
		GameObject item = UnityEngine.Object.Instantiate(reactionLine);
		m_displayObjects.Add(item);
		if (!isPreEmpt)
		{
			item.transform.SetParent(m_reactionRoot);
		}
		else
		{
			item.transform.SetParent(m_preEmptRoot);
		}
		item.transform.localScale = Vector3.one;
		item.transform.position = Vector3.zero;
		item.transform.localPosition = Vector3.zero;
		Line2D.Line2DRenderer component = item.GetComponent<Line2D.Line2DRenderer>();
		component.useWorldSpace = false;
		component.points.Clear();
		Line2D.Line2DPoint line2DPoint = new Line2D.Line2DPoint();
		line2DPoint.pos = new Vector3(zero.x, zero.y, 0f);
		line2DPoint.width = 0.5f;
		line2DPoint.color = Color.white;
		component.points.Add(line2DPoint);
		Line2D.Line2DPoint line2DPoint2 = new Line2D.Line2DPoint();
		line2DPoint2.pos = new Vector3(zero2.x, zero2.y, 0f);
		line2DPoint2.width = 0.5f;
		line2DPoint2.color = Color.white;
		component.points.Add(line2DPoint2);
		Vector3 vector = new Vector3(zero2.x, zero2.y, 0f);
		Vector3 lhs = vector - new Vector3(zero.x, zero.y, 0f);
		Vector3 normalized = lhs.normalized;
		// Perpendicular to the shaft within the graph plane, used to spread the two barbs.
		Vector3 vector2 = Vector3.Cross(normalized, -Vector3.forward);
		Vector3 vector3 = vector - normalized * 10.5f + vector2 * 10.5f;
		Vector3 vector4 = vector - normalized * 10.5f - vector2 * 10.5f;
		// The line is one polyline, so the head is drawn by returning to the tip between the two
		// barbs.
		Line2D.Line2DPoint line2DPoint3 = new Line2D.Line2DPoint();
		line2DPoint3.pos = new Vector3(vector.x, vector.y, 0f);
		line2DPoint3.width = 0.5f;
		line2DPoint3.color = Color.white;
		component.points.Add(line2DPoint3);
		Line2D.Line2DPoint line2DPoint4 = new Line2D.Line2DPoint();
		line2DPoint4.pos = new Vector3(vector3.x, vector3.y, 0f);
		line2DPoint4.width = 0.5f;
		line2DPoint4.color = Color.white;
		component.points.Add(line2DPoint4);
		Line2D.Line2DPoint line2DPoint5 = new Line2D.Line2DPoint();
		line2DPoint5.pos = new Vector3(vector.x, vector.y, 0f);
		line2DPoint5.width = 0.5f;
		line2DPoint5.color = Color.white;
		component.points.Add(line2DPoint5);
		Line2D.Line2DPoint line2DPoint6 = new Line2D.Line2DPoint();
		line2DPoint6.pos = new Vector3(vector4.x, vector4.y, 0f);
		line2DPoint6.width = 0.5f;
		line2DPoint6.color = Color.white;
		component.points.Add(line2DPoint6);
	}

	/// <summary>
	/// Draws a vertical arrow at startTime from height startPos to height pos.
	/// </summary>
	private void CreateShootLine(float startTime, float startPos, float pos, ShootType shootType)
	{
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		zero = GetGraphCoordinates(startPos, startTime);
		zero2 = GetGraphCoordinates(pos, startTime);
		GameObject gameObject = null;
		Transform parent = null;
		if (shootType == ShootType.Undershoot)
		{
			gameObject = m_undershootLine;
			parent = m_undershootRoot;
		}
		else if (shootType == ShootType.Overshoot)
		{
			gameObject = m_overshootLine;
			parent = m_overshootRoot;
		}
		GameObject item = UnityEngine.Object.Instantiate(gameObject);
		m_displayObjects.Add(item);
		item.transform.SetParent(parent);
		item.transform.position = Vector3.zero;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		Line2D.Line2DRenderer component = item.GetComponent<Line2D.Line2DRenderer>();
		component.useWorldSpace = false;
		component.points.Clear();
		Line2D.Line2DPoint line2DPoint = new Line2D.Line2DPoint();
		line2DPoint.pos = new Vector3(zero.x, zero.y, 0f);
		line2DPoint.width = 0.5f;
		line2DPoint.color = Color.white;
		component.points.Add(line2DPoint);
		Line2D.Line2DPoint line2DPoint2 = new Line2D.Line2DPoint();
		line2DPoint2.pos = new Vector3(zero2.x, zero2.y, 0f);
		line2DPoint2.width = 0.5f;
		line2DPoint2.color = Color.white;
		component.points.Add(line2DPoint2);
		Vector3 vector = new Vector3(zero2.x, zero2.y, 0f);
		Vector3 lhs = vector - new Vector3(zero.x, zero.y, 0f);
		Vector3 normalized = lhs.normalized;
		Vector3 vector2 = Vector3.Cross(normalized, -Vector3.forward);
		Vector3 vector3 = vector - normalized * 10.5f + vector2 * 10.5f;
		Vector3 vector4 = vector - normalized * 10.5f - vector2 * 10.5f;
		Line2D.Line2DPoint line2DPoint3 = new Line2D.Line2DPoint();
		line2DPoint3.pos = new Vector3(vector.x, vector.y, 0f);
		line2DPoint3.width = 0.5f;
		line2DPoint3.color = Color.white;
		component.points.Add(line2DPoint3);
		Line2D.Line2DPoint line2DPoint4 = new Line2D.Line2DPoint();
		line2DPoint4.pos = new Vector3(vector3.x, vector3.y, 0f);
		line2DPoint4.width = 0.5f;
		line2DPoint4.color = Color.white;
		component.points.Add(line2DPoint4);
		Line2D.Line2DPoint line2DPoint5 = new Line2D.Line2DPoint();
		line2DPoint5.pos = new Vector3(vector.x, vector.y, 0f);
		line2DPoint5.width = 0.5f;
		line2DPoint5.color = Color.white;
		component.points.Add(line2DPoint5);
		Line2D.Line2DPoint line2DPoint6 = new Line2D.Line2DPoint();
		line2DPoint6.pos = new Vector3(vector4.x, vector4.y, 0f);
		line2DPoint6.width = 0.5f;
		line2DPoint6.color = Color.white;
		component.points.Add(line2DPoint6);
	}

	/// <summary>
	/// Draws a horizontal threshold line at height pos across the target's time window.
	/// </summary>
	private void CreateThresholdLine(float timeRange1, float timeRange2, float pos, ShootType shootType)
	{
		Vector2 graphCoordinates = GetGraphCoordinates(pos, timeRange1);
		Vector2 graphCoordinates2 = GetGraphCoordinates(pos, timeRange2);
		GameObject gameObject = null;
		Transform parent = m_thresholdRoot;
		if (shootType == ShootType.Undershoot)
		{
			gameObject = m_undershootThresholdLine;
		}
		else if (shootType == ShootType.Overshoot)
		{
			gameObject = m_overshootThresholdLine;
		}
		GameObject item = UnityEngine.Object.Instantiate(gameObject);
		m_displayObjects.Add(item);
		item.transform.SetParent(parent);
		item.transform.position = Vector3.zero;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		Line2D.Line2DRenderer component = item.GetComponent<Line2D.Line2DRenderer>();
		component.useWorldSpace = false;
		component.points.Clear();
		Line2D.Line2DPoint line2DPoint = new Line2D.Line2DPoint();
		line2DPoint.pos = new Vector3(graphCoordinates.x, graphCoordinates.y, 0f);
		line2DPoint.width = 0.5f;
		line2DPoint.color = Color.white;
		component.points.Add(line2DPoint);
		Line2D.Line2DPoint line2DPoint2 = new Line2D.Line2DPoint();
		line2DPoint2.pos = new Vector3(graphCoordinates2.x, graphCoordinates2.y, 0f);
		line2DPoint2.width = 0.5f;
		line2DPoint2.color = Color.white;
		component.points.Add(line2DPoint2);
	}

	private PerformanceRecorder.GazeDataInfo[] GetAllDataWithinTimeRange(float timeRange1, float timeRange2, AssessType assessDisplayType)
	{
		PerformanceRecorder performanceRecorder = PerformanceTracking.Instance.GetPerformanceRecorder();
		List<PerformanceRecorder.GazeDataInfo> list = new List<PerformanceRecorder.GazeDataInfo>();
		List<PerformanceRecorder.GazeDataInfo> list2 = null;
		switch (assessDisplayType)
		{
		case AssessType.Combined:
			list2 = performanceRecorder.GetGraphData().m_trackerPointData;
			break;
		case AssessType.Left:
			list2 = performanceRecorder.GetGraphData().m_trackerPointLeftData;
			break;
		case AssessType.Right:
			list2 = performanceRecorder.GetGraphData().m_trackerPointRightData;
			break;
		}
		for (int i = 0; i < list2.Count; i++)
		{
			// The window is half-open, so a sample exactly on a target's time belongs to that
			// target and not to the one before.
			if (list2[i].m_time >= timeRange1 && list2[i].m_time < timeRange2)
			{
				list.Add(list2[i]);
			}
		}
		return list.ToArray();
	}

	private void ResetReactionGraph()
	{
		for (int i = 0; i < m_reactionGraphObjects.Count; i++)
		{
			UnityEngine.Object.Destroy(m_reactionGraphObjects[i].gameObject);
		}
		m_reactionGraphObjects.Clear();
	}

	private void AssessReactionGraph(AssessType assessDisplayType)
	{
		PerformanceStats performanceStats = PerformanceTracking.Instance.GetPerformanceStats();
		// Each bar gets an equal slot across the zoomed width. With 11 targets on 1600, a slot is
		// about 145.5 wide. Bar i is centred at slot × i − 800 + slot / 2.
		float num = m_currentMaxWidth / (float)performanceStats.GetOverallTotal(assessDisplayType);
		for (int i = 0; i < performanceStats.GetOverallTotal(assessDisplayType); i++)
		{
			// Target 0 is the start position and has no jump to react to, so it gets no bar. This
			// matches the trials count of targets − 1.
			if (i == 0)
			{
				continue;
			}
			float num2 = performanceStats.GetReactionSpeed(i, assessDisplayType);
			GameObject item = UnityEngine.Object.Instantiate(m_reactionGraphData.m_barPrefab);
			Image component = item.GetComponent<Image>();
			component.rectTransform.SetParent(m_reactionGraphData.m_scrollCanvas);
			component.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, num * 0.3f);
			// One second of latency fills the full 800 height. Longer latencies are capped.
			component.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(num2 * 800f, 0f, 800f));
			component.rectTransform.anchoredPosition = new Vector3(num * (float)i - m_currentMaxWidth * 0.5f + num * 0.5f, m_reactionGraphData.m_barPosY, 0f);
			component.transform.localScale = Vector3.one;
			ColourBank colourBank = ColourBank.GetColourBank();
			// Colour bands use the same 0.1 s and 0.3 s cut-offs as the marks in AssessGraph.
			if (num2 < 0.1f)
			{
				component.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_guessColour);
			}
			else if (num2 < 0.3f)
			{
				component.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_goodColour);
			}
			else
			{
				component.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_slowColour);
			}
			m_reactionGraphObjects.Add(item);
		}
	}

	private void ResetAccuracyGraph()
	{
		for (int i = 0; i < m_accuracyGraphObjects.Count; i++)
		{
			UnityEngine.Object.Destroy(m_accuracyGraphObjects[i].gameObject);
		}
		m_accuracyGraphObjects.Clear();
	}

	private void AssessAccuracyGraph(AssessType assessDisplayType)
	{
		PerformanceStats performanceStats = PerformanceTracking.Instance.GetPerformanceStats();
		float num = m_currentMaxWidth / (float)performanceStats.GetOverallTotal(assessDisplayType);
		for (int i = 0; i < performanceStats.GetOverallTotal(assessDisplayType); i++)
		{
			if (i == 0)
			{
				continue;
			}
			float num2 = performanceStats.GetAccuracy(i, assessDisplayType);
			GameObject item = UnityEngine.Object.Instantiate(m_accuracyGraphData.m_barPrefab);
			Image component = item.GetComponent<Image>();
			component.rectTransform.SetParent(m_accuracyGraphData.m_scrollCanvas);
			component.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, num * 0.3f);
			// A gain of 1 reaches 640 and a gain of 1.25 fills the 800 cap.
			component.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(num2 * 640f, 0f, 800f));
			component.rectTransform.anchoredPosition = new Vector3(num * (float)i - m_currentMaxWidth * 0.5f + num * 0.5f, m_accuracyGraphData.m_barPosY, 0f);
			component.transform.localScale = Vector3.one;
			ColourBank colourBank = ColourBank.GetColourBank();
			// Colour bands use the same 0.75 and 1.1 cut-offs as SetupShoot.
			if (num2 < 0.75f)
			{
				component.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_underColour);
			}
			else if (num2 >= 1.1f)
			{
				component.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_overColour);
			}
			else
			{
				component.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_goodColour);
			}
			m_accuracyGraphObjects.Add(item);
		}
	}

	/// <summary>
	/// Runs before Start, so the width is valid when Start's first SetDisplayType builds the graph.
	/// </summary>
	private void Awake()
	{
		m_currentZoom = m_zoom;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		m_currentMaxWidth = m_maxWidth;
		EnableGraph(enable: false);
	}

	private void Update()
	{
		if (zoomUI != null)
		{
			zoomUI.gameObject.SetActive(value: false);
		}
		switch (m_displayType)
		{
		case DisplayType.Overview:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(value: false);
				nextPageButton.gameObject.SetActive(value: true);
			}
			break;
		case DisplayType.OverallGraph:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(!m_isCentreAssessment && !m_isSmoothPursuitAssessment);
				nextPageButton.gameObject.SetActive(!m_isCentreAssessment && !m_isSmoothPursuitAssessment);
			}
			overallGraphToggles[0].gameObject.SetActive(!m_isCentreAssessment && !m_isSmoothPursuitAssessment);
			overallGraphToggles[1].gameObject.SetActive(m_isCentreAssessment || m_isSmoothPursuitAssessment);
			if (zoomUI != null)
			{
				zoomUI.gameObject.SetActive(value: true);
			}
			// A zoom change recentres the scroll and rebuilds the traces, marks and labels at the
			// new width.
			if (zoomChanged)
			{
				m_scrolling = 0.5f;
				m_currentScroll = 0.5f;
				float num = m_currentScroll * 2f - 1f;
				m_root.localPosition = new Vector3(m_maxScrollX * (0f - num), 0f, 0f);
				Reset(clearPointData: false);
				UpdateGraph(AssessType.Combined);
				AssessGraph(AssessType.Combined, renderGraph: true);
				SetupText(AssessType.Combined);
				zoomChanged = false;
			}
			// Scrolling only moves the root and relabels the time axis. Nothing is rebuilt.
			if (UpdateScroll())
			{
				float num2 = m_currentScroll * 2f - 1f;
				m_root.localPosition = new Vector3(m_maxScrollX * (0f - num2), 0f, 0f);
				SetupText(AssessType.Combined);
			}
			// While recording live, the time axis grows with game time. That stretches the traces
			// on every later rebuild.
			if (!m_playbackMode)
			{
				PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_totalTime = Singleton<GameSystem>.Instance.GetCurrentGameTime();
			}
			break;
		case DisplayType.ReactionGraph:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(value: true);
				nextPageButton.gameObject.SetActive(value: true);
			}
			break;
		case DisplayType.AccuracyGraph:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(value: true);
				nextPageButton.gameObject.SetActive(value: false);
			}
			break;
		}
	}

	public void UpdatePageInput(bool pageUp)
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		// Only horizontal and vertical saccade tests on non-WebGL builds are checked for
		// data-access permission before paging. Every other case pages at once.
		if ((m_targetTestType == ModeSetupTool.ModeType.Assessment_Horizontal || m_targetTestType == ModeSetupTool.ModeType.Assessment_Vertical) && !GameSystem.IsWebGL())
		{
			StartCoroutine(GameSystem.GetAssessmentPermissionsData(delegate
			{
				GameSystem.RemoveLoadingPopup();
				if (GameSystem.IsTesterEyeTrackingDataAccessLevel(GameSystem.EyeTrackingDataAccessLevel.PLAYBACKS_TABLES_GRAPHS))
				{
					UpdatePageProcess(pageUp);
				}
				else
				{
					GameSystem.CreateGeneralPopup("DATA ACCESS", "You do not have the correct data access permissions to view");
				}
			}, GetAssessmentPermissionsDataFailed, new GameSystem.GetAssessmentPermissionsDataValues(Singleton<GameSystem>.Instance.MentorID)));
		}
		else
		{
			UpdatePageProcess(pageUp);
		}
	}

	private void UpdatePageProcess(bool pageUp)
	{
		DisplayType displayType = m_displayType;
		bool flag = false;
		if (!pageUp)
		{
			displayType = m_displayType + 1;
			// Moving forward onto the end value is pulled back one page, so the last allowed page
			// stays put. Moving back below Start stays on Overview. SetDisplayType runs only when
			// the page actually changes.
			DisplayType endType = m_isCentreAssessment ? DisplayType.CentreAssessmentEnd : (m_isSmoothPursuitAssessment ? DisplayType.SmoothPursuitAssessmentEnd : DisplayType.Max);
			if (displayType == endType)
			{
				displayType = endType - 1;
			}
			flag = true;
		}
		else
		{
			displayType = m_displayType - 1;
			if (displayType < DisplayType.Start)
			{
				displayType = DisplayType.Overview;
			}
			flag = true;
		}
		if (flag && displayType != m_displayType)
		{
			SetDisplayType(displayType);
		}
	}

	public void UpdateZoom(bool zoomIn)
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		if (zoomIn)
		{
			// Zooming in steps 1, 3, 5, 7, 9, then 10. Zooming out from 10 steps 8, 6, 4, 2, then
			// 1.
			m_zoom += 2f;
			if (m_zoom > 10f)
			{
				m_zoom = 10f;
			}
		}
		else
		{
			m_zoom -= 2f;
			if (m_zoom < 1f)
			{
				m_zoom = 1f;
			}
		}
		// Widths and scroll range are recomputed here. The rebuild itself waits for the next
		// Update.
		if (m_currentZoom != m_zoom)
		{
			zoomChanged = true;
			m_currentZoom = m_zoom;
			m_maxScrollX = m_maxWidth * 0.5f * (m_currentZoom - 1f);
			m_currentMaxWidth = m_maxWidth * m_currentZoom;
		}
	}

	private bool UpdateScroll()
	{
		// Scroll moves 0.2 of the range per second, so the full range takes 5 s. Holding left
		// shift raises this to 0.5, which takes 2 s. The right arrow wins if both arrows are held.
		float num = (Input.GetKey(KeyCode.LeftShift) ? k_fastScrollSpeed : k_scrollSpeed);
		if (Input.GetKey(KeyCode.RightArrow))
		{
			m_scrolling += num * Time.deltaTime;
			if (m_scrolling > 1f)
			{
				m_scrolling = 1f;
			}
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			m_scrolling -= num * Time.deltaTime;
			if (m_scrolling < 0f)
			{
				m_scrolling = 0f;
			}
		}
		// Reports a change only when the scroll actually moved, so idle frames skip relabelling.
		if (m_currentScroll != m_scrolling)
		{
			m_currentScroll = m_scrolling;
			return true;
		}
		return false;
	}

	public void ToggleReactionTimes()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		m_reactionRoot.gameObject.SetActive(!m_reactionRoot.gameObject.activeSelf);
	}

	public void ToggleShoots()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		m_undershootRoot.gameObject.SetActive(!m_undershootRoot.gameObject.activeSelf);
		m_overshootRoot.gameObject.SetActive(!m_overshootRoot.gameObject.activeSelf);
		m_thresholdRoot.gameObject.SetActive(!m_thresholdRoot.gameObject.activeSelf);
	}

	public void TogglePreEmpts()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		m_preEmptRoot.gameObject.SetActive(!m_preEmptRoot.gameObject.activeSelf);
	}

	public void ToggleCombinedGazeTrace()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		m_trackerLine.gameObject.SetActive(!m_trackerLine.gameObject.activeSelf);
	}

	public void ToggleLeftGazeTrace()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		// The flag, not activeSelf, decides whether UpdateGraph keeps the left trace visible.
		m_showMultiTrackerLineLeft = !m_showMultiTrackerLineLeft;
		m_trackerLineLeft.gameObject.SetActive(m_showMultiTrackerLineLeft);
	}

	public void ToggleRightGazeTrace()
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		m_showMultiTrackerLineRight = !m_showMultiTrackerLineRight;
		m_trackerLineRight.gameObject.SetActive(m_showMultiTrackerLineRight);
	}

	private void CreateOverviewStats(AssessType assessDisplayType)
	{
		PerformanceRecorder.OverallReportStats overallReportStats = PerformanceTracking.Instance.GetPerformanceRecorder().GetOverallReportStats();
		PerformanceRecorder.ReportStatsAxis reportStatsAxis;
		switch (assessDisplayType)
		{
		case AssessType.Left:
			reportStatsAxis = overallReportStats.m_leftStats;
			break;
		case AssessType.Combined:
			reportStatsAxis = overallReportStats.m_combinedStats;
			break;
		default:
			reportStatsAxis = overallReportStats.m_rightStats;
			break;
		}
		// Indexed by AssessType, so m_overviewStatData needs entries for Combined, Left and Right
		// in that order. The first target is the start position and is not counted as a trial.
		m_overviewStatData[(int)assessDisplayType].m_totalTrialsText.text = (reportStatsAxis.m_totalNumberOfTargets - 1).ToString();
		// Total errors is the sum of the four error counts.
		m_overviewStatData[(int)assessDisplayType].m_totalErrorsText.text = (reportStatsAxis.m_numSlowReactions + reportStatsAxis.m_numUndershoots + reportStatsAxis.m_numOvershoots + reportStatsAxis.m_numPreEmpts).ToString();
		m_overviewStatData[(int)assessDisplayType].m_slowReactionText.text = reportStatsAxis.m_numSlowReactions.ToString();
		m_overviewStatData[(int)assessDisplayType].m_overshootText.text = reportStatsAxis.m_numOvershoots.ToString();
		m_overviewStatData[(int)assessDisplayType].m_undershootText.text = reportStatsAxis.m_numUndershoots.ToString();
		m_overviewStatData[(int)assessDisplayType].m_preEmptText.text = reportStatsAxis.m_numPreEmpts.ToString();
	}

	private void CreateCentreOverviewStats()
	{
		PerformanceRecorder.OverallReportStatsCentre overallReportStatsCentre = PerformanceTracking.Instance.GetPerformanceRecorder().GetOverallReportStatsCentre();
		// Rounded to 3 decimal places, with halves rounded away from zero.
		m_overviewCentreStatData[0].m_sdText.text = decimal.Round(Convert.ToDecimal(overallReportStatsCentre.m_combinedStats.m_standardDeviation), 3, MidpointRounding.AwayFromZero).ToString();
		m_overviewCentreStatData[0].m_coefficientText.text = decimal.Round(Convert.ToDecimal(overallReportStatsCentre.m_combinedStats.m_coefficientOfVariation), 3, MidpointRounding.AwayFromZero).ToString();
	}

	/// <summary>
	/// Population statistics of the per-sample distance between left and right gaze. The variance
	/// divides by N, not N − 1. For distances of 1 and 3, the mean is 2, the standard deviation 1
	/// and the coefficient 0.5. rightGazeData must hold at least as many samples as leftGazeData.
	/// </summary>
	public void GetGazeDataReportLeftRightDistanceComparisonData(ref List<PerformanceRecorder.GazeDataInfo> leftGazeData, ref List<PerformanceRecorder.GazeDataInfo> rightGazeData, out float meanDistanceBetweenLeftAndRight, out float sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesBetweenLeftAndRight)
	{
		meanDistanceBetweenLeftAndRight = 0f;
		sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = leftGazeData.Count;
		distancesBetweenLeftAndRight = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float num = Vector2.Distance(new Vector2(leftGazeData[i].m_position.x, leftGazeData[i].m_position.y), new Vector2(rightGazeData[i].m_position.x, rightGazeData[i].m_position.y));
			distancesBetweenLeftAndRight.Add(num);
			meanDistanceBetweenLeftAndRight += num;
		}
		// Empty input leaves every result at 0.
		if (totalNumberOfDataPoints > 0)
		{
			meanDistanceBetweenLeftAndRight /= (float)totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceBetweenLeftAndRight = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float f = Vector2.Distance(new Vector2(leftGazeData[j].m_position.x, leftGazeData[j].m_position.y), new Vector2(rightGazeData[j].m_position.x, rightGazeData[j].m_position.y));
			sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight += Mathf.Pow(Mathf.Abs(f - meanDistanceBetweenLeftAndRight), 2f);
		}
		float num2 = 0f;
		if (totalNumberOfDataPoints > 0)
		{
			num2 = sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight / (float)totalNumberOfDataPoints;
		}
		else
		{
			num2 = 0f;
		}
		standardDeviation = Mathf.Sqrt(num2);
		// The coefficient stays 0 when the mean is about 0, rather than dividing by it.
		if (!Mathf.Approximately(meanDistanceBetweenLeftAndRight, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceBetweenLeftAndRight;
		}
	}

	/// <summary>
	/// Same statistics as above, for each combined gaze sample's distance from the origin.
	/// </summary>
	public void GetGazeDataReportCentreDistanceData(ref List<PerformanceRecorder.GazeDataInfo> combinedGazeData, out float meanDistanceFromCentre, out float sumSquaredDifferencesFromTheMeanDistanceFromCentre, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesFromCentre)
	{
		meanDistanceFromCentre = 0f;
		sumSquaredDifferencesFromTheMeanDistanceFromCentre = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = combinedGazeData.Count;
		distancesFromCentre = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float magnitude = new Vector2(combinedGazeData[i].m_position.x, combinedGazeData[i].m_position.y).magnitude;
			distancesFromCentre.Add(magnitude);
			meanDistanceFromCentre += magnitude;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanDistanceFromCentre /= (float)totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceFromCentre = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float magnitude2 = new Vector2(combinedGazeData[j].m_position.x, combinedGazeData[j].m_position.y).magnitude;
			sumSquaredDifferencesFromTheMeanDistanceFromCentre += Mathf.Pow(Mathf.Abs(magnitude2 - meanDistanceFromCentre), 2f);
		}
		float num = 0f;
		if (combinedGazeData.Count > 0)
		{
			num = sumSquaredDifferencesFromTheMeanDistanceFromCentre / (float)totalNumberOfDataPoints;
		}
		else
		{
			num = 0f;
		}
		standardDeviation = Mathf.Sqrt(num);
		if (!Mathf.Approximately(meanDistanceFromCentre, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceFromCentre;
		}
	}

	/// <summary>
	/// Same statistics as above, for each gaze sample's distance from the stimulus. Only
	/// combinedGazeData and targetData are read.
	/// </summary>
	public void GetGazeDataReportSmoothPursuitDistanceData(ref List<PerformanceRecorder.GazeDataInfo> combinedGazeData, ref List<PerformanceRecorder.GazeDataInfo> leftGazeData, ref List<PerformanceRecorder.GazeDataInfo> rightGazeData, ref List<PerformanceRecorder.GazeDataInfo> targetData, out float meanDistanceFromStimuli, out float sumSquaredDifferencesFromTheMeanDistanceFromStimuli, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesFromStimuli)
	{
		meanDistanceFromStimuli = 0f;
		sumSquaredDifferencesFromTheMeanDistanceFromStimuli = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = combinedGazeData.Count;
		distancesFromStimuli = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			Vector2 zero = Vector2.zero;
			// The stimulus for a sample is the first target point timed strictly after it. A
			// sample with no later target is measured against the origin.
			foreach (PerformanceRecorder.GazeDataInfo targetDatum in targetData)
			{
				if (targetDatum.m_time > combinedGazeData[i].m_time)
				{
					zero = targetDatum.m_position.GetVector2();
					break;
				}
			}
			float num = Mathf.Abs(Vector2.Distance(zero, combinedGazeData[i].m_position.GetVector2()));
			distancesFromStimuli.Add(num);
			meanDistanceFromStimuli += num;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanDistanceFromStimuli /= (float)totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceFromStimuli = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			Vector2 zero2 = Vector2.zero;
			foreach (PerformanceRecorder.GazeDataInfo targetDatum2 in targetData)
			{
				if (targetDatum2.m_time > combinedGazeData[j].m_time)
				{
					zero2 = targetDatum2.m_position.GetVector2();
					break;
				}
			}
			float f = Mathf.Abs(Vector2.Distance(zero2, combinedGazeData[j].m_position.GetVector2()));
			sumSquaredDifferencesFromTheMeanDistanceFromStimuli += Mathf.Pow(Mathf.Abs(f - meanDistanceFromStimuli), 2f);
		}
		float num2 = 0f;
		if (combinedGazeData.Count > 0)
		{
			num2 = sumSquaredDifferencesFromTheMeanDistanceFromStimuli / (float)totalNumberOfDataPoints;
		}
		else
		{
			num2 = 0f;
		}
		standardDeviation = Mathf.Sqrt(num2);
		if (!Mathf.Approximately(meanDistanceFromStimuli, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceFromStimuli;
		}
	}

	/// <summary>
	/// Same statistics as above, for the pupil sizes in millimetres.
	/// </summary>
	public void GetIndividualPupilSizeReportData(ref List<PerformanceRecorder.PupilSizeInfo> pupilSizeData, out float meanSize, out float sumSquaredDifferencesFromTheMeanSize, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> pupilSizes)
	{
		meanSize = 0f;
		sumSquaredDifferencesFromTheMeanSize = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = pupilSizeData.Count;
		pupilSizes = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float size_mm = pupilSizeData[i].m_size_mm;
			pupilSizes.Add(size_mm);
			meanSize += size_mm;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanSize /= (float)totalNumberOfDataPoints;
		}
		else
		{
			meanSize = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			sumSquaredDifferencesFromTheMeanSize += Mathf.Pow(Mathf.Abs(pupilSizeData[j].m_size_mm - meanSize), 2f);
		}
		float num = 0f;
		if (pupilSizeData.Count > 0)
		{
			num = sumSquaredDifferencesFromTheMeanSize / (float)totalNumberOfDataPoints;
		}
		else
		{
			num = 0f;
		}
		standardDeviation = Mathf.Sqrt(num);
		if (!Mathf.Approximately(meanSize, 0f))
		{
			coefficientOfVariation = standardDeviation / meanSize;
		}
	}

	/// <summary>
	/// Same statistics as above, for the absolute left/right pupil size difference at each index.
	/// rightPupilSizeData must be at least as long as leftPupilSizeData.
	/// </summary>
	public void GetLeftAndRightPupilSizeDifferenceReportData(ref List<PerformanceRecorder.PupilSizeInfo> leftPupilSizeData, ref List<PerformanceRecorder.PupilSizeInfo> rightPupilSizeData, out float meanSizeDifference, out float sumSquaredDifferencesFromTheMeanSizeDifference, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> pupilSizeDifferences)
	{
		meanSizeDifference = 0f;
		sumSquaredDifferencesFromTheMeanSizeDifference = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = leftPupilSizeData.Count;
		pupilSizeDifferences = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float num = Mathf.Abs(leftPupilSizeData[i].m_size_mm - rightPupilSizeData[i].m_size_mm);
			pupilSizeDifferences.Add(num);
			meanSizeDifference += num;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanSizeDifference /= (float)totalNumberOfDataPoints;
		}
		else
		{
			meanSizeDifference = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float f = Mathf.Abs(leftPupilSizeData[j].m_size_mm - rightPupilSizeData[j].m_size_mm);
			sumSquaredDifferencesFromTheMeanSizeDifference += Mathf.Pow(Mathf.Abs(f - meanSizeDifference), 2f);
		}
		float num2 = 0f;
		if (totalNumberOfDataPoints > 0)
		{
			num2 = sumSquaredDifferencesFromTheMeanSizeDifference / (float)totalNumberOfDataPoints;
		}
		else
		{
			num2 = 0f;
		}
		standardDeviation = Mathf.Sqrt(num2);
		if (!Mathf.Approximately(meanSizeDifference, 0f))
		{
			coefficientOfVariation = standardDeviation / meanSizeDifference;
		}
	}

	private void ToggleGraphElements(bool toggle)
	{
		m_graphRoot.gameObject.SetActive(toggle);
	}

	/// <summary>
	/// Acts only when the first axis is out of step with the request. All the graph lines follow
	/// its state.
	/// </summary>
	private void EnableGraph(bool enable)
	{
		if (m_axis1.gameObject.activeSelf != enable)
		{
			m_axis1.gameObject.SetActive(enable);
			m_axis2.gameObject.SetActive(enable);
			m_trackerLine.gameObject.SetActive(enable);
			m_trackerLineLeft.gameObject.SetActive(enable);
			m_trackerLineRight.gameObject.SetActive(enable);
			m_targetLine.gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Draws a stepped trace. Each sample adds a point at the previous height and then one at its
	/// own height, so the line holds level until the next sample. The line starts at the left edge
	/// at 0 and ends at the right edge at the last height.
	/// </summary>
	private void PlotGraphPoints(ref Line2D.Line2DRenderer lineRenderer, ref PerformanceRecorder.GraphData graphData, PerformanceRecorder.TrackingType trackingType, PlottingGraphContext plottingGraphContext, float totalTime)
	{
		List<PerformanceRecorder.GazeDataInfo> list = null;
		switch (plottingGraphContext)
		{
		case PlottingGraphContext.Target_Stimuli:
			list = graphData.m_targetPointData;
			break;
		case PlottingGraphContext.Gaze_Combined:
			list = graphData.m_trackerPointData;
			break;
		case PlottingGraphContext.Gaze_Left:
			list = graphData.m_trackerPointLeftData;
			break;
		case PlottingGraphContext.Gaze_Right:
			list = graphData.m_trackerPointRightData;
			break;
		}
		lineRenderer.points.Clear();
		Line2D.Line2DPoint line2DPoint = new Line2D.Line2DPoint();
		line2DPoint.pos = new Vector3((0f - m_currentMaxWidth) * 0.5f, 0f, 0f);
		line2DPoint.width = 0.5f;
		line2DPoint.color = Color.white;
		lineRenderer.points.Add(line2DPoint);
		// m_previousYCoordinate is shared by all four traces, so it is reset for each one.
		m_previousYCoordinate = 0f;
		for (int i = 0; i < list.Count; i++)
		{
			Vector2 graphCoordinates = Vector2.zero;
			switch (trackingType)
			{
			case PerformanceRecorder.TrackingType.XAxis:
			case PerformanceRecorder.TrackingType.SmoothPursuit_Tracking:
				graphCoordinates = GetGraphCoordinates(list[i].m_position.x, list[i].m_time);
				break;
			case PerformanceRecorder.TrackingType.YAxis:
				graphCoordinates = GetGraphCoordinates(list[i].m_position.y, list[i].m_time);
				break;
			case PerformanceRecorder.TrackingType.Distance:
			{
				// Distance from the origin, clamped to 0..1, so the trace never leaves the graph.
				float num = Mathf.Clamp(Vector2.Distance(Vector2.zero, list[i].m_position.GetVector2()), 0f, 1f);
				graphCoordinates = GetGraphCoordinates(num, list[i].m_time);
				break;
			}
			}
			Line2D.Line2DPoint line2DPoint2 = new Line2D.Line2DPoint();
			line2DPoint2.pos = new Vector3(graphCoordinates.x, m_previousYCoordinate, 0f);
			line2DPoint2.width = 0.5f;
			line2DPoint2.color = Color.white;
			lineRenderer.points.Add(line2DPoint2);
			Line2D.Line2DPoint line2DPoint3 = new Line2D.Line2DPoint();
			line2DPoint3.pos = new Vector3(graphCoordinates.x, graphCoordinates.y, 0f);
			line2DPoint3.width = 0.5f;
			line2DPoint3.color = Color.white;
			lineRenderer.points.Add(line2DPoint3);
			m_previousYCoordinate = graphCoordinates.y;
		}
		Line2D.Line2DPoint line2DPoint4 = new Line2D.Line2DPoint();
		line2DPoint4.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
		line2DPoint4.width = 0.5f;
		line2DPoint4.color = Color.white;
		lineRenderer.points.Add(line2DPoint4);
		// Points are built first and applied once.
		lineRenderer.Apply();
	}

	private Vector2 GetTargetPointNearTime(ref PerformanceRecorder.GraphData graphData, float time)
	{
		PerformanceRecorder.GazeDataInfo gazeDataInfo = graphData.m_targetPointData[0];
		foreach (PerformanceRecorder.GazeDataInfo targetPointDatum in graphData.m_targetPointData)
		{
			if (targetPointDatum.m_time > time)
			{
				break;
			}
			gazeDataInfo = targetPointDatum;
		}
		return gazeDataInfo.m_position.GetVector2();
	}

	public void RetryGetAssessmentPermissionsData(GameSystem.GetAssessmentPermissionsDataValues values, Action success)
	{
		GetAssessmentPermissionsDataFailed(0, values, success);
	}

	/// <summary>
	/// Failure callback for the permission request. It retries with the count it is given. Once
	/// that count is above maxRetryNumber, it shows the server error popup instead. The popup's
	/// retry calls back into this method with the count at 0.
	/// </summary>
	public void GetAssessmentPermissionsDataFailed(int _retryNumber, GameSystem.GetAssessmentPermissionsDataValues values, Action success)
	{
		if (_retryNumber > maxRetryNumber)
		{
			GameSystem.RemoveLoadingPopup();
			GameSystem.CreateServerErrorPopup(RetryGetAssessmentPermissionsData, values, success);
		}
		else
		{
			StartCoroutine(GameSystem.GetAssessmentPermissionsData(success, GetAssessmentPermissionsDataFailed, values, _retryNumber));
		}
	}
}
