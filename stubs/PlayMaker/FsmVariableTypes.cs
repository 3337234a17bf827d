// Stand-in for PlayMaker's typed variables FsmBool, FsmFloat, FsmInt, FsmString, FsmVector3 and
// FsmGameObject: a Value, and an implicit conversion from the plain value (an unnamed literal).
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	public class FsmBool : NamedVariable
	{
		private bool m_value;

		public bool Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(bool); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (bool)value; }
		}

		public static implicit operator FsmBool(bool p_value)
		{
			return new FsmBool { Value = p_value };
		}
	}

	public class FsmFloat : NamedVariable
	{
		private float m_value;

		public float Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(float); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (float)value; }
		}

		public static implicit operator FsmFloat(float p_value)
		{
			return new FsmFloat { Value = p_value };
		}
	}

	public class FsmInt : NamedVariable
	{
		private int m_value;

		public int Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(int); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (int)value; }
		}

		public static implicit operator FsmInt(int p_value)
		{
			return new FsmInt { Value = p_value };
		}
	}

	public class FsmString : NamedVariable
	{
		private string m_value = string.Empty;

		public string Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(string); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (string)value; }
		}

		public static implicit operator FsmString(string p_value)
		{
			return new FsmString { Value = p_value };
		}
	}

	public class FsmVector3 : NamedVariable
	{
		private Vector3 m_value;

		public Vector3 Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(Vector3); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (Vector3)value; }
		}

		public static implicit operator FsmVector3(Vector3 p_value)
		{
			return new FsmVector3 { Value = p_value };
		}
	}

	public class FsmGameObject : NamedVariable
	{
		private GameObject m_value;

		public GameObject Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		internal override Type ValueType
		{
			get { return typeof(GameObject); }
		}

		internal override object RawValue
		{
			get { return m_value; }
			set { m_value = (GameObject)value; }
		}

		public static implicit operator FsmGameObject(GameObject p_value)
		{
			return new FsmGameObject { Value = p_value };
		}
	}
}
