using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds five players, their spawn points and the team's tactic state; members are found as
/// TeamPlayer children.
/// </summary>
public class Team : MonoBehaviour {

	public enum States
	{
		NONE,
		ATTACKING,
		DEFENDING,
		KICKOFF,
		NEUTRAL
	}
	
	// Reference to the team players
	public TeamPlayer Captain;
	public TeamPlayer Minion1;
	public TeamPlayer Minion2;
	public TeamPlayer Minion3;
	public TeamPlayer GoalKeeper;
	
	public Transform CaptainPosition;
	public Transform Minion1Position;
	public Transform Minion2Position;
	public Transform Minion3Position;
	public Transform GoalKeeperPosition;
	public Transform CaptainKickOffPosition;
	
	// The state (tactic) that the team is assuming
	private States m_currentState = States.NONE;
	public States CurrentState {
		get { return m_currentState; }
	}
	
	// List of the team members
	public List<TeamPlayer> Members;
	/// <summary>
	/// Scratch list reused by the nearest-member queries to avoid a new allocation per call; its
	/// contents are only valid during one call.
	/// </summary>
	private List<TeamPlayer> m_reusableMemberList;

	//Internal Information
	private GameMapper.TeamName m_teamName;
	public Color TeamColorTint;
	
	private int m_currentMember = 0;
	
	
	public bool IsLeftTeam {
		get {
			return ( this == GameController.Instance.LeftTeam );
		}
	}
	
	public GameMapper.TeamName GetName(){
		return m_teamName;
	}

	public GameMapper.TeamName TeamName;
	
	// Use this for initialization
	void Awake () {
		ResetMemberList ();
		m_currentState = States.KICKOFF;
	}
	
	// Get the list of members including all captain, goalkeeper and minions
	void ResetMemberList(){
		// Rebuilt after LoadTeam so players created at runtime are included.
		Members = new List<TeamPlayer>(
			gameObject.GetComponentsInChildren<TeamPlayer>()
		);
		
		m_reusableMemberList = new List<TeamPlayer>();
	}
	

	// This method will set the each player to its initial position 
	public void StartPositions( bool p_kickoff = false )
	{
		// Only the captain has a separate kickoff spot; everyone else uses the same point either
		// way.
		if( p_kickoff == false )
		{
			Captain.transform.position = CaptainPosition.position;
		} 
		else 
		{
			Captain.transform.position = CaptainKickOffPosition.position;
		}
		Minion1.transform.position = Minion1Position.position;
		Minion2.transform.position = Minion2Position.position;
		Minion3.transform.position = Minion3Position.position;
		GoalKeeper.transform.position = GoalKeeperPosition.position;
		
		//fix bug with clients not having their velocity
		foreach(TeamPlayer player in Members)
		{
			player.ResetMoveVector();
		}
	}
	
	// Change the state of the team tactic
	public void SetState( States p_state ){
		m_currentState = p_state;
	}
	
	// Get the nearest member from a player
	public TeamPlayer GetNearestMember( TeamPlayer p_player ){
		// Unlike the line-of-sight search, the goalkeeper stays a candidate here.
		m_reusableMemberList.Clear();
		m_reusableMemberList.AddRange( Members );

		// Remove the player itself
		m_reusableMemberList.Remove( p_player );
		
		return CopaToonUtilities.GetClosestFromPosition<TeamPlayer>( 
			m_reusableMemberList,
			p_player.transform.position
			);
	}
	
	public TeamPlayer GetNearestMemberInLineOfSight( TeamPlayer p_player ){
		if( Members.Count <= 0 ){
			return null;
		}
		// Falls back to the first member when every other member is skipped, which may be p_player
		// or the goalkeeper itself.
		TeamPlayer nearestPlayer = Members[0];
		float minForwardDifference = Mathf.Infinity;
		
		foreach( TeamPlayer member in Members ){
			if( member == p_player || member.IsGoalKeeper ){
				continue;
			}
			
			// Smallest angle between facing and direction wins, not distance, so a far player
			// straight ahead beats a near one to the side.
			float forwardDifference = Vector3.Angle( 
				p_player.transform.forward,
				member.transform.position - p_player.transform.position
				);
			if( forwardDifference < minForwardDifference ){
				nearestPlayer = member;
				minForwardDifference = forwardDifference;
			}
		}
		
		return nearestPlayer;
	}
	
	// Get the nearest player, with an extension that prevents the selected player 
	// and the goalkeeper to got the player in the return
	public TeamPlayer GetNearestTeamPlayerFromBall( TeamPlayer p_selectedPlayer ){
		m_reusableMemberList.Clear();
		m_reusableMemberList.AddRange( Members );
		
		// Remove the goalkeeper and the selected player
		m_reusableMemberList.Remove( GoalKeeper );
		m_reusableMemberList.Remove( p_selectedPlayer );
		
		Vector3 ballPosition = Ball.Instance.transform.position;
		return CopaToonUtilities.GetClosestFromPosition<TeamPlayer>( m_reusableMemberList, ballPosition );
	}
	
	// Return the opposite team
	public Team GetOpposingTeam(){
		return ( this == GameController.Instance.LeftTeam ) ? GameController.Instance.RightTeam : GameController.Instance.LeftTeam;
	}
	
	/// <summary>
	/// Each state is matched by ID, so FillIdToPlayerDictionary must have run with these IDs first.
	/// </summary>
	public void ReceiveNetWorkState(PlayerState[] p_players)
	{
		foreach(PlayerState state in p_players)
		{
			TeamPlayer player = GameController.Instance.GetPlayerByID(state.ID);
			// MovePosition goes through the physics step rather than setting the transform
			// directly.
			player.rigidbody.MovePosition(state.Position);
			player.transform.rotation = state.Rotation;
		}
	}
	
	// Load the team structure based on the required TeamName and CaptainName, those names are 
	// load from the team selector GUI
	// The  other characters are the same independent of the team or captain.
	public void LoadTeam( GameMapper.TeamName p_team, GameMapper.CharacterName p_captainChar ){
		m_teamName = p_team;
			
		// Instantiate and set the captain
		GameObject captainObject = GameMapper.Instance.GetCaptain( p_team, p_captainChar );
		captainObject.transform.parent = transform;
		captainObject.transform.position = CaptainKickOffPosition.position;
		captainObject.name = "captain";
		Captain = captainObject.GetComponent<TeamPlayer>();
		Captain.SetTint( TeamColorTint );
		Captain.Character = p_captainChar;
		
		// Instantiate and set the goalkeeper
		GameObject goalkeeperObject = GameMapper.Instance.GetGoalKeeper( p_team );
		goalkeeperObject.transform.parent = transform;
		goalkeeperObject.transform.position = GoalKeeperPosition.position;
		goalkeeperObject.name = "goalKeeper";
		GoalKeeper = goalkeeperObject.GetComponent<TeamPlayer>();
		GoalKeeper.SetTint( TeamColorTint );
		GoalKeeper.Character = GameMapper.CharacterName.Goalkeeper;
		
		// Instantiate and set the minions
		GameObject minionObject = GameMapper.Instance.GetMinion( p_team );
		minionObject.transform.parent = transform;
		minionObject.transform.position = Minion1Position.position;
		minionObject.name = "minion1";
		Minion1 = minionObject.GetComponent<TeamPlayer>(); 
		Minion1.SetTint( TeamColorTint );
		Minion1.Character = GameMapper.CharacterName.Minion;

			minionObject = GameMapper.Instance.GetMinion( p_team );
			minionObject.transform.parent = transform;
			minionObject.transform.position = Minion2Position.position;
			minionObject.name = "minion2";
			Minion2 = minionObject.GetComponent<TeamPlayer>(); 
			Minion2.SetTint( TeamColorTint );
			Minion2.Character = GameMapper.CharacterName.Minion;

			minionObject = GameMapper.Instance.GetMinion( p_team );
			minionObject.transform.parent = transform;
			minionObject.transform.position = Minion3Position.position;
			minionObject.name = "minion3";
			Minion3 = minionObject.GetComponent<TeamPlayer>(); 
			Minion3.SetTint( TeamColorTint );
			Minion3.Character = GameMapper.CharacterName.Minion;
		
		// IDs depend on the side, so IsLeftTeam (GameController.LeftTeam) must already be assigned
		// before this runs.
		if( IsLeftTeam ){
			Captain.ID = TeamPlayer.IDs.LeftCaptain;
			GoalKeeper.ID = TeamPlayer.IDs.LeftGoalKeeper;
			Minion1.ID = TeamPlayer.IDs.LeftMinion1;
			Minion2.ID = TeamPlayer.IDs.LeftMinion2;
			Minion3.ID = TeamPlayer.IDs.LeftMinion3;
			captainObject.transform.forward = CaptainKickOffPosition.forward;

			if( GameFlowController.Instance != null )
			{
				Debug.Log("[LoadTeam] Setting Character Shadow Tint and should be reviewed");

				Renderer [] renderer = captainObject.gameObject.GetComponentsInChildren<Renderer>(true);
				for (int i = 0; i < 0; i++)
				{
					if(renderer[i].transform.name == "shadow")	
					{
						renderer[i].sharedMaterial.SetColor("_ShadowColor", GameMapper.Instance.GetStadiumShadowColor(GameFlowController.Instance.Stadium));	
					}
				}
			}
		} else {
			Captain.ID = TeamPlayer.IDs.RightCaptain;
			GoalKeeper.ID = TeamPlayer.IDs.RightGoalKeeper;
			Minion1.ID = TeamPlayer.IDs.RightMinion1;
			Minion2.ID = TeamPlayer.IDs.RightMinion2;
			Minion3.ID = TeamPlayer.IDs.RightMinion3;
			// The right captain faces opposite the kickoff marker so both captains face each
			// other.
			captainObject.transform.forward = -CaptainKickOffPosition.forward;
		}
		// Must come after the players are parented so Members holds them, and before the ID
		// dictionary is filled.
		ResetMemberList();
		GameController.Instance.FillIdToPlayerDictionary();
	}
}
