// Stand-in for the Unity engine: cameras, renderers, meshes, materials, textures, lights, animators and
// audio (headless: nothing is drawn or heard). The orthographic camera does the real projection math,
// a texture keeps real pixels and EncodeToPNG writes a real PNG, and what audio plays is recorded in
// EngineHost.AudioLog.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along its transform's forward.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>The first enabled camera tagged MainCamera on an active object, else null.</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Scene.objects) {
					if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>Nothing is drawn.</summary>
		public void Render() { }

		public Ray ScreenPointToRay(Vector3 pos) { return ViewportPointToRay(new Vector3(pos.x / pixelWidth, pos.y / pixelHeight, 0f)); }
		public Ray ViewportPointToRay(Vector3 v) {
			Transform t = transform;
			Vector3 origin = t.position + t.right * ((v.x * 2f - 1f) * orthographicSize * aspect)
				+ t.up * ((v.y * 2f - 1f) * orthographicSize) + t.forward * nearClipPlane;
			return new Ray(origin, t.forward);
		}
		/// <summary>x, y in 0..1 across the view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(l.x / (orthographicSize * aspect) * 0.5f + 0.5f, l.y / orthographicSize * 0.5f + 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}

	public static class GeometryUtility
	{
		/// <summary>The orthographic view's planes, normals inward: left, right, bottom, top, near, far.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Transform t = camera.transform;
			Vector3 p = t.position, r = t.right, u = t.up, f = t.forward;
			float w = camera.orthographicSize * camera.aspect, h = camera.orthographicSize;
			return new Plane[] {
				new Plane(r, p - r * w), new Plane(-r, p + r * w),
				new Plane(u, p - u * h), new Plane(-u, p + u * h),
				new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane)
			};
		}
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest) { }
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Batching only speeds drawing; nothing to do.</summary>
		public static void Combine(GameObject staticBatchRoot) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];

		/// <summary>The box around the vertices.</summary>
		public Bounds bounds {
			get {
				if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				var b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}

		/// <summary>A cube of side 1 around the origin, as Unity's cube primitive.</summary>
		internal static Mesh UnitCube() {
			var m = new Mesh();
			m.name = "Cube";
			m.vertices = new Vector3[8];
			for (int i = 0; i < 8; i++) m.vertices[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			return m;
		}

		internal Mesh Copy() {
			var m = new Mesh();
			m.name = name + " Instance";
			m.vertices = (Vector3[])vertices.Clone();
			m.colors = (Color[])colors.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Own;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Own = false; } }
		/// <summary>This filter's own copy of the mesh, made on first use, as in Unity.</summary>
		public Mesh mesh {
			get {
				if (!m_Own && m_Mesh != null) { m_Mesh = m_Mesh.Copy(); m_Own = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_Own = true; }
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		internal Material() { }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public void SetFloat(string name, float value) { m_Values[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public Material sharedMaterial;

		/// <summary>The world-space box around the mesh of the MeshFilter on the same object.</summary>
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				Transform t = transform;
				if (mf == null || mf.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
				Bounds lb = mf.sharedMesh.bounds;
				var b = new Bounds(t.TransformPoint(lb.min), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					Vector3 e = lb.extents;
					b.Encapsulate(t.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				}
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

	/// <summary>Real pixels (black until written); a screen read gives black, as nothing is drawn.</summary>
	public class Texture2D : Texture
	{
		readonly Color32[] m_Pixels;
		readonly bool m_Alpha;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			this.width = width;
			this.height = height;
			m_Alpha = textureFormat != TextureFormat.RGB24;
			m_Pixels = new Color32[width * height];
		}
		internal Texture2D() : this(0, 0) { }

		void SetPixel(int x, int y, Color color) {
			if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color;
		}
		/// <summary>Copies the screen's rect to (destX, destY): the screen is blank (opaque black).</summary>
		public void ReadPixels(Rect source, int destX, int destY) {
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		public void Apply() { }

		/// <summary>A real PNG (8-bit RGB or RGBA, zlib-compressed), rows top to bottom as PNG wants.</summary>
		public byte[] EncodeToPNG() {
			int bpp = m_Alpha ? 4 : 3;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
				var row = new byte[1 + width * bpp];
				for (int y = height - 1; y >= 0; y--) {
					for (int x = 0; x < width; x++) {
						Color32 c = m_Pixels[y * width + x];
						int o = 1 + x * bpp;
						row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b;
						if (m_Alpha) row[o + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, width);
			BigEndian(ihdr, 4, height);
			ihdr[8] = 8;
			ihdr[9] = (byte)(m_Alpha ? 6 : 2);
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int o, int v) {
			b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
		}
		static void Chunk(Stream s, string type, byte[] data) {
			var head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in data) crc = Crc(crc, b);
			var tail = new byte[4];
			BigEndian(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(tail, 0, 4);
		}
		static readonly uint[] s_CrcTable = BuildCrcTable();
		static uint[] BuildCrcTable() {
			var t = new uint[256];
			for (uint n = 0; n < 256; n++) {
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}
		static uint Crc(uint crc, byte b) { return s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8); }
	}

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, RGB565 = 4 }

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		internal Sprite() { }
	}

	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public enum LightType { Spot = 0, Directional = 1, Point = 2 }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public LightShadows shadows = LightShadows.None;
	}

	/// <summary>Plays nothing; the state last cross-faded to is kept.</summary>
	public class Animator : Behaviour
	{
		internal string m_State;
		public void CrossFade(string stateName, float normalizedTransitionDuration) { m_State = stateName; }
	}

	public class AudioClip : Object
	{
		internal AudioClip() { }
		/// <summary>Seconds; a missing clip loads as a 30 s blank one.</summary>
		public float length { get; internal set; }
	}

	/// <summary>Nothing is heard: each clip started is logged in EngineHost.AudioLog and plays for its length of unscaled time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float m_ClipEnd = float.MinValue, m_ShotEnd = float.MinValue;

		public bool isPlaying { get { return Time.unscaledTime < m_ClipEnd || Time.unscaledTime < m_ShotEnd; } }

		public void Play() {
			if (clip == null) return;
			EngineHost.AudioLog.Add(clip.name);
			m_ClipEnd = Time.unscaledTime + clip.length;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip == null) return;
			EngineHost.AudioLog.Add(clip.name);
			m_ShotEnd = Math.Max(m_ShotEnd, Time.unscaledTime + clip.length);
		}
		public void Stop() { m_ClipEnd = m_ShotEnd = float.MinValue; }
	}
}
