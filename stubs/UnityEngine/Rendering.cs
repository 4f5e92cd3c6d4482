// Stand-in for Unity's rendering types (Camera, Renderer/MeshRenderer, MeshFilter, Mesh, Material,
// Shader, Texture/Texture2D, Sprite, Canvas, TextMesh, GUIStyle, AudioClip) and their enums.
// Nothing is drawn: each type holds the values that the code sets. Art types have a
// parameterless constructor for the blank placeholders that Resources makes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public enum FilterMode { Point = 0, Bilinear = 1 }

	public enum TextureWrapMode { Clamp = 1 }

	public enum FontStyle { Bold = 1 }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }

		private static float Aspect { get { return Screen.width / (float)Screen.height; } }

		private float HalfHeightAt1 { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

		/// <summary>Perspective projection to pixels; z is the distance along the view direction.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float depth = local.z == 0f ? 1e-6f : local.z;
			float h = HalfHeightAt1 * depth;
			float x = (local.x / (h * Aspect) + 1f) * 0.5f * Screen.width;
			float y = (local.y / h + 1f) * 0.5f * Screen.height;
			return new Vector3(x, y, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeightAt1 * position.z;
			float x = (position.x / (0.5f * Screen.width) - 1f) * h * Aspect;
			float y = (position.y / (0.5f * Screen.height) - 1f) * h;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}

		public void Render() { }
	}

	public class Renderer : Component
	{
		private Material shared = new Material();
		private bool ownsInstance;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return shared; }
			set
			{
				shared = value;
				ownsInstance = false;
			}
		}

		/// <summary>As in Unity, the first read makes this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (!ownsInstance && shared != null)
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
					ownsInstance = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				ownsInstance = true;
			}
		}

		/// <summary>World-space box around the mesh of the object's MeshFilter (or its position).</summary>
		public Bounds bounds
		{
			get
			{
				var b = new Bounds();
				b.center = transform.position;
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter == null ? null : filter.sharedMesh;
				if (mesh == null) return b;
				Vector3[] vertices = mesh.vertices;
				if (vertices.Length > 0) b.center = transform.TransformPoint(vertices[0]);
				foreach (Vector3 v in vertices) b.Encapsulate(transform.TransformPoint(v));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		private Mesh shared;
		private bool ownsInstance;

		public Mesh sharedMesh
		{
			get { return shared; }
			set
			{
				shared = value;
				ownsInstance = false;
			}
		}

		/// <summary>As in Unity, the first read copies the shared mesh (or makes an empty one).</summary>
		public Mesh mesh
		{
			get
			{
				if (!ownsInstance || shared == null)
				{
					shared = shared == null ? new Mesh() : Object.Instantiate(shared);
					ownsInstance = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				ownsInstance = true;
			}
		}
	}

	public sealed class Mesh : Object
	{
		private Vector3[] meshVertices = new Vector3[0];
		private Vector2[] meshUv = new Vector2[0];
		private Vector2[] meshUv2 = new Vector2[0];
		private int[] meshTriangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])meshVertices.Clone(); } set { meshVertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])meshUv2.Clone(); } set { meshUv2 = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])meshTriangles.Clone(); } set { meshTriangles = (int[])value.Clone(); } }

		public Bounds bounds
		{
			get
			{
				var b = new Bounds();
				if (meshVertices.Length > 0) b.center = meshVertices[0];
				foreach (Vector3 v in meshVertices) b.Encapsulate(v);
				return b;
			}
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
		private static readonly Dictionary<string, Texture> globalTextures = new Dictionary<string, Texture>();

		static Shader()
		{
			Engine.Resetting += () =>
			{
				globalFloats.Clear();
				globalTextures.Clear();
			};
		}

		private Shader() { }

		/// <summary>There are no shader files here: every name finds a shader of that name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!byName.TryGetValue(name, out shader)) byName[name] = shader = new Shader { name = name };
			return shader;
		}

		public static void SetGlobalFloat(string name, float value) { globalFloats[name] = value; }

		public static void SetGlobalTexture(string name, Texture value) { globalTextures[name] = value; }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		/// <summary>A blank material with Unity's default shader.</summary>
		internal Material() : this(Shader.Find("Standard")) { }

		public Material(Shader shader)
		{
			this.shader = shader;
			renderQueue = 2000;
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var p in source.floats) floats[p.Key] = p.Value;
			foreach (var p in source.colors) colors[p.Key] = p.Value;
			foreach (var p in source.vectors) vectors[p.Key] = p.Value;
			foreach (var p in source.textures) textures[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; }

		public Texture mainTexture
		{
			get { Texture t; textures.TryGetValue("_MainTex", out t); return t; }
			set { textures["_MainTex"] = value; }
		}

		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }

		public void SetColor(string name, Color value) { colors[name] = value; }

		public Color GetColor(string name) { Color c; colors.TryGetValue(name, out c); return c; }

		public void SetVector(string name, Vector4 value) { vectors[name] = value; }

		public void SetTexture(string name, Texture value) { textures[name] = value; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		private Color32[] pixels;

		/// <summary>A blank placeholder for a texture asset; 1024 pixels square like an atlas page.</summary>
		private Texture2D() : this(1024, 1024, TextureFormat.RGBA32, false) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
			pixels = (Color32[])colors.Clone();
		}

		public Color32[] GetPixels32() { return pixels == null ? new Color32[width * height] : (Color32[])pixels.Clone(); }

		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		private Texture2D spriteTexture;
		private bool placeholder;

		/// <summary>A blank placeholder for a sprite asset; its texture is a placeholder too.</summary>
		private Sprite() { placeholder = true; }

		private Sprite(Texture2D texture) { spriteTexture = texture; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			return new Sprite(texture) { name = texture.name };
		}

		public Texture2D texture
		{
			get
			{
				if (spriteTexture is null && placeholder) spriteTexture = (Texture2D)Resources.Placeholder(typeof(Texture2D), name);
				return spriteTexture;
			}
		}

		public bool packed { get { return false; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }

		public Camera worldCamera { get; set; }

		public static void ForceUpdateCanvases() { }
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public sealed class GUIStyle
	{
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
	}

	public sealed class AudioClip : Object
	{
		private AudioClip() { }
	}
}

namespace UnityEngine.Rendering
{
	// src names this namespace in a using directive and uses nothing from it; this type keeps the
	// namespace in existence.
	public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine.Assertions
{
	// src names this namespace in a using directive and uses nothing from it; this type keeps the
	// namespace in existence.
	public static class Assert
	{
	}
}
