// Stand-in for the engine's Mathf, Color, Rect, Bounds, Ray, RaycastHit and Random (seeded, so runs
// repeat).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Epsilon = float.Epsilon;

		public static float Clamp(float p_value, float p_min, float p_max) { return p_value < p_min ? p_min : (p_value > p_max ? p_max : p_value); }
		public static int Clamp(int p_value, int p_min, int p_max) { return p_value < p_min ? p_min : (p_value > p_max ? p_max : p_value); }
		public static float Clamp01(float p_value) { return Clamp(p_value, 0f, 1f); }
		public static float Abs(float p_value) { return Math.Abs(p_value); }
		public static int Abs(int p_value) { return Math.Abs(p_value); }
		public static float Sqrt(float p_value) { return (float)Math.Sqrt(p_value); }
		public static float Pow(float p_value, float p_power) { return (float)Math.Pow(p_value, p_power); }
		public static float Min(float p_a, float p_b) { return p_a < p_b ? p_a : p_b; }
		public static int Min(int p_a, int p_b) { return p_a < p_b ? p_a : p_b; }
		public static float Max(float p_a, float p_b) { return p_a > p_b ? p_a : p_b; }
		public static int Max(int p_a, int p_b) { return p_a > p_b ? p_a : p_b; }
		public static float Floor(float p_value) { return (float)Math.Floor(p_value); }
		public static int FloorToInt(float p_value) { return (int)Math.Floor(p_value); }
		public static int RoundToInt(float p_value) { return (int)Math.Round(p_value, MidpointRounding.ToEven); }
		public static int CeilToInt(float p_value) { return (int)Math.Ceiling(p_value); }
		public static float Sin(float p_value) { return (float)Math.Sin(p_value); }
		public static float Cos(float p_value) { return (float)Math.Cos(p_value); }
		public static float Atan2(float p_y, float p_x) { return (float)Math.Atan2(p_y, p_x); }
		public static float Sign(float p_value) { return p_value >= 0f ? 1f : -1f; }
		public static float Lerp(float p_a, float p_b, float p_t) { return p_a + (p_b - p_a) * Clamp01(p_t); }
		public static bool Approximately(float p_a, float p_b) { return Math.Abs(p_b - p_a) < Math.Max(1E-06f * Math.Max(Math.Abs(p_a), Math.Abs(p_b)), 1.1E-44f); }

		public static float InverseLerp(float p_a, float p_b, float p_value)
		{
			return p_a != p_b ? Clamp01((p_value - p_a) / (p_b - p_a)) : 0f;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float p_r, float p_g, float p_b, float p_a)
		{
			r = p_r;
			g = p_g;
			b = p_b;
			a = p_a;
		}

		public Color(float p_r, float p_g, float p_b) : this(p_r, p_g, p_b, 1f) { }

		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f); } }
		public static Color red { get { return new Color(1f, 0f, 0f); } }
		public static Color green { get { return new Color(0f, 1f, 0f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

		public static Color Lerp(Color p_a, Color p_b, float p_t)
		{
			p_t = Mathf.Clamp01(p_t);
			return new Color(p_a.r + (p_b.r - p_a.r) * p_t, p_a.g + (p_b.g - p_a.g) * p_t, p_a.b + (p_b.b - p_a.b) * p_t, p_a.a + (p_b.a - p_a.a) * p_t);
		}

		public static Color operator +(Color p_a, Color p_b) { return new Color(p_a.r + p_b.r, p_a.g + p_b.g, p_a.b + p_b.b, p_a.a + p_b.a); }
		public static Color operator -(Color p_a, Color p_b) { return new Color(p_a.r - p_b.r, p_a.g - p_b.g, p_a.b - p_b.b, p_a.a - p_b.a); }
		public static Color operator *(Color p_a, float p_f) { return new Color(p_a.r * p_f, p_a.g * p_f, p_a.b * p_f, p_a.a * p_f); }
		/// <summary>
		/// Each channel is compared exactly. Unity's Color equality allows a tiny difference, so
		/// colours that come out of arithmetic can be equal in Unity but unequal here.
		/// </summary>
		public static bool operator ==(Color p_a, Color p_b) { return p_a.r == p_b.r && p_a.g == p_b.g && p_a.b == p_b.b && p_a.a == p_b.a; }
		public static bool operator !=(Color p_a, Color p_b) { return !(p_a == p_b); }

		public override bool Equals(object p_other) { return p_other is Color && this == (Color)p_other; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float p_x, float p_y, float p_width, float p_height)
		{
			x = p_x;
			y = p_y;
			width = p_width;
			height = p_height;
		}

		public static Rect MinMaxRect(float p_xMin, float p_yMin, float p_xMax, float p_yMax)
		{
			return new Rect(p_xMin, p_yMin, p_xMax - p_xMin, p_yMax - p_yMin);
		}

		/// <summary>
		/// xMin, yMin, xMax, yMax and center can only be read here, while Unity also lets them be
		/// set.
		/// </summary>
		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }

		public bool Contains(Vector2 p_point)
		{
			return p_point.x >= xMin && p_point.x < xMax && p_point.y >= yMin && p_point.y < yMax;
		}

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 p_center, Vector3 p_size)
		{
			m_center = p_center;
			m_extents = p_size * 0.5f;
		}

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		public bool Contains(Vector3 p_point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return p_point.x >= lo.x && p_point.x <= hi.x && p_point.y >= lo.y && p_point.y <= hi.y && p_point.z >= lo.z && p_point.z <= hi.z;
		}

		public Vector3 ClosestPoint(Vector3 p_point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return new Vector3(Mathf.Clamp(p_point.x, lo.x, hi.x), Mathf.Clamp(p_point.y, lo.y, hi.y), Mathf.Clamp(p_point.z, lo.z, hi.z));
		}

		public bool Intersects(Bounds p_other)
		{
			return min.x <= p_other.max.x && max.x >= p_other.min.x && min.y <= p_other.max.y && max.y >= p_other.min.y
				&& min.z <= p_other.max.z && max.z >= p_other.min.z;
		}

		public void Encapsulate(Vector3 p_point)
		{
			Vector3 lo = Vector3.Min(min, p_point);
			Vector3 hi = Vector3.Max(max, p_point);
			m_center = (lo + hi) * 0.5f;
			m_extents = (hi - lo) * 0.5f;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 p_origin, Vector3 p_direction)
		{
			origin = p_origin;
			direction = p_direction.normalized;
		}

		public Vector3 GetPoint(float p_distance)
		{
			return origin + direction * p_distance;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			// This is always the collider's transform. Unity gives the transform of the attached
			// Rigidbody when there is one.
			get { return collider != null ? collider.transform : null; }
		}
	}

	/// <summary>Seeded, so a run with the same seed repeats.</summary>
	public static class Random
	{
		/// <summary>
		/// Every run starts from seed 1, so it draws the same numbers unless seed is set. Unity
		/// starts each run from a different seed.
		/// </summary>
		private static int s_seed = 1;
		private static System.Random s_random = new System.Random(1);

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_random = new System.Random(value);
			}
		}

		public static float value
		{
			// NextDouble never returns 1, so value lies in [0, 1) and Range(float) never reaches
			// its maximum. In Unity both ends are included.
			get { return (float)s_random.NextDouble(); }
		}

		public static float Range(float p_min, float p_max)
		{
			return p_min + (p_max - p_min) * value;
		}

		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int p_min, int p_max)
		{
			return p_max <= p_min ? p_min : s_random.Next(p_min, p_max);
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 point;
				do
				{
					point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				}
				while (point.sqrMagnitude > 1f);
				return point;
			}
		}
	}
}
