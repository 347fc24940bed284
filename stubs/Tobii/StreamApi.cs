// Stands in for the eye tracker's stream engine: the calls the program's tracker class makes, served by SimulatedDevice.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Tobii.StreamEngine
{
	public enum tobii_error_t
	{
		TOBII_ERROR_NO_ERROR,
		TOBII_ERROR_INVALID_PARAMETER,
		TOBII_ERROR_CONNECTION_FAILED,
		TOBII_ERROR_OPERATION_FAILED,
		TOBII_ERROR_CALIBRATION_NOT_STARTED
	}

	public enum tobii_enabled_eye_t { TOBII_ENABLED_EYE_BOTH }

	// Gaze point on the display, 0..1 from the top left.
	public struct GazePoint { public bool Valid; public float X, Y; }

	public struct EyeData { public bool Valid; public float GazeX, GazeY, PupilDiameterMm; }

	// Eye position in the track box, 0..1 on each axis.
	public struct EyePosition { public bool Valid; public float X, Y, Z; }

	public static class StreamApi
	{
		private const string DeviceUrl = "sim://eyetracker";

		private class Device
		{
			public bool Connected = true, Calibrating;
			public int CalibrationPoints;
			public long Frames, CollectedFrame;
			public Action<GazePoint> GazePoint;
			public Action<EyeData, EyeData> GazeData;
			public Action<EyePosition, EyePosition> UserPositionGuide;
		}

		private static readonly object s_lock = new object ();
		private static readonly HashSet<nint> s_apis = new HashSet<nint> ();
		private static readonly Dictionary<nint, Device> s_devices = new Dictionary<nint, Device> ();
		private static nint s_nextHandle = 1;

		public static tobii_error_t CreateApi ( out nint api )
		{
			lock ( s_lock ) {
				api = s_nextHandle++;
				s_apis.Add ( api );
				return tobii_error_t.TOBII_ERROR_NO_ERROR;
			}
		}

		public static tobii_error_t DestroyApi ( nint api )
		{
			lock ( s_lock ) {
				return s_apis.Remove ( api ) ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
			}
		}

		public static tobii_error_t GetLocalDeviceUrls ( nint api, out string[] urls )
		{
			lock ( s_lock ) {
				urls = SimulatedDevice.Read ().PluggedIn ? new[] { DeviceUrl } : new string[0];
				return s_apis.Contains ( api ) ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
			}
		}

		public static tobii_error_t CreateDevice ( nint api, string url, out nint device )
		{
			lock ( s_lock ) {
				device = 0;
				if ( !s_apis.Contains ( api ) || url != DeviceUrl ) {
					return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
				}
				if ( !SimulatedDevice.Read ().PluggedIn ) {
					return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
				}
				device = s_nextHandle++;
				s_devices[device] = new Device ();
				return tobii_error_t.TOBII_ERROR_NO_ERROR;
			}
		}

		public static tobii_error_t DestroyDevice ( nint device )
		{
			lock ( s_lock ) {
				return s_devices.Remove ( device ) ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
			}
		}

		public static tobii_error_t SubscribeGazePoint ( nint device, Action<GazePoint> callback )
		{
			return WithDevice ( device, false, d => d.GazePoint = callback );
		}

		public static tobii_error_t SubscribeGazeData ( nint device, Action<EyeData, EyeData> callback )
		{
			return WithDevice ( device, false, d => d.GazeData = callback );
		}

		public static tobii_error_t SubscribeUserPositionGuide ( nint device, Action<EyePosition, EyePosition> callback )
		{
			return WithDevice ( device, false, d => d.UserPositionGuide = callback );
		}

		// Delivers the device's current state to the subscribed callbacks, on the calling thread. Each
		// call is a frame of data; while calibrating, the frame waits (briefly) to be collected from.
		public static tobii_error_t ProcessCallbacks ( nint device )
		{
			Device found = null;
			tobii_error_t result = WithDevice ( device, true, d => {
				found = d;
				d.Frames++;
				Monitor.PulseAll ( s_lock );
				while ( d.Calibrating && d.CollectedFrame != d.Frames && Monitor.Wait ( s_lock, 50 ) ) { }
			} );
			if ( result != tobii_error_t.TOBII_ERROR_NO_ERROR ) {
				return result;
			}
			SimulatedDevice.State s = SimulatedDevice.Read ();
			found.GazePoint?.Invoke ( new GazePoint { Valid = s.UserPresent, X = s.GazeX, Y = s.GazeY } );
			found.GazeData?.Invoke ( new EyeData { Valid = s.UserPresent, GazeX = s.GazeX, GazeY = s.GazeY, PupilDiameterMm = s.LeftPupilMm },
				new EyeData { Valid = s.UserPresent, GazeX = s.GazeX, GazeY = s.GazeY, PupilDiameterMm = s.RightPupilMm } );
			EyePosition eye = new EyePosition { Valid = s.UserPresent, X = s.HeadX, Y = s.HeadY, Z = s.HeadZ };
			// Both eyes get one shared position here, whereas the stream engine's user position
			// guide reports the left and right eye positions separately.
			found.UserPositionGuide?.Invoke ( eye, eye );
			return tobii_error_t.TOBII_ERROR_NO_ERROR;
		}

		// A lost connection stays lost until a reconnect finds the device plugged in again.
		public static tobii_error_t Reconnect ( nint device )
		{
			lock ( s_lock ) {
				if ( !s_devices.TryGetValue ( device, out Device d ) ) {
					return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
				}
				d.Connected = SimulatedDevice.Read ().PluggedIn;
				return d.Connected ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
			}
		}

		public static tobii_error_t CalibrationStart ( nint device, tobii_enabled_eye_t enabledEye )
		{
			return WithDevice ( device, true, d => { d.Calibrating = true; d.CalibrationPoints = 0; d.CollectedFrame = d.Frames; } );
		}

		// Collects at a point (0..1 from the top left) only while a user is seen, from a frame of data
		// (a processing of callbacks) not yet collected; none within a second fails.
		public static tobii_error_t CalibrationCollectData ( nint device, float x, float y )
		{
			tobii_error_t result = tobii_error_t.TOBII_ERROR_NO_ERROR;
			tobii_error_t found = WithDevice ( device, true, d => {
				if ( !d.Calibrating ) {
					result = tobii_error_t.TOBII_ERROR_CALIBRATION_NOT_STARTED;
				} else if ( !SimulatedDevice.Read ().UserPresent ) {
					result = tobii_error_t.TOBII_ERROR_OPERATION_FAILED;
				} else {
					while ( d.Frames == d.CollectedFrame && Monitor.Wait ( s_lock, 1000 ) ) { }
					if ( d.Frames == d.CollectedFrame ) {
						result = tobii_error_t.TOBII_ERROR_OPERATION_FAILED;
					} else {
						d.CollectedFrame = d.Frames;
						d.CalibrationPoints++;
						Monitor.PulseAll ( s_lock );
					}
				}
			} );
			return found != tobii_error_t.TOBII_ERROR_NO_ERROR ? found : result;
		}

		public static tobii_error_t CalibrationComputeAndApply ( nint device )
		{
			tobii_error_t result = tobii_error_t.TOBII_ERROR_NO_ERROR;
			tobii_error_t found = WithDevice ( device, true, d => {
				if ( !d.Calibrating ) {
					result = tobii_error_t.TOBII_ERROR_CALIBRATION_NOT_STARTED;
				} else if ( d.CalibrationPoints == 0 ) {
					result = tobii_error_t.TOBII_ERROR_OPERATION_FAILED;
				}
			} );
			return found != tobii_error_t.TOBII_ERROR_NO_ERROR ? found : result;
		}

		public static tobii_error_t CalibrationStop ( nint device )
		{
			tobii_error_t result = tobii_error_t.TOBII_ERROR_NO_ERROR;
			tobii_error_t found = WithDevice ( device, false, d => {
				result = d.Calibrating ? tobii_error_t.TOBII_ERROR_NO_ERROR : tobii_error_t.TOBII_ERROR_CALIBRATION_NOT_STARTED;
				d.Calibrating = false;
			} );
			return found != tobii_error_t.TOBII_ERROR_NO_ERROR ? found : result;
		}

		// Runs action on a known device under the lock; when needsConnection, an unplugged device
		// loses its connection and the call fails.
		private static tobii_error_t WithDevice ( nint device, bool needsConnection, Action<Device> action )
		{
			lock ( s_lock ) {
				if ( !s_devices.TryGetValue ( device, out Device d ) ) {
					return tobii_error_t.TOBII_ERROR_INVALID_PARAMETER;
				}
				if ( needsConnection ) {
					d.Connected &= SimulatedDevice.Read ().PluggedIn;
					if ( !d.Connected ) {
						return tobii_error_t.TOBII_ERROR_CONNECTION_FAILED;
					}
				}
				action ( d );
				return tobii_error_t.TOBII_ERROR_NO_ERROR;
			}
		}
	}
}
