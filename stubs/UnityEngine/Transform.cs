// Stand-in for the engine's Transform: the hierarchy, local and world position, rotation and scale,
// directions, Find by path, point and direction transforms, LookAt and Rotate.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's local position, rotation and scale with links to its parent and
	/// children, working out world values on demand by walking up the parent chain; a parent change
	/// through SetParent runs inside the owning object's ChangeLiveState, while AttachTo and
	/// DetachForDestroy edit the links directly.
	/// </summary>
	public sealed class Transform : Component, IEnumerable
	{
		[SerializeField]
		internal Vector3 m_localPosition;
		[SerializeField]
		internal Quaternion m_localRotation = Quaternion.identity;
		[SerializeField]
		internal Vector3 m_localScale = Vector3.one;
		private Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return m_parent == null ? this : m_parent.root; }
		}

		public void SetParent(Transform p_parent, bool p_worldPositionStays = true)
		{
			if (p_parent == m_parent)
			{
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			gameObject.ChangeLiveState(delegate
			{
				if (m_parent != null)
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = p_parent;
				if (p_parent != null)
				{
					p_parent.m_children.Add(this);
				}
				if (p_worldPositionStays)
				{
					position = worldPosition;
					rotation = worldRotation;
					Vector3 parentScale = p_parent == null ? Vector3.one : p_parent.lossyScale;
					m_localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
				}
			});
		}

		/// <summary>Parents without keeping the world position, as objects are built from prefabs.</summary>
		internal void AttachTo(Transform p_parent)
		{
			m_parent = p_parent;
			p_parent.m_children.Add(this);
		}

		internal void DetachForDestroy()
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
				m_parent = null;
			}
		}

		private static float Div(float p_a, float p_b)
		{
			return p_b == 0f ? 0f : p_a / p_b;
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p_point)
		{
			return position + rotation * Vector3.Scale(lossyScale, p_point);
		}

		public Vector3 InverseTransformPoint(Vector3 p_point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p_point - position);
			Vector3 scale = lossyScale;
			return new Vector3(Div(local.x, scale.x), Div(local.y, scale.y), Div(local.z, scale.z));
		}

		public Vector3 TransformDirection(Vector3 p_direction)
		{
			return rotation * p_direction;
		}

		public Vector3 InverseTransformDirection(Vector3 p_direction)
		{
			return Quaternion.Inverse(rotation) * p_direction;
		}

		public void LookAt(Vector3 p_worldPosition)
		{
			Vector3 direction = p_worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction);
			}
		}

		public void LookAt(Transform p_target)
		{
			LookAt(p_target.position);
		}

		public void Rotate(Vector3 p_eulerAngles)
		{
			m_localRotation = m_localRotation * Quaternion.Euler(p_eulerAngles);
		}

		public void Translate(Vector3 p_translation)
		{
			position += rotation * p_translation;
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int p_index)
		{
			return m_children[p_index];
		}

		/// <summary>Finds a descendant by a relative path of names separated by '/', inactive ones too.</summary>
		public Transform Find(string p_path)
		{
			Transform current = this;
			foreach (string part in p_path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (!child.m_destroyed && child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string p_path)
		{
			return Find(p_path);
		}

		public bool IsChildOf(Transform p_parent)
		{
			for (Transform t = this; t != null; t = t.m_parent)
			{
				if (t == p_parent)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_children).GetEnumerator();
		}
	}
}
