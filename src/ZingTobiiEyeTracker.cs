/*
 * Opens the first local eye tracker once, subscribes it to three streams (the gaze point, per-eye
 * gaze and pupil data, and the user position guide), and keeps the last valid values from each for
 * the getters. Update pumps the device's callbacks once per frame. A failed connection puts the
 * component into reconnect mode, in which each frame retries until the tracker answers and the
 * last values are kept meanwhile. OnDestroy frees the device and then the API. The calibration
 * calls reach the device through GetDevice, which yields a zero handle once the context is gone.
 */
using UnityEngine;
using Tobii.StreamEngine;

/// <summary>
/// Connects to the first local eye tracker, keeps the last gaze, pupil and user position guide
/// values its streams delivered, reconnects after a lost connection and runs calibrations.
/// </summary>
public class ZingTobiiEyeTracker : MonoBehaviour
{
	/// <summary>
	/// Null until Startup succeeds and null again after OnDestroy; IsSetup, Update and GetDevice
	/// all key on it.
	/// </summary>
	private StreamEngineContext m_streamEngineContext;
	/// <summary>
	/// Set only when ProcessCallbacks reports a failed connection; cleared by a successful
	/// Reconnect or a new Startup.
	/// </summary>
	private bool m_reconnecting = false;

	/// <summary>
	/// These values change only on samples their stream marks valid, so after tracking loss the
	/// getters return the last good value, or zero before any sample has arrived.
	/// </summary>
	private Vector2 m_lastOverallGazePoint = Vector2.zero;
	private Vector2 m_lastLeftGazePoint = Vector2.zero;
	private Vector2 m_lastRightGazePoint = Vector2.zero;
	private float m_lastLeftPupilSize;
	private float m_lastRightPupilSize;
	private Vector3 m_lastUserPositionGuideLeftEyePoint = Vector3.zero;
	private Vector3 m_lastUserPositionGuideRightEyePoint = Vector3.zero;
	/// <summary>
	/// Unlike the positions, these flags follow every sample, so a stored position can be stale
	/// while its flag reads false.
	/// </summary>
	private bool m_lastUserPositionGuideLeftEyePointValid;
	private bool m_lastUserPositionGuideRightEyePointValid;

	public void Startup ()
	{
		// A second call does nothing once a context exists, so the device is never opened twice.
		if ( m_streamEngineContext != null ) {
			return;
		}

		if ( StreamApi.CreateApi ( out nint api ) != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
			Debug.LogError ( "Eye tracker API could not be created" );
			return;
		}

		// The || chain stops at the first failure, so urls is not read when listing failed, and
		// urls[0] is not read when the list is empty; on any failure the API handle is destroyed
		// so it does not leak.
		if ( StreamApi.GetLocalDeviceUrls ( api, out string[] urls ) != tobii_error_t.TOBII_ERROR_NO_ERROR || urls.Length == 0 ||
			 StreamApi.CreateDevice ( api, urls[0], out nint device ) != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
			Debug.LogError ( "No eye tracker connected" );
			StreamApi.DestroyApi ( api );
			return;
		}

		// The subscriptions are made before the context is stored, so IsSetup turns true only for
		// a device whose three streams are already wired.
		StreamApi.SubscribeGazePoint ( device, OnGazePoint );
		StreamApi.SubscribeGazeData ( device, OnGazeData );
		StreamApi.SubscribeUserPositionGuide ( device, OnUserPositionGuide );
		m_streamEngineContext = new StreamEngineContext ( api, device, urls[0] );
		m_reconnecting = false;
	}

	void Update ()
	{
		if ( m_streamEngineContext == null ) {
			return;
		}

		// While reconnecting the last values are kept and a reconnect is tried every frame.
		if ( m_reconnecting ) {
			if ( StreamApi.Reconnect ( m_streamEngineContext.Device ) != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
				return;
			}
			Debug.Log ( "Eye tracker reconnected" );
			m_reconnecting = false;
		}

		// Only a failed connection switches to reconnect mode; any other error is just logged, and
		// the next frame pumps again.
		tobii_error_t result = StreamApi.ProcessCallbacks ( m_streamEngineContext.Device );
		if ( result == tobii_error_t.TOBII_ERROR_CONNECTION_FAILED ) {
			Debug.LogError ( "Eye tracker connection lost, reconnecting" );
			m_reconnecting = true;
		} else if ( result != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
			Debug.LogError ( "Eye tracker callbacks failed: " + result );
		}
	}

	void OnDestroy ()
	{
		if ( m_streamEngineContext == null ) {
			return;
		}

		// The device goes before the API it was created from; clearing the context makes Update
		// and a second OnDestroy return early and makes GetDevice give 0.
		StreamApi.DestroyDevice ( m_streamEngineContext.Device );
		StreamApi.DestroyApi ( m_streamEngineContext.Api );
		m_streamEngineContext = null;
	}

	private void OnGazePoint ( GazePoint gazePoint )
	{
		if ( gazePoint.Valid ) {
			m_lastOverallGazePoint = new Vector2 ( gazePoint.X, gazePoint.Y );
		}
	}

	private void OnGazeData ( EyeData left, EyeData right )
	{
		if ( left.Valid ) {
			m_lastLeftGazePoint = new Vector2 ( left.GazeX, left.GazeY );
			m_lastLeftPupilSize = left.PupilDiameterMm;
		}
		if ( right.Valid ) {
			m_lastRightGazePoint = new Vector2 ( right.GazeX, right.GazeY );
			m_lastRightPupilSize = right.PupilDiameterMm;
		}
	}

	private void OnUserPositionGuide ( EyePosition left, EyePosition right )
	{
		// The flags are copied before the positions are checked, so an invalid sample still clears
		// its flag.
		m_lastUserPositionGuideLeftEyePointValid = left.Valid;
		m_lastUserPositionGuideRightEyePointValid = right.Valid;
		if ( left.Valid ) {
			m_lastUserPositionGuideLeftEyePoint = new Vector3 ( left.X, left.Y, left.Z );
		}
		if ( right.Valid ) {
			m_lastUserPositionGuideRightEyePoint = new Vector3 ( right.X, right.Y, right.Z );
		}
	}

	public bool IsSetup ()
	{
		return m_streamEngineContext != null;
	}

	public bool IsReconnecting ()
	{
		return m_reconnecting;
	}

	public bool IsSetupAndNotReconnecting ()
	{
		return IsSetup () && !IsReconnecting ();
	}

	public Vector2 GetLastOverallGazePoint ()
	{
		return m_lastOverallGazePoint;
	}

	public Vector2 GetLastLeftGazePoint ()
	{
		return m_lastLeftGazePoint;
	}

	public Vector2 GetLastRightGazePoint ()
	{
		return m_lastRightGazePoint;
	}

	public float GetLastLeftPupilSize ()
	{
		return m_lastLeftPupilSize;
	}

	public float GetLastRightPupilSize ()
	{
		return m_lastRightPupilSize;
	}

	public Vector3 GetLastUserPositionGuideLeftEyePoint ()
	{
		return m_lastUserPositionGuideLeftEyePoint;
	}

	public Vector3 GetLastUserPositionGuideRightEyePoint ()
	{
		return m_lastUserPositionGuideRightEyePoint;
	}

	public bool IsLastUserPositionGuideLeftEyePointValid ()
	{
		return m_lastUserPositionGuideLeftEyePointValid;
	}

	public bool IsLastUserPositionGuideRightEyePointValid ()
	{
		return m_lastUserPositionGuideRightEyePointValid;
	}

	public bool StartCalibration ( tobii_enabled_eye_t enabledEye )
	{
		tobii_error_t result = StreamApi.CalibrationStart ( GetDevice (), enabledEye );
		if ( result != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
			Debug.LogError ( "Calibration could not start: " + result );
		}
		// True only when the engine reports no error; the caller gets no error code, only the log.
		return result == tobii_error_t.TOBII_ERROR_NO_ERROR;
	}

	// The calibration calls below run on worker threads, so the context is read once; with no
	// device the engine answers with an error.
	public tobii_error_t CollectCalibrationData ( float x, float y )
	{
		return StreamApi.CalibrationCollectData ( GetDevice (), x, y );
	}

	public tobii_error_t ComputeAndApplyCalibrationData ()
	{
		return StreamApi.CalibrationComputeAndApply ( GetDevice () );
	}

	public void StopCalibration ()
	{
		StreamApi.CalibrationStop ( GetDevice () );
	}

	private nint GetDevice ()
	{
		StreamEngineContext context = m_streamEngineContext;
		return context != null ? context.Device : 0;
	}
}
