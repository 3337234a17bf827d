// Stand-in for PlayMaker's FsmState and FsmTransition: a state of a running Fsm (its action instances
// and its transitions, an event name each going to a target state).
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	internal sealed class FsmState
	{
		internal readonly string m_name;
		internal readonly List<FsmStateAction> m_actions = new List<FsmStateAction>();
		internal readonly List<FsmTransition> m_transitions = new List<FsmTransition>();

		/// <summary>Whether FINISHED was already sent in this entry of the state.</summary>
		internal bool m_finishedSent;

		internal FsmState(string p_name)
		{
			m_name = p_name;
		}

		internal bool AllFinished
		{
			get
			{
				foreach (FsmStateAction action in m_actions)
				{
					if (!action.m_finished)
					{
						return false;
					}
				}
				return true;
			}
		}
	}

	internal sealed class FsmTransition
	{
		internal readonly string m_eventName;
		internal readonly FsmState m_target;

		internal FsmTransition(string p_eventName, FsmState p_target)
		{
			m_eventName = p_eventName;
			m_target = p_target;
		}

		/// <summary>The target of the first transition for the event, or null.</summary>
		internal static FsmState Find(List<FsmTransition> p_transitions, string p_eventName)
		{
			foreach (FsmTransition transition in p_transitions)
			{
				if (transition.m_eventName == p_eventName)
				{
					return transition.m_target;
				}
			}
			return null;
		}
	}
}
