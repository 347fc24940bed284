/*
 * Builds the results screens for an eye-tracking assessment from the recorder's graph data. There
 * is a count overview, a zoomable and scrollable time graph of target and gaze traces with marker
 * arrows, and bar charts of reaction time and landing gain. SetDisplayType is the hub: it resets
 * zoom and scroll, shows one page's roots and rebuilds that page, while UpdatePageInput steps
 * through DisplayType values and Update drives scrolling, zoom rebuilds and page buttons.
 * AssessGraph classifies each target jump into the shared PerformanceStats, and the bar charts
 * read those results back without reassessing. Everything drawn on the time graph is kept in
 * m_displayObjects so Reset can destroy it before a redraw. The public Get...ReportData methods
 * are standalone helpers returning mean, population standard deviation and coefficient of
 * variation for gaze distances and pupil sizes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerformanceDisplay : MonoBehaviour
{
	/// <summary>
	/// One row of overview counts. m_overviewStatData is indexed by (int)AssessType, so row 0 is
	/// Combined, 1 is Left and 2 is Right, and the array needs at least three rows.
	/// </summary>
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

	/// <summary>
	/// Text fields for the center-gaze overview; CreateCentreOverviewStats fills only the first
	/// entry, from the combined-eye stats.
	/// </summary>
	[Serializable]
	private class OverviewCentreStatData
	{
		public TextMeshProUGUI m_sdText;

		public TextMeshProUGUI m_coefficientText;
	}

	/// <summary>
	/// Inspector settings for the reaction-time bar chart. Bars are parented to m_scrollCanvas,
	/// their number labels are cloned from m_textObject, and each bar's colour is picked by
	/// comparing its reaction speed with the guess and slow tolerances.
	/// </summary>
	[Serializable]
	private class ReactionGraphData
	{
		public Transform m_graphRoot;

		public Transform m_scrollRoot;

		public Transform m_scrollCanvas;

		public GameObject m_barPrefab;

		public GameObject m_textObject;

		/// <summary>
		/// Anchored y shared by every bar; the value is carried by bar height, not position.
		/// </summary>
		public float m_barPosY = 144f;

		public ColourBank.ColourType m_guessColour = ColourBank.ColourType.Red;

		public ColourBank.ColourType m_goodColour = ColourBank.ColourType.White;

		public ColourBank.ColourType m_slowColour = ColourBank.ColourType.Secondary;
	}

	/// <summary>
	/// Inspector settings for the landing-gain bar chart, laid out like the reaction chart; colour
	/// is chosen by comparing gain with the undershoot and overshoot tolerances.
	/// </summary>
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

	/// <summary>
	/// Selects which gaze stream is assessed: the combined trace or a single eye. Its integer value
	/// also indexes m_overviewStatData.
	/// </summary>
	public enum AssessType
	{
		Combined,
		Left,
		Right,
		Max
	}

	/// <summary>
	/// Page order for the results screen. Overview and Start share 0, OverallGraph is 1,
	/// ReactionGraph 2, AccuracyGraph 3 and Max 4. CentreAssessmentEnd and
	/// SmoothPursuitAssessmentEnd are both 2, equal to ReactionGraph, so UpdatePageProcess treats
	/// the reaction page as the end for those tests and they cannot page forward past the time
	/// graph.
	/// </summary>
	private enum DisplayType
	{
		Overview,
		Start = 0,
		OverallGraph,
		ReactionGraph,
		CentreAssessmentEnd = 2,
		SmoothPursuitAssessmentEnd = 2,
		AccuracyGraph,
		Max
	}

	/// <summary>
	/// Chooses which recorded list PlotGraphPoints draws: the target positions or one of the three
	/// gaze streams.
	/// </summary>
	public enum PlottingGraphContext
	{
		Target_Stimuli,
		Gaze_Combined,
		Gaze_Left,
		Gaze_Right
	}

	/// <summary>
	/// Whether a landing fell short of the target or past it; picks the prefab, parent root and
	/// tolerance used for the markers.
	/// </summary>
	private enum ShootType
	{
		Undershoot,
		Overshoot
	}

	/// <summary>
	/// Graph width in canvas units at zoom 1; the plotted span is this times the zoom, centred on
	/// 0.
	/// </summary>
	[SerializeField]
	public float m_maxWidth = 1600f;

	/// <summary>
	/// A position of ±1 maps to ±half this height in GetGraphCoordinates.
	/// </summary>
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

	/// <summary>
	/// Parent for normal reaction arrows; ToggleReactionTimes shows or hides them as a group.
	/// </summary>
	[SerializeField]
	private Transform m_reactionRoot;

	/// <summary>
	/// Parent for pre-empt arrows, toggled as a group by TogglePreEmpts.
	/// </summary>
	[SerializeField]
	private Transform m_preEmptRoot;

	/// <summary>
	/// Overshoot, undershoot and threshold markers each get their own parent; ToggleShoots flips
	/// all three.
	/// </summary>
	[SerializeField]
	private Transform m_overshootRoot;

	[SerializeField]
	private Transform m_undershootRoot;

	[SerializeField]
	private Transform m_thresholdRoot;

	/// <summary>
	/// Combined gaze trace; PlotGraphPoints rebuilds its points on every redraw.
	/// </summary>
	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLine;

	/// <summary>
	/// Per-eye traces, visible only while the matching m_showMultiTrackerLine flag is set.
	/// </summary>
	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLineLeft;

	[SerializeField]
	private Line2D.Line2DRenderer m_trackerLineRight;

	[SerializeField]
	private Line2D.Line2DRenderer m_targetLine;

	/// <summary>
	/// Axis lines; m_axis1's active state is what EnableGraph tests before switching any graph
	/// line.
	/// </summary>
	[SerializeField]
	private Line2D.Line2DRenderer m_axis1;

	[SerializeField]
	private Line2D.Line2DRenderer m_axis2;

	/// <summary>
	/// Time-axis labels spread evenly over the visible span; SetupText divides by Length − 1, so at
	/// least two are needed.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI[] m_timeText;

	/// <summary>
	/// Axis direction captions; SetupText writes indices 0 and 1 from the tracking type.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI[] m_movementText;

	[SerializeField]
	private TextMeshProUGUI m_title;

	/// <summary>
	/// Line prefabs cloned for time-graph markers; each clone's points are replaced, so the prefab
	/// supplies only styling and the renderer component.
	/// </summary>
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

	/// <summary>
	/// Saccade numbers are cloned from this in playback mode, one per target after the first.
	/// </summary>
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

	/// <summary>
	/// Index 0 holds the toggle group for saccade tests and index 1 the group for center-gaze and
	/// smooth-pursuit tests; Update shows exactly one of them on the time graph page.
	/// </summary>
	[SerializeField]
	private Transform[] overallGraphToggles;

	/// <summary>
	/// Zoom controls; Update hides them every frame and re-shows them only on the time graph page.
	/// </summary>
	[SerializeField]
	private Transform zoomUI;

	/// <summary>
	/// Requested zoom factor, moved in steps of 2 and clamped to [1, 10]: from 1 it goes 3, 5, 7,
	/// 9, 10, and back down 8, 6, 4, 2, 1.
	/// </summary>
	private float m_zoom = 1f;

	/// <summary>
	/// Live scroll position in [0, 1] changed by the arrow keys; 0.5 centres the view.
	/// </summary>
	private float m_scrolling = 0.5f;

	/// <summary>
	/// Scroll position last applied to m_root; UpdateScroll reports a change only when the two
	/// differ.
	/// </summary>
	private float m_currentScroll = 0.5f;

	/// <summary>
	/// Every object spawned onto the time graph (arrows, shoot and threshold lines, saccade
	/// numbers); Reset destroys them all.
	/// </summary>
	private List<GameObject> m_displayObjects = new List<GameObject>();

	/// <summary>
	/// Reaction bars in creation order, so entry m belongs to target m + 1; SetupText reads their x
	/// to place labels.
	/// </summary>
	private List<GameObject> m_reactionGraphObjects = new List<GameObject>();

	/// <summary>
	/// Accuracy bars, kept in the same order and read the same way as the reaction bars.
	/// </summary>
	private List<GameObject> m_accuracyGraphObjects = new List<GameObject>();

	/// <summary>
	/// Bar number labels for both charts; SetupText destroys them before adding a fresh set.
	/// </summary>
	private List<GameObject> m_textObjects = new List<GameObject>();

	private const float k_renderZValue = 0f;

	/// <summary>
	/// Thresholds shared by AssessGraph, SetupShoot and the bar colouring, so the charts and the
	/// marks agree.
	/// </summary>
	public const float k_reactionGuessTolerance = 0.1f;

	/// <summary>
	/// A reaction whose latency exceeds this many seconds is marked slow.
	/// </summary>
	public const float k_reactionTimeToleranceSlow = 0.3f;

	/// <summary>
	/// Landing gain at or above this marks an overshoot: for a jump from 0 to 0.5 the fixation must
	/// land at 0.55 or further.
	/// </summary>
	private const float k_overshootMovementTolerance = 1.1f;

	/// <summary>
	/// Landing gain at or below this marks an undershoot: for a jump from 0 to 0.5 the fixation
	/// must stop at 0.375 or shorter.
	/// </summary>
	private const float k_undershootMovementTolerance = 0.75f;

	/// <summary>
	/// Gaze closer than this to the current target counts as having arrived on it in the late
	/// pre-empt check.
	/// </summary>
	private const float k_preEmptMinTolerance = 0.05f;

	/// <summary>
	/// After arriving, gaze that moves more than this away from the target within the same window
	/// is flagged as a pre-empt.
	/// </summary>
	private const float k_preEmptEarlyDetection = 0.4f;

	/// <summary>
	/// Gaze must be more than this from the previous target position before a sample counts as the
	/// reaction.
	/// </summary>
	private const float k_reactionMovementTolerance = 0.1f;

	/// <summary>
	/// A step between consecutive samples larger than this is taken as a saccade.
	/// </summary>
	private const float k_allowShootTolerance = 0.3f;

	/// <summary>
	/// After a saccade, a step smaller than this opens a fixation whose position is taken as the
	/// landing point.
	/// </summary>
	private const float k_shootMovementTolerance = 0.08f;

	private const float k_undershootStraightLineCheckTolerance = 0.3f;

	private const float k_undershootTimeTolerance = 0.1f;

	private const float k_overshootStraightLineCheckTolerance = 0.35f;

	private const float k_overshootTimeTolerance = 0.06f;

	/// <summary>
	/// In these modes the graph's total time stays fixed and saccade numbers are drawn.
	/// </summary>
	private bool m_playbackMode;

	/// <summary>
	/// Zoom currently applied; m_maxScrollX and m_currentMaxWidth are derived from it and updated
	/// together.
	/// </summary>
	private float m_currentZoom;

	private float m_originalTime;

	/// <summary>
	/// How far m_root can slide either side of centre: half the extra width. At zoom 3 with width
	/// 1600 it is 800 × 2 = 1600.
	/// </summary>
	private float m_maxScrollX;

	/// <summary>
	/// Width of the whole plotted time span, m_maxWidth × zoom, e.g. 4800 at zoom 3.
	/// </summary>
	private float m_currentMaxWidth;

	/// <summary>
	/// Last plotted y, carried between samples so each new sample first draws a horizontal step at
	/// the old height.
	/// </summary>
	private float m_previousYCoordinate;

	private DisplayType m_displayType;

	/// <summary>
	/// Per-eye trace flags; UpdateGraph hides a trace after redrawing unless its flag is set.
	/// </summary>
	private bool m_showMultiTrackerLineLeft;

	private bool m_showMultiTrackerLineRight;

	/// <summary>
	/// Set in Loaded; either flag makes AssessGraph return at once and caps forward paging at the
	/// time graph.
	/// </summary>
	private bool m_isCentreAssessment;

	private bool m_isSmoothPursuitAssessment;

	/// <summary>
	/// Test type passed to Loaded; selects the smooth-pursuit title and whether paging checks
	/// permissions first.
	/// </summary>
	private ModeSetupTool.ModeType m_targetTestType;

	/// <summary>
	/// Set by UpdateZoom; the next Update rebuilds the graph at the new width and clears it.
	/// </summary>
	private bool zoomChanged;

	/// <summary>
	/// Retries allowed before GetAssessmentPermissionsDataFailed shows the server error popup
	/// instead.
	/// </summary>
	private int maxRetryNumber = 5;

	/// <summary>
	/// Scroll speed in scroll units per second: 0.2 crosses the full range in 5 s, the Shift speed
	/// of 0.5 in 2 s.
	/// </summary>
	private float k_scrollSpeed = 0.2f;

	private float k_fastScrollSpeed = 0.5f;

	private void Start()
	{
		// Line renderers are initialised before any points are added; Awake has already set the
		// width that the Reset inside SetDisplayType uses.
		m_trackerLine.Init();
		m_targetLine.Init();
		m_trackerLineLeft.Init();
		m_trackerLineRight.Init();
		m_mainOverviewRoot.SetActive(false);
		m_centreOverviewRoot.SetActive(false);
		// In these three modes Update leaves m_totalTime alone; otherwise it tracks the game
		// clock.
		m_playbackMode = GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Reading_Playback || GameSystem.CurrentMode == ModeSetupTool.ModeType.LoadAssessmentData || GameSystem.CurrentMode == ModeSetupTool.ModeType.Assessment_Gaze_Stimulus_Playback;
		// Opens on the time graph; Loaded also picks a start page from the test type.
		SetDisplayType(DisplayType.OverallGraph);
	}

	public void TurnOff()
	{
		gameObject.SetActive(false);
	}

	public void Reset(bool clearPointData = true)
	{
		// Clears all four lines and destroys every marker, then seeds each line with one flat
		// segment at y 0 across the full current width, so an empty graph still shows its
		// baseline.
		m_previousYCoordinate = 0f;
		m_targetLine.points.Clear();
		m_trackerLine.points.Clear();
		m_trackerLineLeft.points.Clear();
		m_trackerLineRight.points.Clear();
		if (m_displayObjects.Count > 0)
		{
			for (int i = 0; i < m_displayObjects.Count; i++)
			{
				Destroy(m_displayObjects[i]);
			}
			m_displayObjects.Clear();
		}
		Line2D.Line2DPoint startPoint = new Line2D.Line2DPoint();
		startPoint.pos = new Vector3(-m_currentMaxWidth * 0.5f, 0f, 0f);
		startPoint.width = 0.5f;
		startPoint.color = Color.white;
		m_targetLine.points.Add(startPoint);
		Line2D.Line2DPoint endPoint = new Line2D.Line2DPoint();
		endPoint.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
		endPoint.width = 0.5f;
		endPoint.color = Color.white;
		m_targetLine.points.Add(endPoint);
		// j = 0, 1 and 2 seed the combined, left and right traces in turn.
		for (int j = 0; j < 3; j++)
		{
			Line2D.Line2DPoint traceStartPoint = new Line2D.Line2DPoint();
			traceStartPoint.pos = new Vector3(-m_currentMaxWidth * 0.5f, 0f, 0f);
			traceStartPoint.width = 0.5f;
			traceStartPoint.color = Color.white;
			if (j == 0)
			{
				m_trackerLine.points.Add(traceStartPoint);
			}
			else if (j == 1)
			{
				m_trackerLineLeft.points.Add(traceStartPoint);
			}
			else
			{
				m_trackerLineRight.points.Add(traceStartPoint);
			}
			Line2D.Line2DPoint traceEndPoint = new Line2D.Line2DPoint();
			traceEndPoint.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
			traceEndPoint.width = 0.5f;
			traceEndPoint.color = Color.white;
			if (j == 0)
			{
				m_trackerLine.points.Add(traceEndPoint);
			}
			else if (j == 1)
			{
				m_trackerLineLeft.points.Add(traceEndPoint);
			}
			else
			{
				m_trackerLineRight.points.Add(traceEndPoint);
			}
		}
	}

	public void Loaded(ModeSetupTool.ModeType neededTestTypeForLoad)
	{
		// The zoom copied here does not survive, because SetDisplayType below resets zoom to 1.
		m_currentZoom = m_zoom;
		m_originalTime = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_totalTime;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		// Both test flags must be set before SetDisplayType, which reads them to pick roots and to
		// skip classification. Center-gaze and smooth-pursuit tests open on the time graph, others
		// on the overview.
		m_targetTestType = neededTestTypeForLoad;
		m_isCentreAssessment = neededTestTypeForLoad == ModeSetupTool.ModeType.Assessment_Center;
		m_isSmoothPursuitAssessment = GameSystem.IsSmoothPursuitTest(neededTestTypeForLoad);
		if (m_isCentreAssessment || m_isSmoothPursuitAssessment)
		{
			SetDisplayType(DisplayType.OverallGraph);
		}
		else
		{
			SetDisplayType(DisplayType.Overview);
		}
	}

	public void UpdateGraph(AssessType assessDisplayType)
	{
		SetupText(assessDisplayType);
		RenderGraph();
		// RenderGraph can switch every trace on through EnableGraph, so per-eye traces are hidden
		// again unless their toggle is on.
		if (!m_showMultiTrackerLineLeft && m_trackerLineLeft.gameObject.activeSelf)
		{
			m_trackerLineLeft.gameObject.SetActive(false);
		}
		if (!m_showMultiTrackerLineRight && m_trackerLineRight.gameObject.activeSelf)
		{
			m_trackerLineRight.gameObject.SetActive(false);
		}
	}

	private void SetDisplayType(DisplayType displayType)
	{
		// Every page change returns to zoom 1 centred, so m_maxScrollX becomes 0 and the plotted
		// width equals m_maxWidth.
		m_displayType = displayType;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		m_zoom = 1f;
		m_currentZoom = 1f;
		m_maxScrollX = m_maxWidth * 0.5f * (m_currentZoom - 1f);
		m_currentMaxWidth = m_maxWidth * m_currentZoom;
		switch (displayType)
		{
		case DisplayType.Overview:
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(false);
			ToggleGraphElements(toggle: false);
			// Center-gaze tests show their own overview. Other tests run AssessGraph for all three
			// streams without drawing, then CreateOverviewStats fills each row from the recorder's
			// report stats.
			if (m_isCentreAssessment)
			{
				m_centreOverviewRoot.SetActive(true);
				m_mainOverviewRoot.SetActive(false);
				CreateCentreOverviewStats();
			}
			else
			{
				m_mainOverviewRoot.SetActive(true);
				m_centreOverviewRoot.SetActive(false);
				// Tracking types other than X and Y leave the title unchanged.
				switch (PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_trackingType)
				{
				case PerformanceRecorder.TrackingType.XAxis:
					m_mainOverviewTitleText.text = "Horizontal Saccades";
					break;
				case PerformanceRecorder.TrackingType.YAxis:
					m_mainOverviewTitleText.text = "Vertical Saccades";
					break;
				}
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
			m_mainOverviewRoot.SetActive(false);
			m_centreOverviewRoot.SetActive(false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(false);
			ToggleGraphElements(toggle: true);
			m_scrolling = 0.5f;
			m_currentScroll = 0.5f;
			// At the centred scroll the offset is 0, so m_root sits at x 0.
			float scrollOffset = m_currentScroll * 2f - 1f;
			m_root.localPosition = new Vector3(m_maxScrollX * -scrollOffset, 0f, 0f);
			// Reset must come before AssessGraph: it destroys the previous markers, and
			// AssessGraph then adds new arrows to the cleared list.
			Reset(clearPointData: false);
			AssessGraph(AssessType.Combined, renderGraph: true);
			// Plots the four traces at the current width and hides per-eye traces that are toggled
			// off.
			UpdateGraph(AssessType.Combined);
			SetupText(AssessType.Combined);
			break;
		}
		case DisplayType.ReactionGraph:
			m_mainOverviewRoot.SetActive(false);
			m_centreOverviewRoot.SetActive(false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(false);
			ToggleGraphElements(toggle: false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(true);
			// The bars read stats stored by an earlier AssessGraph run. SetupText must follow
			// AssessReactionGraph because it places labels from the new bars.
			ResetReactionGraph();
			AssessReactionGraph(AssessType.Combined);
			SetupText(AssessType.Combined);
			break;
		case DisplayType.AccuracyGraph:
			m_mainOverviewRoot.SetActive(false);
			m_centreOverviewRoot.SetActive(false);
			m_reactionGraphData.m_graphRoot.gameObject.SetActive(false);
			ToggleGraphElements(toggle: false);
			m_accuracyGraphData.m_graphRoot.gameObject.SetActive(true);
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
			// The title comes from the test kind; for saccade tests it follows the tracking axis.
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
			// Distance tracking plots a single magnitude, so only the first caption is used.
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
			// Time axis labels for the visible slice. halfVisibleSpan is half the visible time span and
			// visibleCentre is its centre. For a 10 s run at zoom 5, halfVisibleSpan is 1 s. At scroll
			// 0.5 the centre is 8 × 0.5 + 1 = 5 s, so the labels span 4 s to 6 s.
			float visibleFraction = m_maxWidth / m_currentMaxWidth;
			float halfTotalTime = graphData.m_totalTime * 0.5f;
			float halfVisibleSpan = (graphData.m_totalTime - halfTotalTime) * visibleFraction;
			float visibleCentre = (graphData.m_totalTime - halfVisibleSpan * 2f) * m_scrolling + halfVisibleSpan;
			float firstLabelTime = visibleCentre - halfVisibleSpan;
			float labelStep = (visibleCentre + halfVisibleSpan - firstLabelTime) / (m_timeText.Length - 1);
			for (int i = 0; i < m_timeText.Length; i++)
			{
				m_timeText[i].text = (labelStep * i + firstLabelTime).ToString("F2");
			}
			// When replaying saccade tests, each target after the first gets a number at its jump
			// point. Old numbers are found by clone name and destroyed first, so repeated calls
			// (one per scroll step) do not stack them. Destroy is deferred to the end of the
			// frame, so child indexes stay valid in the loop.
			if (m_playbackMode && !m_isSmoothPursuitAssessment)
			{
				for (int j = 0; j < m_overallGraphScrollCanvas.childCount; j++)
				{
					if (m_overallGraphScrollCanvas.GetChild(j).name == "NumberedSaccade(Clone)")
					{
						Destroy(m_overallGraphScrollCanvas.GetChild(j).gameObject);
					}
				}
				for (int k = 1; k < graphData.m_targetPointData.Count; k++)
				{
					Vector2 graphCoordinates = GetGraphCoordinates((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? graphData.m_targetPointData[k].m_position.y : graphData.m_targetPointData[k].m_position.x, graphData.m_targetPointData[k].m_time);
					GameObject saccadeNumber = Instantiate(m_saccadeTextPrefab);
					// Added to m_displayObjects as well, so Reset also clears these numbers.
					m_displayObjects.Add(saccadeNumber);
					saccadeNumber.transform.SetParent(m_overallGraphScrollCanvas);
					saccadeNumber.transform.localPosition = new Vector3(graphCoordinates.x, graphCoordinates.y, 5f);
					TextMeshProUGUI saccadeNumberText = saccadeNumber.GetComponent<TextMeshProUGUI>();
					if (saccadeNumberText)
					{
						saccadeNumberText.text = k.ToString();
					}
				}
			}
			break;
		}
		default:
			// Bar chart labels: the previous set is destroyed, then one label is added per bar.
			// There is one bar per target except the first, so the count is total − 1, and label m
			// sits under bar m with text m + 1 at a fixed y of −450.
			if (m_textObjects.Count > 0)
			{
				for (int l = 0; l < m_textObjects.Count; l++)
				{
					Destroy(m_textObjects[l]);
				}
				m_textObjects.Clear();
			}
			if (m_displayType == DisplayType.ReactionGraph)
			{
				for (int m = 0; m < PerformanceTracking.Instance.GetPerformanceStats().GetOverallTotal(assessDisplayType) - 1; m++)
				{
					GameObject barLabel = Instantiate(m_reactionGraphData.m_textObject);
					TextMeshProUGUI barLabelText = barLabel.GetComponent<TextMeshProUGUI>();
					barLabelText.rectTransform.SetParent(m_reactionGraphData.m_scrollCanvas);
					barLabelText.text = (m + 1).ToString();
					barLabel.transform.localPosition = new Vector3(m_reactionGraphObjects[m].transform.localPosition.x, -450f, 0f);
					m_textObjects.Add(barLabel);
				}
			}
			else if (m_displayType == DisplayType.AccuracyGraph)
			{
				for (int n = 0; n < PerformanceTracking.Instance.GetPerformanceStats().GetOverallTotal(assessDisplayType) - 1; n++)
				{
					GameObject barLabel = Instantiate(m_accuracyGraphData.m_textObject);
					TextMeshProUGUI barLabelText = barLabel.GetComponent<TextMeshProUGUI>();
					barLabelText.rectTransform.SetParent(m_accuracyGraphData.m_scrollCanvas);
					barLabelText.text = (n + 1).ToString();
					barLabel.transform.localPosition = new Vector3(m_accuracyGraphObjects[n].transform.localPosition.x, -450f, 0f);
					m_textObjects.Add(barLabel);
				}
			}
			break;
		}
	}

	private void RenderGraph()
	{
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		// Traces are replotted from scratch at the current zoomed width: the target line first,
		// then combined, left and right gaze.
		EnableGraph(enable: true);
		PlotGraphPoints(ref m_targetLine, ref graphData, graphData.m_trackingType, PlottingGraphContext.Target_Stimuli, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLine, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Combined, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLineLeft, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Left, graphData.m_totalTime);
		PlotGraphPoints(ref m_trackerLineRight, ref graphData, graphData.m_trackingType, PlottingGraphContext.Gaze_Right, graphData.m_totalTime);
	}

	public void AssessGraph(AssessType assessDisplayType, bool renderGraph = false)
	{
		// Center-gaze and smooth-pursuit tests are not classified here, and their stats are left
		// as they were.
		if (m_isCentreAssessment || m_isSmoothPursuitAssessment)
		{
			return;
		}
		// This stream's stats are cleared and sized to the target count before any per-target
		// index is written.
		PerformanceTracking.Instance.GetPerformanceStats().Reset(assessDisplayType);
		float windowStart = 0f;
		float windowEnd = 0f;
		float jumpStart = 0f;
		float jumpEnd = 0f;
		float previousTargetPosition = 0f;
		bool saccadeSeen = false;
		List<PerformanceRecorder.GazeDataInfo> reactionSamples = new List<PerformanceRecorder.GazeDataInfo>();
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		List<PerformanceRecorder.GazeDataInfo> targetPointData = graphData.m_targetPointData;
		PerformanceTracking.Instance.GetPerformanceStats().SetTotal(targetPointData.Count, assessDisplayType);
		// First pass, reaction. Each target owns the window from its onset to the next onset, or
		// to the total time. The first sample farther than k_reactionMovementTolerance from the
		// previous target is the reaction, and its latency decides the class. With onset 2.00 s,
		// movement at 2.25 s is normal, at 2.35 s it is slow, and at 2.05 s it is a pre-empt.
		for (int i = 0; i < targetPointData.Count; i++)
		{
			windowStart = targetPointData[i].m_time;
			if (i + 1 == targetPointData.Count)
			{
				windowEnd = graphData.m_totalTime;
			}
			else
			{
				windowEnd = targetPointData[i + 1].m_time;
			}
			// Keeps the window end inside [0, total time].
			windowEnd = Mathf.Clamp(windowEnd, 0f, graphData.m_totalTime);
			jumpStart = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[i].m_position.y : targetPointData[i].m_position.x);
			PerformanceRecorder.GazeDataInfo[] allDataWithinTimeRange = GetAllDataWithinTimeRange(windowStart, windowEnd, assessDisplayType);
			// A target with no gaze samples in its window gets no reaction data and an empty entry
			// in reactionSamples, so it keeps one entry per target. The next window still measures
			// from this target's position.
			if (allDataWithinTimeRange == null || allDataWithinTimeRange.Length == 0)
			{
				reactionSamples.Add(default);
				previousTargetPosition = jumpStart;
				continue;
			}
			reactionSamples.Add(allDataWithinTimeRange[0]);
			for (int j = 0; j < allDataWithinTimeRange.Length; j++)
			{
				float gazePosition = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? allDataWithinTimeRange[j].m_position.y : allDataWithinTimeRange[j].m_position.x);
				// Samples still near the previous target are skipped; only the first one that has
				// moved is judged, and every branch below breaks after it.
				if (!(Mathf.Abs(gazePosition - previousTargetPosition) > k_reactionMovementTolerance))
				{
					continue;
				}
				reactionSamples[reactionSamples.Count - 1] = new PerformanceRecorder.GazeDataInfo(allDataWithinTimeRange[j].m_position, allDataWithinTimeRange[j].m_time);
				float latency = allDataWithinTimeRange[j].m_time - windowStart;
				if (latency > k_reactionTimeToleranceSlow)
				{
					PerformanceTracking.Instance.GetPerformanceStats().SetSlowReaction(i, assessDisplayType, true);
					PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, latency, assessDisplayType);
					if (renderGraph)
					{
						CreateArrow(windowStart, gazePosition, allDataWithinTimeRange[j].m_time, ref m_reactionLine);
					}
					break;
				}
				if (latency < k_reactionGuessTolerance)
				{
					// A moved sample exactly at the onset is not counted at all, so this pass
					// gives that target no speed and no pre-empt.
					if (Mathf.Approximately(windowStart, allDataWithinTimeRange[j].m_time))
					{
						break;
					}
					PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, latency, assessDisplayType);
					PerformanceTracking.Instance.GetPerformanceStats().SetPreEmpt(i, assessDisplayType);
					if (renderGraph)
					{
						CreateArrow(windowStart, gazePosition, allDataWithinTimeRange[j].m_time, ref m_preEmptLine, isPreEmpt: true);
					}
					break;
				}
				PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(i, latency, assessDisplayType);
				if (renderGraph)
				{
					CreateArrow(windowStart, gazePosition, allDataWithinTimeRange[j].m_time, ref m_reactionLine);
				}
				break;
			}
			// The next window measures movement away from this target.
			previousTargetPosition = jumpStart;
		}
		// reactionSamples holds one entry per target, so this bound is the target count.
		for (int k = 0; k < targetPointData.Count && k < reactionSamples.Count; k++)
		{
			// Second pass, accuracy and late pre-empts. jumpStart is the previous target (0 for
			// the first) and jumpEnd the current one, and saccadeSeen restarts for every window.
			saccadeSeen = false;
			if (k == 0)
			{
				jumpStart = 0f;
			}
			else
			{
				jumpStart = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[k - 1].m_position.y : targetPointData[k - 1].m_position.x);
			}
			jumpEnd = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? targetPointData[k].m_position.y : targetPointData[k].m_position.x);
			windowStart = targetPointData[k].m_time;
			if (k + 1 == targetPointData.Count)
			{
				windowEnd = graphData.m_totalTime;
			}
			else
			{
				windowEnd = targetPointData[k + 1].m_time;
			}
			PerformanceRecorder.GazeDataInfo[] windowData = GetAllDataWithinTimeRange(windowStart, windowEnd, assessDisplayType);
			// fixationStartIndex and shootStartPos hold an open fixation; the onTarget values
			// record when gaze first came within k_preEmptMinTolerance of the target.
			int fixationStartIndex = -1;
			float shootStartPos = 0f;
			int onTargetIndex = -1;
			float onTargetPosition = 0f;
			float onTargetTime = 0f;
			for (int l = 0; l < windowData.Length; l++)
			{
				float gazePosition = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? windowData[l].m_position.y : windowData[l].m_position.x);
				float distanceFromTarget = Mathf.Abs(gazePosition - jumpEnd);
				// Looks at the step to the next sample. After a saccade (step > 0.3), the first
				// small step (< 0.08) opens a fixation at that sample's position, and the next
				// larger step closes it so SetupShoot can judge the landing. Later fixations in
				// the window are judged too, but SetupShoot changes nothing once the target has an
				// over- or undershoot.
				if (l < windowData.Length - 1)
				{
					float nextGazePosition = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? windowData[l + 1].m_position.y : windowData[l + 1].m_position.x);
					float step = Mathf.Abs(gazePosition - nextGazePosition);
					if (saccadeSeen && step < k_shootMovementTolerance)
					{
						if (fixationStartIndex == -1)
						{
							fixationStartIndex = l;
							shootStartPos = gazePosition;
						}
					}
					else
					{
						if (!saccadeSeen && step > k_allowShootTolerance)
						{
							saccadeSeen = true;
						}
						if (fixationStartIndex != -1)
						{
							// The pre-empt flag is read at call time, so a pre-empt found earlier
							// in this window by the check below also blocks the landing judgement.
							bool preEmptDetected = PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k];
							SetupShoot(ref windowData, l, fixationStartIndex, jumpStart, jumpEnd, windowStart, windowEnd, shootStartPos, k, renderGraph, preEmptDetected, assessDisplayType);
							fixationStartIndex = -1;
						}
					}
				}
				// Late pre-empt check: gaze that reaches the target and then moves more than 0.4
				// away before the next onset is flagged as a pre-empt with speed 0, and any slow
				// flag from the first pass is cleared. The arrow runs from arrival to window end.
				// Only the first departure sets the flag; later ones just clear the arrival.
				if (onTargetIndex == -1)
				{
					if (distanceFromTarget < k_preEmptMinTolerance)
					{
						onTargetIndex = l;
						onTargetPosition = gazePosition;
						onTargetTime = windowData[l].m_time;
					}
				}
				else
				{
					if (!(distanceFromTarget > k_preEmptEarlyDetection))
					{
						continue;
					}
					if (!PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k])
					{
						PerformanceTracking.Instance.GetPerformanceStats().SetPreEmpt(k, assessDisplayType);
						PerformanceTracking.Instance.GetPerformanceStats().SetReactionSpeed(k, 0f, assessDisplayType);
						if (PerformanceTracking.Instance.GetPerformanceStats().GetSlowReactionsBooleanList(assessDisplayType)[k])
						{
							PerformanceTracking.Instance.GetPerformanceStats().SetSlowReaction(k, assessDisplayType, false);
						}
						if (renderGraph)
						{
							CreateArrow(onTargetTime, onTargetPosition, windowEnd, ref m_preEmptLine, isPreEmpt: true);
						}
					}
					onTargetIndex = -1;
				}
			}
			// A fixation still open when the window ends is judged with the last sample as its
			// end.
			if (fixationStartIndex != -1)
			{
				bool preEmptDetectedAtWindowEnd = PerformanceTracking.Instance.GetPerformanceStats().GetPreemptsBooleanList(assessDisplayType)[k];
				SetupShoot(ref windowData, windowData.Length - 1, fixationStartIndex, jumpStart, jumpEnd, windowStart, windowEnd, shootStartPos, k, renderGraph, preEmptDetectedAtWindowEnd, assessDisplayType);
			}
		}
	}

	private bool SetupShoot(ref PerformanceRecorder.GazeDataInfo[] data, int dataIndex, int shootIndex, float startPosition1, float startPosition2, float timeRange1, float timeRange2, float shootStartPos, int targetIndex, bool renderGraph, bool preEmptDetected, AssessType assessDisplayType)
	{
		// A target already marked as a pre-empt gets no accuracy result.
		if (preEmptDetected)
		{
			return false;
		}
		ShootType shootType = ShootType.Overshoot;
		// gain is how far the landing got along the jump. For a jump from 0 to 0.5: landing 0.6
		// gives 1.2, an overshoot; 0.52 gives 1.04, past the target but stored only as accuracy;
		// 0.3 gives 0.6, an undershoot; 0.45 gives 0.9, accuracy only.
		float amplitude = startPosition2 - startPosition1;
		float gain = (shootStartPos - startPosition1) / amplitude;
		// A zero-length jump would divide by zero, so its gain is taken as 1.
		if (Mathf.Approximately(amplitude, 0f))
		{
			gain = 1f;
		}
		// A landing beyond the target in the jump's direction is judged on the overshoot side; a
		// landing short of it, or exactly on it, goes to the undershoot side.
		bool movingBackward = startPosition2 - startPosition1 < 0f;
		float landingOffset = shootStartPos - startPosition2;
		float arrowStartHeight = 0f;
		if ((movingBackward && landingOffset < 0f) || (!movingBackward && landingOffset > 0f))
		{
			if (PerformanceTracking.Instance.GetPerformanceStats().GetOvershootsBooleanList(assessDisplayType)[targetIndex] || PerformanceTracking.Instance.GetPerformanceStats().GetUndershootsBooleanList(assessDisplayType)[targetIndex])
			{
				return false;
			}
			// A landing past the target but under 1.1 × the jump still counts as accurate, and
			// only the gain is stored.
			if (gain < k_overshootMovementTolerance)
			{
				PerformanceTracking.Instance.GetPerformanceStats().SetAccuracy(targetIndex, gain, assessDisplayType);
				return false;
			}
			PerformanceTracking.Instance.GetPerformanceStats().SetOverShoot(targetIndex, gain, assessDisplayType);
			// The shoot arrow starts at the graph's top edge (+1) when the landing is above the
			// target, and at the bottom edge (−1) otherwise.
			arrowStartHeight = (landingOffset < 0f) ? -1 : 1;
			shootType = ShootType.Overshoot;
		}
		else
		{
			if (PerformanceTracking.Instance.GetPerformanceStats().GetOvershootsBooleanList(assessDisplayType)[targetIndex] || PerformanceTracking.Instance.GetPerformanceStats().GetUndershootsBooleanList(assessDisplayType)[targetIndex])
			{
				return false;
			}
			if (gain > k_undershootMovementTolerance)
			{
				PerformanceTracking.Instance.GetPerformanceStats().SetAccuracy(targetIndex, gain, assessDisplayType);
				return false;
			}
			PerformanceTracking.Instance.GetPerformanceStats().SetUnderShoot(targetIndex, gain, assessDisplayType);
			arrowStartHeight = (landingOffset < 0f) ? -1 : 1;
			shootType = ShootType.Undershoot;
		}
		if (renderGraph)
		{
			// Drawn vertically at the fixation's start time, from that edge to the landing
			// position.
			CreateShootLine(data[shootIndex].m_time, arrowStartHeight, shootStartPos, shootType);
		}
		// The threshold line marks the tolerance boundary for this jump across the whole window,
		// e.g. 0.55 for an overshoot or 0.375 for an undershoot on a jump from 0 to 0.5.
		float thresholdPosition = startPosition1;
		if (shootType == ShootType.Overshoot)
		{
			thresholdPosition += amplitude * k_overshootMovementTolerance;
		}
		else if (shootType == ShootType.Undershoot)
		{
			thresholdPosition += amplitude * k_undershootMovementTolerance;
		}
		if (renderGraph)
		{
			CreateThresholdLine(timeRange1, timeRange2, thresholdPosition, shootType);
		}
		shootIndex = -1;
		// Returns true only when an over- or undershoot was recorded.
		return true;
	}

	public Vector2 GetGraphCoordinates(float pos, float time)
	{
		PerformanceRecorder.GraphData graphData = PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData();
		// Every tracking type scales the same way, y = pos × half the graph height, so pos 0.5 at
		// height 800 gives 200.
		float y = ((graphData.m_trackingType != PerformanceRecorder.TrackingType.XAxis) ? ((graphData.m_trackingType != PerformanceRecorder.TrackingType.YAxis) ? (pos * (m_maxHeight * 0.5f)) : (pos * (m_maxHeight * 0.5f))) : (pos * (m_maxHeight * 0.5f)));
		// x maps time 0..total onto the full zoomed width centred on 0: at 10 s total and width
		// 1600, t = 2.5 s gives (0.25 × 2 − 1) × 800 = −400.
		return new Vector2((time / graphData.m_totalTime * 2f - 1f) * (m_currentMaxWidth * 0.5f), y);
	}

	private void CreateArrow(float startTime, float pos, float time, ref GameObject reactionLine, bool isPreEmpt = false)
	{
		// Horizontal arrow at height pos from startTime to time, parented under the pre-empt or
		// reaction root so each group can be toggled.
		Vector2 start = GetGraphCoordinates(pos, startTime);
		Vector2 end = GetGraphCoordinates(pos, time);
		GameObject arrow = Instantiate(reactionLine);
		m_displayObjects.Add(arrow);
		if (!isPreEmpt)
		{
			arrow.transform.SetParent(m_reactionRoot);
		}
		else
		{
			arrow.transform.SetParent(m_preEmptRoot);
		}
		arrow.transform.localScale = Vector3.one;
		// SetParent keeps world position by default, so the transform is zeroed afterwards and the
		// points' local coordinates are graph coordinates.
		arrow.transform.position = Vector3.zero;
		arrow.transform.localPosition = Vector3.zero;
		Line2D.Line2DRenderer lineRenderer = arrow.GetComponent<Line2D.Line2DRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.points.Clear();
		Line2D.Line2DPoint startPoint = new Line2D.Line2DPoint();
		startPoint.pos = new Vector3(start.x, start.y, 0f);
		startPoint.width = 0.5f;
		startPoint.color = Color.white;
		lineRenderer.points.Add(startPoint);
		Line2D.Line2DPoint endPoint = new Line2D.Line2DPoint();
		endPoint.pos = new Vector3(end.x, end.y, 0f);
		endPoint.width = 0.5f;
		endPoint.color = Color.white;
		lineRenderer.points.Add(endPoint);
		// The head belongs to the same polyline: after the shaft it goes tip, one barb, back to
		// the tip, then the other barb. Barbs sit 10.5 units back along the shaft and 10.5 across;
		// the cross product with −forward gives the in-plane perpendicular. A zero-length shaft
		// normalises to zero, which leaves both barbs on the tip.
		Vector3 tip = new Vector3(end.x, end.y, 0f);
		Vector3 shaft = tip - new Vector3(start.x, start.y, 0f);
		Vector3 direction = shaft.normalized;
		Vector3 perpendicular = Vector3.Cross(direction, -Vector3.forward);
		Vector3 barb1 = tip - direction * 10.5f + perpendicular * 10.5f;
		Vector3 barb2 = tip - direction * 10.5f - perpendicular * 10.5f;
		Line2D.Line2DPoint tipPoint = new Line2D.Line2DPoint();
		tipPoint.pos = new Vector3(tip.x, tip.y, 0f);
		tipPoint.width = 0.5f;
		tipPoint.color = Color.white;
		lineRenderer.points.Add(tipPoint);
		Line2D.Line2DPoint barb1Point = new Line2D.Line2DPoint();
		barb1Point.pos = new Vector3(barb1.x, barb1.y, 0f);
		barb1Point.width = 0.5f;
		barb1Point.color = Color.white;
		lineRenderer.points.Add(barb1Point);
		Line2D.Line2DPoint tipReturnPoint = new Line2D.Line2DPoint();
		tipReturnPoint.pos = new Vector3(tip.x, tip.y, 0f);
		tipReturnPoint.width = 0.5f;
		tipReturnPoint.color = Color.white;
		lineRenderer.points.Add(tipReturnPoint);
		Line2D.Line2DPoint barb2Point = new Line2D.Line2DPoint();
		barb2Point.pos = new Vector3(barb2.x, barb2.y, 0f);
		barb2Point.width = 0.5f;
		barb2Point.color = Color.white;
		lineRenderer.points.Add(barb2Point);
	}

	private void CreateShootLine(float startTime, float startPos, float pos, ShootType shootType)
	{
		// Vertical arrow at a single time, from startPos to pos, built the same way as
		// CreateArrow; the prefab and parent depend on the shoot type.
		Vector2 start = GetGraphCoordinates(startPos, startTime);
		Vector2 end = GetGraphCoordinates(pos, startTime);
		GameObject linePrefab = null;
		Transform parent = null;
		if (shootType == ShootType.Undershoot)
		{
			linePrefab = m_undershootLine;
			parent = m_undershootRoot;
		}
		else if (shootType == ShootType.Overshoot)
		{
			linePrefab = m_overshootLine;
			parent = m_overshootRoot;
		}
		GameObject arrow = Instantiate(linePrefab);
		m_displayObjects.Add(arrow);
		arrow.transform.SetParent(parent);
		arrow.transform.position = Vector3.zero;
		arrow.transform.localPosition = Vector3.zero;
		arrow.transform.localScale = Vector3.one;
		Line2D.Line2DRenderer lineRenderer = arrow.GetComponent<Line2D.Line2DRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.points.Clear();
		Line2D.Line2DPoint startPoint = new Line2D.Line2DPoint();
		startPoint.pos = new Vector3(start.x, start.y, 0f);
		startPoint.width = 0.5f;
		startPoint.color = Color.white;
		lineRenderer.points.Add(startPoint);
		Line2D.Line2DPoint endPoint = new Line2D.Line2DPoint();
		endPoint.pos = new Vector3(end.x, end.y, 0f);
		endPoint.width = 0.5f;
		endPoint.color = Color.white;
		lineRenderer.points.Add(endPoint);
		Vector3 tip = new Vector3(end.x, end.y, 0f);
		Vector3 shaft = tip - new Vector3(start.x, start.y, 0f);
		Vector3 direction = shaft.normalized;
		Vector3 perpendicular = Vector3.Cross(direction, -Vector3.forward);
		Vector3 barb1 = tip - direction * 10.5f + perpendicular * 10.5f;
		Vector3 barb2 = tip - direction * 10.5f - perpendicular * 10.5f;
		Line2D.Line2DPoint tipPoint = new Line2D.Line2DPoint();
		tipPoint.pos = new Vector3(tip.x, tip.y, 0f);
		tipPoint.width = 0.5f;
		tipPoint.color = Color.white;
		lineRenderer.points.Add(tipPoint);
		Line2D.Line2DPoint barb1Point = new Line2D.Line2DPoint();
		barb1Point.pos = new Vector3(barb1.x, barb1.y, 0f);
		barb1Point.width = 0.5f;
		barb1Point.color = Color.white;
		lineRenderer.points.Add(barb1Point);
		Line2D.Line2DPoint tipReturnPoint = new Line2D.Line2DPoint();
		tipReturnPoint.pos = new Vector3(tip.x, tip.y, 0f);
		tipReturnPoint.width = 0.5f;
		tipReturnPoint.color = Color.white;
		lineRenderer.points.Add(tipReturnPoint);
		Line2D.Line2DPoint barb2Point = new Line2D.Line2DPoint();
		barb2Point.pos = new Vector3(barb2.x, barb2.y, 0f);
		barb2Point.width = 0.5f;
		barb2Point.color = Color.white;
		lineRenderer.points.Add(barb2Point);
	}

	private void CreateThresholdLine(float timeRange1, float timeRange2, float pos, ShootType shootType)
	{
		// A plain horizontal segment across the target's window at the threshold height; both
		// threshold types share m_thresholdRoot.
		Vector2 start = GetGraphCoordinates(pos, timeRange1);
		Vector2 end = GetGraphCoordinates(pos, timeRange2);
		GameObject linePrefab = null;
		Transform parent = m_thresholdRoot;
		if (shootType == ShootType.Undershoot)
		{
			linePrefab = m_undershootThresholdLine;
		}
		else if (shootType == ShootType.Overshoot)
		{
			linePrefab = m_overshootThresholdLine;
		}
		GameObject line = Instantiate(linePrefab);
		m_displayObjects.Add(line);
		line.transform.SetParent(parent);
		line.transform.position = Vector3.zero;
		line.transform.localPosition = Vector3.zero;
		line.transform.localScale = Vector3.one;
		Line2D.Line2DRenderer lineRenderer = line.GetComponent<Line2D.Line2DRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.points.Clear();
		Line2D.Line2DPoint startPoint = new Line2D.Line2DPoint();
		startPoint.pos = new Vector3(start.x, start.y, 0f);
		startPoint.width = 0.5f;
		startPoint.color = Color.white;
		lineRenderer.points.Add(startPoint);
		Line2D.Line2DPoint endPoint = new Line2D.Line2DPoint();
		endPoint.pos = new Vector3(end.x, end.y, 0f);
		endPoint.width = 0.5f;
		endPoint.color = Color.white;
		lineRenderer.points.Add(endPoint);
	}

	private PerformanceRecorder.GazeDataInfo[] GetAllDataWithinTimeRange(float timeRange1, float timeRange2, AssessType assessDisplayType)
	{
		PerformanceRecorder performanceRecorder = PerformanceTracking.Instance.GetPerformanceRecorder();
		List<PerformanceRecorder.GazeDataInfo> dataInRange = new List<PerformanceRecorder.GazeDataInfo>();
		List<PerformanceRecorder.GazeDataInfo> source = null;
		// Left and Right read the per-eye lists, and Combined reads the combined list.
		switch (assessDisplayType)
		{
		case AssessType.Combined:
			source = performanceRecorder.GetGraphData().m_trackerPointData;
			break;
		case AssessType.Left:
			source = performanceRecorder.GetGraphData().m_trackerPointLeftData;
			break;
		case AssessType.Right:
			source = performanceRecorder.GetGraphData().m_trackerPointRightData;
			break;
		}
		// The range is half-open, [t1, t2), so a sample exactly on an onset belongs only to the
		// later target's window. The whole list is scanned on every call, and an empty array, not
		// null, comes back when nothing matches.
		for (int i = 0; i < source.Count; i++)
		{
			if (source[i].m_time >= timeRange1 && source[i].m_time < timeRange2)
			{
				dataInRange.Add(source[i]);
			}
		}
		return dataInRange.ToArray();
	}

	private void ResetReactionGraph()
	{
		// Destroys only the bars; their labels live in m_textObjects and are cleared by SetupText.
		for (int i = 0; i < m_reactionGraphObjects.Count; i++)
		{
			Destroy(m_reactionGraphObjects[i].gameObject);
		}
		m_reactionGraphObjects.Clear();
	}

	private void AssessReactionGraph(AssessType assessDisplayType)
	{
		PerformanceStats performanceStats = PerformanceTracking.Instance.GetPerformanceStats();
		// One slot per target, with slot 0 left empty because the first target has no jump. With
		// width 1600 and 11 targets a slot is about 145.5 wide, and bar i is centred at 145.5 × i
		// − 800 + 72.7 with a width of 30% of the slot.
		float slotWidth = m_currentMaxWidth / performanceStats.GetOverallTotal(assessDisplayType);
		for (int i = 0; i < performanceStats.GetOverallTotal(assessDisplayType); i++)
		{
			if (i == 0)
			{
				continue;
			}
			float reactionSpeed = performanceStats.GetReactionSpeed(i, assessDisplayType);
			GameObject bar = Instantiate(m_reactionGraphData.m_barPrefab);
			Image barImage = bar.GetComponent<Image>();
			barImage.rectTransform.SetParent(m_reactionGraphData.m_scrollCanvas);
			barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, slotWidth * 0.3f);
			// Height is 800 per second, clamped to [0, 800]: 0.25 s gives 200, and 1 s or more
			// fills the chart.
			barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(reactionSpeed * 800f, 0f, 800f));
			barImage.rectTransform.anchoredPosition = new Vector3(slotWidth * i - m_currentMaxWidth * 0.5f + slotWidth * 0.5f, m_reactionGraphData.m_barPosY, 0f);
			barImage.transform.localScale = Vector3.one;
			ColourBank colourBank = ColourBank.GetColourBank();
			// Colours use the same limits as AssessGraph: under 0.1 s is a guess, under 0.3 s is
			// good, anything else is slow. A late pre-empt stored with speed 0 therefore shows as
			// a guess.
			if (reactionSpeed < k_reactionGuessTolerance)
			{
				barImage.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_guessColour);
			}
			else if (reactionSpeed < k_reactionTimeToleranceSlow)
			{
				barImage.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_goodColour);
			}
			else
			{
				barImage.color = colourBank.GetColourFromPalette(m_reactionGraphData.m_slowColour);
			}
			m_reactionGraphObjects.Add(bar);
		}
	}

	private void ResetAccuracyGraph()
	{
		for (int i = 0; i < m_accuracyGraphObjects.Count; i++)
		{
			Destroy(m_accuracyGraphObjects[i].gameObject);
		}
		m_accuracyGraphObjects.Clear();
	}

	private void AssessAccuracyGraph(AssessType assessDisplayType)
	{
		PerformanceStats performanceStats = PerformanceTracking.Instance.GetPerformanceStats();
		float slotWidth = m_currentMaxWidth / performanceStats.GetOverallTotal(assessDisplayType);
		for (int i = 0; i < performanceStats.GetOverallTotal(assessDisplayType); i++)
		{
			if (i == 0)
			{
				continue;
			}
			float accuracy = performanceStats.GetAccuracy(i, assessDisplayType);
			GameObject bar = Instantiate(m_accuracyGraphData.m_barPrefab);
			Image barImage = bar.GetComponent<Image>();
			barImage.rectTransform.SetParent(m_accuracyGraphData.m_scrollCanvas);
			barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, slotWidth * 0.3f);
			// Height is 640 per unit of gain, clamped to 800, so a gain of 1 is 640 high and 1.25
			// or more fills the chart.
			barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Clamp(accuracy * 640f, 0f, 800f));
			barImage.rectTransform.anchoredPosition = new Vector3(slotWidth * i - m_currentMaxWidth * 0.5f + slotWidth * 0.5f, m_accuracyGraphData.m_barPosY, 0f);
			barImage.transform.localScale = Vector3.one;
			ColourBank colourBank = ColourBank.GetColourBank();
			// Gain under 0.75 is coloured as an undershoot, gain at or over 1.1 as an overshoot,
			// and anything else as good.
			if (accuracy < k_undershootMovementTolerance)
			{
				barImage.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_underColour);
			}
			else if (accuracy >= k_overshootMovementTolerance)
			{
				barImage.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_overColour);
			}
			else
			{
				barImage.color = colourBank.GetColourFromPalette(m_accuracyGraphData.m_goodColour);
			}
			m_accuracyGraphObjects.Add(bar);
		}
	}

	private void Awake()
	{
		// Runs before Start, so the graph width is known before the first Reset; the graph lines
		// stay hidden until RenderGraph enables them.
		m_currentZoom = m_zoom;
		m_currentScroll = 0.5f;
		m_scrolling = 0.5f;
		m_currentMaxWidth = m_maxWidth;
		EnableGraph(enable: false);
	}

	private void Update()
	{
		// Hidden every frame and re-shown only on the time graph, so other pages never show the
		// zoom controls.
		if (zoomUI != null)
		{
			zoomUI.gameObject.SetActive(false);
		}
		switch (m_displayType)
		{
		// Page buttons follow the page: the overview shows only next, the reaction chart both, the
		// accuracy chart only previous, and the time graph both only for saccade tests.
		case DisplayType.Overview:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(false);
				nextPageButton.gameObject.SetActive(true);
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
				zoomUI.gameObject.SetActive(true);
			}
			// A zoom change rebuilds the graph: scroll recentres, markers are destroyed, traces
			// are replotted at the new width, and AssessGraph redraws its arrows at the new
			// coordinates.
			if (zoomChanged)
			{
				m_scrolling = 0.5f;
				m_currentScroll = 0.5f;
				float scrollOffset = m_currentScroll * 2f - 1f;
				m_root.localPosition = new Vector3(m_maxScrollX * -scrollOffset, 0f, 0f);
				Reset(clearPointData: false);
				UpdateGraph(AssessType.Combined);
				AssessGraph(AssessType.Combined, renderGraph: true);
				SetupText(AssessType.Combined);
				zoomChanged = false;
			}
			// Scroll maps to m_root's x. At zoom 3, m_maxScrollX is 1600, so scroll 0 puts the
			// root at +1600 (showing the start) and scroll 1 puts it at −1600 (showing the end).
			if (UpdateScroll())
			{
				float scrollOffset = m_currentScroll * 2f - 1f;
				m_root.localPosition = new Vector3(m_maxScrollX * -scrollOffset, 0f, 0f);
				SetupText(AssessType.Combined);
			}
			// Outside playback the total time follows the game clock, which rescales every later
			// plot.
			if (!m_playbackMode)
			{
				PerformanceTracking.Instance.GetPerformanceRecorder().GetGraphData().m_totalTime = Singleton<GameSystem>.Instance.GetCurrentGameTime();
			}
			break;
		case DisplayType.ReactionGraph:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(true);
				nextPageButton.gameObject.SetActive(true);
			}
			break;
		case DisplayType.AccuracyGraph:
			if (previousPageButton != null && nextPageButton != null)
			{
				previousPageButton.gameObject.SetActive(true);
				nextPageButton.gameObject.SetActive(false);
			}
			break;
		}
	}

	public void UpdatePageInput(bool pageUp)
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		// Horizontal and vertical assessments off WebGL fetch the data-access level first, and
		// page only when it allows playbacks, tables and graphs. A failed request goes to
		// GetAssessmentPermissionsDataFailed for retries. Any other test pages at once.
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
		bool pageRequested = false;
		// pageUp false steps forward, and reaching the test's end value steps back one. A
		// center-gaze test at OverallGraph (1) gets 2, equal to its end, and stays at 1; a saccade
		// test at AccuracyGraph (3) gets Max (4) and stays at 3.
		if (!pageUp)
		{
			displayType = m_displayType + 1;
			DisplayType endType = m_isCentreAssessment ? DisplayType.CentreAssessmentEnd : (m_isSmoothPursuitAssessment ? DisplayType.SmoothPursuitAssessmentEnd : DisplayType.Max);
			if (displayType == endType)
			{
				displayType = endType - 1;
			}
			pageRequested = true;
		}
		else
		{
			// Stepping back from Overview gives −1, which is clamped to Overview; an unchanged
			// page is not rebuilt.
			displayType = m_displayType - 1;
			if (displayType < DisplayType.Start)
			{
				displayType = DisplayType.Overview;
			}
			pageRequested = true;
		}
		if (pageRequested && displayType != m_displayType)
		{
			SetDisplayType(displayType);
		}
	}

	public void UpdateZoom(bool zoomIn)
	{
		Singleton<SoundManager>.Instance.PlaySound(SoundManager.buttonClick);
		if (zoomIn)
		{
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
		// The new widths apply at once, but the rebuild waits for Update. Nothing happens when
		// clamping left the zoom unchanged, such as zooming in at 10.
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
		float scrollSpeed = (Input.GetKey(KeyCode.LeftShift) ? k_fastScrollSpeed : k_scrollSpeed);
		// The right arrow wins when both keys are held; the step scales with frame time and stays
		// in [0, 1].
		if (Input.GetKey(KeyCode.RightArrow))
		{
			m_scrolling += scrollSpeed * Time.deltaTime;
			if (m_scrolling > 1f)
			{
				m_scrolling = 1f;
			}
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			m_scrolling -= scrollSpeed * Time.deltaTime;
			if (m_scrolling < 0f)
			{
				m_scrolling = 0f;
			}
		}
		// Returns true only when the position moved, so Update repositions and relabels only then.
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
		// Each of the three shoot roots is flipped separately, to the opposite of its own state.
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
		// The flag is kept as well, because UpdateGraph re-hides a per-eye trace whose flag is off
		// after every redraw.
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
		// Left and Combined pick their own stats; any other value falls through to the right eye.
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
		// The first target is the starting point, so trials are targets − 1. Errors are the sum of
		// the four counts, so a target in two categories is counted twice.
		m_overviewStatData[(int)assessDisplayType].m_totalTrialsText.text = (reportStatsAxis.m_totalNumberOfTargets - 1).ToString();
		m_overviewStatData[(int)assessDisplayType].m_totalErrorsText.text = (reportStatsAxis.m_numSlowReactions + reportStatsAxis.m_numUndershoots + reportStatsAxis.m_numOvershoots + reportStatsAxis.m_numPreEmpts).ToString();
		m_overviewStatData[(int)assessDisplayType].m_slowReactionText.text = reportStatsAxis.m_numSlowReactions.ToString();
		m_overviewStatData[(int)assessDisplayType].m_overshootText.text = reportStatsAxis.m_numOvershoots.ToString();
		m_overviewStatData[(int)assessDisplayType].m_undershootText.text = reportStatsAxis.m_numUndershoots.ToString();
		m_overviewStatData[(int)assessDisplayType].m_preEmptText.text = reportStatsAxis.m_numPreEmpts.ToString();
	}

	private void CreateCentreOverviewStats()
	{
		PerformanceRecorder.OverallReportStatsCentre overallReportStatsCentre = PerformanceTracking.Instance.GetPerformanceRecorder().GetOverallReportStatsCentre();
		// Rounded to three places with halves away from zero, e.g. 0.0125 becomes 0.013.
		m_overviewCentreStatData[0].m_sdText.text = decimal.Round(Convert.ToDecimal(overallReportStatsCentre.m_combinedStats.m_standardDeviation), 3, MidpointRounding.AwayFromZero).ToString();
		m_overviewCentreStatData[0].m_coefficientText.text = decimal.Round(Convert.ToDecimal(overallReportStatsCentre.m_combinedStats.m_coefficientOfVariation), 3, MidpointRounding.AwayFromZero).ToString();
	}

	public void GetGazeDataReportLeftRightDistanceComparisonData(ref List<PerformanceRecorder.GazeDataInfo> leftGazeData, ref List<PerformanceRecorder.GazeDataInfo> rightGazeData, out float meanDistanceBetweenLeftAndRight, out float sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesBetweenLeftAndRight)
	{
		// Pairs left and right samples by index and measures the 2D distance between them, so the
		// right list must be at least as long as the left. Distances 1, 2, 3 give mean 2, squared
		// deviations summing to 2, variance 2/3 (divided by N, not N − 1), SD about 0.816 and CV
		// about 0.408.
		meanDistanceBetweenLeftAndRight = 0f;
		sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = leftGazeData.Count;
		distancesBetweenLeftAndRight = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float distance = Vector2.Distance(new Vector2(leftGazeData[i].m_position.x, leftGazeData[i].m_position.y), new Vector2(rightGazeData[i].m_position.x, rightGazeData[i].m_position.y));
			distancesBetweenLeftAndRight.Add(distance);
			meanDistanceBetweenLeftAndRight += distance;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanDistanceBetweenLeftAndRight /= totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceBetweenLeftAndRight = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float distance = Vector2.Distance(new Vector2(leftGazeData[j].m_position.x, leftGazeData[j].m_position.y), new Vector2(rightGazeData[j].m_position.x, rightGazeData[j].m_position.y));
			sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight += Mathf.Pow(Mathf.Abs(distance - meanDistanceBetweenLeftAndRight), 2f);
		}
		float variance = 0f;
		if (totalNumberOfDataPoints > 0)
		{
			variance = sumSquaredDifferencesFromTheMeanDistanceBetweenLeftAndRight / totalNumberOfDataPoints;
		}
		else
		{
			variance = 0f;
		}
		standardDeviation = Mathf.Sqrt(variance);
		// CV stays 0 when the mean is about zero, which avoids dividing by zero. Empty input
		// returns all zeros and an empty list.
		if (!Mathf.Approximately(meanDistanceBetweenLeftAndRight, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceBetweenLeftAndRight;
		}
	}

	public void GetGazeDataReportCentreDistanceData(ref List<PerformanceRecorder.GazeDataInfo> combinedGazeData, out float meanDistanceFromCentre, out float sumSquaredDifferencesFromTheMeanDistanceFromCentre, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesFromCentre)
	{
		// Same statistics as the left/right comparison, over each combined sample's distance from
		// the origin.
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
			meanDistanceFromCentre /= totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceFromCentre = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float magnitude = new Vector2(combinedGazeData[j].m_position.x, combinedGazeData[j].m_position.y).magnitude;
			sumSquaredDifferencesFromTheMeanDistanceFromCentre += Mathf.Pow(Mathf.Abs(magnitude - meanDistanceFromCentre), 2f);
		}
		float variance = 0f;
		if (combinedGazeData.Count > 0)
		{
			variance = sumSquaredDifferencesFromTheMeanDistanceFromCentre / totalNumberOfDataPoints;
		}
		else
		{
			variance = 0f;
		}
		standardDeviation = Mathf.Sqrt(variance);
		if (!Mathf.Approximately(meanDistanceFromCentre, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceFromCentre;
		}
	}

	public void GetGazeDataReportSmoothPursuitDistanceData(ref List<PerformanceRecorder.GazeDataInfo> combinedGazeData, ref List<PerformanceRecorder.GazeDataInfo> leftGazeData, ref List<PerformanceRecorder.GazeDataInfo> rightGazeData, ref List<PerformanceRecorder.GazeDataInfo> targetData, out float meanDistanceFromStimuli, out float sumSquaredDifferencesFromTheMeanDistanceFromStimuli, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> distancesFromStimuli)
	{
		// Same statistics over the distance from each gaze sample to a stimulus position. The
		// stimulus is the first target entry whose time is strictly after the sample; a sample
		// after the last target entry is measured from the origin. Only the combined gaze list is
		// read.
		meanDistanceFromStimuli = 0f;
		sumSquaredDifferencesFromTheMeanDistanceFromStimuli = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = combinedGazeData.Count;
		distancesFromStimuli = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			Vector2 stimulus = Vector2.zero;
			foreach (PerformanceRecorder.GazeDataInfo targetDatum in targetData)
			{
				if (targetDatum.m_time > combinedGazeData[i].m_time)
				{
					stimulus = targetDatum.m_position.GetVector2();
					break;
				}
			}
			float distance = Mathf.Abs(Vector2.Distance(stimulus, combinedGazeData[i].m_position.GetVector2()));
			distancesFromStimuli.Add(distance);
			meanDistanceFromStimuli += distance;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanDistanceFromStimuli /= totalNumberOfDataPoints;
		}
		else
		{
			meanDistanceFromStimuli = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			Vector2 stimulus = Vector2.zero;
			foreach (PerformanceRecorder.GazeDataInfo targetDatum in targetData)
			{
				if (targetDatum.m_time > combinedGazeData[j].m_time)
				{
					stimulus = targetDatum.m_position.GetVector2();
					break;
				}
			}
			float distance = Mathf.Abs(Vector2.Distance(stimulus, combinedGazeData[j].m_position.GetVector2()));
			sumSquaredDifferencesFromTheMeanDistanceFromStimuli += Mathf.Pow(Mathf.Abs(distance - meanDistanceFromStimuli), 2f);
		}
		float variance = 0f;
		if (combinedGazeData.Count > 0)
		{
			variance = sumSquaredDifferencesFromTheMeanDistanceFromStimuli / totalNumberOfDataPoints;
		}
		else
		{
			variance = 0f;
		}
		standardDeviation = Mathf.Sqrt(variance);
		if (!Mathf.Approximately(meanDistanceFromStimuli, 0f))
		{
			coefficientOfVariation = standardDeviation / meanDistanceFromStimuli;
		}
	}

	public void GetIndividualPupilSizeReportData(ref List<PerformanceRecorder.PupilSizeInfo> pupilSizeData, out float meanSize, out float sumSquaredDifferencesFromTheMeanSize, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> pupilSizes)
	{
		// Same statistics over single pupil sizes in millimetres.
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
			meanSize /= totalNumberOfDataPoints;
		}
		else
		{
			meanSize = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			sumSquaredDifferencesFromTheMeanSize += Mathf.Pow(Mathf.Abs(pupilSizeData[j].m_size_mm - meanSize), 2f);
		}
		float variance = 0f;
		if (pupilSizeData.Count > 0)
		{
			variance = sumSquaredDifferencesFromTheMeanSize / totalNumberOfDataPoints;
		}
		else
		{
			variance = 0f;
		}
		standardDeviation = Mathf.Sqrt(variance);
		if (!Mathf.Approximately(meanSize, 0f))
		{
			coefficientOfVariation = standardDeviation / meanSize;
		}
	}

	public void GetLeftAndRightPupilSizeDifferenceReportData(ref List<PerformanceRecorder.PupilSizeInfo> leftPupilSizeData, ref List<PerformanceRecorder.PupilSizeInfo> rightPupilSizeData, out float meanSizeDifference, out float sumSquaredDifferencesFromTheMeanSizeDifference, out float standardDeviation, out float coefficientOfVariation, out int totalNumberOfDataPoints, out List<float> pupilSizeDifferences)
	{
		// Same statistics over the absolute left-minus-right size difference, paired by index; the
		// right list must be at least as long as the left.
		meanSizeDifference = 0f;
		sumSquaredDifferencesFromTheMeanSizeDifference = 0f;
		standardDeviation = 0f;
		coefficientOfVariation = 0f;
		totalNumberOfDataPoints = leftPupilSizeData.Count;
		pupilSizeDifferences = new List<float>();
		for (int i = 0; i < totalNumberOfDataPoints; i++)
		{
			float difference = Mathf.Abs(leftPupilSizeData[i].m_size_mm - rightPupilSizeData[i].m_size_mm);
			pupilSizeDifferences.Add(difference);
			meanSizeDifference += difference;
		}
		if (totalNumberOfDataPoints > 0)
		{
			meanSizeDifference /= totalNumberOfDataPoints;
		}
		else
		{
			meanSizeDifference = 0f;
		}
		for (int j = 0; j < totalNumberOfDataPoints; j++)
		{
			float difference = Mathf.Abs(leftPupilSizeData[j].m_size_mm - rightPupilSizeData[j].m_size_mm);
			sumSquaredDifferencesFromTheMeanSizeDifference += Mathf.Pow(Mathf.Abs(difference - meanSizeDifference), 2f);
		}
		float variance = 0f;
		if (totalNumberOfDataPoints > 0)
		{
			variance = sumSquaredDifferencesFromTheMeanSizeDifference / totalNumberOfDataPoints;
		}
		else
		{
			variance = 0f;
		}
		standardDeviation = Mathf.Sqrt(variance);
		if (!Mathf.Approximately(meanSizeDifference, 0f))
		{
			coefficientOfVariation = standardDeviation / meanSizeDifference;
		}
	}

	private void ToggleGraphElements(bool toggle)
	{
		m_graphRoot.gameObject.SetActive(toggle);
	}

	private void EnableGraph(bool enable)
	{
		// Only the first axis's state is checked. When it already matches, nothing changes, so
		// traces hidden by the toggle methods stay hidden across redraws.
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

	private void PlotGraphPoints(ref Line2D.Line2DRenderer lineRenderer, ref PerformanceRecorder.GraphData graphData, PerformanceRecorder.TrackingType trackingType, PlottingGraphContext plottingGraphContext, float totalTime)
	{
		List<PerformanceRecorder.GazeDataInfo> data = null;
		switch (plottingGraphContext)
		{
		case PlottingGraphContext.Target_Stimuli:
			data = graphData.m_targetPointData;
			break;
		case PlottingGraphContext.Gaze_Combined:
			data = graphData.m_trackerPointData;
			break;
		case PlottingGraphContext.Gaze_Left:
			data = graphData.m_trackerPointLeftData;
			break;
		case PlottingGraphContext.Gaze_Right:
			data = graphData.m_trackerPointRightData;
			break;
		}
		// Builds a step plot. The line starts at the left edge at y 0, and each sample adds a
		// point at its x with the previous y, then one at its own y, so each value holds until the
		// next sample. Samples at t = 1 with y 100 and t = 2 with y −50 give (x1, 0), (x1, 100),
		// (x2, 100), (x2, −50).
		lineRenderer.points.Clear();
		Line2D.Line2DPoint startPoint = new Line2D.Line2DPoint();
		startPoint.pos = new Vector3(-m_currentMaxWidth * 0.5f, 0f, 0f);
		startPoint.width = 0.5f;
		startPoint.color = Color.white;
		lineRenderer.points.Add(startPoint);
		m_previousYCoordinate = 0f;
		for (int i = 0; i < data.Count; i++)
		{
			Vector2 graphCoordinates = Vector2.zero;
			switch (trackingType)
			{
			case PerformanceRecorder.TrackingType.XAxis:
			case PerformanceRecorder.TrackingType.SmoothPursuit_Tracking:
				graphCoordinates = GetGraphCoordinates(data[i].m_position.x, data[i].m_time);
				break;
			case PerformanceRecorder.TrackingType.YAxis:
				graphCoordinates = GetGraphCoordinates(data[i].m_position.y, data[i].m_time);
				break;
			case PerformanceRecorder.TrackingType.Distance:
			{
				// Distance tracking plots the gaze's distance from the origin, capped at 1 so it
				// stays on the graph.
				float distance = Mathf.Clamp(Vector2.Distance(Vector2.zero, data[i].m_position.GetVector2()), 0f, 1f);
				graphCoordinates = GetGraphCoordinates(distance, data[i].m_time);
				break;
			}
			}
			Line2D.Line2DPoint stepPoint = new Line2D.Line2DPoint();
			stepPoint.pos = new Vector3(graphCoordinates.x, m_previousYCoordinate, 0f);
			stepPoint.width = 0.5f;
			stepPoint.color = Color.white;
			lineRenderer.points.Add(stepPoint);
			Line2D.Line2DPoint samplePoint = new Line2D.Line2DPoint();
			samplePoint.pos = new Vector3(graphCoordinates.x, graphCoordinates.y, 0f);
			samplePoint.width = 0.5f;
			samplePoint.color = Color.white;
			lineRenderer.points.Add(samplePoint);
			m_previousYCoordinate = graphCoordinates.y;
		}
		// The last value is held to the right edge, and Apply is called once after all points are
		// added.
		Line2D.Line2DPoint endPoint = new Line2D.Line2DPoint();
		endPoint.pos = new Vector3(m_currentMaxWidth * 0.5f, m_previousYCoordinate, 0f);
		endPoint.width = 0.5f;
		endPoint.color = Color.white;
		lineRenderer.points.Add(endPoint);
		lineRenderer.Apply();
	}

	private Vector2 GetTargetPointNearTime(ref PerformanceRecorder.GraphData graphData, float time)
	{
		// Returns the position of the last target whose time is at or before the given time, or
		// the first target if all are later; the list must not be empty.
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
		// Restarts the permission request from retry number 0; it is passed to the server error
		// popup as its retry action.
		GetAssessmentPermissionsDataFailed(0, values, success);
	}

	public void GetAssessmentPermissionsDataFailed(int _retryNumber, GameSystem.GetAssessmentPermissionsDataValues values, Action success)
	{
		// While the retry number is at most maxRetryNumber, the request starts again with that
		// number. Above it, the loading popup is removed and the server error popup offers a
		// manual retry.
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
