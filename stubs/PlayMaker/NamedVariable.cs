// Stand-in for PlayMaker's NamedVariable: the base of the FSM variable types. A variable of the FSM has
// a name; an action field holding a literal has none; "none" is a field left unset (UseVariable, no name).
using System;

namespace HutongGames.PlayMaker
{
	public abstract class NamedVariable
	{
		private string m_name = string.Empty;
		private bool m_useVariable;

		public string Name
		{
			get { return m_name; }
			internal set { m_name = value ?? string.Empty; }
		}

		public bool UseVariable
		{
			get { return m_useVariable; }
			set { m_useVariable = value; }
		}

		/// <summary>True for a field that asks for a variable but names none.</summary>
		public bool IsNone
		{
			get { return m_useVariable && string.IsNullOrEmpty(m_name); }
		}

		/// <summary>The type of Value, for reading it from the template's JSON.</summary>
		internal abstract Type ValueType { get; }

		/// <summary>Value, boxed.</summary>
		internal abstract object RawValue { get; set; }
	}
}
