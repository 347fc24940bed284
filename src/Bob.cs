/*
 * Bobs the object along local Y in a sine wave around the local position captured on enable, and
 * restores that position on disable.
 */
using UnityEngine;

public class Bob : MonoBehaviour
{
    [SerializeField]
    Vector3 m_axis;

    [SerializeField]
    private float m_bobSpeed = 3.0f;

    [SerializeField]
    private float m_bobScale = 0.2f;

    private float m_bobAngle;

    private Vector3 m_originalPosition;

    private void OnEnable()
    {
        m_originalPosition = transform.localPosition;
    }

    private void OnDisable()
    {
        transform.localPosition = m_originalPosition;
    }

    void Update ()
    {
        UpdateMovement();
    }

    private void UpdateMovement()
    {
        m_bobAngle += Time.deltaTime * m_bobSpeed;
        // Wrapping at 2π keeps the angle small over long runs without changing the sine.
        m_bobAngle %= Mathf.PI * 2;

        float yPosition = (Mathf.Sin(m_bobAngle) * m_bobScale);
        transform.localPosition = new Vector3(m_originalPosition.x, m_originalPosition.y + yPosition, m_originalPosition.z);
    }
}
