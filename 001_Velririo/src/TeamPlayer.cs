/*
 * Abstract base for every field player. It holds movement, tackle, pass and facing state, drives a
 * PlayMaker FSM through SendFSMEvent, and moves the rigidbody on each physics step. Input or AI
 * calls HandleMove and HandleButton0/1, which send FSM events and set _moveVector. FixedUpdate
 * turns tackles and pass receiving into moves, applies _moveVector clamped to the field area, and
 * eases rotation toward _lookDirection. Players touched are collected in _collidedPlayers on enter
 * and dropped on exit, and OnCollisionStay picks one of them to tackle. Pass targeting and the
 * event tables are static and shared by all players.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public abstract class TeamPlayer : MonoBehaviour
{
	public enum IDs
	{
		LeftCaptain,
		LeftMinion1,
		LeftMinion2,
		LeftMinion3,
		LeftGoalKeeper,
		RightCaptain,
		RightMinion1,
		RightMinion2,
		RightMinion3,
		RightGoalKeeper
	} // Just so people dont need to remember the ID number
	public IDs ID;
	/// <summary>
	/// Set by the tackling player to its own ID when this player is hit.
	/// </summary>
	public IDs PlayerTackling;

	public Transform BallPivot; // the place holding the ball when player has it
	public Transform HeightPivot;

	/// <summary>
	/// Source of speeds, ranges, durations and pass values used throughout.
	/// </summary>
	public TeamPlayerData PlayerData;

 	public abstract int CurrentStateValue { get; set; }
	protected PlayMakerFSM _fsm; // reference to FSM

	// Moving
	protected bool _allowMovement;
	/// <summary>
	/// Gates both the application of this vector in FixedUpdate and the MovePress/MoveRelease
	/// events.
	/// </summary>
	protected Vector3 _moveVector; // changed by the input: FSM and AI

	/// <summary>
	/// Area handed to FieldController.GetBoundDisplacement to limit every move.
	/// </summary>
	protected FieldColliderChoice _fieldCollider;

	// Tackle
	protected bool _isTackling;
	/// <summary>
	/// Cleared once a tackle has hit someone, so each tackle hits at most once.
	/// </summary>
	protected bool _isTackleActive; // if tackle hit someone (or if not tackling, if didnt hit anyone and lost "momentum")
	protected bool _charging;
	/// <summary>
	/// Fed to HandleMove on every step while tackling.
	/// </summary>
	protected Vector3 _tackleDirection;

	// Passing
	private Vector3 m_passPosition;

	// Rotation
	protected Quaternion _lookDirection;
	private bool m_faceBall;
	public float FaceBallTime = .15f;
	/// <summary>
	/// Counts down between LookAtBall calls; every move resets it to FaceBallTime.
	/// </summary>
	private float m_faceBallTimer;

	/// <summary>
	/// True from ReceiveTackle until the delayed RecoverFromTackle call.
	/// </summary>
	private bool m_isTackled;

	// Receive ball/deflect
	private bool m_canReceiveBall;

	// Pass Target
	private bool m_isPassTarget;

	//Character Name
	private GameMapper.CharacterName m_charName;

	// Collider Control
	protected List<TeamPlayer> _collidedPlayers;

	private static Dictionary<TeamPlayerEvent, string> m_eventToString;
	private TeamPlayerEvent m_lastSentMovementEvent;
	private Team m_currentTeam;

	public GameMapper.CharacterName Character
	{
		get { return m_charName; }
		set { m_charName = value; }
	}

	/// <summary>
	/// Maps each ID to the player whose Awake last registered it, or to null before that.
	/// </summary>
	private static Dictionary<IDs, TeamPlayer> m_idToPlayer;
	/// <summary>
	/// Runs once before the type is first used; pre-filling every ID with null means a lookup by
	/// any ID finds an entry.
	/// </summary>
	static TeamPlayer()
	{
		// Fill dictionary to turn TeamPlayerEvent into String
		m_eventToString = new Dictionary<TeamPlayerEvent, string>();
		m_idToPlayer = new Dictionary<IDs, TeamPlayer>();

		foreach (TeamPlayerEvent e in System.Enum.GetValues(typeof(TeamPlayerEvent)))
		{
			m_eventToString[e] = e.ToString();
		}

		foreach (IDs e in System.Enum.GetValues(typeof(IDs)))
		{
			m_idToPlayer[e] = null;
		}
	}

	public Team CurrentTeam
	{
		get
		{
			// Read lazily from the parent's Team component, so a player must be parented under its
			// team; a missing Team stays null and is looked up again on the next call.
			if (m_currentTeam == null)
			{
				m_currentTeam = transform.parent.GetComponent<Team>();
			}

			return m_currentTeam;
		}
	}

	public bool CanReceiveBall
	{
		get { return m_canReceiveBall; }
		set { m_canReceiveBall = value; }
	}

	public bool HasBall
	{
		get { return Ball.Instance.GetOwner() == this; }
	}

	public bool IsChargingKick
	{
		get { return _charging; }
	}

	public bool IsGoalKeeper
	{
		get { return ID == IDs.LeftGoalKeeper || ID == IDs.RightGoalKeeper; }
	}

	public bool IsCaptain
	{
		get { return ID == IDs.LeftCaptain || ID == IDs.RightCaptain; }
	}
	
	public bool IsBallOwner
	{
		get { return Ball.Instance.GetOwner() == this; }
	}

	public bool IsPassTarget
	{
		get
		{
			return m_isPassTarget;
		}
		set
		{
			m_isPassTarget = value;
			// Setting false clears the shared CurrentPassTarget even when another player is the
			// current one.
			CurrentPassTarget = (value == true) ? this : null;
		}
	}

	// Static for optimization
	public static TeamPlayer CurrentPassTarget { get; private set; } // Quem e o alvo da passada atual

	/// <summary>
	/// The old target's flag is cleared first; p_target must not be null.
	/// </summary>
	public static void SetPassTarget(TeamPlayer p_target)
	{
		ResetPassTarget();
		p_target.IsPassTarget = true;
	}

	public static void ResetPassTarget()
	{
		if (CurrentPassTarget != null)
		{
			CurrentPassTarget.IsPassTarget = false;
		}
	}
	
	public virtual void StartKick() { }
	public virtual void ReleaseKick() { }

	public virtual void Kick() // kick the ball
	{
	}
	public void SetCharging(bool p_charging)
	{
		_charging = p_charging;
	}

	/// <summary>
	/// Only the ball owner can start a pass. The nearest teammate in line of sight becomes the pass
	/// target and is told the passer's position, and the passer turns toward it.
	/// </summary>
	public void StartPass()
	{
		if (Ball.Instance.GetOwner() != this)
		{
			return;
		}
		TeamPlayer nearestMember = CurrentTeam.GetNearestMemberInLineOfSight(this);
		nearestMember.ReceivePass(transform.position);
		_lookDirection = Quaternion.LookRotation(nearestMember.transform.position - transform.position);

	}

	// Chuta a bola
	public void Pass()
	{
		// Pass strength comes from the target's PlayerData, while the height comes from the
		// passer's.
		if (Ball.Instance.GetOwner() != this || CurrentPassTarget == null)
		{
			return;
		}
		// The direction points from the ball to the target.
		Vector3 direction = CurrentPassTarget.transform.position - Ball.Instance.transform.position;
		Ball.Instance.Pass(direction.normalized * CurrentPassTarget.PlayerData.PassStrength,
						   Ball.Instance.transform.position,
						   CurrentPassTarget.transform.position,
						   PlayerData.PassHeight,
						   TimeManager.CurrentTime);
		GameController.Instance.UpdateTeamStates(CurrentTeam);

		// Troca o jogador selecionado (caso esse jogador seja do player)
		if (CurrentTeam == GameController.Instance.PlayerTeam)
		{
			// Control follows the ball to the receiver only for the human player's team.
			GameController.Instance.ChangeSelectedPlayer(CurrentPassTarget);
		}
	}

	public void ReceivePass(Vector3 p_passPosition)
	{
		SetPassTarget(this);

		// The receiver runs toward the passer's ground position (y = 0) once the ball is within
		// PassDetectionRange.
		m_passPosition = new Vector3(p_passPosition.x, 0, p_passPosition.z);
		_lookDirection = Quaternion.LookRotation(m_passPosition - transform.position);
	}

	/// <summary>
	/// With a free ball or a teammate holding it, the tackle aims at the nearest opponent if it is
	/// within TackleTargettingRange, otherwise straight ahead; an opponent holding the ball is
	/// always the target. Example: range 3 and the nearest opponent 5 away gives transform.forward.
	/// </summary>
	public virtual void StartTackle()
	{
		TeamPlayer target = null;
		TeamPlayer ballOwner = Ball.Instance.GetOwner();
		if (ballOwner == null || ballOwner.CurrentTeam == CurrentTeam)
		{
			target = CurrentTeam.GetOpposingTeam().GetNearestMember(this);
			if (Vector3.Distance(target.transform.position, transform.position) <= PlayerData.TackleTargettingRange)
			{
				_tackleDirection = target.transform.position - transform.position;
			}
			else
			{
				_tackleDirection = transform.forward;
			}
		}
		else
		{
			target = ballOwner;
			_tackleDirection = target.transform.position - transform.position;
		}

		_isTackling = true;
		_isTackleActive = true;
	}

	public void EndTackle()
	{
		_isTackling = false;
		_isTackleActive = false;
	}

	/// <summary>
	/// This player received a tackle. Called by another player
	/// </summary>
	public virtual void ReceiveTackle()
	{
		// A tackled ball owner cannot receive the ball again until something sets CanReceiveBall
		// back.
		if (IsBallOwner)
		{
			CanReceiveBall = false;
		}
		SendFSMEvent(TeamPlayerEvent.ReceiveTackle);

		m_isTackled = true;
		// Invoke finds the method by name, so this string must match RecoverFromTackle. Example:
		// TackleDuration 0.6 clears the flag after 0.5 s.
		Invoke ("RecoverFromTackle", PlayerData.TackleDuration - 0.1f);
	}

	public void RecoverFromTackle()
	{
		m_isTackled = false;
	}
	
	public bool WasTackled()
	{
		return m_isTackled;
	}

	public void SetMoveVector(Vector3 p_vector, bool p_useY = false)
	{
		_moveVector = p_vector;
		
		// By default the height is dropped so movement stays on the ground plane.
		if (!p_useY)
		{
			_moveVector.y = 0;
		}
	}
	
	public void ResetMoveVector()
	{
		_moveVector = Vector3.zero;
	}
	
	protected void MoveTeamPlayer(Vector3 p_movement)
	{
		CapsuleCollider collider = this.collider as CapsuleCollider;

		// The ball owner is bounded with twice the radius. Example: 0.5 becomes 1.0.
		float radius = IsBallOwner ? collider.radius * 2 : collider.radius; // This is a dirty solution for ball owners
		Vector3 displacement = FieldController.GetBoundDisplacement(p_movement, transform.position, radius, _fieldCollider);
		rigidbody.MovePosition(transform.position + displacement);

		// Any move stops facing the ball, so TurnTowardsBall must be called again afterwards.
		m_faceBall = false;
		m_faceBallTimer = FaceBallTime;
	}

	public void TurnTowardsBall()
	{
		m_faceBall = true;
	}

	private void LookAtBall()
	{
		Vector3 target = CopaToonUtilities.GetOwnerOrBallPosition();
		Vector3 direction = target - transform.position;

		// When the target is at the player's own position, the previous look direction is kept,
		// because LookRotation needs a non-zero vector.
		if (direction != Vector3.zero)
		{
			_lookDirection = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
		}
	}

	protected virtual void Awake()
	{
		// A later player with the same ID replaces this entry.
		m_idToPlayer[ID] = this;
		_collidedPlayers = new List<TeamPlayer>();
		_fsm = GetComponent<PlayMakerFSM>();
		// AllowMovement is virtual, so a subclass override runs here before that subclass's own
		// Awake body continues.
		AllowMovement();
		CanReceiveBall = false;
		_lookDirection = Quaternion.identity;

		m_faceBallTimer = FaceBallTime;
	}

	// Dictionary that turns a event (friendly to code/programmer) into a FsmEvent that
	// PlayMaker uses. This has to be static cause _fsm is a property of every player.
	// The player must start its states in "Idle"
	private static Dictionary<TeamPlayerEvent, FsmEvent> m_eventToFsm;
	protected virtual void Start()
	{
		// Built only from the FSM of the first player to run Start, matching events to
		// TeamPlayerEvent values by name; later players reuse it, and any value without a matching
		// event has no key.
		if (m_eventToFsm == null)
		{
			m_eventToFsm = new Dictionary<TeamPlayerEvent, FsmEvent>();
			foreach (TeamPlayerEvent e in System.Enum.GetValues(typeof(TeamPlayerEvent)))
			{
				foreach (FsmEvent ev in _fsm.FsmEvents)
				{
					if (e.ToString().Equals(ev.Name))
					{
						m_eventToFsm[e] = ev;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A tackle or a pending pass replaces the input move vector. The move applies TackleSpeed or
	/// Speed per second, and rotation eases toward _lookDirection by deltaTime ×
	/// CharacterRotationSpeed. Example: 0.02 × 10 moves 20% of the remaining angle per step.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		// Action that overwrites the custom movement (int values)
		if (_isTackling)
		{
			HandleMove(_tackleDirection);
		}
		else if (IsPassTarget)
		{
			// The pass target waits in place until the ball comes within PassDetectionRange.
			if (Vector3.Distance (transform.position, Ball.Instance.transform.position) <= PlayerData.PassDetectionRange) {
				HandleMove(m_passPosition - transform.position);
			} else {
				HandleMove(Vector3.zero);
			}
		}

		// Move
		if (_allowMovement && _moveVector != Vector3.zero)
		{
			float speed = _isTackling ? PlayerData.TackleSpeed : PlayerData.Speed;
			MoveTeamPlayer(_moveVector.normalized * speed * Time.deltaTime);
			
			_lookDirection = Quaternion.LookRotation(_moveVector);
		}

		if (m_faceBall)
		{
			// While facing the ball and not moving, LookAtBall runs once each FaceBallTime.
			// Example: 0.15 s of countdown, then a look, then the timer refills.
			if (m_faceBallTimer <= 0f)
			{
				LookAtBall();
				m_faceBallTimer = FaceBallTime;
			}
			else
			{
				m_faceBallTimer -= Time.deltaTime;
			}
		}

		// look direction controls this
		transform.rotation = Quaternion.Lerp(transform.rotation, _lookDirection, Time.deltaTime * GameController.Instance.CharacterRotationSpeed);
	}

	protected virtual void OnTriggerEnter(Collider p_collision)
	{
		// Only objects tagged Ball are handled here.
		if (p_collision.gameObject.tag.Equals("Ball"))
		{
			Ball ball = p_collision.gameObject.GetComponent<Ball>();
			HandleBallTriggerEnter(ball);
			return;
		}
	}
	
	protected virtual void OnCollisionEnter(Collision p_collision)
	{
		if (p_collision.gameObject.tag.Equals("TeamPlayer"))
		{
			TeamPlayer playerHit = p_collision.gameObject.GetComponent<TeamPlayer>();
			if (playerHit == null)
			{
				Debug.LogWarning("Object hit has tag 'TeamPlayer' but has no TeamPlayer script.");
				return;
			}
			
			// The same player may be added again on a repeated enter; Remove on exit takes out one
			// entry.
			_collidedPlayers.Add(playerHit);
			return;
		}
	}
	
	protected virtual void OnCollisionStay()
	{
		// Contacts only count while a tackle is still active.
		if (!_isTackleActive || _collidedPlayers.Count == 0)
		{
			return;
		}

		TeamPlayer nearestPlayer = _collidedPlayers[0];
		float minDistance = Vector3.Distance(nearestPlayer.transform.position, transform.position);

		// Find nearest player
		for (int i = 0; i < _collidedPlayers.Count; i++)
		{
			TeamPlayer player = _collidedPlayers[i];
			// A ball owner in contact wins at once; otherwise the closest player does. Example:
			// players at distances 2 and 1.5, neither holding the ball: the one at 1.5 is chosen.
			if (player.IsBallOwner) // ball owner has priority in tackle
			{
				nearestPlayer = player;
				break; //  the previous calculations are redundant, but done to don't
				// break with small values (if no ball owner)
			}
			if (player == nearestPlayer) // Already computed
			{
				continue;
			}
			float distance = Vector3.Distance(player.transform.position, transform.position);
			if (distance < minDistance)
			{
				nearestPlayer = player;
				minDistance = distance;
			}
		}
		HandlePlayerCollisionStay(nearestPlayer);
	}

	protected virtual void OnCollisionExit(Collision p_collision)
	{
		if (p_collision.gameObject.tag.Equals("TeamPlayer"))
		{
			TeamPlayer playerHit = p_collision.gameObject.GetComponent<TeamPlayer>();

			_collidedPlayers.Remove(playerHit);
			return;
		}
	}

	protected virtual void HandlePlayerCollisionStay(TeamPlayer p_playerHit)
	{
		// Running into any goalkeeper ends the tackle and stops the player.
		if (p_playerHit.IsGoalKeeper)
		{
			_isTackling = false; // This makes the player not really get stuck in the Goalkeeper
			_isTackleActive = false;
			
			// Fica parado. Se o goleiro fica parado por algum motivo, eh por intencao de gol, entao pode parar o jogador
			_moveVector = Vector3.zero;
		}
		else if (CurrentTeam != p_playerHit.CurrentTeam)
		{
			// The tackle statistic and event are only raised when the victim is not on the human
			// player's team; in multiplayer the profile is also saved at once.
			if (p_playerHit.CurrentTeam.GetName() != GameFlowController.Instance.PlayerTeam.Team) 
			{
				if(!GameFlowController.Instance.IsSinglePlayer)
				{
					GameProfileController.Instance.Data.TacklesHitInMultiplayer++;
					GameProfileController.Instance.SaveProfile();
				}
				
				
				GameEventController.FireEvent(GameEventType.TackleOponent);	
			}
			p_playerHit.ReceiveTackle();
			p_playerHit.PlayerTackling = ID;
			// Clearing this stops further contacts from tackling again during the same tackle.
			_isTackleActive = false;
			// The victim only drops the ball in single player; the ball is sent opposite to the
			// tackler's velocity at strength 10.
			if (p_playerHit.IsBallOwner && GameController.Instance.IsSinglePlayer)
			{
				Ball.Instance.Release(-rigidbody.velocity.normalized * 10,
									  Ball.Instance.transform.position,
									  TimeManager.CurrentTime,
									  true);
				GameController.Instance.UpdateTeamStates(null);
			}
		}
	}

	protected virtual void HandleBallTriggerEnter(Ball p_ball)
	{
		if (p_ball == null)
		{
			Debug.LogWarning("Object hit has tag 'Ball' but has no Ball script.");
			return;
		}

		// Pass Target get ball
		if (!CanReceiveBall)
		{
			// A player that cannot receive the ball ignores it entirely, including charged shots.
			return;
		}

		if (p_ball.IsCharged)
		{
			SetMoveVector(Vector3.zero);
			// A charged ball knocks this player down as if tackled.
			ReceiveTackle();
			
			// Force the ball a little forwards so it doesnt stay with the attacker
			Vector3 direction = p_ball.Simulation.CurrentMoveVector;
			// The ball's current move vector is reversed and scaled by 10.
			p_ball.Deflect(-direction * 10, p_ball.transform.position, TimeManager.CurrentTime, spinY: true);
			GameController.Instance.UpdateTeamStates(null);
		}
		else
		{
			SetMoveVector(Vector3.zero);
			
			// Received pass
			if (GameController.Instance.IsSinglePlayer || CurrentTeam == GameController.Instance.PlayerTeam)
			{
				// Ownership only changes in single player or for the human player's team.
				Ball.Instance.SetOwner(this);
				GameController.Instance.UpdateTeamStates(CurrentTeam);
			}
		}
	}

	public void HandleMove(Vector3 p_movement)
	{	
		// An event is sent on every call, and SendFSMEvent drops those that do not match
		// _allowMovement.
		if (p_movement == Vector3.zero)
		{
			SendFSMEvent(TeamPlayerEvent.MoveRelease);
		}
		else
		{
			SendFSMEvent(TeamPlayerEvent.MovePress);
		}
		
		SetMoveVector(p_movement);
	}
	
	public void HandleButton0(bool p_keyDown, bool p_keyUp)
	{
		// A player waiting for a pass ignores both buttons.
		if (IsPassTarget)
		{
			return;
		}

		// The ball owner kicks on press and on release; other players tackle on press only.
		if (IsBallOwner)
		{
			if (p_keyDown)
			{
				SendFSMEvent(TeamPlayerEvent.KickPress);
			}
			if (p_keyUp)
			{
				SendFSMEvent(TeamPlayerEvent.KickRelease);
			}
		}
		else if (p_keyDown)
		{
			// Not ballOwner. Tackle
			SendFSMEvent(TeamPlayerEvent.TacklePress);
		}
	}
	
	public void HandleButton1(bool p_keyDown, bool p_keyUp)
	{
		if (IsPassTarget)
		{
			return;
		}
		
		// Only the ball owner can start a pass, and only on key down.
		if (IsBallOwner && p_keyDown)
		{
			SendFSMEvent(TeamPlayerEvent.PassPress);
		}
	}

	/// <summary>
	/// Enable this player to move via input
	/// </summary>
	public virtual void AllowMovement()
	{
		_allowMovement = true;
	}

	/// <summary>
	/// Disable this player to move via input
	/// </summary>
	public void StopMovement()
	{
		_allowMovement = false;
	}
	
	public void ChangeDirection()
	{
		if (_moveVector != Vector3.zero)
		{
			// Snaps the rotation at once; _lookDirection is unchanged, so FixedUpdate eases back
			// toward it.
			transform.rotation = Quaternion.LookRotation(new Vector3(_moveVector.x, 0f, _moveVector.z));
		}
	}

	public void ResetInput()
	{
		HandleMove(Vector3.zero);
	}

	// Used by special players
	public void SendFSMEvent(TeamPlayerEvent p_event)
	{
		// A TeamPlayerEvent with no FSM event in m_eventToFsm throws KeyNotFoundException here.
		switch (p_event)
		{
		// MovePress only changes the FSM state while input movement is disabled.
		case TeamPlayerEvent.MovePress:
			if (!_allowMovement)
			{
				_fsm.ChangeState(m_eventToFsm[p_event]);
			}
			break;
		// MoveRelease only changes the FSM state while input movement is enabled.
		case TeamPlayerEvent.MoveRelease:
			if (_allowMovement)
			{
				_fsm.ChangeState(m_eventToFsm[p_event]);
			}
			break;
		default:
			_fsm.ChangeState(m_eventToFsm[p_event]);
			break;
		}
	}

	public void SetMaterial(Material sp_mat)
	{
	}

	public void SetTint(Color p_color)
	{
		// Only the first Renderer among this object and its children, inactive ones included, is
		// tinted; with no Renderer the index throws.
		Renderer render = gameObject.GetComponentsInChildren<Renderer>(true)[0];
		render.material.SetColor("_Color", p_color);
	}
}
