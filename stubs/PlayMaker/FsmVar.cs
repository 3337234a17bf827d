// Stand-in for PlayMaker's FsmVar: an action field that takes an FSM variable of any type.
namespace HutongGames.PlayMaker
{
	public class FsmVar
	{
		private readonly NamedVariable m_variable;
		private object m_value;

		public FsmVar()
		{
		}

		internal FsmVar(NamedVariable p_variable)
		{
			m_variable = p_variable;
		}

		/// <summary>The name of the variable, or an empty string when none is chosen.</summary>
		public string Name
		{
			get { return m_variable != null ? m_variable.Name : string.Empty; }
		}

		/// <summary>The variable's value, boxed.</summary>
		public object Value
		{
			get { return m_variable != null ? m_variable.RawValue : m_value; }
			set
			{
				if (m_variable != null)
				{
					m_variable.RawValue = value;
				}
				else
				{
					m_value = value;
				}
			}
		}

		/// <summary>"Name: value" of the chosen variable, or "None".</summary>
		public string DebugString()
		{
			if (m_variable == null)
			{
				return "None";
			}
			object value = m_variable.RawValue;
			return m_variable.Name + ": " + (value != null ? value.ToString() : "null");
		}
	}
}
