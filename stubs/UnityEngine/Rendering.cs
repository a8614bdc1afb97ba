// Stand-in for the Unity engine: meshes, materials, textures, renderers, cameras, lights and the
// legacy GUITexture/GUIText. Nothing is drawn: they hold their settings, meshes keep their data
// and bounds, and a camera's render is a blank image.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Holds rendering settings without drawing anything. Materials copy their property table when
	/// cloned, and renderers and mesh filters give each object its own copy the first time it is
	/// accessed. Mesh and renderer bounds are worked out from the current vertices on every read.
	/// Shader.Find returns a new named shader for any name, whereas Unity returns null for a shader
	/// it cannot find.
	/// </summary>
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		private Color[] pixels;

		internal Texture2D() : this(1, 1) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

		/// <summary>
		/// The format and mipmap arguments are ignored and not stored: every texture holds one
		/// Color per pixel, and EncodeToPNG always writes RGB without alpha. Unity keeps the format
		/// and writes alpha for formats that have it.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		/// Reads the active render target: a blank (black) image here.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(0f, 0f, 0f);
		}

		/// Replaces the image with the bytes' picture; the stand-in keeps its size and blank pixels.
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }

		/// A real PNG file (8-bit RGB) of the pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte((byte)(Mathf.Clamp01(c.r) * 255));
					raw.WriteByte((byte)(Mathf.Clamp01(c.g) * 255));
					raw.WriteByte((byte)(Mathf.Clamp01(c.b) * 255));
				}
			}
			byte[] data = raw.ToArray();
			MemoryStream z = new MemoryStream();
			z.WriteByte(0x78);
			z.WriteByte(0x01);
			using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (byte v in data) { a = (a + v) % 65521; b = (b + a) % 65521; }
			WriteUInt(z, (b << 16) | a);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream ihdr = new MemoryStream();
			WriteUInt(ihdr, (uint)width);
			WriteUInt(ihdr, (uint)height);
			ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", ihdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteUInt(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			WriteUInt(s, (uint)data.Length);
			s.Write(t, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new[] { t, data })
				foreach (byte v in part)
				{
					crc ^= v;
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			WriteUInt(s, crc ^ 0xFFFFFFFF);
		}
	}

	public class Cubemap : Texture { }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		private System.Collections.Generic.Dictionary<string, object> props = new System.Collections.Generic.Dictionary<string, object>();
		public Shader shader;

		internal Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new System.Collections.Generic.Dictionary<string, object>(source.props); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color c) { props[name] = c; }
		public Color GetColor(string name) { object o; return props.TryGetValue(name, out o) && o is Color ? (Color)o : Color.white; }
		public void SetFloat(string name, float f) { props[name] = f; }
		public float GetFloat(string name) { object o; return props.TryGetValue(name, out o) && o is float ? (float)o : 0f; }
		public void SetTexture(string name, Texture t) { props[name] = t; }
		public Texture GetTexture(string name) { object o; return props.TryGetValue(name, out o) ? o as Texture : null; }

		internal override Object CloneAsset() { Material m = new Material(this); m.name = name; return m; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public int vertexCount { get { return vertices.Length; } }

		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds();
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b.Encapsulate(v);
				return b;
			}
		}

		public void RecalculateBounds() { }


		internal static Bounds WorldBounds(Mesh m, Transform t)
		{
			Bounds b = new Bounds(t.TransformPoint(m.vertices[0]), Vector3.zero);
			foreach (Vector3 v in m.vertices) b.Encapsulate(t.TransformPoint(v));
			return b;
		}

		internal override Object CloneAsset()
		{
			Mesh m = new Mesh();
			m.name = name;
			m.vertices = (Vector3[])vertices.Clone();
			m.normals = (Vector3[])normals.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.triangles = (int[])triangles.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		private bool own;

		/// The object's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (!own && sharedMesh != null) sharedMesh = (Mesh)sharedMesh.CloneAsset();
				own = true;
				return sharedMesh;
			}
			set { sharedMesh = value; own = true; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		private bool own;

		/// The object's own copy of the shared material, made on first use.
		public Material material
		{
			get
			{
				if (!own) sharedMaterial = sharedMaterial == null ? new Material(Shader.Find("Diffuse")) : new Material(sharedMaterial);
				own = true;
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = true; }
		}

		/// <summary>
		/// Only one material is kept: the getter returns a one-element array, and the setter stores
		/// just the first element. Unity keeps one material per submesh.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }

		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null || f.sharedMesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				return Mesh.WorldBounds(f.sharedMesh, transform);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;


		private float aspect_;

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }

		/// The viewport's width over height unless a script sets it.
		public float aspect { get { return aspect_ > 0f ? aspect_ : pixelWidth / pixelHeight; } set { aspect_ = value; } }

		/// Draws nothing.
		public void Render() { }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float f = 1f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = l.z == 0f ? 1E-6f : l.z;
			return new Vector3((l.x * f / aspect / z + 1f) * 0.5f * pixelWidth, (l.y * f / z + 1f) * 0.5f * pixelHeight, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float f = 1f / Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (s.x / pixelWidth * 2f - 1f) * aspect / f * s.z;
			float y = (s.y / pixelHeight * 2f - 1f) / f * s.z;
			return transform.TransformPoint(new Vector3(x, y, s.z));
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 0.5f;
		public Color color = Color.white;
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Rect pixelInset;
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f);
	}

	public class GUIText : GUIElement
	{
		public string text = string.Empty;
		public Material material = new Material(Shader.Find("GUI/Text Shader"));
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}
}
