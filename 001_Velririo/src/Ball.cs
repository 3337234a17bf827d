using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The match ball: sticks to its owner's BallPivot, and follows the trajectories its SimulatedBall
/// builds when it is kicked, passed, released by a tackle or deflected.
/// </summary>
public class Ball : MonoBehaviour
{
	public static Ball Instance;

	protected TeamPlayer _owner;
	protected TeamPlayer _previousOwner;

	private TeamPlayer m_lastBallPosession;
	private SimulatedBall m_simulation;
	private BallFeedbackDispatcher m_dispatcher;

	public bool IsCharged;

	/// <summary>
	/// The last player who held the ball, kept after the ball leaves him, so a goal has a scorer.
	/// </summary>
	public TeamPlayer LastBallPosession
	{
		get { return m_lastBallPosession; }
	}

	public SimulatedBall Simulation
	{
		get { return m_simulation; }
	}

	public BallFeedbackDispatcher Dispatcher
	{
		get { return m_dispatcher; }
	}

	protected virtual void Awake()
	{
		Instance = this;
		m_simulation = GetComponent<SimulatedBall>();
		m_dispatcher = GetComponent<BallFeedbackDispatcher>();
	}

	/// <summary>
	/// A disabled ball (the final whistle) stops where it is: a flight goes no further and scores no
	/// goal.
	/// </summary>
	protected virtual void OnDisable()
	{
		m_simulation.enabled = false;
	}

	protected virtual void Update()
	{
		if (_owner != null)
		{
			transform.position = _owner.BallPivot.position;
		}
	}

	public TeamPlayer GetOwner()
	{
		return _owner;
	}

	/// <summary>
	/// A held ball stops moving and cannot be caught by touching it; only a tackle frees it. The
	/// previous owner is the one before this call, so a loose ball deflected has none.
	/// </summary>
	public virtual void SetOwner(TeamPlayer p_player)
	{
		_previousOwner = _owner;
		if (p_player == _owner)
		{
			return;
		}
		_owner = p_player;
		collider.enabled = (_owner == null);
		if (_owner != null)
		{
			m_lastBallPosession = _owner;
			m_simulation.StopBallMovement();
			m_dispatcher.StopAllFeedbacks();
			transform.position = _owner.BallPivot.position;
		}
	}

	public virtual List<TrajectorySection> Kick(Vector3 p_direction, Vector3 p_position, long p_time, bool p_chargedKick, string p_effect)
	{
		SetOwner(null);
		IsCharged = p_chargedKick;
		List<TrajectorySection> sections = m_simulation.CreateCompleteTrajectory(p_direction, p_position);
		m_simulation.KickBall(sections, p_time);
		m_dispatcher.PlayFeedback(p_effect);
		return sections;
	}

	public virtual List<TrajectorySection> Pass(Vector3 p_direction, Vector3 p_position, Vector3 p_targetPos, float p_passHeight, long p_time)
	{
		SetOwner(null);
		List<TrajectorySection> sections = m_simulation.CreatePassTrajectory(p_direction, p_position, p_targetPos, p_passHeight);
		m_simulation.PassBall(sections, p_time);
		m_dispatcher.PlayFeedback("pass");
		return sections;
	}

	public virtual List<TrajectorySection> Release(Vector3 p_direction, Vector3 p_position, long p_time, bool p_tackled = false)
	{
		SetOwner(null);
		List<TrajectorySection> sections = m_simulation.CreateCompleteTrajectory(p_direction, p_position);
		m_simulation.DropBall(sections, p_time);
		return sections;
	}

	public virtual List<TrajectorySection> Deflect(Vector3 p_direction, Vector3 p_position, long p_time, bool spinY = false)
	{
		SetOwner(null);
		List<TrajectorySection> sections = m_simulation.CreateCompleteTrajectory(p_direction, p_position);
		m_simulation.KickBall(sections, p_time);
		return sections;
	}
}
