/*
 * Adds goalkeeper behaviour to TeamPlayer. Each physics step FixedUpdate watches the ball and
 * sends PlayMaker events: a kick event when a moving ball's simulated trajectory scores within
 * GoalkeeperReadyDefenseRadius, otherwise a tackle event when a resting ball nearby is free or
 * held by the other team. MakeDefense turns the predicted impact point into a front, left or right
 * defense event and a clamped jump vector, and widens the collider. FixedUpdate then drives the
 * jump in place of normal movement until AllowMovement ends it and restores the radius. Touching a
 * charged ball deflects it sideways, other balls are caught when CanReceiveBall allows, and
 * touching players hands over their ball or tackles enemies.
 */
using UnityEngine;

public class Goalkeeper : TeamPlayer
{
	public enum States
	{
		None,	// 0
		Idle,	// 1
		IdleWithBall,	// 2
		Moving,		// 3
		Passing,	// 4
		Tackling,	// 5
		TacklingWithBall, // 6
		DefendingRight,	// 7
		DefendingLeft,	// 8
		DefendingFront,	// 9
		PickingUpBall	// 10
	}

	/// <summary>
	/// Event names passed to the FSM's SendEvent, so each string has to match an event defined in
	/// the goalkeeper's FSM.
	/// </summary>
	private const string m_nearEnemy = "Near Enemy";
	private const string m_kickDetected = "Kick Detected";
	private const string m_ballReceived = "Ball Received";
	private const string m_defendFront = "Defend Front";
	private const string m_defendLeft = "Defend Left";
	private const string m_defendRight = "Defend Right";
	private const string m_tackleForBall = "Tackle For Ball";
	private const string m_withBall = "With Ball";
	/// <summary>
	/// Upper bound on the horizontal length of the jump vector that MakeDefense builds.
	/// </summary>
	private const float m_maxJump = 3.2f;

	private States m_currentState;
	private Vector3 m_lastKickDirection;

	/// <summary>
	/// While true, FixedUpdate moves by m_jump and skips the base movement, rotation and input
	/// handling.
	/// </summary>
	private bool m_jumping;
	private Vector3 m_jump;
	private CapsuleCollider m_cacheCollider;
	/// <summary>
	/// Captured in Awake so that AllowMovement can undo the larger radius that MakeDefense sets.
	/// </summary>
	private float m_colliderInitialRadius;

	public float DeflectingDistance = 20f;

	public States CurrentState
	{
		get { return m_currentState; }
		set { m_currentState = value; }
	}

	/// <summary>
	/// Exposes the enum as its int value; the numbers noted on the enum are the keys used by the
	/// network state tables.
	/// </summary>
	public override int CurrentStateValue
	{
		get 
		{
			return (int)m_currentState;
		}
		set 
		{
			m_currentState = (States)value;
		}
	}

	public void MakeDefense()
	{
		// The collision point is requested for the segment from the keeper's position to one unit
		// ahead along its facing.
		Vector3 impactPosition = Ball.Instance.Simulation.GetCollisionPoint(transform.position, transform.position + transform.forward); 
		m_jump = impactPosition - transform.position;
		m_cacheCollider.radius = PlayerData.GoalkeeperDefenseColliderRadius;

		// An impact within GoalkeeperFrontThreshold is taken in front without a jump, although the
		// jump vector and wider collider are still set.
		if (Vector3.Distance(impactPosition, transform.position) <= PlayerData.GoalkeeperFrontThreshold)
		{
			m_jumping = false;
			_fsm.SendEvent(m_defendFront);
		}
		else
		{
			m_jumping = true;
			// The sign mirrors the side test per team. Example: with m_jump.z = 2, the right team
			// gives 1 × 2 > 0 and defends right, while the left team gives −1 × 2 < 0 and defends
			// left.
			float attackDirection = CurrentTeam == GameController.Instance.RightTeam ? 1f : -1f;	// Is Right Team?
			if (attackDirection * m_jump.z > 0f)
			{
				_fsm.SendEvent(m_defendRight);
			}
			else
			{
				_fsm.SendEvent(m_defendLeft);
			}
		}
		Debug.DrawLine(transform.position, impactPosition, Color.magenta, 3);
		// The height is dropped only after the z test. Example: (4, 1, 3) becomes (4, 0, 3),
		// magnitude 5, then scaled to length 3.2, giving (2.56, 0, 1.92).
		m_jump.y = 0f;
		m_jump = m_jump.normalized * Mathf.Min(m_jump.magnitude, m_maxJump);
	}

	public bool IsTackling()
	{
		return _isTackling;
	}

	public void TackleWithBall()
	{
	}

	/// <summary>
	/// Only raises the tackle flags. The direction is recomputed every FixedUpdate toward the ball
	/// or its owner.
	/// </summary>
	public override void StartTackle()
	{
		_isTackling = true;
		_isTackleActive = true;
	}

	/// <summary>
	/// Ends any jump and restores the collider before the base call re-enables input movement.
	/// </summary>
	public override void AllowMovement()
	{
		m_jumping = false;
		m_cacheCollider.radius = m_colliderInitialRadius;
		base.AllowMovement();
	}

	/// <summary>
	/// Tackles aimed at the goalkeeper have no effect.
	/// </summary>
	public override void ReceiveTackle()
	{
		return;
	}

	/// <summary>
	/// Unlike the base version, this does not need an active tackle and handles every player in
	/// contact, not just the nearest.
	/// </summary>
	protected override void OnCollisionStay()
	{
		if (_collidedPlayers.Count == 0)
		{
			return;
		}
		for (int i = 0; i < _collidedPlayers.Count; i++)
		{
			TeamPlayer player = _collidedPlayers[i];
			HandlePlayerCollisionStay(player);
		}
	}

	protected override void HandlePlayerCollisionStay(TeamPlayer p_playerHit)
	{
		if (p_playerHit == null)
		{
			Debug.LogWarning("Object hit has tag 'TeamPlayer' but has no TeamPlayer script.");
			return;
		}

		// Touching the ball owner takes the ball, but ownership only changes in single player or
		// for the human player's team.
		if (p_playerHit.IsBallOwner && CanReceiveBall)
		{
			if (GameController.Instance.IsSinglePlayer || CurrentTeam == GameController.Instance.PlayerTeam)
			{
				_fsm.SendEvent(m_ballReceived);
				Ball.Instance.SetOwner(this);
				GameController.Instance.UpdateTeamStates(CurrentTeam);
			}
		}

		// Any enemy in contact is tackled, whether or not it holds the ball.
		if (p_playerHit.CurrentTeam != CurrentTeam)
		{
			_fsm.SendEvent(m_nearEnemy);
			p_playerHit.ReceiveTackle();
		}
	}

	protected override void HandleBallTriggerEnter(Ball p_ball)
	{
		if (p_ball == null)
		{
			Debug.LogWarning("Object hit has tag 'Ball' but has no Ball script.");
			return;
		}

		if (p_ball.IsCharged)
		{
			Vector3 deflectDirection = Vector3.zero;
			// A ball on the keeper's lower-z side goes to the keeper's left, otherwise to its
			// right; the left team mirrors this. Example: left team, ball at lower z: −right
			// becomes +right.
			if (p_ball.transform.position.z < transform.position.z)
			{
				deflectDirection = -transform.right;
			}
			else
			{
				deflectDirection = transform.right;
			}

			if (CurrentTeam.IsLeftTeam)
			{
				deflectDirection = -deflectDirection;
			}

			MasterAudio.PlaySoundAndForget("sfx_hit");
			MasterAudio.PlaySoundAndForget("sfx_oooh");
			p_ball.Deflect(deflectDirection * DeflectingDistance, p_ball.transform.position, TimeManager.CurrentTime, spinY: true);
			// Returning here means a charged ball is never caught.
			GameController.Instance.UpdateTeamStates(null);
			return;
		}

		if (CanReceiveBall)
		{
			if (GameController.Instance.IsSinglePlayer || CurrentTeam == GameController.Instance.PlayerTeam)
			{
				// Stop motion
				SetMoveVector(Vector3.zero);
				// Cancels any tackle or jump so the keeper stays still once it holds the ball.
				_isTackling = false;
				m_jumping = false;
				// Handle ball
				_fsm.SendEvent(m_ballReceived);
				Ball.Instance.SetOwner(this);
				GameController.Instance.UpdateTeamStates(CurrentTeam);
			}
		}
	}

	protected override void Awake()
	{
		// Must run before base.Awake, because the base calls the overridden AllowMovement, which
		// reads m_cacheCollider.
		m_cacheCollider = GetComponent<CapsuleCollider>();
		m_colliderInitialRadius = m_cacheCollider.radius;
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// Goalkeeper defines its area of action as its penalty
		if (ID == IDs.LeftGoalKeeper)
		{
			// Movement is limited to this area; every ID other than LeftGoalKeeper gets the right
			// penalty area.
			_fieldCollider = FieldColliderChoice.LeftPenaltyArea;
		}
		else
		{
			_fieldCollider = FieldColliderChoice.RightPenaltyArea;
		}
	}

	protected override void FixedUpdate()
	{
		Ball ball = Ball.Instance;
		// Check pra pular caso a trajetoria marca
		if (ball.Simulation.TrajectoryScoresGoal() &&
			Vector3.Distance(transform.position, ball.transform.position) <= PlayerData.GoalkeeperReadyDefenseRadius &&
			ball.Simulation.State == SimulatedBall.BallState.Moving)
		{
			// The shot check takes priority, and the event is sent on every step while the
			// conditions hold.
			_fsm.SendEvent(m_kickDetected);
		}
		// Check pra tackle
		else if (Vector3.Distance(transform.position, ball.transform.position) <= PlayerData.TackleTargettingRange &&
				 ball.Simulation.State != SimulatedBall.BallState.Moving)
		{
			if (ball.GetOwner() == null || ball.GetOwner().CurrentTeam != CurrentTeam)
			{
				// Predicted tackle displacement. Example: TackleDuration 0.5 and TackleSpeed 10
				// give 5 units forward.
				Vector3 displacement = transform.forward.normalized * PlayerData.TackleDuration * PlayerData.TackleSpeed;
				CapsuleCollider collider = this.collider as CapsuleCollider;
				Vector3 newDisplacement = FieldController.GetBoundDisplacement(displacement, transform.position, collider.radius, _fieldCollider);
				// A tackle is only triggered when the field bounds would not shorten that
				// displacement, so the keeper never tackles out of its area.
				if (newDisplacement == displacement)
				{
					_fsm.SendEvent(m_tackleForBall);
				}
			}
		}


		// Update tackle direction (pra trackar a bola ou o player com bola)
		if (_isTackling)
		{
			// Keeps retargeting the ball, or the player holding it, for as long as the tackle
			// lasts.
			Transform tackleTarget = (Ball.Instance.GetOwner() == null) ? Ball.Instance.transform : Ball.Instance.GetOwner().transform;
			_tackleDirection = tackleTarget.position - transform.position;
		}

		// Move
		if (m_jumping)
		{
			// The jump is scaled per step by GoalkeeperDefenseJumpFactor and still clamped to the
			// penalty area by MoveTeamPlayer.
			MoveTeamPlayer(m_jump * Time.deltaTime * PlayerData.GoalkeeperDefenseJumpFactor);
		}
		else
		{
			base.FixedUpdate();
		}
	}
}
