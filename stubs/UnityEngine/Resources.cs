// Stand-in for the engine's Resources, TextAsset and ScriptableObject: Load reads
// 001_Velririo/Resources/<path>.json (a prefab GameObject or a ScriptableObject's fields) or
// .txt/.xml/.bytes/.html (a TextAsset); art (textures, clips, materials, fonts) is a blank placeholder,
// also for an untyped load of an art file shipped blank (a font: .ttf); anything else missing is null,
// as the engine answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Loads resources from files under EngineHost.ResourcesPath and caches each result by path and
	/// asked type; a JSON file becomes a prefab, whose objects and components are built before
	/// their fields are filled, or a typed asset, a text file becomes a TextAsset, and art types
	/// become blank placeholders.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		private static readonly string[] s_textExtensions = { ".txt", ".xml", ".bytes", ".html", ".csv" };

		public static Object Load(string p_path)
		{
			return Load(p_path, typeof(Object));
		}

		public static T Load<T>(string p_path) where T : Object
		{
			return Load(p_path, typeof(T)) as T;
		}

		public static Object Load(string p_path, Type p_type)
		{
			string key = p_path + "|" + p_type.FullName;
			Object loaded;
			if (s_cache.TryGetValue(key, out loaded) && !Object.IsNull(loaded))
			{
				return loaded;
			}
			loaded = Read(p_path, p_type);
			if (loaded != null)
			{
				s_cache[key] = loaded;
			}
			return loaded;
		}

		private static Object Read(string p_path, Type p_type)
		{
			string file = Path.Combine(EngineHost.ResourcesPath, p_path);
			// A .json file is never read as a TextAsset: asked for a type it does not build, the
			// load gives null, unlike Unity, where such a file loads as a TextAsset.
			if (File.Exists(file + ".json") && !IsArt(p_type))
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file + ".json")))
				{
					Object asset = ReadAsset(document.RootElement, Path.GetFileName(p_path));
					return p_type.IsInstanceOfType(asset) ? asset : null;
				}
			}
			foreach (string extension in s_textExtensions)
			{
				if (File.Exists(file + extension) && p_type.IsAssignableFrom(typeof(TextAsset)))
				{
					TextAsset text = new TextAsset(File.ReadAllBytes(file + extension));
					text.name = Path.GetFileName(p_path);
					return text;
				}
			}
			if (File.Exists(file + ".ttf") && p_type.IsAssignableFrom(typeof(Font)))
			{
				p_type = typeof(Font);
			}
			// An art type gives a blank placeholder even when no file exists, unlike Unity, which
			// gives null for a missing asset.
			if (IsArt(p_type))
			{
				Object placeholder = (Object)Activator.CreateInstance(p_type == typeof(Texture) ? typeof(Texture2D) : p_type);
				placeholder.name = Path.GetFileName(p_path);
				return placeholder;
			}
			return null;
		}

		private static bool IsArt(Type p_type)
		{
			return typeof(Texture).IsAssignableFrom(p_type) || p_type == typeof(AudioClip) || p_type == typeof(Material)
				|| p_type == typeof(Font) || p_type == typeof(Shader) || p_type == typeof(AnimationClip);
		}

		internal static JsonElement ReadJson(string p_path)
		{
			string file = Path.Combine(EngineHost.ResourcesPath, p_path + ".json");
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
			{
				return document.RootElement.Clone();
			}
		}

		private static Object ReadAsset(JsonElement p_root, string p_name)
		{
			JsonElement type;
			if (p_root.TryGetProperty("type", out type) && !p_root.TryGetProperty("components", out _))
			{
				Object asset = (Object)Cloner.NewInstance(TypeByName(type.GetString()));
				Cloner.InitSerialized(asset);
				asset.name = p_name;
				JsonFields.Apply(asset, p_root, null);
				return asset;
			}
			GameObject prefab = Build(p_root, null, p_name);
			ApplyComponents(prefab, p_root, prefab);
			return prefab;
		}

		/// <summary>Builds a prefab's objects and components (no fields yet), in asset state: not in the scene.</summary>
		private static GameObject Build(JsonElement p_node, Transform p_parent, string p_name)
		{
			JsonElement value;
			string name = p_node.TryGetProperty("name", out value) ? value.GetString() : p_name;
			GameObject go = new GameObject(name, true);
			if (p_node.TryGetProperty("tag", out value)) go.tag = value.GetString();
			if (p_node.TryGetProperty("layer", out value)) go.layer = value.GetInt32();
			if (p_node.TryGetProperty("active", out value)) go.m_activeSelf = value.GetBoolean();
			if (p_node.TryGetProperty("position", out value)) go.transform.m_localPosition = (Vector3)JsonFields.Convert(value, typeof(Vector3), null);
			if (p_node.TryGetProperty("rotation", out value)) go.transform.m_localRotation = (Quaternion)JsonFields.Convert(value, typeof(Quaternion), null);
			if (p_node.TryGetProperty("scale", out value)) go.transform.m_localScale = (Vector3)JsonFields.Convert(value, typeof(Vector3), null);
			if (p_parent != null)
			{
				go.transform.AttachTo(p_parent);
			}
			if (p_node.TryGetProperty("components", out value))
			{
				foreach (JsonElement component in value.EnumerateArray())
				{
					Engine.CreateComponent(TypeByName(component.GetProperty("type").GetString()), go);
				}
			}
			if (p_node.TryGetProperty("children", out value))
			{
				foreach (JsonElement child in value.EnumerateArray())
				{
					Build(child, go.transform, "GameObject");
				}
			}
			return go;
		}

		private static void ApplyComponents(GameObject p_object, JsonElement p_node, GameObject p_root)
		{
			JsonElement value;
			if (p_node.TryGetProperty("components", out value))
			{
				int index = 1;
				foreach (JsonElement component in value.EnumerateArray())
				{
					JsonFields.Apply(p_object.m_components[index++], component, p_root);
				}
			}
			if (p_node.TryGetProperty("children", out value))
			{
				int index = 0;
				foreach (JsonElement child in value.EnumerateArray())
				{
					ApplyComponents(p_object.transform.m_children[index++].gameObject, child, p_root);
				}
			}
		}

		private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		/// <summary>Finds a script or engine type by its full or short name in the loaded assemblies.</summary>
		internal static Type TypeByName(string p_name)
		{
			Type found;
			if (s_types.TryGetValue(p_name, out found))
			{
				return found;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					continue;
				}
				foreach (Type type in assembly.GetTypes())
				{
					if (type.FullName == p_name || type.Name == p_name)
					{
						s_types[p_name] = type;
						return type;
					}
				}
			}
			throw new InvalidOperationException("Unknown type " + p_name);
		}

		internal static void Reset()
		{
			s_cache.Clear();
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		public TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] p_bytes)
		{
			m_bytes = p_bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type p_type)
		{
			ScriptableObject instance = (ScriptableObject)Cloner.NewInstance(p_type);
			Cloner.InitSerialized(instance);
			instance.name = string.Empty;
			return instance;
		}
	}
}
