// Stand-in for PlayMaker's FsmTemplate: a state machine graph as an asset, loaded from Resources JSON
// (start state, events, variables, global transitions, states with their actions and transitions).
// Each PlayMakerFSM builds its own running Fsm from it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FsmTemplate : ScriptableObject
{
	[Serializable]
	public class TransitionData
	{
		public string @event;
		public string to;
	}

	[Serializable]
	public class StateData
	{
		public string name;

		/// <summary>Each action as its JSON object's text: "type" names the action class, the other
		/// properties are its fields.</summary>
		public List<string> actions = new List<string>();

		public List<TransitionData> transitions = new List<TransitionData>();
	}

	/// <summary>The state entered when the FSM starts; the first state when empty.</summary>
	public string startState;

	/// <summary>Declared event names; the names used by transitions are added to them.</summary>
	public List<string> events = new List<string>();

	/// <summary>The JSON text of {"ints": {name: value}, "floats": {...}, "bools": {...}, "strings": {...}}.</summary>
	public string variables;

	public List<TransitionData> globalTransitions = new List<TransitionData>();

	public List<StateData> states = new List<StateData>();
}
