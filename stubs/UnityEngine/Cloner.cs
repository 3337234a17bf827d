// Part of the engine stand-in: Instantiate. A GameObject is cloned with its children and its
// components' serialized fields (public or [SerializeField]); references into the original hierarchy
// point into the clone; then the clone's scripts wake up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object p_original, Vector3? p_position, Quaternion? p_rotation)
		{
			if (Object.IsNull(p_original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceObject = p_original as GameObject;
			Component sourceComponent = p_original as Component;
			if (sourceObject == null && sourceComponent == null)
			{
				return p_original.CloneAsset();
			}
			if (sourceObject == null)
			{
				sourceObject = sourceComponent.gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneObject(sourceObject, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			clone.name = sourceObject.name + "(Clone)";
			if (p_position.HasValue)
			{
				clone.transform.localPosition = p_position.Value;
				clone.transform.localRotation = p_rotation.Value;
			}
			List<GameObject> subtree = new List<GameObject>();
			clone.CollectSubtree(subtree);
			foreach (GameObject go in subtree)
			{
				if (go.IsLive)
				{
					go.OnBecameLive();
				}
			}
			return sourceComponent != null ? map[sourceComponent] : clone;
		}

		private static GameObject CloneObject(GameObject p_source, Transform p_parent, Dictionary<Object, Object> p_map)
		{
			GameObject copy = new GameObject(p_source.name, false);
			copy.m_activeSelf = p_source.m_activeSelf;
			copy.tag = p_source.tag;
			copy.layer = p_source.layer;
			p_map[p_source] = copy;
			p_map[p_source.transform] = copy.transform;
			copy.transform.m_localPosition = p_source.transform.m_localPosition;
			copy.transform.m_localRotation = p_source.transform.m_localRotation;
			copy.transform.m_localScale = p_source.transform.m_localScale;
			if (p_parent != null)
			{
				copy.transform.AttachTo(p_parent);
			}
			foreach (Component component in p_source.m_components)
			{
				if (!(component is Transform) && !component.m_destroyed)
				{
					p_map[component] = Engine.CreateComponent(component.GetType(), copy);
				}
			}
			foreach (Transform child in p_source.transform.m_children)
			{
				if (!child.m_destroyed)
				{
					CloneObject(child.gameObject, copy.transform, p_map);
				}
			}
			return copy;
		}

		/// <summary>The fields the engine serializes: public or [SerializeField], not [NonSerialized],
		/// of a type it can store.</summary>
		internal static IEnumerable<FieldInfo> SerializedFields(Type p_type)
		{
			for (Type t = p_type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || Attribute.IsDefined(field, typeof(NonSerializedAttribute)))
					{
						continue;
					}
					if (!field.IsPublic && field.GetCustomAttribute(typeof(SerializeField)) == null)
					{
						continue;
					}
					if (IsSerializable(field.FieldType))
					{
						yield return field;
					}
				}
			}
		}

		private static bool IsSerializable(Type p_type)
		{
			if (p_type.IsPrimitive || p_type.IsEnum || p_type == typeof(string) || typeof(Object).IsAssignableFrom(p_type))
			{
				return true;
			}
			if (p_type.IsArray)
			{
				// Nested arrays and lists such as int[][] or List<List<int>> pass this check
				// recursively, unlike in Unity, whose serializer skips such fields.
				return p_type.GetArrayRank() == 1 && IsSerializable(p_type.GetElementType());
			}
			if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(p_type.GetGenericArguments()[0]);
			}
			if (typeof(Delegate).IsAssignableFrom(p_type) || p_type.IsInterface || p_type.IsAbstract || p_type.IsGenericType)
			{
				return false;
			}
			return p_type.Namespace == "UnityEngine" || Attribute.IsDefined(p_type, typeof(SerializableAttribute));
		}

		private static void CopyFields(object p_source, object p_target, Dictionary<Object, Object> p_map)
		{
			foreach (FieldInfo field in SerializedFields(p_source.GetType()))
			{
				field.SetValue(p_target, Copy(field.GetValue(p_source), p_map));
			}
		}

		private static object Copy(object p_value, Dictionary<Object, Object> p_map)
		{
			if (p_value == null)
			{
				return null;
			}
			if (p_value is Object)
			{
				Object mapped;
				return p_map.TryGetValue((Object)p_value, out mapped) ? mapped : p_value;
			}
			Type type = p_value.GetType();
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.IsValueType && type.Namespace == "UnityEngine"))
			{
				return p_value;
			}
			if (type.IsArray)
			{
				Array source = (Array)p_value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(Copy(source.GetValue(i), p_map), i);
				}
				return copy;
			}
			if (p_value is IList && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)p_value)
				{
					copy.Add(Copy(item, p_map));
				}
				return copy;
			}
			object instance = NewInstance(type);
			CopyFields(p_value, instance, p_map);
			return instance;
		}

		/// <summary>As the engine's serializer leaves them: serialized arrays and lists empty, strings empty,
		/// serializable class fields made, never null.</summary>
		internal static void InitSerialized(object p_target, int p_depth = 0)
		{
			if (p_depth > 7)
			{
				return;
			}
			foreach (FieldInfo field in SerializedFields(p_target.GetType()))
			{
				Type type = field.FieldType;
				if (field.GetValue(p_target) != null || typeof(Object).IsAssignableFrom(type))
				{
					continue;
				}
				if (type == typeof(string))
				{
					field.SetValue(p_target, string.Empty);
				}
				else if (type.IsArray)
				{
					field.SetValue(p_target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (!type.IsValueType)
				{
					object value = NewInstance(type);
					if (!type.IsGenericType)
					{
						InitSerialized(value, p_depth + 1);
					}
					field.SetValue(p_target, value);
				}
			}
		}

		/// <summary>Makes an object as the engine does: with its parameterless constructor if it has one;
		/// otherwise no constructor of its own runs, only those of the nearest base class that has one.</summary>
		internal static object NewInstance(Type p_type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			ConstructorInfo constructor = p_type.GetConstructor(flags, null, Type.EmptyTypes, null);
			if (constructor != null)
			{
				return constructor.Invoke(null);
			}
			object instance = RuntimeHelpers.GetUninitializedObject(p_type);
			for (Type t = p_type.BaseType; t != null; t = t.BaseType)
			{
				ConstructorInfo baseConstructor = t.GetConstructor(flags, null, Type.EmptyTypes, null);
				if (baseConstructor != null)
				{
					baseConstructor.Invoke(instance, null);
					break;
				}
			}
			return instance;
		}
	}
}
