/*
 * Fills the base controller's tables for goalkeepers. Outgoing events cover every state except
 * DefendingFront's neighbours… no, every state except those listed without one: TacklingWithBall
 * has an outgoing event but no incoming name, and None has an outgoing event but no incoming key.
 * On the incoming side, three extra FSM state names are folded into Idle so the per-frame lookup
 * of the active state name finds a value.
 */
using UnityEngine;

public class NetworkGoalkeeperStateController : NetworkTeamPlayerStateController {

	protected override void SetupStates()
	{
		if (_fsm == null)
		{
			return;
		}
		_stateToString[(int)Goalkeeper.States.None] = "Event None";
		_stateToString[(int)Goalkeeper.States.Idle] = "Event Idle";
		_stateToString[(int)Goalkeeper.States.Moving] = "Event Moving";
		_stateToString[(int)Goalkeeper.States.Passing] = "Event Passing";
		_stateToString[(int)Goalkeeper.States.Tackling] = "Event Tackling";
		_stateToString[(int)Goalkeeper.States.IdleWithBall] = "Event Idle With Ball";
		_stateToString[(int)Goalkeeper.States.TacklingWithBall] = "Event Tackle With Ball";
		_stateToString[(int)Goalkeeper.States.PickingUpBall] = "Event Pick Up Ball";
		_stateToString[(int)Goalkeeper.States.DefendingFront] = "Event Defending Front";
		_stateToString[(int)Goalkeeper.States.DefendingLeft] = "Event Defending Left";
		_stateToString[(int)Goalkeeper.States.DefendingRight] = "Event Defending Right";

		// The keys are FSM state names and must match them exactly; an active state missing here
		// makes the base Update throw KeyNotFoundException.
		_stringToState["Idle"] = (int)Goalkeeper.States.Idle;
		_stringToState["Moving"] = (int)Goalkeeper.States.Moving;
		_stringToState["Passing"] = (int)Goalkeeper.States.Passing;
		_stringToState["Tackling"] = (int)Goalkeeper.States.Tackling;
		_stringToState["Idle With Ball"] = (int)Goalkeeper.States.IdleWithBall;
		_stringToState["Pick Up Ball"] = (int)Goalkeeper.States.PickingUpBall;
		_stringToState["Defending Front"] = (int)Goalkeeper.States.DefendingFront;
		_stringToState["Defending Left"] = (int)Goalkeeper.States.DefendingLeft;
		_stringToState["Defending Right"] = (int)Goalkeeper.States.DefendingRight;
		
		// Special states
		_stringToState["Defense"] = (int)Goalkeeper.States.Idle;
		_stringToState["Ball Received"] = (int)Goalkeeper.States.Idle;
		_stringToState["Passing Idle"] = (int)Goalkeeper.States.Idle;
	}
}
