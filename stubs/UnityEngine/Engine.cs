// Stand-in for the Unity engine's player loop: it keeps the scene's objects and runs one frame per call as
// Unity orders it (Awake/OnEnable, Start, Update, coroutines, LateUpdate, OnPostRender, OnGUI, end-of-frame destroy).
// Only the host and the tests call Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly HashSet<GameObject> all = new HashSet<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Tuple<Object, float>> destroyQueue = new List<Tuple<Object, float>>();
		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
		static int loading;
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();

		// While a scene loads, Awake and OnEnable wait until it is loaded, so that its inspector values are set first.
		public static void BeginLoad() { loading++; }
		public static void EndLoad()
		{
			if (--loading > 0) return;
			var list = pending.ToArray();
			pending.Clear();
			foreach (var b in list) if (!b.destroyed && b.go.activeInHierarchy) Wake(b);
		}

		// Forgets every object: a new, empty scene (the tests start each from one).
		public static void Reset()
		{
			roots.Clear(); all.Clear(); behaviours.Clear(); destroyQueue.Clear(); pending.Clear(); loading = 0;
			Time.Reset();
			Input.Reset();
			Application.quitRequested = false;
			Placeholders.Clear();
		}

		internal static void Register(GameObject g) { all.Add(g); roots.Add(g); }
		internal static void Unregister(GameObject g) { all.Remove(g); roots.Remove(g); }
		internal static void AddRoot(GameObject g) { if (all.Contains(g) && !roots.Contains(g)) roots.Add(g); }
		internal static void RemoveRoot(GameObject g) { roots.Remove(g); }
		internal static IEnumerable<GameObject> Roots() { return roots.ToArray(); }
		internal static IEnumerable<GameObject> AllObjects() { return all.Where(g => !g.destroyed).ToArray(); }
		internal static IEnumerable<Object> AllLive()
		{
			foreach (var g in AllObjects())
			{
				if (!g.activeInHierarchy) continue;
				yield return g;
				foreach (var c in g.components.ToArray()) if (!c.destroyed) yield return c;
			}
		}

		// Every component of a type, on active objects or not (the host's and tests' look-up).
		public static IEnumerable<Component> AllComponents(Type type)
		{
			return AllObjects().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		// The placeholder components the blank scene has answered with (texts the code has set on them, say).
		public static IEnumerable<Component> PlaceholderComponents() { return Placeholders.Components(); }

		internal static void ComponentAdded(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (loading > 0) pending.Add(b);
			else if (c.go.activeInHierarchy && !c.go.placeholder) Wake(b);
		}
		internal static void ComponentRemoved(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			if (b.awoken && b.enabled && b.go.activeInHierarchy) Call(b, "OnDisable", null, false);
			if (b.awoken) Call(b, "OnDestroy", null, false);
			behaviours.Remove(b);
			foreach (var co in b.coroutines) co.done = true;
			b.coroutines.Clear();
		}
		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null, false);
			}
			if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Call(b, "OnEnable", null, false);
		}
		internal static void ActiveChanged(GameObject g, bool now)
		{
			if (loading > 0 || g.placeholder) return;
			foreach (var b in g.GetComponentsInChildren<MonoBehaviour>(true))
			{
				if (now && b.go.activeInHierarchy) Wake(b);
				else if (!now && b.awoken)
				{
					if (b.enabled) Call(b, "OnDisable", null, false);
					foreach (var co in b.coroutines) co.done = true;
					b.coroutines.Clear();
				}
			}
		}
		internal static void EnabledChanged(Behaviour c)
		{
			var b = c as MonoBehaviour;
			if (b == null || !b.awoken || !b.go.activeInHierarchy || loading > 0) return;
			Call(b, b.enabled ? "OnEnable" : "OnDisable", null, false);
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = Tuple.Create(type, name, args);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[key] = m;
		}

		// Sends a message to a component, as Unity does: an exception thrown inside is logged and the loop goes on.
		internal static bool Call(Component c, string name, object arg, bool optionalArg)
		{
			MethodInfo m = FindMethod(c.GetType(), name, arg == null ? 0 : 1);
			if (m == null && optionalArg) m = FindMethod(c.GetType(), name, arg == null ? 1 : 0);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new[] { arg };
			try
			{
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (ArgumentException ex) { Debug.LogException(ex); }
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { routine = routine, owner = owner };
			co.stack.Push(routine);
			owner.coroutines.Add(co);
			Step(co);
			return co;
		}

		static bool Waiting(Coroutine co)
		{
			object w = co.waitFor;
			if (w is WaitForSeconds s) return Time.time < s.seconds;
			if (w is Coroutine c) return !c.done;
			if (w is WWW www) return !www.isDone;
			return false;
		}

		// Runs a coroutine up to its next yield.
		static void Step(Coroutine co)
		{
			co.waitFor = null;
			while (!co.done && co.stack.Count > 0)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds ws) y = new WaitForSeconds(Time.time + ws.seconds);
				co.waitFor = y;
				return;
			}
			co.done = true;
			co.owner.coroutines.Remove(co);
		}

		internal static void ScheduleDestroy(Object o, float at) { destroyQueue.Add(Tuple.Create(o, at)); }

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.awoken && b.go.activeInHierarchy; }

		// One frame of the player loop.
		public static void Frame()
		{
			// No FixedUpdate or physics messages are sent in this loop, unlike Unity's.
			Time.Advance();
			foreach (var b in behaviours.ToArray())
				if (Live(b) && b.enabled && !b.started) { b.started = true; Call(b, "Start", null, false); }
			foreach (var b in behaviours.ToArray())
				if (Live(b) && b.enabled && b.started) Call(b, "Update", null, false);
			// The coroutines that wait as this pass begins: one that a coroutine starts in it goes on from the next frame.
			foreach (var co in behaviours.Where(Live).SelectMany(b => b.coroutines).ToArray())
				if (!co.done && Live(co.owner) && !(co.waitFor is WaitForEndOfFrame) && !Waiting(co)) Step(co);
			foreach (var b in behaviours.ToArray())
				if (Live(b) && b.enabled && b.started) Call(b, "LateUpdate", null, false);
			// Each enabled camera renders (nothing is drawn); the scripts on its object get OnPostRender.
			foreach (var b in behaviours.ToArray())
				if (Live(b) && b.enabled && b.go.components.Any(c => c is Camera cam && !cam.destroyed && cam.enabled)) Call(b, "OnPostRender", null, false);
			GUI.BeginPass();
			foreach (var b in behaviours.ToArray())
				if (Live(b) && b.enabled) Call(b, "OnGUI", null, false);
			GUI.EndPass();
			foreach (var b in behaviours.ToArray())
				foreach (var co in b.coroutines.ToArray())
					if (!co.done && co.waitFor is WaitForEndOfFrame) Step(co);
			foreach (var d in destroyQueue.ToArray())
				if (d.Item2 <= Time.time) { destroyQueue.Remove(d); d.Item1.DestroyNow(); }
			Input.EndFrame();
		}
	}

	// Instantiate's deep copy of an object tree, and the serializer's defaults for a component added by code.
	internal static class Cloner
	{
		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly != typeof(Object).Assembly ? Serialized(f) : !f.IsInitOnly && !f.Name.StartsWith("<"))
						yield return f;
		}

		internal static void SerializerDefaults(Component c)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (var f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(c, System.Array.CreateInstance(t.GetElementType(), 0)); // an array of more dimensions is not serialized
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		internal static Object Clone(Object original)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)go == null)
			{
				// A shallow copy: arrays, lists and nested objects stay shared with the original,
				// while Unity's Instantiate copies serialized data.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Engine.BeginLoad();
			GameObject clone;
			try
			{
				clone = CopyTree(go, null, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
				clone.name = go.name + "(Clone)";
			}
			finally { Engine.EndLoad(); }
			return original is GameObject ? clone : map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name, src.transform is RectTransform);
			g.tag = src.tag; g.layer = src.layer; g.activeSelfField = src.activeSelf;
			map[src] = g;
			map[src.transform] = g.transform;
			if (parent != null) g.transform.SetParent(parent, false);
			var rt = src.transform as RectTransform;
			if (rt != null)
			{
				var r = (RectTransform)g.transform;
				r.anchorMin = rt.anchorMin; r.anchorMax = rt.anchorMax; r.pivot = rt.pivot; r.sizeDelta = rt.sizeDelta;
			}
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				Engine.ComponentAdded(n);
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map, 0));
		}

		static object Remap(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (depth > 2) return v;
			if (v is System.Array a)
			{
				var copy = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) copy.Add(Remap(x, map, depth + 1));
				return copy;
			}
			// Instances of serializable classes and structs come back as they are, so a class
			// instance is shared with the clone and Object references inside either are not
			// remapped; Unity's Instantiate gives the clone its own copy and remaps them.
			return v;
		}
	}
}
