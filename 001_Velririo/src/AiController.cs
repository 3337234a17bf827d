/*
 * Abstract base for a team's computer control. Start gathers both teams' players, goals and field
 * bounds once, and a subclass then calls the per-frame behaviours to move its own players. Attack
 * placement runs through a scored field grid: SetupAttackGrid scores candidate cells, and
 * AttackBehavior lets each teammate claim the nearest scored one. Defence pairs own players with
 * opponents in AssignDefensiveRoles, which reruns when the defence mode changes or, while
 * defending, when the ball owner changes. DefenseBehavior then moves the markers and sends the
 * free players to two mark positions. Each behaviour ends in MovePlayer, usually with a
 * displacement from CalculateMoveVector.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract partial class AiController : MonoBehaviour {

	// * PROTECTED DEFINITIONS * ///

	protected enum DefenseMode { None, PartialDefense, TotalDefense }
	/// <summary>
	/// Cell score meaning a cell must not be chosen; it is also written into a cell as soon as a
	/// teammate claims it.
	/// </summary>
	protected const int c_invalidPosition = -10;
	/// <summary>
	/// Score for cells the goalkeeper can pass to; ordinary attack cells get 20 for secondary and
	/// 40 for attacker positions, all above zero unlike the invalid score.
	/// </summary>
	protected const int c_availablePosition = 10;



	// * ATTRIBUTES * ///

	protected Team _ownTeam;
	protected Team _opposingTeam;

	protected bool _leftSideTeam;

	protected List<FieldPlayer> _ownPlayers;
	protected List<FieldPlayer> _opposingPlayers;

	protected Goalkeeper _ownGoalkeeper;
	protected Goalkeeper _opposingGoalkeeper;

	protected Goal _ownGoal;
	protected Goal _opposingGoal;
	protected Vector2 _opposingGoalCell;

	protected Bounds _fieldBounds;
	protected float _fieldSizeX;
	protected float _fieldSizeZ;
	/// <summary>
	/// Half the field length along x; UpdateDefenseMode compares the ball's distance from the own
	/// goal line against it.
	/// </summary>
	protected float _halfFieldSizeX;

	protected float _ownGoalX;
	protected float _opposingGoalX;

	/// <summary>
	/// Field player holding the ball this frame, or null when nobody holds it or a goalkeeper does,
	/// because of the as cast in Update.
	/// </summary>
	protected FieldPlayer _ballOwner;

	private FieldGrid m_attackFieldGrid;

	/// <summary>
	/// Last grid cell each field player was seen in, written by AttackerDisplacement and read by
	/// AttackBehavior as the search start; it is (-1,-1) until that player's first attack frame.
	/// </summary>
	private Dictionary<TeamPlayer, Vector2> m_gridPositionMap;
	/// <summary>
	/// Cell each teammate claimed in the latest AttackBehavior pass.
	/// </summary>
	private Dictionary<TeamPlayer, Vector2> m_gridDestinationMap;

	/// <summary>
	/// Opponent each own field player must mark, or null for the players left to cover the mark
	/// positions.
	/// </summary>
	protected Dictionary<FieldPlayer, FieldPlayer> _playerMarkingMap;

	protected AiControllerData _aiData;
	private DefenseMode _defenseMode;

	/// <summary>
	/// Passed to the FieldGrid built in Start.
	/// </summary>
	protected Vector2 _gridLimits = new Vector2(8, 5);

	/// <summary>
	/// Cell lists returned by the grid in SetupAttackGrid and kept until its next call.
	/// </summary>
	private List<Vector2> m_secondaryPositionsList;
	private List<Vector2> m_attackerPositionsList;
	private List<Vector2> m_gkPassPositionsList;

	/// <summary>
	/// Scratch lists shared by several methods; each method that uses one clears it first, since
	/// AssignDefensiveRoles can run from the property setter or from Update.
	/// </summary>
	private List<FieldPlayer> m_markPositionList;
	private List<FieldPlayer> m_reusableAlliesList;
	private List<FieldPlayer> m_reusableEnemyList;



	// * PROPERTIES * ///

	protected DefenseMode CurrentDefenseMode 
	{ 
		get { return _defenseMode; }
		// Roles are rebuilt only on an actual change, so calling UpdateDefenseMode every frame
		// with the same result does no extra work.
		private set 
		{
			if (value != _defenseMode)
			{
				_defenseMode = value;
				AssignDefensiveRoles();
			}
		}
	}



	// * LIFECYCLE METHODS * ///

	protected virtual void Awake() 
	{
		_ownPlayers = new List<FieldPlayer>(4);
		_opposingPlayers = new List<FieldPlayer>(4);
		_playerMarkingMap = new Dictionary<FieldPlayer, FieldPlayer>();

		m_gridPositionMap = new Dictionary<TeamPlayer, Vector2>();
		m_gridDestinationMap = new Dictionary<TeamPlayer, Vector2>();

		m_secondaryPositionsList = new List<Vector2>();
		m_attackerPositionsList = new List<Vector2>();
		m_gkPassPositionsList = new List<Vector2>();

		m_markPositionList = new List<FieldPlayer>(2);
		m_reusableAlliesList = new List<FieldPlayer>(5);
		m_reusableEnemyList = new List<FieldPlayer>(5);
	}

	protected virtual void Start() 
	{
		_aiData = GameController.Instance.PlayerTeamAiData;

		_ownTeam = gameObject.GetComponent<Team>();
		_opposingTeam = _ownTeam.GetOpposingTeam();
		_leftSideTeam = _ownTeam.IsLeftTeam;

		// Field sizes come from the collider bounds: for bounds from x = -20 to 20, _fieldSizeX is
		// 40 and _halfFieldSizeX is 20.
		_fieldBounds = FieldController.GetFieldCollider( FieldColliderChoice.Field ).bounds;
		_fieldSizeX = _fieldBounds.max.x - _fieldBounds.min.x;
		_halfFieldSizeX = _fieldSizeX / 2;
		_fieldSizeZ = _fieldBounds.max.z - _fieldBounds.min.z;

		m_attackFieldGrid = new FieldGrid(_fieldBounds.min, _fieldBounds.max, _gridLimits, -1, true);

		// The own goal line is the bounds edge on the team's side, and the opposing goal line is
		// the other edge.
		if (_leftSideTeam) {
			_ownGoal = GameController.Instance.LeftGoal;
			_opposingGoal = GameController.Instance.RightGoal;

			_ownGoalX = _fieldBounds.min.x;
			_opposingGoalX = _fieldBounds.max.x;
		} else {
			_ownGoal = GameController.Instance.RightGoal;
			_opposingGoal = GameController.Instance.LeftGoal;

			_ownGoalX = _fieldBounds.max.x;
			_opposingGoalX = _fieldBounds.min.x;
		}

		_opposingGoalCell = m_attackFieldGrid.WorldToGrid(_opposingGoal.transform.position);

		// The same index walks both rosters, so the opposing team needs at least as many members
		// as the own team; goalkeepers are split off and the rest become field players.
		for (int i = 0; i < _ownTeam.Members.Count; i++)
		{
			TeamPlayer ownPlayer = _ownTeam.Members[i];

			if (ownPlayer.IsGoalKeeper) {
				_ownGoalkeeper = ownPlayer as Goalkeeper;
			} else {
				_ownPlayers.Add(ownPlayer as FieldPlayer);
			}

			TeamPlayer oppPlayer = _opposingTeam.Members[i];
			
			if (oppPlayer.IsGoalKeeper) {
				_opposingGoalkeeper = oppPlayer as Goalkeeper;
			} else {
				_opposingPlayers.Add(oppPlayer as FieldPlayer);
			}
		}

		// Every field player gets an entry in each map before any behaviour runs, so the
		// dictionary lookups in AttackBehavior and DefenseBehavior always find their key.
		for (int i = 0; i < _ownPlayers.Count; i++)
		{
			m_gridPositionMap[_ownPlayers[i]] = new Vector2(-1, -1);
			m_gridDestinationMap[_ownPlayers[i]] = new Vector2(-1, -1);
			_playerMarkingMap[_ownPlayers[i]] = null;
		}
	}

	protected virtual void Update() 
	{
		FieldPlayer previousBallOwner = _ballOwner;

		_ballOwner = Ball.Instance.GetOwner() as FieldPlayer;

		// Check if ball owner changed, and is Team is defending, reassign marking logic.
		if (_ballOwner != previousBallOwner && _ownTeam.CurrentState == Team.States.DEFENDING) {
			// A new owner, including the ball becoming free, changes which opponent is nearest the
			// ball and so the whole marking.
			AssignDefensiveRoles();
		}
	}

	protected virtual void OnDisable()
	{
		// Zero vectors stop every player when the controller is disabled; the goalkeeper check
		// covers a disable that happens before Start has found the keeper.
		if (_ownPlayers != null) {
			for (int i = 0; i < _ownPlayers.Count; i++) {
				_ownPlayers[i].HandleMove(Vector3.zero);
			}
		}
		
		if (_ownGoalkeeper != null) {
			_ownGoalkeeper.HandleMove(Vector3.zero);
		}
	}



	// * MOVEMENT METHODS * ///
	
	protected virtual void KickoffBehavior() {
		for (int i = 0; i < _ownPlayers.Count; i++) {
			MovePlayer(_ownPlayers[i], Vector3.zero);
		}
	}

	protected void GoalkeeperBehavior() {
		MovePlayer(_ownGoalkeeper, GoalkeeperDisplacement(_ownGoalkeeper));
	}

	/// <summary>
	/// The keeper stands GoalkeeperGoalDistance from the point (_ownGoalX, 0, 0), on the line
	/// toward the opposing goal turned by the ball's angle about that point.
	/// </summary>
	protected Vector3 GoalkeeperDisplacement(TeamPlayer p_goalkeeper) {
		Vector3 goalPosition = new Vector3(_ownGoalX, 0, 0);

		Vector3 gkToGoalVector = (_opposingGoal.transform.position - goalPosition).normalized;
		Vector3 ballPosition = Ball.Instance.transform.position;

		float intersectionAngle = Vector3.Angle(ballPosition - goalPosition, gkToGoalVector);

		// Vector3.Angle is unsigned (0 to 180); the two sign flips choose the rotation direction
		// so the point swings toward the ball's side for either goal. A ball straight ahead gives
		// 0, and the keeper stays on the goal-to-goal line.
		if (ballPosition.x < goalPosition.x) {
			intersectionAngle *= -1;
		}

		if (ballPosition.z > goalPosition.z) {
			intersectionAngle *= -1;
		}

		Quaternion quat = Quaternion.Euler(new Vector3(0, intersectionAngle, 0));

		Vector3  newRotatedVector = quat * gkToGoalVector;
		Vector3  desiredPosition = goalPosition + newRotatedVector * GameController.Instance.GoalkeeperGoalDistance;

		return CalculateMoveVector(p_goalkeeper.transform.position, desiredPosition);
	}

	/// <summary>
	/// Sets up the grid according to team attack logic.
	/// </summary>
	protected void SetupAttackGrid() {
		
		// ResetPositive is called with the invalid score before this frame's candidate cells are
		// scored.
		m_attackFieldGrid.ResetPositive(c_invalidPosition);
		
		// With the own keeper on the ball, only pass cells are offered; otherwise secondary and
		// attacker cells are scored. Both cases start from the cell of the ball or its owner.
		if (_ownGoalkeeper.HasBall) {

			m_gkPassPositionsList.Clear();
			Vector2 gridPos = m_attackFieldGrid.WorldToGrid(CopaToonUtilities.GetOwnerOrBallPosition());
			m_gkPassPositionsList = m_attackFieldGrid.GetGoalkeeperPassPositions(gridPos, _leftSideTeam);

			for (int i = 0; i < m_gkPassPositionsList.Count; i++) {
				m_attackFieldGrid[m_gkPassPositionsList[i]] = c_availablePosition;
			}
			
			m_attackFieldGrid[_opposingTeam.GoalKeeper] = c_invalidPosition;
			m_attackFieldGrid[_ownTeam.GoalKeeper] = c_invalidPosition;
		} else {

			m_secondaryPositionsList.Clear();
			m_attackerPositionsList.Clear();

			Vector2 gridPos = m_attackFieldGrid.WorldToGrid(CopaToonUtilities.GetOwnerOrBallPosition());
			m_secondaryPositionsList = m_attackFieldGrid.GetSecondaryPositions(gridPos, _leftSideTeam);
			m_attackerPositionsList = m_attackFieldGrid.GetAttackerPositions(gridPos, _leftSideTeam);

			for (int i = 0; i < m_secondaryPositionsList.Count; i++) {
				m_attackFieldGrid[m_secondaryPositionsList[i]] = 20;
			}

			// Attacker cells are written after secondary ones, so a cell in both lists ends with
			// 40.
			for (int i = 0; i < m_attackerPositionsList.Count; i++) {
				m_attackFieldGrid[m_attackerPositionsList[i]] = 40;
			}

			// Cells holding either goalkeeper are closed last, overriding any score written above.
			m_attackFieldGrid[_opposingTeam.GoalKeeper] = c_invalidPosition;
			m_attackFieldGrid[_ownTeam.GoalKeeper] = c_invalidPosition;
		}
	}

	/// <summary>
	/// Executes the attack behavior for each Player (not the BallOwner).
	/// </summary>
	protected void AttackBehavior() {

		m_reusableAlliesList.Clear();
		m_reusableAlliesList.AddRange(_ownPlayers);
		// The ball owner is left out of this placement; Remove does nothing when the owner is null
		// or belongs to the other team.
		m_reusableAlliesList.Remove(_ballOwner);

		// List order decides priority: a cell claimed by an earlier teammate is already invalid
		// for the later ones.
		for (int i = 0; i < m_reusableAlliesList.Count; i++) {

			FieldPlayer myPlayer = m_reusableAlliesList[i];
			// Each teammate searches from its last recorded cell, which is (-1,-1) before
			// AttackerDisplacement has run for it.
			Vector2 destination = m_attackFieldGrid.FindClosestPositive(m_gridPositionMap[myPlayer]);

			m_gridDestinationMap[myPlayer] = destination;
			m_attackFieldGrid[destination] = c_invalidPosition; // Immediately set the cell as occupied, to avoid position collition.

			Vector3 moveVector = AttackerDisplacement(myPlayer, destination);

			MovePlayer(myPlayer, moveVector);
			Debug.DrawLine(myPlayer.transform.position, myPlayer.transform.position + moveVector, Color.magenta, 0.1f, false);
		}
	}

	protected Vector3 AttackerDisplacement(TeamPlayer p_attacker, Vector2 p_gridDestination) {

		// Records the attacker's current cell as the start of the next AttackBehavior search.
		Vector2 gridPosition = m_attackFieldGrid.WorldToGrid(p_attacker.transform.position);
		m_gridPositionMap[p_attacker] = gridPosition;

		Vector3 ballPosition = CopaToonUtilities.GetOwnerOrBallPosition();

		Vector3 currentCellCenter = m_attackFieldGrid.WorldToGridCenter(ballPosition);
		// The ball's offset inside its cell carries over to the target cell, so the formation
		// follows the ball within a cell: a ball 0.3 right of its cell centre puts the destination
		// 0.3 right of the target cell's world point.
		Vector3 objectBallOffset = ballPosition - currentCellCenter;

		Vector3 desiredCellWorldPoint = m_attackFieldGrid.GridToWorld(p_gridDestination);
		Vector3 desiredWorldPosition = desiredCellWorldPoint + objectBallOffset;

		return CalculateMoveVector(p_attacker.transform.position, desiredWorldPosition);
	}

	protected void UpdateDefenseMode() {
		// Signed x distance from the own goal line. With _halfFieldSizeX 20, a ball 15 from the
		// own goal gives TotalDefense, and a ball 25 away gives PartialDefense.
		float ballDistanceToGoal = _ownGoalX - CopaToonUtilities.GetOwnerOrBallPosition().x;

		if (Mathf.Abs(ballDistanceToGoal) <= _halfFieldSizeX) {
			CurrentDefenseMode = DefenseMode.TotalDefense;
		} else {
			CurrentDefenseMode = DefenseMode.PartialDefense;
		}
	}

	protected void AssignDefensiveRoles() {

		m_reusableAlliesList.Clear();
		m_reusableEnemyList.Clear();

		m_reusableAlliesList.AddRange(_ownPlayers);
		m_reusableEnemyList.AddRange(_opposingPlayers);

		for (int i = 0; i < _ownPlayers.Count; i++) {
			_playerMarkingMap[_ownPlayers[i]] = null;
		}

		float assignableRolesCount = -1;

		// PartialDefense marks only two opponents; TotalDefense and None mark one opponent per own
		// field player.
		switch (CurrentDefenseMode) {
		case DefenseMode.PartialDefense: {
				assignableRolesCount = 2;
			}
			break;
		case DefenseMode.TotalDefense: {
				assignableRolesCount = _ownPlayers.Count;
			}
			break;
		default: {
				assignableRolesCount = _ownPlayers.Count;
			}
			break;
		}

		// Greedy pairing: take the opponent nearest the ball, give it the nearest own player still
		// free, and drop both from their pools. With four field players in PartialDefense, two end
		// up marking and two stay null, the count DefenseBehavior expects.
		for (int i = 0; i < assignableRolesCount; i++) {
			FieldPlayer oppPlayer = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_reusableEnemyList, Ball.Instance.transform.position);
			FieldPlayer myPlayer = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_reusableAlliesList, oppPlayer.transform.position);

			m_reusableEnemyList.Remove(oppPlayer);
			m_reusableAlliesList.Remove(myPlayer);

			_playerMarkingMap[myPlayer] = oppPlayer;
		}
	}

	protected Vector3 DefenderDisplacement(FieldPlayer p_ownPlayer, FieldPlayer p_opposingPlayer) {
		return DefenderDisplacement(p_ownPlayer.transform.position, p_opposingPlayer.transform.position);
	}

	protected Vector3 DefenderDisplacement(Vector3 p_ownPosition, Vector3 p_markedPosition) {

		// The marker stands ZoningDistance from the marked point toward the own goal: with the
		// marked player at x 10, the goal at x 0, both at z 0, and ZoningDistance 2, the
		// destination is x 8.
		Vector3 markedPosToGoalVector = _ownGoal.transform.position - p_markedPosition;
		Vector3 destination = p_markedPosition + markedPosToGoalVector.normalized * _aiData.ZoningDistance;
		
		return CalculateMoveVector(p_ownPosition, destination);
	}

	protected void NeutralBehavior() {

		m_reusableAlliesList.Clear();
		m_reusableAlliesList.AddRange(_ownPlayers);

		Vector3 ballPosition = Ball.Instance.transform.position;

		Vector3 markPosition1;
		Vector3 markPosition2;
		UpdateMarkPositions(out markPosition1, out markPosition2);

		// The two players nearest the ball press it, the next nearest to the first mark position
		// covers it, and the last one takes the second; the [0] index needs at least four field
		// players.
		FieldPlayer closestToBallPlayer = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_reusableAlliesList, ballPosition);
		m_reusableAlliesList.Remove(closestToBallPlayer);

		FieldPlayer closestToBallPlayer2 = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_reusableAlliesList, ballPosition);
		m_reusableAlliesList.Remove(closestToBallPlayer2);

		FieldPlayer closestToMarkPosPlayer = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_reusableAlliesList, markPosition1);
		m_reusableAlliesList.Remove(closestToMarkPosPlayer);

		FieldPlayer remainingPlayer = m_reusableAlliesList[0];

		Vector3 toBallVector1 = ballPosition - closestToBallPlayer.transform.position;
		Vector3 toBallVector2 = ballPosition - closestToBallPlayer2.transform.position;
		Vector3 destination1 = PositionNearBall(ballPosition, toBallVector1);
		Vector3 destination2 = PositionNearBall(ballPosition, toBallVector2);

		MovePlayer(closestToBallPlayer, CalculateMoveVector(closestToBallPlayer.transform.position, destination1));
		MovePlayer(closestToBallPlayer2, CalculateMoveVector(closestToBallPlayer2.transform.position, destination2));
		MovePlayer(closestToMarkPosPlayer, CalculateMoveVector(closestToMarkPosPlayer.transform.position, markPosition1));
		MovePlayer(remainingPlayer, CalculateMoveVector(remainingPlayer.transform.position, markPosition2));
	}

	protected virtual Vector3 PositionNearBall(Vector3 p_ballPosition, Vector3 p_toBallVector) {
		// One unit past the ball along the player's approach: a player at x 0 and a ball at x 3
		// get a destination at x 4.
		return p_ballPosition + p_toBallVector.normalized;
	}

	protected Vector3 CalculateMoveVector(Vector3 p_position, Vector3 p_destination) {

		// Inside StopMovementThreshold the player stays still, e.g. a threshold of 0.5 and a
		// distance of 0.3 give zero; beyond it the full, unnormalised offset is returned.
		if (Vector3.Distance(p_position, p_destination) < _aiData.StopMovementThreshold) {
			return Vector3.zero;
		} else {
			return p_destination - p_position;
		}
	}

	protected virtual void MovePlayer(TeamPlayer p_player, Vector3 p_moveVector) {
		p_player.HandleMove(p_moveVector);
	}

	/// <summary>
	/// Executed for each assigned marking, if any.
	/// </summary>
	/// <param name="p_myPlayer">My player.</param>
	/// <param name="p_markedPlayer">Marked player.</param>
	protected virtual void HandleMarkPlayer(FieldPlayer p_myPlayer, FieldPlayer p_markedPlayer) {

		Vector3 moveVector = DefenderDisplacement(p_myPlayer, p_markedPlayer);
		MovePlayer(p_myPlayer, moveVector);
		Debug.DrawLine(p_myPlayer.transform.position, p_myPlayer.transform.position + moveVector, Color.blue, 0.1f, false);
	}

	protected virtual void DefenseBehavior() {
		// Solve assigned markings.
		m_markPositionList.Clear();

		// Players with an assigned opponent are moved at once; those without one are gathered to
		// cover the two mark positions.
		for (int i = 0; i < _ownPlayers.Count; i++) {
			FieldPlayer ownPlayer = _ownPlayers[i];
			FieldPlayer markedPlayer = _playerMarkingMap[ownPlayer];

			if (markedPlayer == null) {
				m_markPositionList.Add(ownPlayer);
			} else {
				HandleMarkPlayer(ownPlayer, markedPlayer);
			}
		}

		// Solve non-assigned markings
		if (m_markPositionList.Count == 0) {
			return; // If all players have been handled, do nothing.
		} else if (m_markPositionList.Count != 2) {
			Debug.LogWarning("Something went terribly wrong @ PlayerTeamAiController::DefenseBehavior().");
			return; // Players should always be 0 or 2 at this point.
		}

		// Of the two free players, the one nearer the first mark position takes it and the other
		// takes the second; each stands ZoningDistance toward the own goal from its point.
		Vector3 markPosition1;
		Vector3 markPosition2;
		UpdateMarkPositions(out markPosition1, out markPosition2);

		FieldPlayer closestPlayer = CopaToonUtilities.GetClosestFromPosition<FieldPlayer>(m_markPositionList, markPosition1);
		Vector3 moveVector = DefenderDisplacement(closestPlayer.transform.position, markPosition1);

		MovePlayer(closestPlayer, moveVector);
		Debug.DrawLine(closestPlayer.transform.position, closestPlayer.transform.position + moveVector, Color.blue, 0.1f, false);
		m_markPositionList.Remove(closestPlayer);

		closestPlayer = m_markPositionList[0];
		moveVector = DefenderDisplacement(closestPlayer.transform.position, markPosition2);

		MovePlayer(closestPlayer, moveVector);
		Debug.DrawLine(closestPlayer.transform.position, closestPlayer.transform.position + moveVector, Color.blue, 0.1f, false);
	}
}
