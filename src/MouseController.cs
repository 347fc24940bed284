using UnityEngine;

public class MouseController : ControllerBase
{
	/// <summary>
	/// When paused, the stored position is left as it was and only the cursor is refreshed.
	/// </summary>
	public override void Update ()
	{
		if ( !ShouldUpdate () ) {
			base.Update ();
			return;
		}

		//Gets the x,y coordinates of the mouse position on-screen
		m_currentPosition = new Vector3 ( Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0 );
		// Mouse 0..1 becomes -1..1: x of 0.25 turns into -0.5.
		m_currentPosition *= 2;
		m_currentPosition = new Vector3 ( m_currentPosition.x - 1, m_currentPosition.y - 1, 0 );

		base.Update ();
	}
}
