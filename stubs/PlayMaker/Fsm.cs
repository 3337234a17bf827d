// Stand-in for PlayMaker's Fsm: the running state machine of one PlayMakerFSM, built from an
// FsmTemplate with its own actions, variables and events. Events go to the active state's transition
// of that name, else to a global one; a transition exits every entered action of the state, then
// enters the target's actions in order; a state whose actions have all finished gets FINISHED.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class Fsm
	{
		internal const string c_finishedEvent = "FINISHED";
		private const int c_maxTransitionsPerFrame = 1000;

		private readonly GameObject m_owner;
		private readonly List<FsmEvent> m_events = new List<FsmEvent>();
		private readonly FsmVariables m_variables = new FsmVariables();
		private readonly List<FsmState> m_states = new List<FsmState>();
		private readonly List<FsmTransition> m_globalTransitions = new List<FsmTransition>();
		private readonly Queue<string> m_queuedEvents = new Queue<string>();
		private FsmState m_startState;
		private FsmState m_activeState;
		private FsmState m_nextState;
		private bool m_started;
		private bool m_busy;
		private bool m_exiting;
		private int m_loopFrame = -1;
		private int m_loopCount;

		/// <summary>Builds the running FSM of p_owner from a template (none: an FSM without states).</summary>
		internal Fsm(GameObject p_owner, FsmTemplate p_template)
		{
			m_owner = p_owner;
			if (p_template == null)
			{
				return;
			}
			foreach (string name in p_template.events)
			{
				GetEvent(name);
			}
			foreach (FsmTemplate.TransitionData transition in p_template.globalTransitions)
			{
				GetEvent(transition.@event);
			}
			foreach (FsmTemplate.StateData state in p_template.states)
			{
				foreach (FsmTemplate.TransitionData transition in state.transitions)
				{
					GetEvent(transition.@event);
				}
			}
			FsmReader.ReadVariables(p_template.variables, m_variables);
			foreach (FsmTemplate.StateData state in p_template.states)
			{
				if (FindState(state.name) != null)
				{
					throw new InvalidOperationException("Two states are named '" + state.name + "' in FSM template " + p_template.name);
				}
				m_states.Add(new FsmState(state.name));
			}
			foreach (FsmTemplate.TransitionData transition in p_template.globalTransitions)
			{
				m_globalTransitions.Add(new FsmTransition(transition.@event, TargetState(p_template, transition)));
			}
			for (int i = 0; i < m_states.Count; i++)
			{
				foreach (FsmTemplate.TransitionData transition in p_template.states[i].transitions)
				{
					m_states[i].m_transitions.Add(new FsmTransition(transition.@event, TargetState(p_template, transition)));
				}
				foreach (string action in p_template.states[i].actions)
				{
					m_states[i].m_actions.Add(FsmReader.CreateAction(action, this));
				}
			}
			if (!string.IsNullOrEmpty(p_template.startState))
			{
				m_startState = FindState(p_template.startState);
				if (m_startState == null)
				{
					throw new InvalidOperationException("No start state '" + p_template.startState + "' in FSM template " + p_template.name);
				}
			}
			else if (m_states.Count > 0)
			{
				m_startState = m_states[0];
			}
		}

		internal GameObject Owner
		{
			get { return m_owner; }
		}

		internal List<FsmEvent> Events
		{
			get { return m_events; }
		}

		internal FsmVariables Variables
		{
			get { return m_variables; }
		}

		internal bool Started
		{
			get { return m_started; }
		}

		internal string ActiveStateName
		{
			get { return m_activeState != null ? m_activeState.m_name : string.Empty; }
		}

		/// <summary>The target of an FsmOwnerDefault field: the owner (the only choice here).</summary>
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault p_ownerDefault)
		{
			return m_owner;
		}

		/// <summary>Sends an event to this FSM by its name; null is ignored.</summary>
		public void Event(FsmEvent p_event)
		{
			if (p_event != null)
			{
				SendEvent(p_event.Name);
			}
		}

		/// <summary>The FSM's event of that name, added when it has none.</summary>
		internal FsmEvent GetEvent(string p_name)
		{
			foreach (FsmEvent known in m_events)
			{
				if (known.Name == p_name)
				{
					return known;
				}
			}
			FsmEvent added = new FsmEvent(p_name);
			m_events.Add(added);
			return added;
		}

		/// <summary>Enters the start state.</summary>
		internal void Start()
		{
			if (m_started)
			{
				return;
			}
			m_started = true;
			m_nextState = m_startState;
			Process(null);
		}

		/// <summary>Stops the FSM for good (its template was replaced): no more events or updates.</summary>
		internal void Stop()
		{
			m_started = false;
			m_nextState = null;
			m_queuedEvents.Clear();
		}

		/// <summary>An event while a transition is exiting, or already decided, waits for it to complete;
		/// otherwise it decides the next transition at once, which runs when the current action call returns.</summary>
		internal void SendEvent(string p_name)
		{
			if (!m_started || m_activeState == null)
			{
				return;
			}
			if (m_exiting || m_nextState != null)
			{
				m_queuedEvents.Enqueue(p_name);
				return;
			}
			FsmState target = TargetOf(p_name);
			if (target == null)
			{
				return;
			}
			m_nextState = target;
			if (!m_busy)
			{
				Process(null);
			}
		}

		internal void Update()
		{
			UpdateActions(p_action => p_action.OnUpdate());
		}

		internal void FixedUpdate()
		{
			UpdateActions(p_action => p_action.OnFixedUpdate());
		}

		internal void LateUpdate()
		{
			UpdateActions(p_action => p_action.OnLateUpdate());
		}

		/// <summary>Calls the entered, unfinished actions of the active state until one causes a
		/// transition; then FINISHED when all have finished.</summary>
		private void UpdateActions(Action<FsmStateAction> p_call)
		{
			if (!m_started || m_busy || m_activeState == null)
			{
				return;
			}
			Process(() =>
			{
				foreach (FsmStateAction action in m_activeState.m_actions.ToArray())
				{
					if (action.m_entered && !action.m_finished)
					{
						p_call(action);
						if (m_nextState != null || !m_started)
						{
							return;
						}
					}
				}
				CheckFinished();
			});
		}

		/// <summary>Runs p_body, then the transitions it decided and the events waiting, in order. An
		/// exception drops what was waiting and goes on to the caller.</summary>
		private void Process(Action p_body)
		{
			m_busy = true;
			try
			{
				if (p_body != null)
				{
					p_body();
				}
				while (m_started)
				{
					if (m_nextState == null)
					{
						if (m_queuedEvents.Count == 0)
						{
							break;
						}
						m_nextState = TargetOf(m_queuedEvents.Dequeue());
						continue;
					}
					if (!CountTransition())
					{
						break;
					}
					FsmState target = m_nextState;
					ExitActiveState();
					m_nextState = null;
					EnterState(target);
				}
			}
			catch
			{
				m_nextState = null;
				m_queuedEvents.Clear();
				throw;
			}
			finally
			{
				m_busy = false;
				m_exiting = false;
			}
		}

		/// <summary>Counts a transition; past the cap in one frame the FSM is taken for looping and stops
		/// changing state for the rest of the frame.</summary>
		private bool CountTransition()
		{
			if (m_loopFrame != Time.frameCount)
			{
				m_loopFrame = Time.frameCount;
				m_loopCount = 0;
			}
			if (++m_loopCount <= c_maxTransitionsPerFrame)
			{
				return true;
			}
			Debug.LogError("FSM of " + m_owner.name + ": more than " + c_maxTransitionsPerFrame + " transitions in a frame, stopped in state " + ActiveStateName);
			m_nextState = null;
			m_queuedEvents.Clear();
			return false;
		}

		private void ExitActiveState()
		{
			if (m_activeState == null)
			{
				return;
			}
			m_exiting = true;
			try
			{
				foreach (FsmStateAction action in m_activeState.m_actions)
				{
					if (action.m_entered)
					{
						action.m_entered = false;
						action.OnExit();
					}
				}
			}
			finally
			{
				m_exiting = false;
			}
		}

		/// <summary>Enters the actions in order; one whose OnEnter decided a transition is the last.</summary>
		private void EnterState(FsmState p_state)
		{
			m_activeState = p_state;
			p_state.m_finishedSent = false;
			foreach (FsmStateAction action in p_state.m_actions)
			{
				action.m_entered = false;
				action.m_finished = false;
			}
			foreach (FsmStateAction action in p_state.m_actions)
			{
				action.m_entered = true;
				action.OnEnter();
				if (m_nextState != null || !m_started)
				{
					return;
				}
			}
			CheckFinished();
		}

		/// <summary>Sends FINISHED once per entry, when every action of the active state has finished.</summary>
		private void CheckFinished()
		{
			if (m_activeState == null || m_activeState.m_finishedSent || !m_activeState.AllFinished)
			{
				return;
			}
			m_activeState.m_finishedSent = true;
			SendEvent(c_finishedEvent);
		}

		private FsmState TargetOf(string p_eventName)
		{
			if (m_activeState == null)
			{
				return null;
			}
			return FsmTransition.Find(m_activeState.m_transitions, p_eventName) ?? FsmTransition.Find(m_globalTransitions, p_eventName);
		}

		private FsmState FindState(string p_name)
		{
			foreach (FsmState state in m_states)
			{
				if (state.m_name == p_name)
				{
					return state;
				}
			}
			return null;
		}

		private FsmState TargetState(FsmTemplate p_template, FsmTemplate.TransitionData p_transition)
		{
			if (string.IsNullOrEmpty(p_transition.@event))
			{
				throw new InvalidOperationException("A transition to '" + p_transition.to + "' has no event in FSM template " + p_template.name);
			}
			FsmState target = FindState(p_transition.to);
			if (target == null)
			{
				throw new InvalidOperationException("Transition '" + p_transition.@event + "' goes to no state '" + p_transition.to + "' in FSM template " + p_template.name);
			}
			return target;
		}
	}
}
