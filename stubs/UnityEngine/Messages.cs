// Part of the engine stand-in: finds and calls script methods by name, as SendMessage and the engine's
// own calls (Awake, Update, OnTriggerEnter, ...) do, private ones and inherited ones too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Candidates gathers the zero- or one-argument methods of the nearest class below
	/// MonoBehaviour that declares any, cached per type and name. Find picks a one-parameter method
	/// the value converts to, else a parameterless one. Invoke converts the value, calls the method
	/// and logs any exception. Send does this for each behaviour not destroyed.
	/// </summary>
	internal static class Messages
	{
		private const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<string, MethodInfo[]> s_cache = new Dictionary<string, MethodInfo[]>();

		/// <summary>The methods named p_name that take no argument or one, most derived first.</summary>
		private static MethodInfo[] Candidates(Type p_type, string p_name)
		{
			string key = p_type.AssemblyQualifiedName + ":" + p_name;
			MethodInfo[] found;
			if (!s_cache.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = p_type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo method in t.GetMethods(c_flags))
					{
						if (method.Name == p_name && method.GetParameters().Length <= 1 && !method.IsAbstract)
						{
							list.Add(method);
						}
					}
					if (list.Count > 0)
					{
						break;
					}
				}
				found = list.ToArray();
				s_cache[key] = found;
			}
			return found;
		}

		internal static MethodInfo Find(Type p_type, string p_name, object p_value)
		{
			MethodInfo[] candidates = Candidates(p_type, p_name);
			MethodInfo best = null;
			foreach (MethodInfo method in candidates)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && p_value != null && CanConvert(p_value, parameters[0].ParameterType))
				{
					return method;
				}
				if (best == null || (parameters.Length == 0 && p_value == null))
				{
					best = method;
				}
			}
			return best;
		}

		private static bool CanConvert(object p_value, Type p_type)
		{
			if (p_type.IsInstanceOfType(p_value))
			{
				return true;
			}
			return (p_type.IsEnum && (p_value is int || p_value is string)) || (p_type.IsPrimitive && p_value is IConvertible);
		}

		internal static object Convert(object p_value, Type p_type)
		{
			if (p_value == null)
			{
				return p_type.IsValueType ? Activator.CreateInstance(p_type) : null;
			}
			if (p_type.IsInstanceOfType(p_value))
			{
				return p_value;
			}
			if (p_type.IsEnum)
			{
				return p_value is string ? Enum.Parse(p_type, (string)p_value) : Enum.ToObject(p_type, p_value);
			}
			return System.Convert.ChangeType(p_value, p_type);
		}

		/// <summary>Calls p_name on one behaviour; returns whether it has such a method.</summary>
		internal static bool Invoke(MonoBehaviour p_target, string p_name, object p_value)
		{
			MethodInfo method = Find(p_target.GetType(), p_name, p_value);
			if (method == null)
			{
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			try
			{
				object[] args = parameters.Length == 0 ? null : new object[] { Convert(p_value, parameters[0].ParameterType) };
				method.Invoke(p_target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		/// <summary>SendMessage: every script on the object that has the method gets the call.</summary>
		internal static bool Send(GameObject p_target, string p_name, object p_value)
		{
			bool received = false;
			foreach (Component component in p_target.m_components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.m_destroyed)
				{
					received |= Invoke(behaviour, p_name, p_value);
				}
			}
			return received;
		}
	}
}
