// Stand-in for the Unity engine's built-in components: renderers, AudioSource, Animator, legacy Animation,
// ParticleSystem, colliders with Physics.RaycastAll and Camera (orthographic conversions).
// They keep their state (what plays, for how long, what is set) and draw or sound nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		bool _own;
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		// As Unity: the renderer's own copy of the material it was given, made on the first read.
		public Material material
		{
			get
			{
				if (!_own) _material = _material == null ? new Material(Shader.Find("Sprites/Default")) : new Material(_material);
				_own = true;
				return _material;
			}
			set { _material = value; _own = false; }
		}
		public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
		/// <summary>
		/// Reading goes through material, so it makes the renderer's own copy; Unity's
		/// sharedMaterials returns the shared ones uncopied.
		/// </summary>
		public Material[] sharedMaterials { get { return materials; } }
		/// <summary>
		/// Zero size at the position; Unity's bounds enclose the drawn geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return base.bounds;
				Vector3 s = transform.lossyScale;
				Vector3 size = new Vector3(sprite.rect.width / sprite.pixelsPerUnit * s.x, sprite.rect.height / sprite.pixelsPerUnit * s.y, 0);
				Vector3 pivot = new Vector3(sprite.pivot.x / sprite.pixelsPerUnit * s.x, sprite.pivot.y / sprite.pixelsPerUnit * s.y, 0);
				return new Bounds(transform.position - pivot + size * 0.5f, size);
			}
		}
	}
	public sealed class MeshRenderer : Renderer { }
	public sealed class SkinnedMeshRenderer : Renderer { }
	public sealed class TextMesh : Component { public string text = ""; }
	public sealed class MeshFilter : Component { public Mesh mesh = new Mesh(); }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, time;
		public bool loop;
		bool playing;
		float started;
		// A clip that isn't looped stops when its length has passed, in real time as sound runs.
		public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup - started < clip.length); } }
		public void Play() { playing = clip != null; time = 0; started = Time.realtimeSinceStartup; }
		/// <summary>
		/// The delay is ignored; Unity waits that many samples before playing.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void Stop() { playing = false; }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float normalized;
		public bool IsName(string n) { return name == n || (name != null && name.EndsWith("." + n)); }
	}

	// An Animator keeps the state it was told to play and its parameters; each state "lasts" one second.
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string state = "";
		float started;
		public float speed = 1f;
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; started = Time.time - normalizedTime; }
		/// <summary>
		/// Stored but never read, so the state never changes; Unity's controller transitions on
		/// them.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); }
		public void SetBool(string name, bool v) { parameters[name] = v; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			return new AnimatorStateInfo { name = state, normalized = (Time.time - started) * speed };
		}
	}

	public sealed class AnimationState
	{
		public string name;
		public float time, length = 1f;
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public bool isPlaying { get; private set; }
		public AnimationState this[string name]
		{
			// Any name makes a state, where Unity gives null for a clip it lacks.
			get { AnimationState s; if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name }; return s; }
		}
		/// <summary>
		/// Always true and isPlaying never resets; Unity returns false for a missing clip and stops
		/// isPlaying when the clip ends.
		/// </summary>
		public bool Play(string name) { this[name].time = 0; isPlaying = true; return true; }
	}

	public sealed class ParticleSystem : Component
	{
		public struct Particle { public float size; public Vector3 position, velocity; }
		public float startSize = 1f, startSpeed = 5f, gravityModifier;
		public int maxParticles = 1000;
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause(bool withChildren) { isPaused = isPlaying; isPlaying = false; }
		public void Stop() { isPlaying = isPaused = false; }
		public void Stop(bool withChildren) { Stop(); }
		/// <summary>
		/// Returns 0 always, and SetParticles drops its input; Unity reads and writes the live
		/// particles.
		/// </summary>
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int size) { }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public override Bounds bounds
		{
			// Rotation is ignored; Unity's bounds enclose the rotated box.
			get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z))); }
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public static class Physics
	{
		// Every enabled collider of an active object that the ray passes through, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			foreach (var c in Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>())
			{
				Bounds b = c.bounds;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
					if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
					tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
				}
				if (miss || tmax < Mathf.Max(tmin, 0f)) continue;
				// A ray starting inside a box hits at distance 0; Unity skips colliders containing
				// the origin.
				float t = Mathf.Max(tmin, 0f);
				hits.Add(new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}

	public enum CameraClearFlags { Color = 2, SolidColor = 2, Depth = 3 }

	// An orthographic camera's conversions between screen, viewport and world; Render draws nothing.
	public sealed class Camera : Behaviour
	{
		static Camera _main;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get
			{
				if (_main && _main.gameObject.activeInHierarchy) return _main;
				var g = GameObject.FindGameObjectWithTag("MainCamera");
				_main = g != null ? g.GetComponent<Camera>() : null;
				// With no tagged camera, Unity returns null instead of this fallback.
				return _main ?? (Camera)Placeholders.ComponentFor(GameObject.Find("Main Camera"), typeof(Camera));
			}
		}
		public static Camera mainCamera { get { return main; } }
		public static Camera current { get { return main; } }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			return transform.TransformPoint(new Vector3((p.x - 0.5f) * 2 * w, (p.y - 0.5f) * 2 * h, p.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			float h = orthographicSize, w = h * aspect;
			return new Vector3(l.x / (2 * w) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(o, transform.forward);
		}
		public void Render() { }
	}
}
