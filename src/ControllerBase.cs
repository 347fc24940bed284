/*
 * Holds the latest gaze, per-eye, pupil-size and user-position-guide values that subclasses write
 * each frame, and maps them to world positions for a cursor object. Stored points use a -1 to 1
 * range per axis. Getters return them either as stored or mapped through screen size and the main
 * camera. The component disables itself on Awake; once it is enabled, Update moves GameSystem's
 * TrackerObject to the overall point, after subclasses have filled the fields.
 */
using UnityEngine;

public class ControllerBase : MonoBehaviour
{
	public enum GazePointType{ OVERALL, LEFT, RIGHT }
	public enum UserPositionGuidePointType{ LEFT, RIGHT }
	public enum PupilSizeType{ LEFT, RIGHT }

	/// <summary>
	/// Overall point, -1 to 1 per axis; the fields numbered 1 and 2 hold the points returned for
	/// LEFT and RIGHT.
	/// </summary>
	protected Vector3 m_currentPosition = Vector3.zero;
	protected Vector3 m_currentPosition1 = Vector3.zero;
	protected Vector3 m_currentPosition2 = Vector3.zero;
	protected float m_pupilSize1;
	protected float m_pupilSize2;
	protected Vector3 m_currentLeftEyeUserPositionGuide = Vector3.zero;
	protected Vector3 m_currentRightEyeUserPositionGuide = Vector3.zero;
	/// <summary>
	/// When false, subclasses stop refreshing the fields, but base Update still places the cursor
	/// at the last stored point.
	/// </summary>
	protected bool m_updateTracker = true;

	protected ControllerBase ()
	{
	}

	public Vector3 GetTrackerPosition ()
	{
		return m_currentPosition;
	}

	public void SetTrackerUpdate ( bool update )
	{
		m_updateTracker = update;
	}

	public bool ShouldUpdate ()
	{
		return m_updateTracker;
	}

	public Vector3 GetTrackPositionByEyeIndex ( int eyeIndex )
	{
		Vector3 ret = Vector3.zero;
		if (eyeIndex == 1)
		{
			ret = m_currentPosition1;
			// Maps -1..1 to 0..1 before scaling by screen size: x of -1 gives 0, 0 gives 0.5 and 1
			// gives 1. z is cleared after ScreenToWorldPoint so the result lies on the z 0 plane.
			ret.x = ( ret.x + 1 ) / 2;
			ret.y = ( ret.y + 1 ) / 2;

			ret = Camera.main.ScreenToWorldPoint ( new Vector3 ( ret.x * Screen.width, ret.y * Screen.height, 0 ) );
			ret.z = 0;
			return ret;
		}
		else if (eyeIndex == 2)
		{
			ret = m_currentPosition2;
			ret.x = ( ret.x + 1 ) / 2;
			ret.y = ( ret.y + 1 ) / 2;

			ret = Camera.main.ScreenToWorldPoint ( new Vector3 ( ret.x * Screen.width, ret.y * Screen.height, 0 ) );
			ret.z = 0;
			return ret;
		}
		else
		{
			// Indices other than 1 or 2 give zero.
			Debug.Log ( "GetTrackerPositionByEyeIndex: EyeIndex is invalid: " + eyeIndex );
			return Vector3.zero;
		}
	}

	public Vector3 GetTrackerPosition3D ()
	{
		Vector3 pos = m_currentPosition;

		pos.x = ( pos.x + 1 ) / 2;
		pos.y = ( pos.y + 1 ) / 2;

		// A stored (0,0) becomes half the screen width and height, the screen centre.
		pos = Camera.main.ScreenToWorldPoint ( new Vector3 ( pos.x * Screen.width, pos.y * Screen.height, 0 ) );
		pos.z = 0;

		return pos;
	}

	// required for the anchored points.
	public Vector2 GetNormalisedGazePointDisplayPosition ( GazePointType gazePointType )
	{
		// Overall gaze point.
		if ( gazePointType == GazePointType.OVERALL ) {
			// Returned without screen mapping; the conversion to Vector2 drops z.
			return m_currentPosition;
		} else if ( gazePointType == GazePointType.LEFT ) {
			return m_currentPosition1;
		} else if ( gazePointType == GazePointType.RIGHT ) {
			return m_currentPosition2;
		}

		// Reached only by values outside the declared members, such as a cast integer.
		Debug.LogError ( "Invalid index for gaze point position" );

		return Vector2.zero;
	}

	public float GetPupilSize ( PupilSizeType pupilSizeType )
	{
		if ( pupilSizeType == PupilSizeType.LEFT ) {
			return m_pupilSize1;
		} else if ( pupilSizeType == PupilSizeType.RIGHT ) {
			return m_pupilSize2;
		}
			
		Debug.LogError ( "Invalid index for pupil size" );

		return 0.0f;
	}

	// required for the user position anchored points.
	public Vector2 GetNormalisedUserGuideDisplayPosition ( UserPositionGuidePointType userPositionGuidePointType )
	{
		// User position guide points.
		if ( userPositionGuidePointType == UserPositionGuidePointType.LEFT ) {
			return m_currentLeftEyeUserPositionGuide;
		} else if ( userPositionGuidePointType == UserPositionGuidePointType.RIGHT ) {
			return m_currentRightEyeUserPositionGuide;
		}

		Debug.LogError ( "Invalid index for user guide position" );

		return Vector2.zero;
	}

	void Awake ()
	{
		// Starts disabled, so no Update runs and the cursor does not move until other code enables
		// the component.
		this.enabled = false;
	}

	public virtual void Update ()
	{
		UpdateCursor ();
	}

	private void UpdateCursor ()
	{
		if ( Singleton<GameSystem>.Instance.TrackerObject != null ) {
			Singleton<GameSystem>.Instance.TrackerObject.transform.position = GetTrackerPosition3D ();
		}
	}
}
