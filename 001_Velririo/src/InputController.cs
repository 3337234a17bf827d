/*
 * Lazily found or created singleton that sends keyboard and touch-joystick input to
 * GameController. Update polls the arrow keys and two configurable button keys each frame. Static
 * handlers forward the on-screen joystick's moves and presses, and the finger helpers map a
 * touched UI collider to a touch id and back. Enable and Disable switch the component and the
 * joystick object together.
 */
using UnityEngine;
using System;

public class InputController : MonoBehaviour
{
	private static InputController m_instance;
	/// <summary>
	/// Searches the scene first and creates a bare component on a new root object only if none
	/// exists.
	/// </summary>
	public static InputController Instance
	{
		get 
		{
			if(m_instance == null)
			{
				m_instance = FindObjectOfType<InputController>();
				
				if(m_instance == null)
				{
					GameObject go = new GameObject { name = "_InputController", transform = { parent = null } };
					m_instance = go.AddComponent<InputController>();
				}
			}
			
			return m_instance;
		}
	}

    private KeyCode Button0KeyCode = KeyCode.Z;
    private KeyCode Button1KeyCode = KeyCode.X;
	
	private TeamPlayer m_selectedPlayer;

	public static TeamPlayer SelectedPlayer
	{
		get { return Instance.m_selectedPlayer; }
		set	{ Instance.m_selectedPlayer = value; }
	}

	public VirtualJoystick MobileJoystick;

	/// <summary>
	/// Key names are parsed ignoring case, so "space" gives KeyCode.Space. Any failure, such as a
	/// missing or unknown name, resets both keys to Z and X, even if the first one parsed.
	/// </summary>
	void Start()
	{
		try
		{
			String b1 = Singleton<GameConfiguration>.Instance.Button1;
			String b2 = Singleton<GameConfiguration>.Instance.Button2;
			
			Button0KeyCode = (KeyCode)Enum.Parse(typeof(KeyCode), b1, true);
			Button1KeyCode = (KeyCode)Enum.Parse(typeof(KeyCode), b2, true);
			
			Debug.LogWarning("INPUT CONTROLLLER: BUTTON_0 = "+Button0KeyCode.ToString());
			Debug.LogWarning("INPUT CONTROLLLER: BUTTON_1 = "+Button1KeyCode.ToString());
		}
		catch(Exception)
		{
			Button0KeyCode = KeyCode.Z;
			Button1KeyCode = KeyCode.X;
		}
	}

	/// <summary>
	/// Reads the field directly, so it does nothing when no instance exists. Enable goes through
	/// Instance and can create one.
	/// </summary>
	public static void Disable()
	{
		if (m_instance != null)
		{
			m_instance.enabled = false;
			m_instance.MobileJoystick.gameObject.SetActive(false);
		}
	}

	public static void Enable()
	{
		Instance.enabled = true;
		Instance.MobileJoystick.gameObject.SetActive(true);
	}

	public static void Enable(bool p_enable)
	{
		if(p_enable) Enable();
		else Disable();
	}

	#region Keyboard
	private bool m_keyboardMoving;

	/// <summary>
	/// The arrow keys move the selected player while held (a zero move once released), and the two
	/// button keys press and release buttons 0 and 1, as the on-screen joystick does.
	/// </summary>
	void Update()
	{
		bool left = Input.GetKey(KeyCode.LeftArrow);
		bool right = Input.GetKey(KeyCode.RightArrow);
		bool up = Input.GetKey(KeyCode.UpArrow);
		bool down = Input.GetKey(KeyCode.DownArrow);
		bool moving = left || right || up || down;
		if (moving || m_keyboardMoving)
		{
			GameController.Instance.HandleMove(left, right, up, down);
		}
		m_keyboardMoving = moving;

		// Pressed and released flags for this frame are passed together, so a key pressed and
		// released in the same frame reports both.
		if (Input.GetKeyDown(Button0KeyCode) || Input.GetKeyUp(Button0KeyCode))
		{
			GameController.Instance.HandleButton0(Input.GetKeyDown(Button0KeyCode), Input.GetKeyUp(Button0KeyCode));
		}
		if (Input.GetKeyDown(Button1KeyCode) || Input.GetKeyUp(Button1KeyCode))
		{
			GameController.Instance.HandleButton1(Input.GetKeyDown(Button1KeyCode), Input.GetKeyUp(Button1KeyCode));
		}
	}
	#endregion

	#region Mobile
	/// <summary>
	/// Raycasts from the UI camera against the "UI" layer only; null means nothing on that layer
	/// was hit.
	/// </summary>
	private RaycastHit? HasClickedOnUI(Vector3 p_position)
	{
		Ray ray = UICamera.currentCamera.ScreenPointToRay(p_position);
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("UI")))
		{
			return hit;
		}
		
		return null;
	}
	
	public static void HandleJoystickMovement(Vector3 p_movement)
	{
		// The joystick's x/y become movement on the ground plane's x/z, with no vertical part.
		Vector3 move = new Vector3(p_movement.x, 0.0f, p_movement.y);
		GameController.Instance.HandleMove(move);
	}
	
	public static void HandleJoystickButton0Press()
	{
		GameController.Instance.HandleButton0(true, false);
	}
	
	public static void HandleJoystickButton0Release()
	{
		GameController.Instance.HandleButton0(false, true);
	}

	public static void HandleJoystickButton1Press()
	{
		GameController.Instance.HandleButton1(true, false);
	}
	
	public static void HandleJoystickButton1Release()
	{
		GameController.Instance.HandleButton1(false, true);
	}
	
	/// <summary>
	/// Returns the first touch whose ray hits the given collider, or -1 when none does.
	/// </summary>
	public static int GetFingerID(Collider p_collider)
	{
		foreach (Touch touch in Input.touches)
		{
			RaycastHit? hit = Instance.HasClickedOnUI(touch.position);
			
			if(hit.HasValue)
			{
				if(hit.Value.collider == p_collider)
					return touch.fingerId;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Returns the zero vector when no current touch has that id.
	/// </summary>
	public static Vector2 GetFingerPosition(int p_fingerID)
	{
		foreach (Touch touch in Input.touches)
		{
			if(touch.fingerId == p_fingerID)
				return touch.position;
		}
		
		return Vector2.zero;
	}
	#endregion
}
