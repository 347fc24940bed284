/*
 * Spins the object about a serialized local axis, easing each frame toward a target angle that
 * advances by m_rotationSpeed degrees per second.
 */
using UnityEngine;
public class Rotator : MonoBehaviour
{
    [SerializeField]
    private float m_rotationSpeed = 10.0f;

    [SerializeField]
    private Vector3 m_axis = new Vector3(0, 1, 0);
    private float m_angle;

    private void Update()
    {
        m_angle += m_rotationSpeed * Time.deltaTime;
        m_angle %= 360.0f;

        Quaternion newRotation = Quaternion.AngleAxis(m_angle, m_axis);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, newRotation, Time.deltaTime);
    }
}
