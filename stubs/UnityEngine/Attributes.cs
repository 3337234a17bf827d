// Stand-in for the engine's script attributes; they only mark fields and classes here, except
// RequireComponent (AddComponent adds the required ones) and SerializeField (Instantiate copies it).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type p_type)
		{
			m_Type0 = p_type;
		}

		public RequireComponent(Type p_type0, Type p_type1)
		{
			m_Type0 = p_type0;
			m_Type1 = p_type1;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float p_min, float p_max)
		{
			min = p_min;
			max = p_max;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem;

		public ContextMenu(string p_item)
		{
			menuItem = p_item;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>The engine's social platform namespace is imported by a script; nothing in it is called.</summary>
	public interface ILocalUser
	{
	}
}
