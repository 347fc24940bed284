/*
 * Refreshes the base class fields each frame from the ZingTobiiEyeTracker singleton, but only
 * while tracker updates are on and that instance exists and reports IsSetupAndNotReconnecting.
 * Otherwise the previous values stay and only the cursor moves. Each point is converted to the
 * base range with y flipped, and pupil sizes are copied as read. The validity and distance queries
 * read the tracker instance, not the stored fields.
 */
using UnityEngine;

public class TobiiController : ControllerBase
{
	void Start ()
	{

	}

	public override void Update ()
	{
		if ( !ShouldUpdate () ) {
			base.Update ();
			return;
		}

		// InstanceCreated is checked first, so Instance is only read once it reports true.
		if ( Singleton<ZingTobiiEyeTracker>.InstanceCreated () && Singleton<ZingTobiiEyeTracker>.Instance.IsSetupAndNotReconnecting () ) {
			m_currentPosition1 =
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastLeftGazePoint ();
			// Doubling and then subtracting 1 gives 2v-1, then y is negated: (0.25, 0.25) becomes
			// (-0.5, -0.5) and then (-0.5, 0.5). z is set to 0.
			m_currentPosition1 *= 2;
			m_currentPosition1 = new Vector3 ( m_currentPosition1.x - 1, m_currentPosition1.y - 1, 0 );
			m_currentPosition1.y = -m_currentPosition1.y;

			m_currentPosition2 =
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastRightGazePoint ();
			m_currentPosition2 *= 2;
			m_currentPosition2 = new Vector3 ( m_currentPosition2.x - 1, m_currentPosition2.y - 1, 0 );
			m_currentPosition2.y = -m_currentPosition2.y;

			m_currentPosition = 
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastOverallGazePoint ();
			m_currentPosition *= 2;
			m_currentPosition = new Vector3 ( m_currentPosition.x - 1, m_currentPosition.y - 1, 0 );
			m_currentPosition.y = -m_currentPosition.y;

			// Guide points get the same conversion, which drops their z, so distance is read from
			// the tracker separately.
			m_currentLeftEyeUserPositionGuide =
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideLeftEyePoint ();
			m_currentLeftEyeUserPositionGuide *= 2;
			m_currentLeftEyeUserPositionGuide = new Vector3 ( m_currentLeftEyeUserPositionGuide.x - 1, m_currentLeftEyeUserPositionGuide.y - 1, 0 );
			m_currentLeftEyeUserPositionGuide.y = -m_currentLeftEyeUserPositionGuide.y;

			m_currentRightEyeUserPositionGuide =
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideRightEyePoint ();
			m_currentRightEyeUserPositionGuide *= 2;
			m_currentRightEyeUserPositionGuide = new Vector3 ( m_currentRightEyeUserPositionGuide.x - 1, m_currentRightEyeUserPositionGuide.y - 1, 0 );
			m_currentRightEyeUserPositionGuide.y = -m_currentRightEyeUserPositionGuide.y;

			m_pupilSize1 = Singleton<ZingTobiiEyeTracker>.Instance.GetLastLeftPupilSize ();
			m_pupilSize2 = Singleton<ZingTobiiEyeTracker>.Instance.GetLastRightPupilSize ();
		}

		// Runs on every path, so the cursor follows m_currentPosition even when no new data
		// arrived.
		base.Update ();
	}

	public bool IsUserPositionGuidePointValid ( UserPositionGuidePointType userPositionGuidePointType )
	{
		// Any value other than LEFT is treated as RIGHT.
		if ( userPositionGuidePointType == UserPositionGuidePointType.LEFT ) {
			return Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideLeftEyePointValid ();
		} else {
			return Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideRightEyePointValid ();
		}
	}

	public bool IsBothUserPositionGuidePointsValid ()
	{
		return 
				IsUserPositionGuidePointValid ( UserPositionGuidePointType.LEFT ) && IsUserPositionGuidePointValid ( UserPositionGuidePointType.RIGHT );
	}

	public bool IsBothUserPositionGuidePointsInvalid ()
	{
		// False when either eye is valid, so this and the both-valid check are false together when
		// exactly one eye is valid.
		return 
				!IsUserPositionGuidePointValid ( UserPositionGuidePointType.LEFT ) && !IsUserPositionGuidePointValid ( UserPositionGuidePointType.RIGHT );
	}

	public float GetAverageNormalisedTrackBoxDistanceForEyes ()
	{
		// Uses the tracker's own z of whichever guide points are valid: left 0.4 and right 0.6
		// give 0.5, left 0.4 alone gives 0.4, and none gives 0.
		if ( Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideLeftEyePointValid () &&
			 Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideRightEyePointValid () ) {
			return 
					( Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideLeftEyePoint ().z +
				Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideRightEyePoint ().z ) / 2;
		} else if ( Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideLeftEyePointValid () ) {
			return 
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideLeftEyePoint ().z;
		} else if ( Singleton<ZingTobiiEyeTracker>.Instance.IsLastUserPositionGuideRightEyePointValid () ) {
			return 
					Singleton<ZingTobiiEyeTracker>.Instance.GetLastUserPositionGuideRightEyePoint ().z;
		} else {
			return 0.0f;
		}
	}
}
