/*
 * Spins its object about Axis at Speed degrees per second by keeping a running angle and applying
 * it to the rotation captured at Start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public Vector3 Axis = Vector3.up;
	public float   Speed = 360.0f;
	public bool    AxisIsGlobal;
	public bool    IgnoreTimeScale;

	private float m_angle = 0.0f;
	private Quaternion m_rotation;

	void Start()
	{
		Axis = Axis.normalized;
		if (AxisIsGlobal)
			m_rotation = transform.rotation;
		else
			m_rotation = transform.localRotation;
	}
	public void Update()
	{
        if (IgnoreTimeScale && Time.timeScale != 0)
        {
            // Dividing by timeScale restores real-time speed: at timeScale 0.5 deltaTime halves
            // and this doubles it back.
            m_angle += Speed * Time.deltaTime * 1 / Time.timeScale;
        }
        else
        {
            m_angle += Speed * Time.deltaTime;
        }
        
        // Left-multiplying turns about the world axis; right-multiplying turns about the object's
        // own axis.
        if (AxisIsGlobal)
			transform.rotation = Quaternion.AngleAxis(m_angle, Axis) * m_rotation;
		else
			transform.localRotation = m_rotation * Quaternion.AngleAxis(m_angle, Axis);
	}
}
