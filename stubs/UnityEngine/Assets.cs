// A plain stand-in for the Unity engine (not the engine itself): textures with real pixels and PNG
// files, meshes, materials, text assets and Resources read from Application.dataPath.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGBA32, RGB24 }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	// Row 0 is the bottom row of the image.
	public class Texture2D : Texture
	{
		int w, h;
		Color32[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }
		/// <summary>
		/// The format and mipmap arguments are ignored in this stub; every texture keeps 32-bit
		/// colour pixels.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }

		void Resize(int width, int height) { w = width; h = height; pixels = new Color32[w * h]; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }

		// Coordinates outside the texture repeat it.
		int Index(int x, int y) { return ((y % h + h) % h) * w + (x % w + w) % w; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color c) { pixels[Index(x, y)] = c; }

		public Color[] GetPixels() { return GetPixels(0, 0, w, h); }
		public Color[] GetPixels(int x, int y, int bw, int bh)
		{
			var r = new Color[bw * bh];
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = pixels[(y + j) * w + x + i];
			return r;
		}
		public void SetPixels(Color[] c) { SetPixels(0, 0, w, h, c); }
		public void SetPixels(int x, int y, int bw, int bh, Color[] c)
		{
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) pixels[(y + j) * w + x + i] = c[j * bw + i];
		}
		/// <summary>
		/// Does nothing in this stub; Unity uploads the changed pixels to the GPU here, but this
		/// stub keeps the pixels in the array itself.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var data = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[(h - 1 - y) * w + x];
					int o = (y * w + x) * 4;
					data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
				}
			using (var ms = new MemoryStream())
			{
				new ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		// Takes the size of the image.
		public bool LoadImage(byte[] bytes)
		{
			ImageResult img;
			try { img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			Resize(img.Width, img.Height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int o = (y * w + x) * 4;
					pixels[(h - 1 - y) * w + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
				}
			return true;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		internal TextAsset(byte[] data) { bytes = data; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Color color = Color.white;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetTexture(string name, Texture t) { textures[name] = t; }
		public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
		/// <summary>
		/// Ignored in this stub; Unity stores the scale on the material.
		/// </summary>
		public void SetTextureScale(string name, Vector2 scale) { }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		// Each vertex takes the mean of the faces it belongs to.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]).normalized;
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}
		/// <summary>
		/// Both do nothing in this stub; Unity computes the mesh bounds in RecalculateBounds and
		/// frees the CPU copy of the mesh in UploadMeshData when asked.
		/// </summary>
		public void RecalculateBounds() { }
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public static class Resources
	{
		/// <summary>
		/// Reads loose files under Application.dataPath on disk, while Unity loads assets that were
		/// built into the player.
		/// </summary>
		static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A PNG becomes a Texture2D named by its file name, any other file a TextAsset.
		public static Object Load(string path, Type type)
		{
			string dir = Path.GetDirectoryName(Path.Combine(Root, path)), file = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, file + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(f) != file) continue;
				Object o = FromFile(f);
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}

		public static Object[] LoadAll(string path, Type type)
		{
			var list = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return list.ToArray();
			var files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				if (f.EndsWith(".meta")) continue;
				Object o = FromFile(f);
				if (type.IsInstanceOfType(o)) list.Add(o);
			}
			return list.ToArray();
		}

		static Object FromFile(string f)
		{
			Object o;
			if (f.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(File.ReadAllBytes(f));
				o = t;
			}
			else o = new TextAsset(File.ReadAllBytes(f));
			o.name = Path.GetFileNameWithoutExtension(f);
			return o;
		}
	}
}
