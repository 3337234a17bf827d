// Part of the engine stand-in: the serialized form of assets and scene data, read from JSON. Field
// values are set by name (fields, or settable properties of the engine's own components); vectors and
// colours are number arrays, enums are names, {"ref": "child/path"} points inside the prefab being
// read, {"asset": "path"} is a Resources.Load, and other objects (clips, materials) may be written inline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonFields
	{
		private const BindingFlags c_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Apply(object p_target, JsonElement p_fields, GameObject p_root)
		{
			foreach (JsonProperty property in p_fields.EnumerateObject())
			{
				if (property.Name == "type")
				{
					continue;
				}
				Type type = p_target.GetType();
				FieldInfo field = FindField(type, property.Name);
				if (field != null)
				{
					field.SetValue(p_target, Convert(property.Value, field.FieldType, p_root));
					continue;
				}
				PropertyInfo setter = type.GetProperty(property.Name, c_flags);
				if (setter != null && setter.CanWrite)
				{
					setter.SetValue(p_target, Convert(property.Value, setter.PropertyType, p_root));
					continue;
				}
				throw new InvalidOperationException("No field '" + property.Name + "' in " + type.FullName);
			}
		}

		private static FieldInfo FindField(Type p_type, string p_name)
		{
			for (Type t = p_type; t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(p_name, c_flags | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}
			return null;
		}

		internal static object Convert(JsonElement p_value, Type p_type, GameObject p_root)
		{
			if (p_value.ValueKind == JsonValueKind.Null)
			{
				return p_type.IsValueType ? Activator.CreateInstance(p_type) : null;
			}
			if (typeof(Object).IsAssignableFrom(p_type))
			{
				return Reference(p_value, p_type, p_root);
			}
			if (p_type.IsEnum)
			{
				return p_value.ValueKind == JsonValueKind.String ? Enum.Parse(p_type, p_value.GetString()) : Enum.ToObject(p_type, p_value.GetInt64());
			}
			if (p_type == typeof(string))
			{
				return p_value.ValueKind == JsonValueKind.String ? p_value.GetString() : p_value.GetRawText();
			}
			if (p_type == typeof(bool))
			{
				return p_value.GetBoolean();
			}
			if (p_type.IsPrimitive)
			{
				return System.Convert.ChangeType(p_value.GetDouble(), p_type, CultureInfo.InvariantCulture);
			}
			if (p_type == typeof(Vector2) || p_type == typeof(Vector3) || p_type == typeof(Vector4) || p_type == typeof(Quaternion) || p_type == typeof(Color) || p_type == typeof(Rect))
			{
				List<float> n = new List<float>();
				foreach (JsonElement item in p_value.EnumerateArray())
				{
					n.Add((float)item.GetDouble());
				}
				while (n.Count < 4)
				{
					n.Add(p_type == typeof(Color) ? 1f : 0f);
				}
				if (p_type == typeof(Vector2)) return new Vector2(n[0], n[1]);
				if (p_type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
				if (p_type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
				if (p_type == typeof(Color)) return new Color(n[0], n[1], n[2], n[3]);
				if (p_type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
				return p_value.GetArrayLength() == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
			}
			if (p_type.IsArray)
			{
				Type elementType = p_type.GetElementType();
				Array array = Array.CreateInstance(elementType, p_value.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in p_value.EnumerateArray())
				{
					array.SetValue(Convert(item, elementType, p_root), i++);
				}
				return array;
			}
			if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(p_type);
				foreach (JsonElement item in p_value.EnumerateArray())
				{
					list.Add(Convert(item, p_type.GetGenericArguments()[0], p_root));
				}
				return list;
			}
			object instance = Cloner.NewInstance(p_type);
			Apply(instance, p_value, p_root);
			return instance;
		}

		private static object Reference(JsonElement p_value, Type p_type, GameObject p_root)
		{
			JsonElement path;
			if (p_value.TryGetProperty("asset", out path))
			{
				return Resources.Load(path.GetString(), p_type);
			}
			if (!p_value.TryGetProperty("ref", out path) && !typeof(Component).IsAssignableFrom(p_type) && p_type != typeof(GameObject))
			{
				Object inline = (Object)Cloner.NewInstance(p_type);
				Apply(inline, p_value, p_root);
				return inline;
			}
			if (path.ValueKind != JsonValueKind.String || p_root == null)
			{
				throw new InvalidOperationException("Cannot read a " + p_type.Name + " from " + p_value.GetRawText());
			}
			Transform found = p_root.transform.Find(path.GetString());
			if (found == null)
			{
				throw new InvalidOperationException("No object '" + path.GetString() + "' in " + p_root.name);
			}
			if (p_type == typeof(GameObject))
			{
				return found.gameObject;
			}
			return found.gameObject.GetComponent(p_type);
		}
	}
}
