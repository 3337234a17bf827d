using UnityEngine;
using System;
using System.Collections.Generic;

public class ComputerTeamAiController : AiController
{
	// last ball owner round grid used to find the best spot
	private FieldGrid m_ballOwnerGrid = null;
	// maps a defender to a tackling flag
	private Dictionary<FieldPlayer, bool> m_tacklingMap;

	private bool m_defenseTackle = false;

	// charging kick tracking
	private bool m_chargingKick;
	private float m_chargingTime;

	// passing desicion
	private float m_passTimer;

	// resend passing message timer
	private float m_shouldPassTimer;

	// wait on kickoff
	private float m_kickoffTimer;

	// better move vector target for the ballowner
	private Vector3 m_ballOwnerDestination;
	private float m_ballOwnerMoveDelay;

	protected override void Awake()
	{
		// construction
		base.Awake();

		m_tacklingMap = new Dictionary<FieldPlayer, bool>();

		// timers
		m_kickoffTimer = 1f + UnityEngine.Random.value;
		m_shouldPassTimer = 1f;

		m_ballOwnerMoveDelay = 0;
	}

	protected override void Start()
	{
		// call super.Start
		base.Start();

		int cupMatch = 0;
		if (GameFlowController.Instance != null)
		{
			cupMatch = GameFlowController.Instance.CurrentCupMatch;
		}

		// store the correct AI data
		this._aiData = GameController.Instance.ComputerTeamAiData[cupMatch];
		// This assignment overwrites the one on the line above, so the mobile AI data is the one
		// in effect. Both lookups index by cup match, which is 0 when no GameFlowController
		// exists.
		this._aiData = GameController.Instance.MobileComputerTeamAiData[cupMatch];

		// set our ball owner grid (to never change)
		m_ballOwnerGrid = new FieldGrid(_fieldBounds.min, _fieldBounds.max, _gridLimits * 3, -1, false);

		// initialize mark list
		for (int i = 0; i < _ownPlayers.Count; ++i)
		{
			m_tacklingMap[_ownPlayers[i]] = false;
		}
	}

	protected override void Update()
	{
		// call super.Update
		base.Update();

		// do not allow the goalkeeper to leave its state
		GoalkeeperBehavior();

		// switch according to team state
		switch (_ownTeam.CurrentState)
		{
		case Team.States.KICKOFF: // wait for the kickoff time then pass
			KickoffBehavior();
			break;
		// play while attacking team has the ball
		case Team.States.ATTACKING: 
			SetupBallOwnerGrid();
			BallOwnerBehavior();
			SetupAttackGrid();
			AttackBehavior();
			break;
		// play while defending team has the ball
		case Team.States.DEFENDING:
			UpdateDefenseMode();
			DefenseBehavior();
			break;
		// play while we do not have the ball
		case Team.States.NEUTRAL:
			// simple pursue the ball
			NeutralBehavior();
			break;
		}
	}

	protected void SetupBallOwnerGrid()
	{
		// do not update the ball owner destination if we do not have a ball owner
		if (_ballOwner == null)
		{
			return;
		}

		// ball owner grid shall be updated around where the ball is
		m_ballOwnerGrid.ResetPositive(c_invalidPosition);

		// ball owner best value choose and give a negative value around it (to avoid
		// taking second best spot because of so many possibilities)
		Vector2 ballOwnerCell = m_ballOwnerGrid.WorldToGrid(_ballOwner.transform.position);
		// Marks the 3x3 block around the ball owner as open, with a value of 10. The upper bound
		// is exclusive, so the loop covers cell-1 to cell+1. Indexes past the edge are clamped by
		// the grid indexer, so a border cell can be written more than once.
		for (int i = (int)(ballOwnerCell.x) - 1; i < (int)(ballOwnerCell.x) + 2; i++)
		{
			for (int j = (int)(ballOwnerCell.y) - 1; j < (int)(ballOwnerCell.y) + 2; j++)
			{
				m_ballOwnerGrid[i, j] = c_availablePosition;
			}
		}
		// The owner's own cell is negative, so the search never picks standing still. This must
		// come after the 3x3 fill, or the fill would overwrite it.
		m_ballOwnerGrid[ballOwnerCell] = c_invalidPosition;

		// sides values are always negative
		int up = 0;
		// The first and last rows (y = 0 and y = limit-1) are the touchlines. They are written
		// after the open block so the owner never heads onto them.
		int down = (int)(m_ballOwnerGrid.GridLimits.y) - 1;
		for (int i = 0; i < (int)(m_ballOwnerGrid.GridLimits.x); ++i)
		{
			m_ballOwnerGrid[i, up] = c_invalidPosition;
			m_ballOwnerGrid[i, down] = c_invalidPosition;
		}

		// opposing players values are always negative
		for (int i = 0; i < _opposingPlayers.Count; ++i)
		{
			FieldPlayer player = _opposingPlayers[i];
			Vector2 playerCell = m_ballOwnerGrid.WorldToGrid(player.transform.position);

			// just the nearby players
			if (Vector2.Distance(playerCell, ballOwnerCell) > 2f)
			{
				continue;
			}

			// set the player and its neighbors as negative in the grid
			int left = (int)(playerCell.x) - 1;
			int right = (int)(playerCell.x) + 1;
			int bottom = (int)(playerCell.y) - 1;
			int top = (int)(playerCell.y) + 1;

			for (int j = left; j <= right; j++)
			{
				for (int k = bottom; k <= top; k++)
				{
					m_ballOwnerGrid[j, k] = c_invalidPosition;
				}
			}
		}
	}

	// find the best spot in the grid closest to the opposing goal
	// avoiding opposing players
	// moving into it
	protected void BallOwnerBehavior()
	{
		// check if we do not have a ball owner
		if (_ballOwner == null)
		{
			m_chargingKick = false;
			return;
		}

		// charging kick while the time has not ellapsed
		if (m_chargingKick)
		{
			// While a kick is charging, every other decision is skipped until the charge time runs
			// out. Then the button is released.
			m_chargingTime -= Time.deltaTime;

			// next threat should release the kick
			if (m_chargingTime <= 0f)
			{
				_ballOwner.HandleButton0(false, true);
				m_chargingKick = false;
			}
			return;
		}

		// calculate and update target position with a random delay
		if (m_ballOwnerMoveDelay <= 0f)
		{
			Vector3 destination = BallOwnerMovement2();
			// Pushes the target one world unit past the chosen cell centre, away from the owner,
			// so the owner doesn't stop short at the centre. If the destination equals the owner's
			// position, normalized gives zero.
			m_ballOwnerDestination = destination + (destination - _ballOwner.transform.position).normalized;
			// Re-plans every 0.1 to 0.2 seconds instead of every frame, so the target doesn't
			// jitter.
			m_ballOwnerMoveDelay = 0.1f + UnityEngine.Random.Range(0f, 0.1f);
		}
		else
		{
			m_ballOwnerMoveDelay -= Time.deltaTime;
		}

		// chance of kicking the ball
		if (BallOwnerShouldKick())
		{
			_ballOwner.HandleButton0(true, false);	
			
			// charge the kick
			m_chargingKick = true;
			// Example: a minimum of 0.5 with a random range of 0.1 to 0.3 gives a hold of 0.6 to
			// 0.8 seconds.
			m_chargingTime = _aiData.ChargeMinimumTime + UnityEngine.Random.Range(_aiData.ChargeRandomTimeMin, _aiData.ChargeRandomTimeMax);

			return;
		}

		// chance of only passing the ball every second
		if (BallOwnerShouldPass(_ballOwner, m_ballOwnerDestination))
		{
			m_shouldPassTimer = _aiData.PassPlayerReturningTimer;
			_ballOwner.HandleButton1(true, false);
			return;
		}

		// otherwise move to the target position
		MovePlayer(_ballOwner, CalculateMoveVector(_ballOwner.transform.position, m_ballOwnerDestination));
	}

	private bool BallOwnerShouldKick()
	{
		// we are at a good OGD% distance from our own goal, kick it 
		float ownGoalDistance = Mathf.Abs(_ownGoalX - CopaToonUtilities.GetOwnerOrBallPosition().x);
		// Kicks once the ball or its owner is at least this fraction of the field length from our
		// own goal. Example: a field of 100 with a value of 0.6 means a kick at 60 units out.
		if (ownGoalDistance >= _fieldSizeX * _aiData.KickDistanceFromOwnGoal)
		{
			return true;
		}

		return false;
	}
	
	private bool BallOwnerShouldPass(FieldPlayer p_ballOwner, Vector3 p_ballOwnerDestination)
	{
		// no destination available then the target can be considered
		// the same as the ball owner position
		if (p_ballOwnerDestination == Vector3.zero
		|| Mathf.Abs(_ownGoalX - p_ballOwnerDestination.x) < Mathf.Abs(_ownGoalX - p_ballOwner.transform.position.x)
		)
		{
			m_shouldPassTimer -= Time.deltaTime;
		}

		if (m_shouldPassTimer <= 0f)
		{
			return true;
		}
		
		// random factor to pass the ball
		if (UnityEngine.Random.value <= _aiData.PassRandomChance)
		{
			return true;
		}

		return false;
	}

	// find the empty cell closest to the opposing goal
	private Vector3 BallOwnerMovement1()
	{
		// check if we do not have a ball owner
		if (_ballOwner == null)
		{
			return Vector3.zero;
		}

		// easy bestiaux find the numeric min/max value cell, ignoing all negative values cells
		List<Vector2> lEmptyAdjacentCells = new List<Vector2>();
		Vector2 ballOwnerCell = m_ballOwnerGrid.WorldToGrid(_ballOwner.transform.position);
		for (int i = (int)(ballOwnerCell.x) - 1; i < (int)(ballOwnerCell.x) + 2; i++)
		{
			for (int j = (int)(ballOwnerCell.y) - 1; j < (int)(ballOwnerCell.y) + 2; j++)
			{
				if (m_ballOwnerGrid[i, j] >= 0)
				{
					lEmptyAdjacentCells.Add(new Vector2(i, j));
				}
			}
		}

		// do not move is there is no possible space
		if (lEmptyAdjacentCells.Count == 0)
		{
			return Vector3.zero;
		}

		// search for the min distance to the opposing goal
		Vector2 bestEmptyCell = lEmptyAdjacentCells[0];
		float distanceToEmptyCell = Vector2.Distance(bestEmptyCell, _opposingGoalCell);
		for (int i = 1; i < lEmptyAdjacentCells.Count; ++i)
		{
			float emptyCellDistance = Vector2.Distance(lEmptyAdjacentCells[i], _opposingGoalCell);
			if (emptyCellDistance < distanceToEmptyCell)
			{
				bestEmptyCell = lEmptyAdjacentCells[i];
				distanceToEmptyCell = emptyCellDistance;
			}
		}

		return m_ballOwnerGrid.GridToWorld(bestEmptyCell);
	}

	// find the cell closets to the opposing goal?? regarding of opposing players
	private Vector3 BallOwnerMovement2()
	{
		// check if we do not have a ball owner
		if (_ballOwner == null)
		{
			return Vector3.zero;
		}

		// easy bestiaux find the numeric min/max value cell, ignoing all negative values cells
		Vector2 ballOwnerCell = m_ballOwnerGrid.WorldToGrid(_ballOwner.transform.position);

		Vector2 bestCell = Vector2.zero;
		float bestCellDistance = float.MaxValue;

		for (int i = (int)(ballOwnerCell.x) - 1; i <= (int)(ballOwnerCell.x) + 1; i++)
		{
			for (int j = (int)(ballOwnerCell.y) - 1; j <= (int)(ballOwnerCell.y) + 1; j++)
			{
				if (m_ballOwnerGrid[i, j] < 0)
				{
					continue;
				}

				// found better destination cell
				Vector2 cell = new Vector2(i, j);
				float distance = Vector2.Distance(cell, _opposingGoalCell);
				if (distance < bestCellDistance)
				{
					bestCell = cell;
					bestCellDistance = distance;
				}
			}
		}

		// no decent cell then walk towards our opponent's goal, ignore opposing players
		if (bestCell == Vector2.zero)
		{
			bestCell = ballOwnerCell;

			if (_leftSideTeam)
			{
				++bestCell.x;
			}
			else
			{
				--bestCell.x;
			}
		}

		return m_ballOwnerGrid.GridToWorld(bestCell);
	}

	protected override void KickoffBehavior()
	{
		// call base class (rotates retouc / switch states)
		base.KickoffBehavior();

		// wait for the kickoff timer before...
		if (m_kickoffTimer > 0f)
		{
			m_kickoffTimer -= Time.deltaTime;
			return;
		}

		// Re-arms the timer for 1 to 2 seconds, so that the next kickoff also waits.
		m_kickoffTimer = 1f + UnityEngine.Random.value;

		// give some time and short pass the ball towards the closest own teammate
		if (_ballOwner != null && _ballOwner.CurrentTeam == _ownTeam)
		{
			_ballOwner.HandleButton1(true, false);

			// send the pass message
			GameController.Instance.SendFSMEvent(GameControllerEvents.InputReceived);
		}
	}

	// handle the defensive behaviour of the closest player
	protected bool DefensePlayerShouldTackle(FieldPlayer p_ownPlayer, FieldPlayer p_opposingPlayer)
	{
		// check if there is need to tackle
		if (!p_opposingPlayer.HasBall)
		{
			return false;
		}

		// kamikaze if the ball crossed half field
		float ownerGoalDistance = _ownGoalX - CopaToonUtilities.GetOwnerOrBallPosition().x;
		// Once the ball is more than half the field from our goal, every defender tackles. The
		// flag is set for this one call and cleared after the tackle handling.
		if (Mathf.Abs(ownerGoalDistance) > _halfFieldSizeX)
		{
			m_defenseTackle = true;
			return true;
		}

		// chance to tackle the ball owner
		if (p_opposingPlayer.IsChargingKick && UnityEngine.Random.value <= _aiData.TackleChanceOnCharge)
		{
			return true;
		}
		
		// chance to tackle the ball owner
		if (UnityEngine.Random.value <= _aiData.TackleRandomChance)
		{
			return true;
		}

		// Falls back to the flag from earlier frames, so a defender keeps chasing once it has
		// committed. Every own player must be in the map, which is filled in Start, or the lookup
		// throws.
		return m_tacklingMap[p_ownPlayer];
	}

	protected override void HandleMarkPlayer(FieldPlayer p_myPlayer, FieldPlayer p_markedPlayer)
	{
		// check if my player shall tackle the opposing player
		if (DefensePlayerShouldTackle(p_myPlayer, p_markedPlayer))
		{
			// if should tackle setup mark flag
			m_tacklingMap[p_myPlayer] = true;
		
			// compare distances
			float distance = Vector3.Distance(p_myPlayer.transform.position, p_markedPlayer.transform.position);

			if (m_defenseTackle)
			{
				// until a distance is reached
				if (distance > 2f)
				{
					MovePlayer(p_myPlayer, CalculateMoveVector(p_myPlayer.transform.position, p_markedPlayer.transform.position));
				}
				// then tackle the opposing player without releasing the tackle button
				else
				{
					// The tackle is pressed only once per commitment. The flag is then cleared, so
					// the next frame decides again.
					if (m_tacklingMap[p_myPlayer])
					{
						// tackle
						p_myPlayer.HandleButton0(true, false);

						// untackle
						m_tacklingMap[p_myPlayer] = false;
					}
				}
			}
			else
			{	
				// until a distance is reached
				if (distance > _aiData.TackleDistance)
				{
					MovePlayer(p_myPlayer, CalculateMoveVector(p_myPlayer.transform.position, p_markedPlayer.transform.position));
				}
				// then tackle the opposing player without releasing the tackle button
				else
				{
					if (m_tacklingMap[p_myPlayer])
					{
						// tackle
						p_myPlayer.HandleButton0(true, false);
							
						// untackle
						m_tacklingMap[p_myPlayer] = false;
					}
				}
			}

			m_defenseTackle = false;
		}
		// should not tackle then release the button in case of attack and return to defense position
		else
		{
			m_tacklingMap[p_myPlayer] = false;
			MovePlayer(p_myPlayer, DefenderDisplacement(p_myPlayer, p_markedPlayer));
		}
	}
	
	protected override Vector3 PositionNearBall(Vector3 p_ballPosition, Vector3 p_toBallVector)
	{
		// The target point is one world unit from the ball, along the given vector.
		return p_ballPosition + p_toBallVector.normalized;
	}
}
