/*
 * Turns touches on a UI area into joystick movement and button input for InputController. A press
 * moves the stick to the touch and remembers the finger ID. Each Update then follows that finger,
 * keeps the stick inside its parent collider bounds and sends the scaled displacement. Release,
 * enable and disable all snap the stick back and send zero movement. It also swaps the attack and
 * defense labels when the player team gains or loses the ball.
 */
using UnityEngine;

public class VirtualJoystick : MonoBehaviour 
{
	// Visual components
	public GameObject Base;
	public GameObject Stick;
	public GameObject StickMax;
	public GameObject StickParent;
	public GameObject StickArea;

	public UILabel[] AttackLabels;
	public UILabel[] DefenseLabels;

	// Gameplay references
	private Ball m_ball;
	private Team m_playerTeam;
	private bool m_previousLabelCondition;

	/////////////////
	// Joystick
	/////////////////
	private Vector3 m_startingPosition;
	private float m_startingMagnitude;

	private int m_fingerID;
	private bool m_holdingJoystick;
	
	private Camera _camera;
	/// <summary>
	/// Falls back to UICamera.mainCamera whenever the camera captured in Awake is null.
	/// </summary>
	private Camera m_camera {
		get { 
			if( _camera == null ){
				return UICamera.mainCamera;
			}
			return _camera;
		}
		set { _camera = value; }
	}

	private Vector3 m_displacement;

	private bool m_joystickActive = false;

	void Awake(){
		m_startingPosition = Stick.transform.localPosition;
		// World distance from the stick's rest spot to the StickMax marker; SendInput divides by
		// it to scale the displacement.
		m_startingMagnitude = ( StickMax.transform.position - Stick.transform.position ).magnitude;
		
		m_fingerID = -1;
		m_holdingJoystick = false;
		m_camera = UICamera.currentCamera;

		ShowAttackLabels( false );
		ShowDefenseLabels( true );
	}
	
	void Start(){
		m_ball = Ball.Instance;
		m_playerTeam = GameController.Instance.PlayerTeam;

		Debug.Log(m_playerTeam);

		if( m_ball == null ){
			Debug.LogWarning("Warning@VirtualJoystick: No ball found at the scene.");
		}
	}

	///////////////////////
	// Visual Handlers
	///////////////////////
	void Update(){
		UpdateButtonLabels();
		if( !m_holdingJoystick ){
			return;
		}
		UpdateStickPosition();
		SendInput();
	}

	void OnDisable()
	{
		OnJoystickRelease();
	}

	void OnEnable()
	{
		OnJoystickRelease();
	}

	void UpdateButtonLabels(){
		// The team counts as having the ball when it attacks, or at kickoff when the ball's owner
		// is on the player team.
		bool playerHasBall = ( m_playerTeam.CurrentState == Team.States.ATTACKING )
			|| ( 
				m_playerTeam.CurrentState == Team.States.KICKOFF 
				 && m_ball.GetOwner().CurrentTeam == GameController.Instance.PlayerTeam 
			   );
		// Labels are toggled only when the condition changes, not every frame.
		if( playerHasBall != m_previousLabelCondition ){
			m_previousLabelCondition = playerHasBall;

			ShowAttackLabels( playerHasBall );
			ShowDefenseLabels( !playerHasBall );
		}
	}

	void ShowAttackLabels( bool p_show )
	{
		for (int i = 0; i < AttackLabels.Length; i++) {
			AttackLabels[i].enabled = p_show;
		}
	}

	void ShowDefenseLabels( bool p_show )
	{
		for (int i = 0; i < DefenseLabels.Length; i++) {
			DefenseLabels[i].enabled = p_show;
		}
	}

	private void OnJoystickAreaPress(){
		// Further presses are ignored while one is being tracked, so a second touch cannot take
		// over the stick.
		if( m_joystickActive ){
			return;
		}

		m_joystickActive = true;

		MoveJoystickToTouchPosition();
		OnJoystickPress();
	}

	private void OnJoystickAreaRelease(){
		m_joystickActive = false;
		OnJoystickRelease();
	}

	private void MoveJoystickToTouchPosition()
	{
		Vector2 t_screenCoord = UICamera.currentTouch.pos;
		Vector3 newScreenPos = new Vector3( t_screenCoord.x, t_screenCoord.y, Stick.transform.position.z );
		Vector3 newWorldPosition = m_camera.ScreenToWorldPoint( newScreenPos );
		
		StickParent.transform.position = newWorldPosition;
	}
	
	private void OnJoystickPress(){
		m_fingerID = UICamera.currentTouchID;
		
		m_holdingJoystick = true;
		UpdateStickPosition();
		SendInput();
	}
	

	private void OnJoystickRelease(){
		m_fingerID = -1;
		m_holdingJoystick = false;
		Stick.transform.localPosition = m_startingPosition;
		InputController.HandleJoystickMovement( Vector3.zero );

		m_joystickActive = false;
	}
	
	private void UpdateStickPosition(){
		Vector2 t_screenCoord = UICamera.GetTouch( m_fingerID ).pos;
		
		Vector3 newScreenPos = new Vector3( t_screenCoord.x, t_screenCoord.y, Stick.transform.position.z );
		Vector3 newWorldPosition = m_camera.ScreenToWorldPoint( newScreenPos );
		
		Stick.transform.position = ConstrainToCollider( newWorldPosition );
	}

	private void SendInput(){
		Vector3 displacement = Stick.transform.localPosition - m_startingPosition;
		// dynamicMag is never below 1. A nonzero displacement shorter than m_startingMagnitude
		// sends a unit vector, and a longer one scales up; 1.5 times the reference length sends
		// magnitude 1.5.
		float maxMagnitude = Mathf.Max( displacement.magnitude, m_startingMagnitude );
		float dynamicMag = maxMagnitude / m_startingMagnitude;
		
		InputController.HandleJoystickMovement( displacement.normalized * dynamicMag );
	}
	
	/******** 
	 * Event listeners
	 ******/
	void OnButton0Press(){
		// Button input is dropped while Time.timeScale is zero.
		if( Time.timeScale != 0.0f ){
			InputController.HandleJoystickButton0Press();
		}
	}
	
	void OnButton0Release(){
		if( Time.timeScale != 0.0f ){
			InputController.HandleJoystickButton0Release();
		}
	}
	
	void OnButton1Press(){
		if( Time.timeScale != 0.0f ){
			InputController.HandleJoystickButton1Press();
		}
	}
	
	void OnButton1Release(){
		if( Time.timeScale != 0.0f ){
			InputController.HandleJoystickButton1Release();
		}
	}
	
	Vector3 ConstrainToCollider( Vector3 p_position )
	{
		// ClosestPointOnBounds clamps to the axis-aligned bounds of the parent's collider, so the
		// stick stops at that box's edge.
		return Stick.transform.parent.collider.ClosestPointOnBounds( p_position );
	}
}
