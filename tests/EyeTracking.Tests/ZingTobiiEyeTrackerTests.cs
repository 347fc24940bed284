/*
 * Exercises the ZingTobiiEyeTracker singleton against a simulated Tobii device, stepping the
 * engine by hand. A lost device keeps its last gaze and pupil values until it is reconnected, and
 * calibration fails when no gaze is seen. Each test sets the device first and then calls
 * StartTracker, which resets the shared engine and device state.
 */
using System.Threading.Tasks;
using Tobii.StreamEngine;
using UnityEngine;
using Xunit;

public class ZingTobiiEyeTrackerTests
{
	/// <summary>
	/// The tracker is a shared singleton, so the engine host is reset and the device plugged in
	/// before each Startup.
	/// </summary>
	private static ZingTobiiEyeTracker StartTracker ()
	{
		EngineHost.Reset ();
		SimulatedDevice.SetPluggedIn ( true );
		Singleton<ZingTobiiEyeTracker>.Instance.Startup ();
		return Singleton<ZingTobiiEyeTracker>.Instance;
	}

	[Fact]
	public void LostDeviceKeepsLastValuesUntilReconnected ()
	{
		SimulatedDevice.SetGaze ( 0.25f, 0.75f, 3f, 4f );
		ZingTobiiEyeTracker tracker = StartTracker ();
		EngineHost.Step ();
		Assert.True ( tracker.IsSetupAndNotReconnecting () );

		SimulatedDevice.SetPluggedIn ( false );
		SimulatedDevice.SetGaze ( 0.9f, 0.1f, 5f, 6f );
		// Two steps after unplugging, the tracker counts as set up but reconnecting, and it still
		// reads the values from before the loss, not the new 0.1 and 6.
		EngineHost.Step ();
		EngineHost.Step ();
		Assert.True ( tracker.IsSetup () && tracker.IsReconnecting () );
		Assert.Equal ( 0.75f, tracker.GetLastOverallGazePoint ().y );
		Assert.Equal ( 4f, tracker.GetLastRightPupilSize () );

		SimulatedDevice.SetPluggedIn ( true );
		// One step after plugging back in, the new gaze y and pupil size are read.
		EngineHost.Step ();
		Assert.True ( tracker.IsSetupAndNotReconnecting () );
		Assert.Equal ( 0.1f, tracker.GetLastOverallGazePoint ().y );
		Assert.Equal ( 6f, tracker.GetLastRightPupilSize () );
	}

	[Fact]
	public async Task CalibrationIsRefusedWithNoUserPresent ()
	{
		SimulatedDevice.SetGazeOff ();
		ZingTobiiEyeTracker tracker = StartTracker ();
		EngineHost.Step ();
		Assert.False ( tracker.IsLastUserPositionGuideLeftEyePointValid () );

		// Starting calibration succeeds with no gaze, but collecting and then computing and
		// applying the data both fail.
		Assert.True ( tracker.StartCalibration ( tobii_enabled_eye_t.TOBII_ENABLED_EYE_BOTH ) );
		// Collected on a worker thread, as the calibration manager does.
		Assert.Equal ( tobii_error_t.TOBII_ERROR_OPERATION_FAILED, await Task.Run ( () => tracker.CollectCalibrationData ( 0.5f, 0.5f ) ) );
		Assert.Equal ( tobii_error_t.TOBII_ERROR_OPERATION_FAILED, tracker.ComputeAndApplyCalibrationData () );
		tracker.StopCalibration ();
	}
}
