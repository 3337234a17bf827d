// Stand-in for PlayMaker's FsmVariables: the named variables of one running FSM, made from its
// template; action fields bound by name share these very objects.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	public class FsmVariables
	{
		private readonly Dictionary<string, NamedVariable> m_variables = new Dictionary<string, NamedVariable>();

		/// <summary>The int variable of that name, or null.</summary>
		public FsmInt GetFsmInt(string p_name)
		{
			return Find(p_name) as FsmInt;
		}

		internal NamedVariable Find(string p_name)
		{
			NamedVariable found;
			return p_name != null && m_variables.TryGetValue(p_name, out found) ? found : null;
		}

		internal void Add(NamedVariable p_variable)
		{
			if (m_variables.ContainsKey(p_variable.Name))
			{
				throw new System.InvalidOperationException("Two FSM variables are named '" + p_variable.Name + "'");
			}
			m_variables.Add(p_variable.Name, p_variable);
		}
	}
}
