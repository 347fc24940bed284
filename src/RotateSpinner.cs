using UnityEngine;

public class RotateSpinner : MonoBehaviour
{
    private float rotSpeed = 400.0f;
    private float rotAngle;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Decreasing z spins at 400 degrees per second; x and y keep their current values.
        rotAngle -= rotSpeed * Time.deltaTime;

        Vector3 newRot = transform.localEulerAngles;

        newRot.z = rotAngle;

        transform.localEulerAngles = newRot;
    }
}
