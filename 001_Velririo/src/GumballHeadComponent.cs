/*
 * Turns the object to face the main camera every frame, and flips it by the RotationHelper euler
 * offset while its root is moving toward lower x.
 */
using UnityEngine;

public class GumballHeadComponent : MonoBehaviour {

	public float Threshold = 0.1f;
	public Transform RootPosition;
	public Vector3 RotationHelper;

	private bool	m_facingRight;
	private float	m_lastX;
	private Transform m_camera;

	/// <summary>
	/// Caches Camera.main lazily and returns null when there is none.
	/// </summary>
	public Transform GameCamera
	{
		get 
		{
			if(m_camera == null)
			{
				if(Camera.main != null)
				{
					m_camera = Camera.main.transform;
					return (m_camera);
				}
				else 
				{
					return(null);
				}
			}
			return(m_camera);
		}
		set { m_camera = value; }
	}

	void Awake()
	{
		if(Camera.main != null)
		{
			m_camera = Camera.main.transform;
		}
	}

	void Start () 
	{
		this.enabled = false;
		this.enabled = true;
	}
	
	void Update () 
	{
		if(this.GameCamera != null)
		{
			transform.LookAt(GameCamera.transform.position);
			
			// The change is measured against last frame's x with a dead zone. Example: last x 5.0,
			// now 4.85, Threshold 0.1: 5.0 > 4.95, so it faces left.
			if(m_lastX > RootPosition.position.x + Threshold)
			{
				if(m_facingRight)
				{
					m_facingRight = false;
				}
			}
			else if( m_lastX < RootPosition.position.x - Threshold)
			{
				if(!m_facingRight)
				{
					m_facingRight = true;
				}
			}
			
			if(!m_facingRight)
			{
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles + RotationHelper);
			}
			
			m_lastX = RootPosition.position.x;
		}
	}
}
