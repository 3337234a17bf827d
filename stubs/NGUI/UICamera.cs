// Stand-in for NGUI's UICamera: marks the camera that sees the UI, and tells which touch is being
// handled. It does no raycasting and sends no events of its own: the host (or a test) says which touch
// is current with SetCurrentTouch, and sends the events (OnClick, OnPress, ...) itself.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>A mouse button or finger: where it is on the screen, in pixels.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	private static readonly Dictionary<int, MouseOrTouch> s_touches = new Dictionary<int, MouseOrTouch>();
	private static int s_currentTouchID = -1;
	private static bool s_hasCurrentTouch;

	/// <summary>The camera of the UI: the first enabled one in the scene with an enabled UICamera,
	/// else Camera.main.</summary>
	public static Camera mainCamera
	{
		get { return FindCamera(); }
	}

	/// <summary>The camera that handles the current event: the UI camera, as there is one here.</summary>
	public static Camera currentCamera
	{
		get { return FindCamera(); }
	}

	/// <summary>The touch being handled, or null when the host has set none.</summary>
	public static MouseOrTouch currentTouch
	{
		get { return s_hasCurrentTouch ? GetTouch(s_currentTouchID) : null; }
	}

	/// <summary>The id of the touch being handled (a finger id), or -1 when there is none.</summary>
	public static int currentTouchID
	{
		get { return s_hasCurrentTouch ? s_currentTouchID : -1; }
	}

	/// <summary>The touch with this id, made on first use. While the engine's Input has a touch with
	/// this finger id (EngineHost.SetTouches), its position is that touch's; otherwise it is the last
	/// one known (as set by SetCurrentTouch).</summary>
	public static MouseOrTouch GetTouch(int p_id)
	{
		MouseOrTouch touch;
		if (!s_touches.TryGetValue(p_id, out touch))
		{
			touch = new MouseOrTouch();
			s_touches[p_id] = touch;
		}
		foreach (Touch inputTouch in Input.touches)
		{
			if (inputTouch.fingerId == p_id)
			{
				touch.pos = inputTouch.position;
			}
		}
		return touch;
	}

	/// <summary>For the host or a test: the touch p_id, at p_position (screen pixels), is the one
	/// being handled from now on, until another is set or ClearTouches.</summary>
	public static void SetCurrentTouch(int p_id, Vector2 p_position)
	{
		GetTouch(p_id).pos = p_position;
		s_currentTouchID = p_id;
		s_hasCurrentTouch = true;
	}

	/// <summary>For the host or a test: no touch is being handled and none is known.</summary>
	public static void ClearTouches()
	{
		s_touches.Clear();
		s_currentTouchID = -1;
		s_hasCurrentTouch = false;
	}

	private static Camera FindCamera()
	{
		foreach (Component component in Engine.LiveComponents(typeof(UICamera)))
		{
			UICamera uiCamera = (UICamera)component;
			Camera camera = uiCamera.GetComponent<Camera>();
			if (uiCamera.enabled && camera != null && camera.enabled)
			{
				return camera;
			}
		}
		return Camera.main;
	}
}
