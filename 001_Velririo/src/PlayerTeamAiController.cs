/*
 * Drives the player's team each frame: it runs goalkeeper behaviour first, then the behaviour for
 * the team's current state. While defending, it first reassigns marks around the user-selected
 * player and then runs the base defence. _playerMarkingMap maps each own player to the opponent it
 * marks, with null meaning no mark. The MovePlayer override keeps the AI from ever moving the
 * selected player.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTeamAiController : AiController {

#region Properties & Attributes
	/// <summary>
	/// Scratch list reused by total defence instead of allocating a new list every frame.
	/// </summary>
	private List<FieldPlayer> m_playerList;
#endregion
	
#region MonoBehaviour
	
	protected override void Awake () {
		base.Awake();
		m_playerList = new List<FieldPlayer>();
	}
	
	protected override void Start () {
		base.Start();
		// Assigned after base.Start, from the game controller's player-team AI data.
		_aiData = GameController.Instance.PlayerTeamAiData;
	}
	
	protected override void Update () {
		base.Update();
		GoalkeeperBehavior();
		
		switch(_ownTeam.CurrentState) 
		{
			case Team.States.KICKOFF: KickoffBehavior(); break;
			case Team.States.ATTACKING: SetupAttackGrid(); AttackBehavior(); break;
			case Team.States.DEFENDING: UpdateDefenseMode(); DefenseBehavior(); break;
			case Team.States.NEUTRAL: NeutralBehavior(); break;
			default: break;
		}
	}
	
#endregion
	
#region Private Methods
	
	protected void UpdateSelectedPlayerMark() {
		// Any mode other than partial defence falls back to total defence.
		switch(CurrentDefenseMode) {
			case AiController.DefenseMode.TotalDefense:
				UpdateSelectedPlayerTotalDefense();
			break;
			case AiController.DefenseMode.PartialDefense:
				UpdateSelectedPlayerPartialDefense();
			break;
			default:
				UpdateSelectedPlayerTotalDefense();
			break;
		}
	}
	
	protected void UpdateSelectedPlayerTotalDefense() {
		FieldPlayer selectedPlayer = GameController.Instance.SelectedPlayer as FieldPlayer;
		FieldPlayer closestEnemy = _opposingPlayers.GetClosestFromPosition(selectedPlayer.transform.position);
		
		FieldPlayer backup = null;
		
		// If a teammate marks the enemy nearest the selected player, the two swap targets; if no
		// teammate does, the marks stay unchanged.
		if(_playerMarkingMap[selectedPlayer] != closestEnemy) {
			
			m_playerList.Clear();
			m_playerList.AddRange(_ownPlayers);
			m_playerList.Remove(selectedPlayer);
			
			for(int i = 0; i < m_playerList.Count; ++i) {
				FieldPlayer player = m_playerList[i];
				if(_playerMarkingMap[player] == closestEnemy) {
					backup = _playerMarkingMap[player];
					_playerMarkingMap[player] = _playerMarkingMap[selectedPlayer];
					_playerMarkingMap[selectedPlayer] = backup;
					break;
				}
			}
			
		}
	}
	
	protected void UpdateSelectedPlayerPartialDefense() {
		FieldPlayer selectedPlayer = GameController.Instance.SelectedPlayer as FieldPlayer;
		
		List<FieldPlayer> myTeamMinusSelected = new List<FieldPlayer>(_ownPlayers);
		myTeamMinusSelected.Remove(selectedPlayer);
		
		// The selected player's x distance from its own goal decides whether it is within its own
		// half.
		float diffX = _ownGoalX - selectedPlayer.transform.position.x;
		
		if(Mathf.Abs(diffX) <= _halfFieldSizeX)	{
			if(_playerMarkingMap[selectedPlayer] != null) {
				FieldPlayer bestOption = null;
				// Repeatedly takes the nearest teammate and drops the ones already marking, so
				// bestOption ends as the nearest free teammate.
				while(bestOption == null && myTeamMinusSelected.Count > 0) {
					FieldPlayer closestPlayer = myTeamMinusSelected.GetClosestFromPosition(selectedPlayer.transform.position);
					if(_playerMarkingMap[closestPlayer] == null) {
						bestOption = closestPlayer;
					}
					else {
						myTeamMinusSelected.Remove(closestPlayer);
					}
				}
				
				// bestOption stays null when every teammate is already marking someone; the selected
				// player then keeps its mark.
				if(bestOption != null) {
					// The free teammate takes over the selected player's mark, which leaves the
					// selected player unmarked near its own goal.
					_playerMarkingMap[bestOption] = _playerMarkingMap[selectedPlayer];
					_playerMarkingMap[selectedPlayer] = null;
				}
			}
		}
		else {
			// Outside its own half, the selected player takes the marked opponent nearest to it by
			// swapping with whichever teammate currently marks that opponent.
			List<FieldPlayer> markedOpponents = new List<FieldPlayer>();
			for(int i = 0 ; i < _ownPlayers.Count;++i) {
				FieldPlayer player = _playerMarkingMap[_ownPlayers[i]];
				if(player != null) {
					markedOpponents.Add(player);
				}
			}
			FieldPlayer closestMarking = markedOpponents.GetClosestFromPosition(selectedPlayer.transform.position); 
			
			if(_playerMarkingMap[selectedPlayer] != closestMarking) {
				for(int i = 0; i < myTeamMinusSelected.Count; ++i)
				{
					FieldPlayer player = myTeamMinusSelected[i];
					
					if(_playerMarkingMap[player] == closestMarking) {
						FieldPlayer backup = _playerMarkingMap[player];
						_playerMarkingMap[player] = _playerMarkingMap[selectedPlayer];
						_playerMarkingMap[selectedPlayer] = backup;
						break;
					}
				}
			}
			
			
		}
		
	}
	
	protected override void DefenseBehavior() {

		
		// Mark reassignment only happens when the selected player belongs to this team.
		if(GameController.Instance.SelectedPlayer.CurrentTeam == _ownTeam) {
			UpdateSelectedPlayerMark();
		}
		base.DefenseBehavior();
	}
	
	protected override void MovePlayer(TeamPlayer p_player, Vector3 p_moveVector) {

		// The selected player is skipped so that only user input moves it.
		if(p_player != GameController.Instance.SelectedPlayer) {
			base.MovePlayer(p_player, p_moveVector);
		}
	}
	
#endregion
}
