// Stand-in for PlayMaker's typed variables FsmBool, FsmFloat, FsmInt, FsmString, FsmVector3 and
// FsmGameObject: a Value, and an implicit conversion from the plain value (an unnamed literal).
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	/// <summary>What every typed variable holds: its Value, seen by the reader as its type and boxed.</summary>
	public abstract class FsmValue<T> : NamedVariable
	{
		private T m_value;

		protected FsmValue(T p_value)
		{
			m_value = p_value;
		}

		public T Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(T); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (T)value; }
		}
	}

	public class FsmBool : FsmValue<bool>
	{
		public FsmBool() : base(default(bool)) { }

		public static implicit operator FsmBool(bool p_value)
		{
			return new FsmBool { Value = p_value };
		}
	}

	public class FsmFloat : FsmValue<float>
	{
		public FsmFloat() : base(default(float)) { }

		public static implicit operator FsmFloat(float p_value)
		{
			return new FsmFloat { Value = p_value };
		}
	}

	public class FsmInt : FsmValue<int>
	{
		public FsmInt() : base(default(int)) { }

		public static implicit operator FsmInt(int p_value)
		{
			return new FsmInt { Value = p_value };
		}
	}

	public class FsmString : FsmValue<string>
	{
		public FsmString() : base(string.Empty) { }

		public static implicit operator FsmString(string p_value)
		{
			return new FsmString { Value = p_value };
		}
	}

	public class FsmVector3 : FsmValue<Vector3>
	{
		public FsmVector3() : base(default(Vector3)) { }

		public static implicit operator FsmVector3(Vector3 p_value)
		{
			return new FsmVector3 { Value = p_value };
		}
	}

	public class FsmGameObject : FsmValue<GameObject>
	{
		public FsmGameObject() : base(default(GameObject)) { }

		public static implicit operator FsmGameObject(GameObject p_value)
		{
			return new FsmGameObject { Value = p_value };
		}
	}
}
