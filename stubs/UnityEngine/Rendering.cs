// Stand-in for the engine's rendering types, plain data holders here: Renderer, MeshRenderer, Material,
// Shader, Texture, Texture2D, Font, TextMesh, GUIText, Camera, Screen, LightmapSettings, RenderSettings,
// QualitySettings. Nothing is drawn; a TextMesh brings its MeshRenderer, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds rendering state as plain data and draws nothing; a renderer turns its shared materials
	/// into its own copies once, on the first read of materials or material, and every later read
	/// returns those same copies.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField]
		private bool m_Enabled = true;
		[SerializeField]
		private Material[] m_Materials = new Material[0];
		private bool m_instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>The renderer's own copies of its materials, made on first use as the engine does.</summary>
		public Material[] materials
		{
			get
			{
				if (!m_instanced)
				{
					m_instanced = true;
					for (int i = 0; i < m_Materials.Length; i++)
					{
						m_Materials[i] = m_Materials[i] == null ? new Material((Shader)null) : new Material(m_Materials[i]);
					}
				}
				return m_Materials;
			}
			set
			{
				m_Materials = value;
				m_instanced = true;
			}
		}

		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[] { new Material((Shader)null) };
				}
				return materials[0];
			}
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials; }
			set { m_Materials = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader carrying the asked name, unlike Unity, where a name that
		/// matches no shader gives null.
		/// </summary>
		public static Shader Find(string p_name)
		{
			Shader shader = new Shader();
			shader.name = p_name;
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Material() : this((Shader)null) { }

		public Material(Shader p_shader)
		{
			shader = p_shader;
			m_colors["_Color"] = Color.white;
		}

		public Material(Material p_source)
		{
			shader = p_source.shader;
			name = p_source.name;
			m_colors = new Dictionary<string, Color>(p_source.m_colors);
			m_textures = new Dictionary<string, Texture>(p_source.m_textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string p_name)
		{
			return m_colors.ContainsKey(p_name) || m_textures.ContainsKey(p_name);
		}

		public Color GetColor(string p_name)
		{
			Color color;
			return m_colors.TryGetValue(p_name, out color) ? color : Color.clear;
		}

		public void SetColor(string p_name, Color p_color)
		{
			m_colors[p_name] = p_color;
		}

		public Texture GetTexture(string p_name)
		{
			Texture texture;
			return m_textures.TryGetValue(p_name, out texture) ? texture : null;
		}

		public void SetTexture(string p_name, Texture p_texture)
		{
			m_textures[p_name] = p_texture;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }

		public Texture2D(int p_width, int p_height)
		{
			width = p_width;
			height = p_height;
		}
	}

	public class Font : Object
	{
		public Material material = new Material((Shader)null);
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text;
		public Font font;
		public int fontSize;
		public Color color = Color.white;
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		private Matrix4x4 m_projection;

		public static Camera main
		{
			get
			{
				foreach (Component component in Engine.LiveComponents(typeof(Camera)))
				{
					Camera camera = (Camera)component;
					if (camera.enabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get { return m_projection; }
			set { m_projection = value; }
		}

		public void ResetProjectionMatrix()
		{
			// Leaves a matrix with every entry zero, unlike Unity, which goes back to the
			// projection built from the camera's own settings; projectionMatrix here is never
			// computed from those fields.
			m_projection = new Matrix4x4();
		}

		/// <summary>Screen pixels to the camera's plane at the given depth (an orthographic view).</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p_position)
		{
			// Maps as an orthographic view whatever orthographic holds, unlike Unity, which also
			// projects for perspective cameras.
			float unitsPerPixel = orthographicSize * 2f / Screen.height;
			Vector3 local = new Vector3((p_position.x - Screen.width / 2f) * unitsPerPixel, (p_position.y - Screen.height / 2f) * unitsPerPixel, p_position.z);
			return transform.TransformPoint(local);
		}

		public Ray ScreenPointToRay(Vector3 p_position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p_position.x, p_position.y, nearClipPlane));
			return new Ray(origin, transform.forward);
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
		private static bool s_fullScreen;
		private static bool? s_requestedFullScreen;

		/// <summary>The window mode now; a change asked for here or by SetResolution takes effect at the
		/// end of the frame, the last one asked winning.</summary>
		public static bool fullScreen
		{
			get { return s_fullScreen; }
			set { s_requestedFullScreen = value; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}

		public static void SetResolution(int p_width, int p_height, bool p_fullScreen)
		{
			width = p_width;
			height = p_height;
			s_requestedFullScreen = p_fullScreen;
		}

		internal static void ApplyRequests()
		{
			if (s_requestedFullScreen.HasValue)
			{
				s_fullScreen = s_requestedFullScreen.Value;
				s_requestedFullScreen = null;
			}
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}
}
