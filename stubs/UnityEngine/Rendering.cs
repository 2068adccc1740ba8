// Stand-in for Unity's rendering types. Nothing is drawn: meshes, materials, textures, renderers and text hold their state.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, RGBA32 = 4 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		Color32[] m_colors32 = new Color32[0];
		List<int[]> m_triangles = new List<int[]> { new int[0] };

		// Unity hands out copies of the mesh arrays.
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = (Color[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])m_colors32.Clone(); } set { m_colors32 = (Color32[])value.Clone(); } }
		public int vertexCount { get { return m_vertices.Length; } }
		// Worked out from the vertices when read, so RecalculateBounds has nothing to do.
		public Bounds bounds {
			get {
				if (m_vertices.Length == 0)
					return new Bounds();
				Bounds b = new Bounds(m_vertices[0], Vector3.zero);
				foreach (Vector3 v in m_vertices)
					b.Encapsulate(v);
				return b;
			}
		}
		public int subMeshCount {
			get { return m_triangles.Count; }
			set {
				while (m_triangles.Count < value)
					m_triangles.Add(new int[0]);
				if (value > 0 && m_triangles.Count > value)
					m_triangles.RemoveRange(value, m_triangles.Count - value);
			}
		}
		public int[] triangles {
			get {
				List<int> all = new List<int>();
				foreach (int[] t in m_triangles)
					all.AddRange(t);
				return all.ToArray();
			}
			set { m_triangles = new List<int[]> { (int[])value.Clone() }; }
		}
		public void SetTriangles(int[] tri, int submesh)
		{
			subMeshCount = Mathf.Max(subMeshCount, submesh + 1);
			m_triangles[submesh] = (int[])tri.Clone();
		}
		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			m_colors32 = new Color32[0];
			m_triangles = new List<int[]> { new int[0] };
		}
		public void RecalculateBounds() { }
		public void MarkDynamic() { }
		public void Optimize() { }

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_triangles = new List<int[]>(m_triangles);
			return m;
		}
		internal static Mesh Quad()
		{
			Mesh m = new Mesh();
			m.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0) };
			m.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
			m.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
			return m;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;
		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int GetNativeTextureID() { return GetInstanceID(); }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_width = width;
			m_height = height;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader == null ? string.Empty : shader.name; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			CopyProperties(source);
		}
		void CopyProperties(Material source)
		{
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color c) { m_colors[name] = c; }
		public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetVector(string name, Vector4 v) { m_vectors[name] = v; }
		public void SetFloat(string name, float f) { m_floats[name] = f; }
		public void SetTexture(string name, Texture t) { m_textures[name] = t; }
		public Texture GetTexture(string name) { Texture t; return m_textures.TryGetValue(name, out t) ? t : null; }
		public void SetTextureOffset(string name, Vector2 offset) { m_vectors[name + "_Offset"] = new Vector4(offset.x, offset.y); }
		public void SetTextureScale(string name, Vector2 scale) { m_vectors[name + "_Scale"] = new Vector4(scale.x, scale.y); }

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.CopyProperties(this);
			return m;
		}
	}

	public class Font : Object
	{
		public Material material = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) };
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		bool m_owned;
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_owned = false; } }
		// As in Unity, the first read of mesh copies a shared mesh, so edits stay with this filter.
		public Mesh mesh {
			get {
				if (m_mesh == null)
					m_mesh = new Mesh();
				else if (!m_owned)
					m_mesh = (Mesh)Instantiate(m_mesh);
				m_owned = true;
				return m_mesh;
			}
			set { m_mesh = value; m_owned = true; }
		}
		internal override Component CloneComponent()
		{
			MeshFilter f = (MeshFilter)base.CloneComponent();
			f.m_owned = false;
			return f;
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		bool m_owned;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		public Material sharedMaterial {
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); m_owned = false; } }
		// As in Unity, reading material gives this renderer its own copies of the shared materials.
		public Material material {
			get { return materials.Length > 0 ? m_materials[0] : null; }
			set { m_materials = new Material[] { value }; m_owned = true; }
		}
		public Material[] materials {
			get {
				if (!m_owned) {
					for (int i = 0; i < m_materials.Length; i++)
						if (m_materials[i] != null)
							m_materials[i] = (Material)Instantiate(m_materials[i]);
					m_owned = true;
				}
				return (Material[])m_materials.Clone();
			}
			set { m_materials = (Material[])value.Clone(); m_owned = true; }
		}
		internal override Component CloneComponent()
		{
			Renderer r = (Renderer)base.CloneComponent();
			r.m_materials = (Material[])m_materials.Clone();
			r.m_owned = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float tabSize = 4f;
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);
		bool m_customProjection;
		Matrix4x4 m_projection;

		// The enabled camera tagged MainCamera.
		public static Camera main {
			get {
				foreach (GameObject o in Player.s_objects)
					if (o.tag == "MainCamera" && o.activeInHierarchy) {
						Camera c = o.GetComponent<Camera>();
						if (c != null && c.enabled)
							return c;
					}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public float aspect { get { return (Screen.width * rect.width) / (Screen.height * rect.height); } }
		public Matrix4x4 projectionMatrix {
			get {
				if (m_customProjection)
					return m_projection;
				if (orthographic) {
					float h = orthographicSize, w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_projection = value; m_customProjection = true; }
		}
		// Camera space looks down -z, as in Unity.
		public Matrix4x4 worldToCameraMatrix {
			get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(p);
			Vector3 ndc = projectionMatrix.MultiplyPoint(cam);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -cam.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3((p.x - rect.x * Screen.width) / (rect.width * Screen.width), (p.y - rect.y * Screen.height) / (rect.height * Screen.height), p.z);
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, -1f));
			Vector3 far = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 1f));
			return new Ray(near, far - near);
		}
		public void Render() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public enum WrapMode { Once = 1, Loop = 2 }

	public class AnimationClip : Object
	{
		public WrapMode wrapMode = WrapMode.Once;
		public float length;
	}

	public class AnimationState
	{
		internal AnimationClip m_clip;
		public WrapMode wrapMode { get { return m_clip.wrapMode; } }
	}

	// Clips play on the player's clock; a clip that does not loop stops at its length.
	public class Animation : Behaviour
	{
		internal List<AnimationClip> m_clips = new List<AnimationClip>();
		AnimationClip m_playing;
		readonly Queue<AnimationClip> m_queue = new Queue<AnimationClip>();
		float m_time;

		public AnimationClip clip { get { return m_clips.Count > 0 ? m_clips[0] : null; } }
		public bool isPlaying { get { return m_playing != null; } }
		public AnimationState this[string name] { get { AnimationClip c = Find(name); return c == null ? null : new AnimationState { m_clip = c }; } }
		AnimationClip Find(string name) { return m_clips.Find(c => c.name == name); }

		public bool Play(string name)
		{
			m_queue.Clear();
			m_playing = Find(name);
			m_time = 0;
			return m_playing != null;
		}
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void PlayQueued(string name)
		{
			AnimationClip c = Find(name);
			if (c != null)
				m_queue.Enqueue(c);
		}
		internal void Step(float dt)
		{
			if (m_playing == null)
				return;
			m_time += dt;
			if (m_playing.wrapMode != WrapMode.Loop && m_time >= m_playing.length) {
				m_playing = m_queue.Count > 0 ? m_queue.Dequeue() : null;
				m_time = 0;
			}
		}
		internal override Component CloneComponent()
		{
			Animation a = (Animation)base.CloneComponent();
			a.m_clips = m_clips.ConvertAll(c => (AnimationClip)c.CloneAsset());
			return a;
		}
	}
}
