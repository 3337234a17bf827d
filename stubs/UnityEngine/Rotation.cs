// Stand-in for the engine's Quaternion and Matrix4x4: rotations with the engine's Euler order (Z, then X,
// then Y), LookRotation, Lerp/Slerp, Angle, AngleAxis, and the orthographic projection matrix.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Does rotation math for quaternions with Unity's Euler order, rotating about Z, then X, then
	/// Y, plus Euler read-back wrapped to 0 to 360 degrees, look rotations, interpolation and an
	/// orthographic projection matrix.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float p_x, float p_y, float p_z, float p_w)
		{
			x = p_x;
			y = p_y;
			z = p_z;
			w = p_w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float p_angle, Vector3 p_axis)
		{
			Vector3 axis = p_axis.normalized;
			double half = p_angle * Mathf.Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		public static Quaternion Euler(float p_x, float p_y, float p_z)
		{
			return AngleAxis(p_y, Vector3.up) * AngleAxis(p_x, Vector3.right) * AngleAxis(p_z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 p_euler)
		{
			return Euler(p_euler.x, p_euler.y, p_euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				float sinX = 2f * (w * x - y * z);
				float ex, ey, ez;
				if (Math.Abs(sinX) < 0.9999f)
				{
					ex = (float)Math.Asin(sinX);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ex = (float)(Math.Sign(sinX) * Math.PI / 2);
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
		}

		private static float Wrap(float p_degrees)
		{
			p_degrees %= 360f;
			return p_degrees < 0f ? p_degrees + 360f : p_degrees;
		}

		public static Quaternion LookRotation(Vector3 p_forward)
		{
			return LookRotation(p_forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 p_forward, Vector3 p_up)
		{
			Vector3 f = p_forward.normalized;
			if (f == Vector3.zero)
			{
				return identity;
			}
			Vector3 r = Vector3.Cross(p_up, f).normalized;
			if (r == Vector3.zero)
			{
				r = Vector3.Cross(Vector3.forward, f).normalized;
			}
			Vector3 u = Vector3.Cross(f, r);
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return Normalize(q);
		}

		private static Quaternion Normalize(Quaternion p_q)
		{
			float length = (float)Math.Sqrt(Dot(p_q, p_q));
			return length < 1e-6f ? identity : new Quaternion(p_q.x / length, p_q.y / length, p_q.z / length, p_q.w / length);
		}

		public static float Dot(Quaternion p_a, Quaternion p_b)
		{
			return p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z + p_a.w * p_b.w;
		}

		public static Quaternion Inverse(Quaternion p_q)
		{
			return new Quaternion(-p_q.x, -p_q.y, -p_q.z, p_q.w);
		}

		public static float Angle(Quaternion p_a, Quaternion p_b)
		{
			float dot = Math.Min(Math.Abs(Dot(p_a, p_b)), 1f);
			return dot > 0.999999f ? 0f : (float)(Math.Acos(dot) * 2.0 * Mathf.Rad2Deg);
		}

		public static Quaternion Lerp(Quaternion p_a, Quaternion p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			float sign = Dot(p_a, p_b) < 0f ? -1f : 1f;
			return Normalize(new Quaternion(p_a.x + (sign * p_b.x - p_a.x) * p_t, p_a.y + (sign * p_b.y - p_a.y) * p_t,
				p_a.z + (sign * p_b.z - p_a.z) * p_t, p_a.w + (sign * p_b.w - p_a.w) * p_t));
		}

		public static Quaternion Slerp(Quaternion p_a, Quaternion p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			float dot = Dot(p_a, p_b);
			if (dot < 0f)
			{
				p_b = new Quaternion(-p_b.x, -p_b.y, -p_b.z, -p_b.w);
				dot = -dot;
			}
			if (dot > 0.9995f)
			{
				return Lerp(p_a, p_b, p_t);
			}
			double theta = Math.Acos(dot);
			float wa = (float)(Math.Sin((1 - p_t) * theta) / Math.Sin(theta));
			float wb = (float)(Math.Sin(p_t * theta) / Math.Sin(theta));
			return new Quaternion(p_a.x * wa + p_b.x * wb, p_a.y * wa + p_b.y * wb, p_a.z * wa + p_b.z * wb, p_a.w * wa + p_b.w * wb);
		}

		public static Quaternion operator *(Quaternion p_a, Quaternion p_b)
		{
			return new Quaternion(
				p_a.w * p_b.x + p_a.x * p_b.w + p_a.y * p_b.z - p_a.z * p_b.y,
				p_a.w * p_b.y + p_a.y * p_b.w + p_a.z * p_b.x - p_a.x * p_b.z,
				p_a.w * p_b.z + p_a.z * p_b.w + p_a.x * p_b.y - p_a.y * p_b.x,
				p_a.w * p_b.w - p_a.x * p_b.x - p_a.y * p_b.y - p_a.z * p_b.z);
		}

		public static Vector3 operator *(Quaternion p_q, Vector3 p_v)
		{
			Vector3 u = new Vector3(p_q.x, p_q.y, p_q.z);
			Vector3 t = 2f * Vector3.Cross(u, p_v);
			return p_v + p_q.w * t + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion p_a, Quaternion p_b) { return Dot(p_a, p_b) > 0.999999f; }
		public static bool operator !=(Quaternion p_a, Quaternion p_b) { return !(p_a == p_b); }

		public override bool Equals(object p_other) { return p_other is Quaternion && this == (Quaternion)p_other; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public struct Matrix4x4
	{
		/// <summary>
		/// The entries sit in one lazily made array, so a copy taken after any entry was read or
		/// set shares it, and setting an entry on one copy changes the other, unlike Unity, whose
		/// Matrix4x4 holds its sixteen values as fields.
		/// </summary>
		private float[] m_values;

		private float[] Values
		{
			get { return m_values ?? (m_values = new float[16]); }
		}

		/// <summary>Row r, column c.</summary>
		public float this[int p_row, int p_column]
		{
			get { return Values[p_row * 4 + p_column]; }
			set { Values[p_row * 4 + p_column] = value; }
		}

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m[0, 0] = m[1, 1] = m[2, 2] = m[3, 3] = 1f;
				return m;
			}
		}

		public static Matrix4x4 Ortho(float p_left, float p_right, float p_bottom, float p_top, float p_near, float p_far)
		{
			Matrix4x4 m = identity;
			m[0, 0] = 2f / (p_right - p_left);
			m[1, 1] = 2f / (p_top - p_bottom);
			m[2, 2] = -2f / (p_far - p_near);
			m[0, 3] = -(p_right + p_left) / (p_right - p_left);
			m[1, 3] = -(p_top + p_bottom) / (p_top - p_bottom);
			m[2, 3] = -(p_far + p_near) / (p_far - p_near);
			return m;
		}
	}
}
