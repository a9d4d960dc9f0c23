// Stand-in for the Unity engine's object model: Object (Unity's null rules, Instantiate, Destroy),
// GameObject, Component, Behaviour, MonoBehaviour (messages, coroutines) and the blank scene's placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string _name;
		internal bool destroyed;
		// A blank placeholder answers a lookup of a scene object that isn't there: it is "fake null".
		internal bool placeholder;

		public virtual string name { get { return _name ?? ""; } set { _name = value; } }
		internal bool alive { get { return !destroyed && !placeholder; } }
		public int GetInstanceID() { return id; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !alive; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == null) return (object)b == null || !b.alive;
			if ((object)b == null) return !a.alive;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && o.alive; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { if ((object)obj != null) obj.DestroyNow(); }

		internal virtual void DestroyNow() { destroyed = true; }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.AllLive().Where(type.IsInstanceOfType).Cast<Object>().ToList();
			var arr = System.Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		Transform _transform;
		string _tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, System.Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool isRect)
		{
			this.name = name;
			_transform = isRect ? new RectTransform() : new Transform();
			_transform.go = this;
			this.components.Add(_transform);
			Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get { return activeSelfField && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public bool active { get { return activeSelf; } set { SetActive(value); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActiveChanged(this, now);
		}
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform c in transform.children.ToArray()) c.gameObject.SetActiveRecursively(value);
			SetActive(value);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Cloner.SerializerDefaults(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className) ?? a.GetType("UnityEngine." + className)).FirstOrDefault(t => t != null);
			return type == null ? null : AddComponent(type);
		}

		/// <summary>
		/// Unity returns null when no such component is attached. Here an engine component type, or
		/// any type asked of a placeholder object, gives a cached placeholder that compares equal
		/// to null but is not a null reference.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return Placeholders.ComponentFor(this, type);
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public Component GetComponentInParent(Type type) { return transform.GetComponentInParent(type); }
		public Component GetComponentInChildren(Type type) { return transform.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return transform.GetComponentsInChildren(type, includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Engine.Call(c, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Finds a scene object by name, or by path from a root ("/Root/child"); a missing one is a placeholder.
		public static GameObject Find(string name)
		{
			GameObject found = null;
			if (name.StartsWith("/") || name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (var root in Engine.Roots())
					if (root.name == parts[0] && root.activeInHierarchy)
					{
						Transform t = root.transform;
						for (int i = 1; i < parts.Length && t != null; i++) t = t.FindReal(parts[i]);
						if (t != null && t.gameObject.activeInHierarchy) { found = t.gameObject; break; }
					}
			}
			else
				found = Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			// Unity returns a true null reference for a missing object. The placeholder only
			// compares equal to null and converts to false.
			return found ?? Placeholders.GameObjectFor(name);
		}
		/// <summary>
		/// Any tag is accepted and an unmatched one gives null. Unity throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			foreach (Transform c in transform.children.ToArray()) c.gameObject.DestroyNow();
			foreach (var c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
			transform.destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			destroyed = true;
			Engine.Unregister(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return (object)go != null ? go.name : base.name; } set { if ((object)go != null) go.name = value; else base.name = value; } }
		public bool active { get { return go.active; } set { go.active = value; } }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.components.OfType<T>().Where(c => !((Object)(object)c).destroyed).ToArray(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(transform, type, includeInactive, list);
			var arr = System.Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Component[])arr;
		}
		static void Collect(Transform t, Type type, bool inactive, List<Component> list)
		{
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			foreach (Transform c in t.children) Collect(c, type, inactive, list);
		}
		/// <summary>
		/// Inactive GameObjects on the way up are searched too, unlike Unity's default
		/// GetComponentInParent, which only returns components on active GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (this is Transform) { go.DestroyNow(); return; }
			Engine.ComponentRemoved(this);
			go.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && (object)go != null && go.activeInHierarchy; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal bool done;
		internal object waitFor;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }
	}

	// Marks what Unity serializes; used by Instantiate's copy and the serializer defaults.
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The constructor keeps nothing of the type it is given, and AddComponent here adds no
	/// required components. Unity adds each required component along with the one that asks for it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type t) { } }

	// The blank scene: a lookup of a scene object or engine component that isn't there answers with a placeholder
	// that is == null and false, yet works; the same lookup gives the same placeholder again.
	internal static class Placeholders
	{
		static readonly Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
		static readonly Dictionary<Tuple<Object, Type>, Component> components = new Dictionary<Tuple<Object, Type>, Component>();
		static readonly Dictionary<Tuple<Transform, string>, Transform> children = new Dictionary<Tuple<Transform, string>, Transform>();

		internal static GameObject GameObjectFor(string path)
		{
			GameObject g;
			if (!byPath.TryGetValue(path, out g))
			{
				g = Make(path.Substring(path.LastIndexOf('/') + 1));
				byPath[path] = g;
			}
			return g;
		}
		internal static GameObject Make(string name)
		{
			var g = new GameObject(name, true);
			Engine.Unregister(g);
			g.placeholder = true;
			g.transform.placeholder = true;
			return g;
		}
		internal static Transform ChildFor(Transform parent, string name)
		{
			Transform t;
			var key = Tuple.Create(parent, name);
			if (!children.TryGetValue(key, out t))
			{
				children[key] = t = Make(name).transform;
				t.parentOnly = parent;
			}
			return t;
		}
		internal static void Clear() { byPath.Clear(); components.Clear(); children.Clear(); }
		internal static IEnumerable<Component> Components() { return components.Values.ToArray(); }
		internal static Component ComponentFor(GameObject g, Type type)
		{
			// A real object answers only for engine parts; a placeholder stands for a whole scene object, its scripts too.
			if (type.Assembly != typeof(Object).Assembly && !g.placeholder || type.IsAbstract) return null;
			Component c;
			var key = Tuple.Create((Object)g, type);
			if (!components.TryGetValue(key, out c))
			{
				Type make = type == typeof(Renderer) ? typeof(SpriteRenderer) : type == typeof(Collider) ? typeof(BoxCollider) : type;
				if (make.IsAbstract || make == typeof(Component) || make == typeof(Behaviour) || make == typeof(MonoBehaviour)) return null;
				c = (Component)Activator.CreateInstance(make, true);
				c.go = g;
				c.placeholder = true;
				Cloner.SerializerDefaults(c);
				components[key] = c;
			}
			return c;
		}
	}
}
