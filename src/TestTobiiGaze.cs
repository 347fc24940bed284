/*
 * Each frame sets the sibling Canvas to a 1920-wide reference resolution with height from the
 * aspect ratio, then moves three markers to the current controller's overall, left and right gaze
 * points.
 */
using UnityEngine;
using UnityEngine.UI;
using Tobii.StreamEngine;

public class TestTobiiGaze : MonoBehaviour
{
    [SerializeField]
    private GameObject m_fullMenuRoot;
    [SerializeField]
    private GameObject m_tobiiTestRoot;
    [SerializeField]
    private Transform[] m_gazePoints;


    private void Update(){
        transform.parent.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920));
        
        ControllerBase rc = Singleton<GameSystem>.Instance.GetCurrentController();
        // Each axis is the normalised gaze value times the canvas size, halved: an x of 0.5 gives
        // 1920 × 0.5 / 2 = 480 units from the canvas centre.
        m_gazePoints[0].localPosition = new Vector3(1920 * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.OVERALL)).x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.OVERALL)).y / 2, 0);
        m_gazePoints[1].localPosition = new Vector3(1920 * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.LEFT)).x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.LEFT)).y / 2, 0);
        m_gazePoints[2].localPosition = new Vector3(1920 * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.RIGHT)).x / 2, GameSystem.GetResolutionHeightForWidthAndAspectRatio(1920) * (rc.GetNormalisedGazePointDisplayPosition(ControllerBase.GazePointType.RIGHT)).y / 2, 0);
    }
}
