// Stand-in for the engine's GameObject: components, activation (Awake and OnEnable as the engine
// runs them), tags and layers, messages by name, Find, primitives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_keepOnLoad;
		private Transform m_transform;

		/// <summary>
		/// Tag and layer are plain fields with no checks here. Unity rejects a tag the project does
		/// not define, and it rejects a layer outside 0 to 31.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string p_name) : this(p_name, false) { }

		public GameObject(string p_name, params Type[] p_components) : this(p_name, false)
		{
			foreach (Type type in p_components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string p_name, bool p_isAsset)
		{
			name = p_name;
			m_isAsset = p_isAsset;
			m_transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
			if (!p_isAsset)
			{
				Engine.Register(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed)
				{
					return false;
				}
				Transform parent = m_transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		/// <summary>Objects in the scene (not prefab assets) that are active run their scripts.</summary>
		internal bool IsLive
		{
			get { return !m_isAsset && activeInHierarchy; }
		}

		public void SetActive(bool p_value)
		{
			if (m_activeSelf == p_value)
			{
				return;
			}
			ChangeLiveState(delegate { m_activeSelf = p_value; });
		}

		/// <summary>Makes a change to this object's subtree and wakes or stops the objects whose live state it turned.</summary>
		internal void ChangeLiveState(System.Action p_change)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(subtree);
			List<bool> wasLive = new List<bool>();
			foreach (GameObject go in subtree)
			{
				wasLive.Add(go.IsLive);
			}
			p_change();
			for (int i = 0; i < subtree.Count; i++)
			{
				bool live = subtree[i].IsLive;
				if (live && !wasLive[i])
				{
					subtree[i].OnBecameLive();
				}
				else if (!live && wasLive[i])
				{
					subtree[i].OnBecameDead();
				}
			}
		}

		internal void CollectSubtree(List<GameObject> p_list)
		{
			p_list.Add(this);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.CollectSubtree(p_list);
			}
		}

		internal void OnBecameLive()
		{
			foreach (Component component in m_components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.m_destroyed && IsLive)
				{
					behaviour.Activate();
				}
			}
			// Sources that play on awake start once the scripts have woken (and set their clips).
			foreach (AudioSource source in GetComponents<AudioSource>())
			{
				if (source.playOnAwake && source.enabled && IsLive)
				{
					source.Play();
				}
			}
		}

		internal void OnBecameDead()
		{
			foreach (Component component in m_components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					behaviour.StopAllCoroutines();
					if (behaviour.m_awoken && behaviour.enabled)
					{
						behaviour.Call("OnDisable");
					}
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type p_type)
		{
			foreach (object attribute in p_type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent required = (RequireComponent)attribute;
				foreach (Type requiredType in new Type[] { required.m_Type0, required.m_Type1 })
				{
					if (requiredType != null && GetComponent(requiredType) == null)
					{
						AddComponent(requiredType);
					}
				}
			}
			Component component = Engine.CreateComponent(p_type, this);
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && IsLive)
			{
				behaviour.Activate();
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type p_type)
		{
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && p_type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public Component GetComponent(string p_typeName)
		{
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && component.GetType().Name == p_typeName)
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && component is T)
				{
					found.Add((T)(object)component);
				}
			}
			return found.ToArray();
		}

		public Component[] GetComponents(Type p_type)
		{
			List<Component> found = new List<Component>();
			foreach (Component component in m_components)
			{
				if (!component.m_destroyed && p_type.IsInstanceOfType(component))
				{
					found.Add(component);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
		{
			List<T> found = new List<T>();
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(subtree);
			foreach (GameObject go in subtree)
			{
				if (p_includeInactive || go.activeInHierarchy)
				{
					found.AddRange(go.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			// The walk up the parents here also returns components on inactive objects. Unity's
			// GetComponentInParent without includeInactive returns only components on active
			// objects.
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public bool CompareTag(string p_tag)
		{
			// This is a bare string comparison, so an undefined tag just gives false; Unity
			// reports an error for a tag the project does not define.
			return tag == p_tag;
		}

		public void SendMessage(string p_method)
		{
			SendMessage(p_method, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string p_method, object p_value)
		{
			SendMessage(p_method, p_value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string p_method, SendMessageOptions p_options)
		{
			SendMessage(p_method, null, p_options);
		}

		/// <summary>Inactive objects get no messages, as in the engine.</summary>
		public void SendMessage(string p_method, object p_value, SendMessageOptions p_options)
		{
			bool received = activeInHierarchy && Messages.Send(this, p_method, p_value);
			if (!received && p_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + p_method + " has no receiver!");
			}
		}

		public void BroadcastMessage(string p_method, object p_value = null, SendMessageOptions p_options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(subtree);
			bool received = false;
			foreach (GameObject go in subtree)
			{
				if (go.activeInHierarchy)
				{
					received |= Messages.Send(go, p_method, p_value);
				}
			}
			if (!received && p_options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + p_method + " has no receiver!");
			}
		}

		public static GameObject Find(string p_name)
		{
			bool path = p_name.Contains("/");
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (!path && go.name == p_name)
				{
					return go;
				}
				string[] parts = p_name.TrimStart('/').Split(new char[] { '/' }, 2);
				if (path && go.transform.parent == null && go.name == parts[0])
				{
					Transform found = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// This gives a primitive only a MeshRenderer and a collider, with no MeshFilter, which
		/// Unity does add. The colliders also differ from Unity's: a Cylinder gets a BoxCollider
		/// here where Unity uses a CapsuleCollider, and a Plane or Quad gets a flattened
		/// BoxCollider where Unity uses a MeshCollider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType p_type)
		{
			GameObject go = new GameObject(p_type.ToString());
			go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
			switch (p_type)
			{
				case PrimitiveType.Sphere:
					go.AddComponent<SphereCollider>();
					break;
				case PrimitiveType.Capsule:
					go.AddComponent<CapsuleCollider>();
					break;
				case PrimitiveType.Plane:
					go.AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f);
					break;
				case PrimitiveType.Quad:
					go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f);
					break;
				default:
					go.AddComponent<BoxCollider>();
					break;
			}
			return go;
		}

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane,
		Quad
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
