/*
 * Drives a field player's charged kick. StartKick records the start time and aims at the opposing
 * goal. Kick later turns the elapsed hold time into kick strength, hands the result to the ball
 * and refreshes team states.
 */
using UnityEngine;

public class FieldPlayer : TeamPlayer
{
	public enum States
	{
		None,
		Idle,
		Moving,
		Passing,
		Tackling,
		PreparingKick,
		Kicking,
		Falling
	}

	private States m_currentState;
	public States CurrentState
	{
		get { return m_currentState; }
		set { m_currentState = value; }
	}

	public override int CurrentStateValue 
	{ 
		get { return (int)m_currentState; }
		set { m_currentState = (States)value; } 
	}

	private Vector3 m_kickDirection;
	private float m_kickStartTime;

	public override void StartKick()
	{
		// Face towards the goal
		Vector3 desiredLookDirection = Vector3.zero;
		if( CurrentTeam == GameController.Instance.LeftTeam )
		{
			desiredLookDirection = GameController.Instance.RightGoal.transform.position;
		}
		else
		{
			desiredLookDirection = GameController.Instance.LeftGoal.transform.position;
		}

		m_kickDirection = desiredLookDirection - transform.position;
		// Flattening the y component keeps the aim horizontal, so the look rotation and kick power
		// ignore height differences.
		m_kickDirection.y = 0.0f;

		m_kickStartTime = Time.time;

		_lookDirection = Quaternion.LookRotation( m_kickDirection );
	}

	public override void ReleaseKick()
	{
		Kick();
	}

	public override void Kick()
	{
		// InverseLerp maps elapsed time onto 0..1 across KickChargeTime; with a charge time of 1,
		// a release 0.4 s after StartKick gives 0.4.
		float chargeFraction = Mathf.InverseLerp( m_kickStartTime, m_kickStartTime + PlayerData.KickChargeTime, Time.time );

		// KickChargeMinimum is a percentage, so the default 50 sets a floor of 0.5; only a full
		// charge of 1 reaches the charged kick branch below.
		chargeFraction = Mathf.Clamp( chargeFraction, PlayerData.KickChargeMinimum / 100.0f, 1.0f );

		bool fireballed = false;
		Ball.Instance.Dispatcher.StopAllFeedbacks();
		string kickAnimation;
		if( chargeFraction < 1.0f )
		{
			kickAnimation = "kick";
		}
		else
		{
			kickAnimation = "charged_kick";
			MasterAudio.PlaySoundAndForget("sfx_flame_ball");
			fireballed = true;
		}


		m_kickDirection = m_kickDirection.normalized * PlayerData.KickStrength * chargeFraction;

		// Add some vertical strength
		m_kickDirection += Vector3.up * 2;
		
		// Add some noise (no pun intended) @ 90 degrees
		Vector3 noise = Vector3.Cross( m_kickDirection.normalized, Vector3.up ).normalized * Random.Range( -1.0f, 1.0f ) * PlayerData.KickNoise;
		m_kickDirection += noise;
		
		Ball.Instance.Kick( m_kickDirection, Ball.Instance.transform.position, TimeManager.CurrentTime, fireballed, kickAnimation );
		GameController.Instance.UpdateTeamStates();
		Debug.DrawLine( transform.position, transform.position + m_kickDirection, Color.cyan, 4 );
	
	}
	
	protected override void Awake()
	{
		base.Awake();
		_fieldCollider = FieldColliderChoice.Field;
	}

}
