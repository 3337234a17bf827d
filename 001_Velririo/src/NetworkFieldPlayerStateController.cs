/*
 * Fills the base controller's tables for field players. One table maps each FieldPlayer.States
 * value to the FSM event the base Update sends when the value changes. The other maps FSM active
 * state names back to values, and every state the FSM can be in needs a key there, because the
 * base indexes it each frame.
 */
using UnityEngine;

public class NetworkFieldPlayerStateController : NetworkTeamPlayerStateController {

	protected override void SetupStates()
	{
		// Without an FSM the tables stay empty, which is harmless because the base Update also
		// returns early in that case.
		if (_fsm == null)
		{
			return;
		}
		
		_stateToString[(int)FieldPlayer.States.None] = "Event None";
		_stateToString[(int)FieldPlayer.States.Idle] = "Event Idle";
		_stateToString[(int)FieldPlayer.States.Moving] = "Event Moving";
		_stateToString[(int)FieldPlayer.States.Passing] = "Event Passing";
		_stateToString[(int)FieldPlayer.States.Tackling] = "Event Tackling";
		_stateToString[(int)FieldPlayer.States.PreparingKick] = "Event Preparing Kick";
		_stateToString[(int)FieldPlayer.States.Kicking] = "Event Kicking";
		_stateToString[(int)FieldPlayer.States.Falling] = "Event Falling";
		
		_stringToState["None"] = (int)FieldPlayer.States.None;
		_stringToState["Idle"] = (int)FieldPlayer.States.Idle;
		_stringToState["Moving"] = (int)FieldPlayer.States.Moving;
		_stringToState["Passing"] = (int)FieldPlayer.States.Passing;
		_stringToState["Tackling"] = (int)FieldPlayer.States.Tackling;
		_stringToState["Preparing Kick"] = (int)FieldPlayer.States.PreparingKick;
		_stringToState["Kicking"] = (int)FieldPlayer.States.Kicking;
		_stringToState["Falling"] = (int)FieldPlayer.States.Falling;
	}
}
