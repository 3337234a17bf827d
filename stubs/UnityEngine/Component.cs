// Stand-in for the engine's Component and Behaviour: a part of a GameObject, with the shortcuts
// (collider, rigidbody, renderer, animation, audio, camera, guiText) as the engine of that time has them.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			// Any string is accepted as a tag here, because the setter passes straight to the
			// GameObject's plain field; Unity throws when the tag is not defined in the project.
			set { m_gameObject.tag = value; }
		}

		internal override string GetName()
		{
			return m_gameObject != null ? m_gameObject.name : base.GetName();
		}

		internal override void SetName(string p_name)
		{
			if (m_gameObject != null)
			{
				m_gameObject.name = p_name;
			}
			else
			{
				base.SetName(p_name);
			}
		}

		public bool CompareTag(string p_tag) { return m_gameObject.CompareTag(p_tag); }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type p_type) { return m_gameObject.GetComponent(p_type); }
		public Component GetComponent(string p_typeName) { return m_gameObject.GetComponent(p_typeName); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type p_type) { return m_gameObject.GetComponents(p_type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(p_includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string p_method) { m_gameObject.SendMessage(p_method); }
		public void SendMessage(string p_method, object p_value) { m_gameObject.SendMessage(p_method, p_value); }
		public void SendMessage(string p_method, SendMessageOptions p_options) { m_gameObject.SendMessage(p_method, p_options); }
		public void SendMessage(string p_method, object p_value, SendMessageOptions p_options) { m_gameObject.SendMessage(p_method, p_value, p_options); }
		public void BroadcastMessage(string p_method, object p_value = null, SendMessageOptions p_options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(p_method, p_value, p_options); }

		public Collider collider { get { return m_gameObject.collider; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Animation animation { get { return m_gameObject.animation; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public GUIText guiText { get { return m_gameObject.guiText; } }
	}

	public class Behaviour : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled != value)
				{
					m_Enabled = value;
					OnEnabledChanged();
				}
			}
		}

		internal virtual void OnEnabledChanged() { }
	}
}
