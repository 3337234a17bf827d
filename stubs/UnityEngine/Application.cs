// Stand-in for the engine's Application, PlayerPrefs (kept in a file under persistentDataPath),
// AsyncOperation and Debug (messages go to the callbacks registered with RegisterLogCallback).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown,
		Hungarian = Hugarian
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	/// <summary>
	/// Only isDone is kept here, while Unity's AsyncOperation also has progress, priority and
	/// allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Application
	{
		internal static string s_loadedLevelName = string.Empty;

		public delegate void LogCallback(string p_condition, string p_stackTrace, LogType p_type);

		private static readonly List<LogCallback> s_logCallbacks = new List<LogCallback>();

		public static int targetFrameRate = -1;

		/// <summary>The folder exists, as the engine makes it.</summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		public static string dataPath { get { return EngineHost.DataPath; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static int loadedLevel { get { return EngineHost.Scenes.IndexOf(s_loadedLevelName); } }

		/// <summary>The load happens at the end of the frame.</summary>
		public static void LoadLevel(string p_name)
		{
			Engine.s_pendingLevel = p_name;
			Engine.s_pendingOperation = null;
		}

		public static AsyncOperation LoadLevelAsync(string p_name)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.s_pendingLevel = p_name;
			Engine.s_pendingOperation = operation;
			return operation;
		}

		public static void ExternalCall(string p_functionName, params object[] p_args)
		{
			Services.WebPage.Call(p_functionName, p_args);
		}

		public static void OpenURL(string p_url)
		{
			Services.WebPage.OpenURL(p_url);
		}

		/// <summary>
		/// Every distinct callback is kept and all of them are called, and null clears the list,
		/// while Unity keeps one handler that each call replaces.
		/// </summary>
		public static void RegisterLogCallback(LogCallback p_callback)
		{
			if (p_callback == null)
			{
				s_logCallbacks.Clear();
			}
			else if (!s_logCallbacks.Contains(p_callback))
			{
				s_logCallbacks.Add(p_callback);
			}
		}

		internal static void Log(string p_message, string p_stackTrace, LogType p_type)
		{
			foreach (LogCallback callback in s_logCallbacks.ToArray())
			{
				callback(p_message, p_stackTrace, p_type);
			}
		}
	}

	public static class Debug
	{
		/// <summary>The host runs the game as a release build.</summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object p_message) { Application.Log(Text(p_message), string.Empty, LogType.Log); }
		/// <summary>
		/// The context is dropped here and in the other context overloads, while Unity uses it to
		/// highlight the object when the message is selected in the editor console.
		/// </summary>
		public static void Log(object p_message, Object p_context) { Log(p_message); }
		public static void LogWarning(object p_message) { Application.Log(Text(p_message), string.Empty, LogType.Warning); }
		public static void LogWarning(object p_message, Object p_context) { LogWarning(p_message); }
		public static void LogError(object p_message) { Application.Log(Text(p_message), string.Empty, LogType.Error); }
		public static void LogError(object p_message, Object p_context) { LogError(p_message); }
		public static void LogException(Exception p_exception) { Application.Log(p_exception.GetType().Name + ": " + p_exception.Message, p_exception.StackTrace, LogType.Exception); }

		/// <summary>
		/// The DrawLine overloads do nothing here, while in Unity they draw a line in the editor's
		/// Scene view.
		/// </summary>
		public static void DrawLine(Vector3 p_start, Vector3 p_end) { }
		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color) { }
		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color, float p_duration) { }
		public static void DrawLine(Vector3 p_start, Vector3 p_end, Color p_color, float p_duration, bool p_depthTest) { }

		private static string Text(object p_message)
		{
			return p_message == null ? "Null" : p_message.ToString();
		}
	}

	/// <summary>Kept in PlayerPrefs.json under persistentDataPath; written by Save, as the engine
	/// writes on Save or on quitting.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;
		private static string s_file;

		private static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_values == null || s_file != file)
				{
					s_file = file;
					s_values = new Dictionary<string, object>();
					if (File.Exists(file))
					{
						using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file)))
						{
							foreach (JsonProperty property in document.RootElement.EnumerateObject())
							{
								JsonElement value = property.Value;
								if (value.ValueKind == JsonValueKind.String)
								{
									s_values[property.Name] = value.GetString();
								}
								else if (value.TryGetInt32(out int whole))
								{
									s_values[property.Name] = whole;
								}
								else
								{
									s_values[property.Name] = (float)value.GetDouble();
								}
							}
						}
					}
				}
				return s_values;
			}
		}

		public static bool HasKey(string p_key) { return Values.ContainsKey(p_key); }
		public static void DeleteKey(string p_key) { Values.Remove(p_key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetString(string p_key, string p_value) { Values[p_key] = p_value; }
		public static void SetInt(string p_key, int p_value) { Values[p_key] = p_value; }
		public static void SetFloat(string p_key, float p_value) { Values[p_key] = p_value; }

		public static string GetString(string p_key, string p_default = "")
		{
			object value;
			return Values.TryGetValue(p_key, out value) && value is string ? (string)value : p_default;
		}

		public static int GetInt(string p_key, int p_default = 0)
		{
			object value;
			return Values.TryGetValue(p_key, out value) && value is int ? (int)value : p_default;
		}

		public static float GetFloat(string p_key, float p_default = 0f)
		{
			object value;
			return Values.TryGetValue(p_key, out value) && value is float ? (float)value : p_default;
		}

		public static void Save()
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
		}
	}
}
