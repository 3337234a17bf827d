// Stand-in for the engine's Object: a destroyed object compares equal to null, Destroy waits for the
// end of the frame, Instantiate clones a whole hierarchy, Find* searches the live scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string m_name;
		internal bool m_destroyed;
		private static int s_nextId = 1;
		internal int m_id = s_nextId++;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string p_name) { m_name = p_name; }

		public int GetInstanceID() { return m_id; }

		/// <summary>A copy of this object with a new identity, as Instantiate makes of an asset.</summary>
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_id = s_nextId++;
			copy.m_destroyed = false;
			copy.m_name = m_name + "(Clone)";
			return copy;
		}

		internal static bool IsNull(Object p_object)
		{
			return (object)p_object == null || p_object.m_destroyed;
		}

		public static bool operator ==(Object p_a, Object p_b)
		{
			bool aNull = IsNull(p_a);
			bool bNull = IsNull(p_b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(p_a, p_b);
		}

		public static bool operator !=(Object p_a, Object p_b)
		{
			return !(p_a == p_b);
		}

		public static implicit operator bool(Object p_object)
		{
			return !IsNull(p_object);
		}

		public override bool Equals(object p_other)
		{
			Object other = p_other as Object;
			if ((object)other == null && p_other != null)
			{
				return false;
			}
			return this == other;
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		public override string ToString()
		{
			return m_name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object p_object, float p_delay = 0f)
		{
			Engine.Destroy(p_object, p_delay);
		}

		public static void DestroyObject(Object p_object, float p_delay = 0f)
		{
			Engine.Destroy(p_object, p_delay);
		}

		public static void DestroyImmediate(Object p_object)
		{
			Engine.DestroyNow(p_object);
		}

		public static void DontDestroyOnLoad(Object p_object)
		{
			GameObject go = p_object as GameObject;
			if (go == null && p_object is Component)
			{
				go = ((Component)p_object).gameObject;
			}
			if (go != null)
			{
				go.m_keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object p_original)
		{
			return Cloner.Instantiate(p_original, null, null);
		}

		public static Object Instantiate(Object p_original, Vector3 p_position, Quaternion p_rotation)
		{
			return Cloner.Instantiate(p_original, p_position, p_rotation);
		}

		public static T Instantiate<T>(T p_original) where T : Object
		{
			return (T)Cloner.Instantiate(p_original, null, null);
		}

		public static Object FindObjectOfType(Type p_type)
		{
			// Each result is taken as a Component, so only components can be found here. Unity's
			// version also finds other object types, such as GameObject.
			foreach (Component component in Engine.LiveComponents(p_type))
			{
				return component;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectOfType(typeof(T)) as T;
		}

		public static Object[] FindObjectsOfType(Type p_type)
		{
			List<Object> found = new List<Object>();
			foreach (Component component in Engine.LiveComponents(p_type))
			{
				found.Add(component);
			}
			return found.ToArray();
		}
	}
}
