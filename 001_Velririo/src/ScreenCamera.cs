/*
 * Keeps the attached camera orthographic, with a projection in screen pixels that is rebuilt
 * before rendering whenever the screen size changes.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class ScreenCamera : MonoBehaviour
{
	private float m_width;
	private float m_height;
	
	public ScreenCamera ()
	{
	}
	
	void Awake ()
	{
		camera.isOrthoGraphic = true;
	}
	void OnEnable ()
	{
		UpdateProjection();
	}
	
	void OnPreRender()
	{
		if(Mathf.Abs(m_width - Screen.width) > 0f)
		{
			UpdateProjection();
		}
		else if(Mathf.Abs(m_height - Screen.height) > 0f)
		{
			UpdateProjection();
		}
	}
	
	void OnDestroy()
	{
		camera.ResetProjectionMatrix();
	}
	void UpdateProjection()
	{
		m_width = Screen.width;
		m_height = Screen.height;
		
		// Bottom is the height and top is 0, so y grows downward: on an 800x600 screen, point
		// (0,0) is the top-left corner.
		camera.projectionMatrix = Matrix4x4.Ortho(0, m_width, m_height, 0, camera.nearClipPlane, camera.farClipPlane);
	}
	
}
