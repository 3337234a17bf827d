// Stand-in for the engine's physics: sphere, capsule and box colliders, rigidbodies moved by
// MovePosition or velocity, overlap tests each fixed step sending OnTriggerEnter/Stay/Exit and
// OnCollisionEnter/Stay/Exit, and Raycast. Boxes are treated as their axis-aligned bounds; there is
// no collision response (bodies do not push each other).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private bool m_IsTrigger;
		[SerializeField]
		private Vector3 m_Center;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }

		public Rigidbody attachedRigidbody
		{
			get { return gameObject.GetComponentInParent<Rigidbody>(); }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(m_Center), Vector3.zero); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 p_point)
		{
			return bounds.ClosestPoint(p_point);
		}

		/// <summary>The shape as a segment with a radius (spheres and capsules).</summary>
		internal virtual void Segment(out Vector3 p_a, out Vector3 p_b, out float p_radius)
		{
			p_a = p_b = transform.TransformPoint(m_Center);
			p_radius = 0f;
		}

		internal virtual bool IsBox
		{
			get { return false; }
		}

		internal float MaxScale(int p_skipAxis)
		{
			Vector3 scale = transform.lossyScale;
			float max = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (i != p_skipAxis)
				{
					max = Math.Max(max, Math.Abs(scale[i]));
				}
			}
			return max;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField]
		private float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override void Segment(out Vector3 p_a, out Vector3 p_b, out float p_radius)
		{
			p_a = p_b = transform.TransformPoint(center);
			p_radius = m_Radius * MaxScale(-1);
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				return new Bounds(a, Vector3.one * 2f * r);
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField]
		private float m_Radius = 0.5f;
		[SerializeField]
		private float m_Height = 2f;
		[SerializeField]
		private int m_Direction = 1;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override void Segment(out Vector3 p_a, out Vector3 p_b, out float p_radius)
		{
			Vector3 axis = Vector3.zero;
			axis[m_Direction] = Math.Max(0f, m_Height / 2f - m_Radius);
			p_a = transform.TransformPoint(center + axis);
			p_b = transform.TransformPoint(center - axis);
			p_radius = m_Radius * MaxScale(m_Direction);
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				Bounds result = new Bounds((a + b) * 0.5f, Vector3.zero);
				result.Encapsulate(Vector3.Min(a, b) - Vector3.one * r);
				result.Encapsulate(Vector3.Max(a, b) + Vector3.one * r);
				return result;
			}
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		private Vector3 m_Size = Vector3.one;

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool IsBox
		{
			get { return true; }
		}

		public override Bounds bounds
		{
			get
			{
				Bounds result = new Bounds(transform.TransformPoint(center), Vector3.zero);
				Vector3 half = m_Size * 0.5f;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					result.Encapsulate(transform.TransformPoint(center + corner));
				}
				return result;
			}
		}
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// useGravity is off by default here, while a Rigidbody added in Unity has it on.
		/// </summary>
		[SerializeField]
		private bool m_IsKinematic;
		[SerializeField]
		private bool m_UseGravity;
		private Vector3 m_velocity;
		private Vector3? m_moveTarget;

		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }

		/// <summary>For a kinematic body, the speed of its last step (MovePosition); zero when it stood still.</summary>
		public Vector3 velocity
		{
			get { return m_velocity; }
			set { m_velocity = value; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>Moves the body in the next physics step.</summary>
		public void MovePosition(Vector3 p_position)
		{
			m_moveTarget = p_position;
		}

		internal void Integrate(float p_deltaTime)
		{
			if (m_moveTarget.HasValue)
			{
				Vector3 from = transform.position;
				transform.position = m_moveTarget.Value;
				m_velocity = (m_moveTarget.Value - from) / p_deltaTime;
				m_moveTarget = null;
			}
			else if (m_IsKinematic)
			{
				m_velocity = Vector3.zero;
			}
			else
			{
				if (m_UseGravity)
				{
					m_velocity += Physics.gravity * p_deltaTime;
				}
				transform.position += m_velocity * p_deltaTime;
			}
		}
	}

	public class Collision
	{
		internal Collider m_collider;

		public Collider collider { get { return m_collider; } }
		/// <summary>
		/// gameObject and transform are the collider's here. Unity's Collision gives those of the
		/// other collider's Rigidbody when it has one.
		/// </summary>
		public GameObject gameObject { get { return m_collider.gameObject; } }
		public Transform transform { get { return m_collider.transform; } }
		public Rigidbody rigidbody { get { return m_collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>Pairs touching in the last step, and whether the contact is a trigger.</summary>
		private static Dictionary<KeyValuePair<Collider, Collider>, bool> s_contacts = new Dictionary<KeyValuePair<Collider, Collider>, bool>();

		internal static void Reset()
		{
			s_contacts.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		internal static void Simulate(float p_deltaTime)
		{
			foreach (Component body in Engine.LiveComponents(typeof(Rigidbody)))
			{
				((Rigidbody)body).Integrate(p_deltaTime);
			}
			List<Collider> colliders = new List<Collider>();
			foreach (Component component in Engine.LiveComponents(typeof(Collider)))
			{
				if (((Collider)component).enabled)
				{
					colliders.Add((Collider)component);
				}
			}
			Dictionary<KeyValuePair<Collider, Collider>, bool> contacts = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					Rigidbody bodyA = a.attachedRigidbody;
					Rigidbody bodyB = b.attachedRigidbody;
					// Any overlapping pair with at least one Rigidbody reports a contact, whatever
					// their layers and whether the bodies are kinematic. In Unity, layers set to
					// ignore each other give no contact. A kinematic body meeting a static or
					// another kinematic collider also gets no OnCollision messages there, though
					// triggers still fire.
					if ((bodyA == null && bodyB == null) || bodyA == bodyB || !Overlap(a, b))
					{
						continue;
					}
					contacts[new KeyValuePair<Collider, Collider>(a, b)] = a.isTrigger || b.isTrigger;
				}
			}
			foreach (KeyValuePair<KeyValuePair<Collider, Collider>, bool> contact in contacts)
			{
				bool trigger = contact.Value;
				string phase = s_contacts.ContainsKey(contact.Key) ? "Stay" : "Enter";
				Notify(contact.Key.Key, contact.Key.Value, trigger, phase);
			}
			foreach (KeyValuePair<KeyValuePair<Collider, Collider>, bool> contact in s_contacts)
			{
				if (!contacts.ContainsKey(contact.Key) && !contact.Key.Key.m_destroyed && !contact.Key.Value.m_destroyed)
				{
					Notify(contact.Key.Key, contact.Key.Value, contact.Value, "Exit");
				}
			}
			s_contacts = contacts;
		}

		private static void Notify(Collider p_a, Collider p_b, bool p_trigger, string p_phase)
		{
			Send(p_a, p_b, p_trigger, p_phase);
			Send(p_b, p_a, p_trigger, p_phase);
		}

		private static void Send(Collider p_self, Collider p_other, bool p_trigger, string p_phase)
		{
			if (p_self.m_destroyed || p_other.m_destroyed || !p_self.gameObject.activeInHierarchy)
			{
				return;
			}
			object argument = p_trigger ? (object)p_other : new Collision { m_collider = p_other };
			string message = (p_trigger ? "OnTrigger" : "OnCollision") + p_phase;
			Messages.Send(p_self.gameObject, message, argument);
			Rigidbody body = p_self.attachedRigidbody;
			if (body != null && body.gameObject != p_self.gameObject)
			{
				Messages.Send(body.gameObject, message, argument);
			}
		}

		private static bool Overlap(Collider p_a, Collider p_b)
		{
			if (p_a.IsBox && p_b.IsBox)
			{
				return p_a.bounds.Intersects(p_b.bounds);
			}
			if (p_a.IsBox || p_b.IsBox)
			{
				Collider box = p_a.IsBox ? p_a : p_b;
				Collider round = p_a.IsBox ? p_b : p_a;
				Vector3 a, b;
				float radius;
				round.Segment(out a, out b, out radius);
				Bounds bounds = box.bounds;
				Vector3 onSegment = ClosestOnSegment(a, b, bounds.center);
				for (int i = 0; i < 2; i++)
				{
					onSegment = ClosestOnSegment(a, b, bounds.ClosestPoint(onSegment));
				}
				return Vector3.Distance(bounds.ClosestPoint(onSegment), onSegment) <= radius;
			}
			Vector3 a1, b1, a2, b2;
			float r1, r2;
			p_a.Segment(out a1, out b1, out r1);
			p_b.Segment(out a2, out b2, out r2);
			return SegmentDistance(a1, b1, a2, b2) <= r1 + r2;
		}

		private static Vector3 ClosestOnSegment(Vector3 p_a, Vector3 p_b, Vector3 p_point)
		{
			Vector3 ab = p_b - p_a;
			float length = ab.sqrMagnitude;
			if (length < 1e-8f)
			{
				return p_a;
			}
			float t = Mathf.Clamp01(Vector3.Dot(p_point - p_a, ab) / length);
			return p_a + ab * t;
		}

		private static float SegmentDistance(Vector3 p_a1, Vector3 p_b1, Vector3 p_a2, Vector3 p_b2)
		{
			Vector3 onFirst = ClosestOnSegment(p_a1, p_b1, p_a2);
			for (int i = 0; i < 4; i++)
			{
				Vector3 onSecond = ClosestOnSegment(p_a2, p_b2, onFirst);
				onFirst = ClosestOnSegment(p_a1, p_b1, onSecond);
			}
			return Vector3.Distance(onFirst, ClosestOnSegment(p_a2, p_b2, onFirst));
		}

		public static bool Raycast(Ray p_ray, out RaycastHit p_hit, float p_distance, int p_layerMask)
		{
			p_hit = new RaycastHit();
			bool found = false;
			foreach (Component component in Engine.LiveComponents(typeof(Collider)))
			{
				Collider collider = (Collider)component;
				if (!collider.enabled || (p_layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				float distance;
				// Every collider type is tested against its bounds here, and a ray that starts
				// inside those bounds hits at distance 0. The hit normal is never set and stays
				// zero. Unity tests the real shape and does not report a collider the ray starts
				// inside.
				if (HitBounds(p_ray, collider.bounds, out distance) && distance <= p_distance && (!found || distance < p_hit.distance))
				{
					found = true;
					p_hit.distance = distance;
					p_hit.point = p_ray.GetPoint(distance);
					p_hit.collider = collider;
				}
			}
			return found;
		}

		public static bool Raycast(Ray p_ray, out RaycastHit p_hit)
		{
			// Mask -1 includes the Ignore Raycast layer, which Unity's default raycast mask leaves
			// out.
			return Raycast(p_ray, out p_hit, Mathf.Infinity, -1);
		}

		private static bool HitBounds(Ray p_ray, Bounds p_bounds, out float p_distance)
		{
			float near = 0f;
			float far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float origin = p_ray.origin[i];
				float direction = p_ray.direction[i];
				if (Math.Abs(direction) < 1e-8f)
				{
					if (origin < p_bounds.min[i] || origin > p_bounds.max[i])
					{
						p_distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (p_bounds.min[i] - origin) / direction;
				float t2 = (p_bounds.max[i] - origin) / direction;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			p_distance = near;
			return near <= far;
		}
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only these built-in names are known, so a user-defined layer name gives -1 here.
		/// </summary>
		private static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string p_name)
		{
			return Array.IndexOf(s_layers, p_name);
		}
	}
}
