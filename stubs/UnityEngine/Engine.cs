// Part of the engine stand-in: the scene's objects, the frame loop (Start, fixed steps with physics,
// Update, coroutines, Invoke, animation, LateUpdate, OnPreRender of the cameras' behaviours,
// destruction, level loads) and Time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		private sealed class PendingInvoke
		{
			public MonoBehaviour Target;
			public string Method;
			public float Time;
			public float Repeat;
		}

		private sealed class PendingDestroy
		{
			public Object Target;
			public float Time;
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		private static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();
		internal static string s_pendingLevel;
		internal static AsyncOperation s_pendingOperation;
		private static float s_fixedTime;

		internal static void Register(GameObject p_object)
		{
			s_objects.Add(p_object);
		}

		internal static Component CreateComponent(Type p_type, GameObject p_owner)
		{
			Component component = (Component)Cloner.NewInstance(p_type);
			Cloner.InitSerialized(component);
			component.m_gameObject = p_owner;
			p_owner.m_components.Add(component);
			return component;
		}

		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed)
				{
					live.Add(go);
				}
			}
			return live;
		}

		internal static IEnumerable<Component> LiveComponents(Type p_type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in go.m_components.ToArray())
				{
					if (!component.m_destroyed && p_type.IsInstanceOfType(component))
					{
						yield return component;
					}
				}
			}
		}

		/// <summary>Every enabled script of the active scene objects, in scene order.</summary>
		private static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (Component component in LiveComponents(typeof(MonoBehaviour)))
			{
				MonoBehaviour behaviour = (MonoBehaviour)component;
				if (behaviour.enabled && behaviour.m_awoken)
				{
					list.Add(behaviour);
				}
			}
			return list;
		}

		internal static void ScheduleStart(MonoBehaviour p_behaviour)
		{
			if (!p_behaviour.m_started && !s_startQueue.Contains(p_behaviour))
			{
				s_startQueue.Add(p_behaviour);
			}
		}

		internal static void AddCoroutine(Coroutine p_coroutine)
		{
			s_coroutines.Add(p_coroutine);
		}

		internal static void AddInvoke(MonoBehaviour p_target, string p_method, float p_delay, float p_repeat)
		{
			s_invokes.Add(new PendingInvoke { Target = p_target, Method = p_method, Time = Time.time + p_delay, Repeat = p_repeat });
		}

		internal static void CancelInvoke(MonoBehaviour p_target, string p_method)
		{
			s_invokes.RemoveAll(i => ReferenceEquals(i.Target, p_target) && (p_method == null || i.Method == p_method));
		}

		internal static bool IsInvoking(MonoBehaviour p_target, string p_method)
		{
			return s_invokes.Exists(i => ReferenceEquals(i.Target, p_target) && i.Method == p_method);
		}

		internal static void Destroy(Object p_object, float p_delay)
		{
			if (Object.IsNull(p_object))
			{
				return;
			}
			s_destroyQueue.Add(new PendingDestroy { Target = p_object, Time = Time.time + p_delay });
		}

		internal static void DestroyNow(Object p_object)
		{
			if (Object.IsNull(p_object))
			{
				return;
			}
			GameObject go = p_object as GameObject;
			if (go != null)
			{
				List<GameObject> subtree = new List<GameObject>();
				go.CollectSubtree(subtree);
				foreach (GameObject member in subtree)
				{
					if (member.IsLive)
					{
						member.OnBecameDead();
					}
				}
				// Every OnDestroy runs while the objects' components are all still there, as in the engine.
				foreach (GameObject member in subtree)
				{
					foreach (Component component in member.m_components.ToArray())
					{
						MonoBehaviour behaviour = component as MonoBehaviour;
						if (behaviour != null && behaviour.m_awoken)
						{
							behaviour.Call("OnDestroy");
						}
					}
				}
				foreach (GameObject member in subtree)
				{
					foreach (Component component in member.m_components.ToArray())
					{
						Forget(component);
					}
					member.m_destroyed = true;
					s_objects.Remove(member);
				}
				go.transform.DetachForDestroy();
				return;
			}
			Component target = p_object as Component;
			if (target != null)
			{
				if (target is Transform)
				{
					Debug.LogError("Destroying the Transform component is not permitted.");
					return;
				}
				MonoBehaviour behaviour = target as MonoBehaviour;
				if (behaviour != null && behaviour.m_awoken)
				{
					if (behaviour.enabled && behaviour.gameObject.IsLive)
					{
						behaviour.Call("OnDisable");
					}
					behaviour.Call("OnDestroy");
				}
				Forget(target);
				target.gameObject.m_components.Remove(target);
				return;
			}
			p_object.m_destroyed = true;
		}

		private static void Forget(Component p_component)
		{
			p_component.m_destroyed = true;
			MonoBehaviour behaviour = p_component as MonoBehaviour;
			if (behaviour != null)
			{
				behaviour.StopAllCoroutines();
				CancelInvoke(behaviour, null);
				s_startQueue.Remove(behaviour);
			}
		}

		internal static void Step(float p_deltaTime)
		{
			Time.s_frameCount++;
			Time.s_unscaledDeltaTime = p_deltaTime;
			// This advances only by the deltas handed to Step, so it counts simulated time rather
			// than reading a real clock as Unity does.
			Time.s_realtimeSinceStartup += p_deltaTime;
			Time.s_deltaTime = p_deltaTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Input.BeginFrame();

			RunStarts();

			// Nothing limits how many fixed steps one frame may run here. A large delta is caught
			// up in full, while Unity caps the catch-up with Time.maximumDeltaTime.
			while (Time.timeScale > 0f && s_fixedTime + Time.fixedDeltaTime <= Time.s_time)
			{
				s_fixedTime += Time.fixedDeltaTime;
				float frameDelta = Time.s_deltaTime;
				// During FixedUpdate, deltaTime is swapped to the fixed step as in Unity, but
				// Time.time keeps the frame's value here. Inside FixedUpdate, Unity returns
				// fixedTime instead.
				Time.s_deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour behaviour in LiveBehaviours())
				{
					if (behaviour.enabled && behaviour.gameObject.IsLive && behaviour.m_started)
					{
						behaviour.Call("FixedUpdate");
					}
				}
				Physics.Simulate(Time.fixedDeltaTime);
				Time.s_deltaTime = frameDelta;
			}

			foreach (MonoBehaviour behaviour in LiveBehaviours())
			{
				if (behaviour.enabled && behaviour.gameObject.IsLive && behaviour.m_started)
				{
					behaviour.Call("Update");
				}
			}

			RunCoroutines();
			RunInvokes();
			Animation.UpdateAll(Time.s_deltaTime);
			AudioSource.UpdateAll(p_deltaTime);

			foreach (MonoBehaviour behaviour in LiveBehaviours())
			{
				if (behaviour.enabled && behaviour.gameObject.IsLive && behaviour.m_started)
				{
					behaviour.Call("LateUpdate");
				}
			}

			foreach (MonoBehaviour behaviour in LiveBehaviours())
			{
				Camera camera = behaviour.GetComponent<Camera>();
				if (camera != null && camera.enabled && behaviour.enabled && behaviour.gameObject.IsLive)
				{
					behaviour.Call("OnPreRender");
				}
			}

			Screen.ApplyRequests();
			RunDestroys();
			RunLevelLoad();
		}

		private static void RunStarts()
		{
			for (int pass = 0; pass < 10 && s_startQueue.Count > 0; pass++)
			{
				List<MonoBehaviour> ready = new List<MonoBehaviour>();
				foreach (MonoBehaviour behaviour in s_startQueue.ToArray())
				{
					if (behaviour.m_destroyed || behaviour.m_started)
					{
						s_startQueue.Remove(behaviour);
					}
					else if (behaviour.enabled && behaviour.gameObject.IsLive)
					{
						s_startQueue.Remove(behaviour);
						ready.Add(behaviour);
					}
				}
				if (ready.Count == 0)
				{
					return;
				}
				foreach (MonoBehaviour behaviour in ready)
				{
					behaviour.m_started = true;
					behaviour.Call("Start");
				}
			}
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine coroutine in s_coroutines.ToArray())
			{
				if (coroutine.m_done || coroutine.m_owner.m_destroyed)
				{
					s_coroutines.Remove(coroutine);
					continue;
				}
				if (coroutine.Ready)
				{
					coroutine.Advance();
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke pending in s_invokes.ToArray())
			{
				if (pending.Target.m_destroyed)
				{
					s_invokes.Remove(pending);
					continue;
				}
				if (Time.time < pending.Time || !pending.Target.gameObject.IsLive)
				{
					continue;
				}
				if (pending.Repeat > 0f)
				{
					pending.Time += pending.Repeat;
				}
				else
				{
					s_invokes.Remove(pending);
				}
				pending.Target.Call(pending.Method);
			}
		}

		private static void RunDestroys()
		{
			foreach (PendingDestroy pending in s_destroyQueue.ToArray())
			{
				if (Time.time >= pending.Time)
				{
					s_destroyQueue.Remove(pending);
					DestroyNow(pending.Target);
				}
			}
		}

		/// <summary>Loads the level asked for this frame: the objects not kept are destroyed, the host
		/// builds the new scene, and every script hears OnLevelWasLoaded.</summary>
		internal static void RunLevelLoad()
		{
			if (s_pendingLevel == null)
			{
				return;
			}
			string level = s_pendingLevel;
			AsyncOperation operation = s_pendingOperation;
			s_pendingLevel = null;
			s_pendingOperation = null;
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parent == null && !go.m_keepOnLoad)
				{
					DestroyNow(go);
				}
			}
			s_destroyQueue.RemoveAll(d => Object.IsNull(d.Target));
			Application.s_loadedLevelName = level;
			if (EngineHost.SceneBuilder != null)
			{
				EngineHost.SceneBuilder(level);
			}
			int index = EngineHost.Scenes.IndexOf(level);
			foreach (GameObject go in LiveObjects())
			{
				if (go.activeInHierarchy)
				{
					Messages.Send(go, "OnLevelWasLoaded", index);
				}
			}
			if (operation != null)
			{
				operation.isDone = true;
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			s_objects.Clear();
			s_startQueue.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_pendingLevel = null;
			s_pendingOperation = null;
			s_fixedTime = 0f;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Resources.Reset();
		}
	}

	/// <summary>What the host program (the engine's part) drives: the frame loop, scenes, input and the
	/// machine facts the engine would report.</summary>
	public static class EngineHost
	{
		/// <summary>Builds the objects of the named scene; called on every level load.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>The scenes in build order, for the level index of OnLevelWasLoaded.</summary>
		public static readonly List<string> Scenes = new List<string>();

		public static void Step(float p_deltaTime)
		{
			Engine.Step(p_deltaTime);
		}

		/// <summary>Loads a scene at once, as the first scene of a run is loaded.</summary>
		public static void LoadScene(string p_name)
		{
			Engine.s_pendingLevel = p_name;
			Engine.RunLevelLoad();
		}

		/// <summary>Destroys every object and clears the loop, time, input and the resource cache.</summary>
		public static void Reset()
		{
			Engine.Reset();
		}

		/// <summary>Sends OnApplicationQuit to the scripts and saves PlayerPrefs, as quitting does.</summary>
		public static void Quit()
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				Messages.Send(go, "OnApplicationQuit", null);
			}
			PlayerPrefs.Save();
		}

		public static void SetKey(KeyCode p_key, bool p_held)
		{
			Input.SetKey(p_key, p_held);
		}

		public static void SetMouse(Vector3 p_position)
		{
			Input.s_mousePosition = p_position;
		}

		public static void SetTouches(Touch[] p_touches)
		{
			Input.s_touches = p_touches ?? new Touch[0];
		}

		public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "engine-host");
		public static string DataPath = AppContext.BaseDirectory;
		public static SystemLanguage SystemLanguage = SystemLanguage.English;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Fills a component's inspector fields from a Resources JSON file (the scene data).</summary>
		public static void Configure(object p_target, string p_resourcePath)
		{
			JsonFields.Apply(p_target, Resources.ReadJson(p_resourcePath), null);
		}
	}

	public static class Time
	{
		internal static float s_time;
		internal static float s_deltaTime;
		internal static float s_unscaledDeltaTime;
		internal static float s_realtimeSinceStartup;
		internal static int s_frameCount;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtimeSinceStartup; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;

		internal static void Reset()
		{
			s_time = 0f;
			s_deltaTime = 0f;
			s_unscaledDeltaTime = 0f;
			s_realtimeSinceStartup = 0f;
			s_frameCount = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}
}
