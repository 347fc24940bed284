// Stands in for the eye tracker's stream engine: the one simulated tracker, its state set by the player's commands.
namespace Tobii.StreamEngine
{
	public static class SimulatedDevice
	{
		internal struct State
		{
			public bool PluggedIn, UserPresent;
			public float GazeX, GazeY, LeftPupilMm, RightPupilMm, HeadX, HeadY, HeadZ;
		}

		private static readonly object s_lock = new object ();
		private static State s_state = new State { PluggedIn = true, UserPresent = true, GazeX = 0.5f, GazeY = 0.5f,
			LeftPupilMm = 3.5f, RightPupilMm = 3.5f, HeadX = 0.5f, HeadY = 0.5f, HeadZ = 0.5f };

		// A user is seen looking at (x, y), 0..1 from the top left; pupils keep their diameters.
		public static void SetGaze ( float x, float y )
		{
			lock ( s_lock ) {
				s_state.UserPresent = true;
				s_state.GazeX = x;
				s_state.GazeY = y;
			}
		}

		public static void SetGaze ( float x, float y, float leftPupilMm, float rightPupilMm )
		{
			lock ( s_lock ) {
				SetGaze ( x, y );
				s_state.LeftPupilMm = leftPupilMm;
				s_state.RightPupilMm = rightPupilMm;
			}
		}

		// No user is seen: no gaze, pupils or eye positions.
		public static void SetGazeOff ()
		{
			lock ( s_lock ) {
				s_state.UserPresent = false;
			}
		}

		// Both eyes' position in the track box, 0..1 (z: 0 nearest the tracker).
		public static void SetHead ( float x, float y, float z )
		{
			lock ( s_lock ) {
				s_state.HeadX = x;
				s_state.HeadY = y;
				s_state.HeadZ = z;
			}
		}

		public static void SetPluggedIn ( bool pluggedIn )
		{
			lock ( s_lock ) {
				s_state.PluggedIn = pluggedIn;
			}
		}

		internal static State Read ()
		{
			lock ( s_lock ) {
				return s_state;
			}
		}
	}
}
