// Stand-in for the Unity engine's assets: Texture2D with real pixels (PNG/JPG through System.Drawing),
// RenderTexture, Sprite, Material, Shader, Mesh, AudioClip, MovieTexture, Font, AnimationCurve. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point, Bilinear }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.RGBA32;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			base.width = width; base.height = height; this.format = format;
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			// Coordinates out of range are always clamped here, while Unity clamps or repeats them
			// according to the texture's wrap mode.
			if (width == 0 || height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data is wrong");
			colors.CopyTo(pixels, 0);
		}
		/// <summary>
		/// Empty here; in Unity, Apply uploads the changed pixels to the GPU, but this stub reads
		/// its pixel array directly.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int w, int h)
		{
			width = w; height = h; pixels = new Color[w * h];
			return true;
		}

		// Reads pixels from the active render target; nothing is drawn here, so they are the target's own pixels.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }
		/// <summary>
		/// With no active RenderTexture, Unity reads from the screen; this stub writes clear pixels
		/// instead.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			Texture2D src = RenderTexture.active != null ? RenderTexture.active.pixels : null;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, src != null ? src.GetPixel((int)source.x + i, (int)source.y + j) : Color.clear);
		}

		public bool LoadImage(byte[] data)
		{
			try
			{
				using (var ms = new MemoryStream(data))
				using (var bmp = new System.Drawing.Bitmap(ms))
				{
					Resize(bmp.Width, bmp.Height);
					// The image's rows as 32-bit BGRA, top row first (read at once: a background has two million pixels).
					var bits = bmp.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					var raw = new byte[bits.Stride * height];
					System.Runtime.InteropServices.Marshal.Copy(bits.Scan0, raw, 0, raw.Length);
					bmp.UnlockBits(bits);
					for (int y = 0; y < height; y++)
						for (int x = 0, o = (height - 1 - y) * bits.Stride; x < width; x++, o += 4)
							pixels[y * width + x] = new Color32(raw[o + 2], raw[o + 1], raw[o], raw[o + 3]);
				}
				return true;
			}
			catch (Exception) { return false; }
		}
		byte[] Encode(System.Drawing.Imaging.ImageFormat f)
		{
			using (var bmp = new System.Drawing.Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
			{
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						bmp.SetPixel(x, height - 1 - y, System.Drawing.Color.FromArgb(c.a, c.r, c.g, c.b));
					}
				using (var ms = new MemoryStream()) { bmp.Save(ms, f); return ms.ToArray(); }
			}
		}
		public byte[] EncodeToPNG() { return Encode(System.Drawing.Imaging.ImageFormat.Png); }
		public byte[] EncodeToJPG() { return Encode(System.Drawing.Imaging.ImageFormat.Jpeg); }
	}

	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	// A render target that keeps pixels; the stand-in renderer draws nothing into it, Graphics.Blit copies into it.
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal Texture2D pixels;
		public int anisoLevel;
		public bool useMipMap;
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			base.width = width; base.height = height;
			pixels = new Texture2D(width, height);
		}
		public bool Create() { return true; }
		public void Release() { }
		/// <summary>
		/// Unity may hand back a pooled texture released earlier; this stub always creates a new
		/// one, and ReleaseTemporary does nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static void ReleaseTemporary(RenderTexture t) { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// Centred at the origin whatever the pivot, unlike Unity, whose sprite bounds shift with
		/// the pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		Sprite(Texture2D t, Rect r, Vector2 p, float ppu) { texture = t; rect = r; pivot = p; pixelsPerUnit = ppu; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit);
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Never null here, unlike Unity, which returns null for a shader name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(string contents) { shader = Shader.Find(contents); }
		internal Material() { }
		public Material(Material source) { shader = source.shader; name = source.name + " (Instance)"; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True for _Color and _MainTex on any shader, unlike Unity, where the answer depends on
		/// the shader's properties.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) ? (T)v : def; }
		public void SetColor(string name, Color c) { props[name] = c; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float v) { props[name] = v; }
		public void SetVector(string name, Vector4 v) { props[name] = v; }
		public void SetTexture(string name, Texture t) { props[name] = t; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { props[name + "_ST_offset"] = v; }
		public void SetTextureScale(string name, Vector2 v) { props[name + "_ST_scale"] = v; }
		public bool SetPass(int pass) { return true; }
	}

	public sealed class MaterialPropertyBlock { }

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Vector3[] normals = new Vector3[0];
		public Bounds bounds;
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			bounds = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) bounds.Encapsulate(v);
		}
		/// <summary>
		/// Leaves normals as they were, unlike Unity's Mesh.Clear, which clears all vertex data.
		/// </summary>
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
	}

	public sealed class AudioClip : Object
	{
		// A blank clip (the sounds are art, missing here) lasts one second, as the Animator's states do.
		public float length = 1f;
		public bool isReadyToPlay = true;
	}

	public sealed class MovieTexture : Texture
	{
		public bool isReadyToPlay = true;
		public bool isPlaying { get; private set; }
		public AudioClip audioClip = new AudioClip();
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public sealed class Font : Object { }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		public Keyframe[] keys;
		// The inspector's curve, before keys are set: empty.
		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		// A curve evaluated between its keys; flat outside them.
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (t <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					float d = b.time - a.time, u = d == 0 ? 1 : (t - a.time) / d;
					float u2 = u * u, u3 = u2 * u;
					return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * d * a.outTangent
						+ (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * d * b.inTangent;
				}
			return keys[keys.Length - 1].value;
		}
	}
}
