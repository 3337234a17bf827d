// Stand-in for the engine's vector math: Vector2, Vector3, Vector4, with the operators and helpers
// the scripts call. Equality is approximate, as the engine's is.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float p_x, float p_y)
		{
			x = p_x;
			y = p_y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public Vector2 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1e-5f ? this / length : zero;
			}
		}

		public static float Distance(Vector2 p_a, Vector2 p_b) { return (p_a - p_b).magnitude; }
		public static float Dot(Vector2 p_a, Vector2 p_b) { return p_a.x * p_b.x + p_a.y * p_b.y; }

		public static Vector2 operator +(Vector2 p_a, Vector2 p_b) { return new Vector2(p_a.x + p_b.x, p_a.y + p_b.y); }
		public static Vector2 operator -(Vector2 p_a, Vector2 p_b) { return new Vector2(p_a.x - p_b.x, p_a.y - p_b.y); }
		public static Vector2 operator -(Vector2 p_a) { return new Vector2(-p_a.x, -p_a.y); }
		public static Vector2 operator *(Vector2 p_a, float p_d) { return new Vector2(p_a.x * p_d, p_a.y * p_d); }
		public static Vector2 operator *(float p_d, Vector2 p_a) { return new Vector2(p_a.x * p_d, p_a.y * p_d); }
		public static Vector2 operator /(Vector2 p_a, float p_d) { return new Vector2(p_a.x / p_d, p_a.y / p_d); }
		public static bool operator ==(Vector2 p_a, Vector2 p_b) { return (p_a - p_b).sqrMagnitude < 9.99999944e-11f; }
		public static bool operator !=(Vector2 p_a, Vector2 p_b) { return !(p_a == p_b); }
		public static implicit operator Vector2(Vector3 p_v) { return new Vector2(p_v.x, p_v.y); }
		public static implicit operator Vector3(Vector2 p_v) { return new Vector3(p_v.x, p_v.y, 0f); }

		public override bool Equals(object p_other) { return p_other is Vector2 && x.Equals(((Vector2)p_other).x) && y.Equals(((Vector2)p_other).y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float p_x, float p_y, float p_z)
		{
			x = p_x;
			y = p_y;
			z = p_z;
		}

		public Vector3(float p_x, float p_y) : this(p_x, p_y, 0f) { }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float this[int p_index]
		{
			// Any index other than 0 or 1 reads z here, and the setter writes z. Unity throws
			// IndexOutOfRangeException for an index outside 0 to 2.
			get { return p_index == 0 ? x : (p_index == 1 ? y : z); }
			set
			{
				if (p_index == 0) x = value;
				else if (p_index == 1) y = value;
				else z = value;
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1e-5f ? this / length : zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static float Distance(Vector3 p_a, Vector3 p_b) { return (p_a - p_b).magnitude; }
		public static float Dot(Vector3 p_a, Vector3 p_b) { return p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z; }

		public static Vector3 Cross(Vector3 p_a, Vector3 p_b)
		{
			return new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x);
		}

		public static Vector3 Scale(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x * p_b.x, p_a.y * p_b.y, p_a.z * p_b.z); }

		public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return p_a + (p_b - p_a) * p_t;
		}

		public static Vector3 MoveTowards(Vector3 p_current, Vector3 p_target, float p_maxDistance)
		{
			Vector3 delta = p_target - p_current;
			float distance = delta.magnitude;
			return distance <= p_maxDistance || distance == 0f ? p_target : p_current + delta / distance * p_maxDistance;
		}

		/// <summary>The angle in degrees between two directions, 0 to 180.</summary>
		public static float Angle(Vector3 p_from, Vector3 p_to)
		{
			float dot = Mathf.Clamp(Dot(p_from.normalized, p_to.normalized), -1f, 1f);
			return (float)(Math.Acos(dot) * 57.29578);
		}

		public static Vector3 Project(Vector3 p_vector, Vector3 p_normal)
		{
			float sqr = Dot(p_normal, p_normal);
			return sqr < 1e-15f ? zero : p_normal * Dot(p_vector, p_normal) / sqr;
		}

		public static Vector3 Min(Vector3 p_a, Vector3 p_b) { return new Vector3(Math.Min(p_a.x, p_b.x), Math.Min(p_a.y, p_b.y), Math.Min(p_a.z, p_b.z)); }
		public static Vector3 Max(Vector3 p_a, Vector3 p_b) { return new Vector3(Math.Max(p_a.x, p_b.x), Math.Max(p_a.y, p_b.y), Math.Max(p_a.z, p_b.z)); }

		public static Vector3 operator +(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z); }
		public static Vector3 operator -(Vector3 p_a, Vector3 p_b) { return new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z); }
		public static Vector3 operator -(Vector3 p_a) { return new Vector3(-p_a.x, -p_a.y, -p_a.z); }
		public static Vector3 operator *(Vector3 p_a, float p_d) { return new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d); }
		public static Vector3 operator *(float p_d, Vector3 p_a) { return new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d); }
		public static Vector3 operator /(Vector3 p_a, float p_d) { return new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d); }
		public static bool operator ==(Vector3 p_a, Vector3 p_b) { return (p_a - p_b).sqrMagnitude < 9.99999944e-11f; }
		public static bool operator !=(Vector3 p_a, Vector3 p_b) { return !(p_a == p_b); }

		public override bool Equals(object p_other)
		{
			if (!(p_other is Vector3))
			{
				return false;
			}
			Vector3 other = (Vector3)p_other;
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}
