// Stand-in for the engine's Input: the keys, mouse and touches that the host program (or a test) sets
// before each frame; GetKeyDown and GetKeyUp see the changes since the last frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary>
	/// Unity's Touch exposes these values as read-only properties and carries more data. Here they
	/// are plain fields that a test can set.
	/// </summary>
	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_heldLastFrame = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_requested = new HashSet<KeyCode>();
		internal static Vector3 s_mousePosition;
		internal static Touch[] s_touches = new Touch[0];

		internal static void SetKey(KeyCode p_key, bool p_held)
		{
			if (p_held)
			{
				s_requested.Add(p_key);
			}
			else
			{
				s_requested.Remove(p_key);
			}
		}

		internal static void BeginFrame()
		{
			s_heldLastFrame.Clear();
			s_heldLastFrame.UnionWith(s_held);
			s_held.Clear();
			s_held.UnionWith(s_requested);
		}

		internal static void Reset()
		{
			s_held.Clear();
			s_heldLastFrame.Clear();
			s_requested.Clear();
			s_mousePosition = Vector3.zero;
			s_touches = new Touch[0];
		}

		public static bool GetKey(KeyCode p_key) { return s_held.Contains(p_key); }
		public static bool GetKeyDown(KeyCode p_key) { return s_held.Contains(p_key) && !s_heldLastFrame.Contains(p_key); }
		public static bool GetKeyUp(KeyCode p_key) { return !s_held.Contains(p_key) && s_heldLastFrame.Contains(p_key); }
		public static bool GetMouseButton(int p_button) { return GetKey(KeyCode.Mouse0 + p_button); }
		public static bool GetMouseButtonDown(int p_button) { return GetKeyDown(KeyCode.Mouse0 + p_button); }
		public static bool GetMouseButtonUp(int p_button) { return GetKeyUp(KeyCode.Mouse0 + p_button); }

		public static bool anyKey
		{
			get { return s_held.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode key in s_held)
				{
					if (!s_heldLastFrame.Contains(key))
					{
						return true;
					}
				}
				return false;
			}
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		/// <summary>
		/// Every read returns the same stored array, so changing it changes what later reads see.
		/// Unity returns a new array on each read.
		/// </summary>
		public static Touch[] touches
		{
			get { return s_touches; }
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}
	}
}
