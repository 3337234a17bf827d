/*
 * Abstract component that keeps a TeamPlayer's int state and its PlayMaker FSM in step. Awake
 * fetches both components and empty tables, Start lets the subclass fill the tables, and Update
 * sends an FSM event whenever the player's state changes, then reads the FSM's active state name
 * back into the player.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public abstract class NetworkTeamPlayerStateController : MonoBehaviour {

	protected TeamPlayer _teamPlayer;
	protected PlayMakerFSM _fsm;

	protected Dictionary<int, string> _stateToString;
	protected Dictionary<string, int> _stringToState;

	protected int _previousState;

	protected void Awake()
	{
		_teamPlayer = GetComponent<TeamPlayer>();
		_fsm = GetComponent<PlayMakerFSM>();
		_stateToString = new Dictionary<int, string>();
		_stringToState = new Dictionary<string, int>();
		// −1 matches no state, so the first Update always sends an event.
		_previousState = -1;

	}
	
	protected void Start () 
	{
		SetupStates();
	}

	protected void Update () {

		if (_fsm == null)
		{
			return;
		}

		if (_teamPlayer.CurrentStateValue != _previousState) {
			_fsm.SendEvent(_stateToString[_teamPlayer.CurrentStateValue]);
			_previousState = _teamPlayer.CurrentStateValue;
		}
		// Runs after the push, so the value left at the end of each frame is the one mapped from
		// the FSM's active state.
		_teamPlayer.CurrentStateValue = _stringToState[_fsm.ActiveStateName];
	}
	
	protected abstract void SetupStates();
}
