// Stand-in for UnitySerializer's LevelSerializer: saves the state of every component in a GameObject tree
// (the fields the serializer keeps, each object's activeSelf) to bytes or to a file in the profile folder,
// and writes it back into the live objects of the same tree.
// Format: "LSAV", version byte, payload length (int), FNV-1a hash of the payload (uint), then the payload
// (BinaryWriter): the root's path from the scene root, then per object of the tree its path from the root,
// activeSelf and components (type name, index among its type, fields as name + tagged value).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;

public static class LevelSerializer
{
	public delegate void OnDeserialized();

	public static string companyName { get { return Application.companyName; } }
	public static string productName { get { return Application.productName; } }
	public static string slash { get { return Path.DirectorySeparatorChar.ToString(); } }

	const byte Version = 1, TNull = 0, TBytes = 100, TList = 101, TRecord = 102, TEnum = 103;
	const int MaxDepth = 10, HeaderSize = 13;
	static readonly byte[] Magic = Encoding.ASCII.GetBytes("LSAV");
	static readonly Type[] StopTypes = { typeof(object), typeof(ValueType), typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
	static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
	static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

	class Rec { public string type; public int index; public List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>(); }
	class EnumVal { public string type; public object value; }
	class ListVal { public string type; public List<object> items = new List<object>(); }
	class Node { public List<KeyValuePair<string, int>> path; public bool active; public List<Rec> comps = new List<Rec>(); public Transform target; }

	static string FilePath(string fileName)
	{
		return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + slash + companyName + slash + productName + slash + fileName;
	}

	public static bool SaveObjectTreeToFile(string fileName, GameObject rootOfTree)
	{
		try
		{
			string path = FilePath(fileName), tmp = path + ".tmp";
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(tmp, SaveObjectTree(rootOfTree));
			if (File.Exists(path)) File.Delete(path);
			File.Move(tmp, path);
			return true;
		}
		catch (Exception ex) { Debug.LogError("LevelSerializer: can't save " + fileName + ": " + ex.Message); return false; }
	}

	public static bool LoadObjectTreeFromFile(string fileName, OnDeserialized callback)
	{
		byte[] data;
		try { data = File.ReadAllBytes(FilePath(fileName)); }
		catch (Exception) { return false; }
		return LoadObjectTree(data, callback);
	}

	// ---- saving

	public static byte[] SaveObjectTree(GameObject rootOfTree)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms, Encoding.UTF8);
		WritePath(w, rootOfTree.transform, null);
		var all = new List<Transform>();
		Collect(rootOfTree.transform, all);
		w.Write(all.Count);
		foreach (var t in all)
		{
			WritePath(w, t, rootOfTree.transform);
			w.Write(t.gameObject.activeSelf);
			var comps = Saved(t.gameObject).ToList();
			w.Write(comps.Count);
			foreach (var c in comps)
			{
				w.Write(c.GetType().FullName);
				w.Write(Saved(t.gameObject).Where(x => x.GetType() == c.GetType()).ToList().IndexOf(c));
				WriteFields(w, c, 0);
			}
		}
		byte[] payload = ms.ToArray();
		var outp = new MemoryStream();
		var h = new BinaryWriter(outp);
		h.Write(Magic); h.Write(Version); h.Write(payload.Length); h.Write(Hash(payload)); h.Write(payload);
		return outp.ToArray();
	}

	static void Collect(Transform t, List<Transform> list)
	{
		if (!t.alive) return;
		list.Add(t);
		foreach (var c in t.children) Collect(c, list);
	}

	// Script components only: the engine's own components (Transform, UnityEngine.*, TMPro.*) keep no progress.
	static IEnumerable<Component> Saved(GameObject g)
	{
		return g.components.Where(c => c.alive && !(c is Transform) && !(c.GetType().Namespace ?? "").StartsWith("UnityEngine") && !(c.GetType().Namespace ?? "").StartsWith("TMPro"));
	}

	// A path is a list of (name, how many alive siblings of that name come before it).
	static IEnumerable<Transform> Siblings(Transform parent)
	{
		return (parent == null ? Engine.Roots().Select(g => g.transform) : parent.children).Where(x => x.alive);
	}
	static void WritePath(BinaryWriter w, Transform t, Transform stop)
	{
		var steps = new List<Transform>();
		for (; t != null && t != stop; t = t.parent) steps.Insert(0, t);
		w.Write(steps.Count);
		foreach (var s in steps)
		{
			w.Write(s.name);
			w.Write(Siblings(s.parent).TakeWhile(x => x != s).Count(x => x.name == s.name));
		}
	}

	static bool IsEngineType(Type t) { return (t.Namespace ?? "").StartsWith("UnityEngine"); }

	// Types whose values can be written: primitives, enums, strings, arrays and List<T> of those, UnityScript arrays,
	// [Serializable] classes and structs of the game, the engine's value types; never Objects or delegates.
	static bool Savable(Type t)
	{
		if (t.IsArray) return t.GetArrayRank() == 1 && Savable(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Savable(t.GetGenericArguments()[0]);
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(object) || t == typeof(UnityScript.Lang.Array)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
		if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters) return false;
		return t.IsValueType && IsEngineType(t) || t.IsSerializable && t.Assembly != typeof(object).Assembly;
	}

	// The fields the serializer keeps: what Unity serializes (public or [SerializeField]), every field of a
	// [SerializeAll] class or an engine value type, [SerializeThis] fields; less [NonSerialized] and [DoNotSerialize].
	static FieldInfo[] Fields(Type type)
	{
		FieldInfo[] result;
		if (fieldCache.TryGetValue(type, out result)) return result;
		bool all = type.IsDefined(typeof(SerializeAll), true) || type.IsValueType && IsEngineType(type);
		var list = new List<FieldInfo>();
		for (Type t = type; t != null && !StopTypes.Contains(t); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.IsDefined(typeof(DoNotSerialize), true)) continue;
				if (!(all || f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeThis), true))) continue;
				if (Savable(f.FieldType) && !list.Any(x => x.Name == f.Name)) list.Add(f);
			}
		return fieldCache[type] = list.ToArray();
	}

	static void WriteFields(BinaryWriter w, object o, int depth)
	{
		foreach (var f in Fields(o.GetType())) { w.Write(f.Name); WriteValue(w, f.GetValue(o), depth + 1); }
		w.Write("");
	}

	static void WriteValue(BinaryWriter w, object v, int depth)
	{
		Type t = v == null ? null : v.GetType();
		if (t == null || depth > MaxDepth || !Savable(t)) { w.Write(TNull); return; }
		if (t.IsEnum)
		{
			w.Write(TEnum); w.Write(t.FullName);
			WriteValue(w, Convert.ChangeType(v, Enum.GetUnderlyingType(t)), depth);
			return;
		}
		TypeCode code = Type.GetTypeCode(t);
		if (code >= TypeCode.Boolean && code <= TypeCode.Decimal || code == TypeCode.String)
		{
			w.Write((byte)code);
			switch (code)
			{
				case TypeCode.Boolean: w.Write((bool)v); break;
				case TypeCode.Single: w.Write((float)v); break;
				case TypeCode.Double: w.Write((double)v); break;
				case TypeCode.Decimal: w.Write((decimal)v); break;
				case TypeCode.String: w.Write((string)v); break;
				case TypeCode.UInt64: w.Write((long)(ulong)v); break;
				default: w.Write(Convert.ToInt64(v)); break;
			}
			return;
		}
		if (v is byte[] bytes) { w.Write(TBytes); w.Write(bytes.Length); w.Write(bytes); return; }
		if (v is IList || v is UnityScript.Lang.Array)
		{
			var items = ((IEnumerable)v).Cast<object>().ToList();
			w.Write(TList); w.Write(t.FullName); w.Write(items.Count);
			foreach (var x in items) WriteValue(w, x, depth + 1);
			return;
		}
		w.Write(TRecord); w.Write(t.FullName);
		WriteFields(w, v, depth);
	}

	static uint Hash(byte[] data)
	{
		uint h = 2166136261;
		foreach (byte b in data) h = (h ^ b) * 16777619;
		return h;
	}

	// ---- loading

	public static bool LoadObjectTree(byte[] data, OnDeserialized callback)
	{
		List<KeyValuePair<string, int>> rootPath;
		List<Node> nodes;
		try { nodes = Parse(data, out rootPath); }
		catch (Exception ex) { Debug.LogError("LevelSerializer: not a valid save: " + ex.Message); return false; }
		Transform root = Find(rootPath, null);
		if (root == null) { Debug.LogError("LevelSerializer: no object /" + string.Join("/", rootPath.Select(p => p.Key)) + " to load into"); return false; }
		var loaded = new List<Component>();
		try
		{
			foreach (var n in nodes)
			{
				n.target = Find(n.path, root);
				if (n.target == null) continue;
				foreach (var rec in n.comps)
				{
					var c = Saved(n.target.gameObject).Where(x => x.GetType().FullName == rec.type).ElementAtOrDefault(rec.index);
					if (c == null) continue;
					Fill(c, rec.fields);
					loaded.Add(c);
				}
			}
			// The root's own active state stays as the caller has it; its objects get theirs back.
			foreach (var n in nodes)
				if (n.target != null && n.target != root && n.target.alive) n.target.gameObject.SetActive(n.active);
		}
		catch (Exception ex) { Debug.LogError("LevelSerializer: load failed: " + ex); return false; }
		foreach (var c in loaded) if (c.alive) Engine.Call(c, "OnDeserialized", null, false);
		if (callback != null)
		{
			try { callback(); }
			catch (Exception ex) { Debug.LogException(ex); }
		}
		return true;
	}

	static Transform Find(List<KeyValuePair<string, int>> path, Transform from)
	{
		Transform t = from;
		foreach (var step in path)
		{
			t = Siblings(t).Where(x => x.name == step.Key).ElementAtOrDefault(step.Value);
			if (t == null) return null;
		}
		return t;
	}

	static List<Node> Parse(byte[] data, out List<KeyValuePair<string, int>> rootPath)
	{
		if (data == null || data.Length < HeaderSize || !data.Take(4).SequenceEqual(Magic)) throw new InvalidDataException("bad header");
		if (data[4] != Version) throw new InvalidDataException("version " + data[4]);
		int length = BitConverter.ToInt32(data, 5);
		if (length != data.Length - HeaderSize) throw new InvalidDataException("truncated");
		byte[] payload = new byte[length];
		Buffer.BlockCopy(data, HeaderSize, payload, 0, length);
		if (Hash(payload) != BitConverter.ToUInt32(data, 9)) throw new InvalidDataException("checksum");
		var r = new BinaryReader(new MemoryStream(payload), Encoding.UTF8);
		rootPath = ReadPath(r);
		var nodes = new List<Node>();
		for (int i = Count(r); i > 0; i--)
		{
			var n = new Node { path = ReadPath(r), active = r.ReadBoolean() };
			for (int k = Count(r); k > 0; k--)
				n.comps.Add(new Rec { type = r.ReadString(), index = r.ReadInt32(), fields = ReadFields(r, 0) });
			nodes.Add(n);
		}
		if (r.BaseStream.Position != length) throw new InvalidDataException("trailing data");
		return nodes;
	}

	// A count can't exceed the bytes left: a damaged file fails here instead of allocating.
	static int Count(BinaryReader r)
	{
		int n = r.ReadInt32();
		if (n < 0 || n > r.BaseStream.Length - r.BaseStream.Position) throw new InvalidDataException("bad count");
		return n;
	}

	static List<KeyValuePair<string, int>> ReadPath(BinaryReader r)
	{
		var path = new List<KeyValuePair<string, int>>();
		for (int i = Count(r); i > 0; i--) path.Add(new KeyValuePair<string, int>(r.ReadString(), r.ReadInt32()));
		return path;
	}

	static List<KeyValuePair<string, object>> ReadFields(BinaryReader r, int depth)
	{
		var list = new List<KeyValuePair<string, object>>();
		for (string name = r.ReadString(); name != ""; name = r.ReadString()) list.Add(new KeyValuePair<string, object>(name, ReadValue(r, depth + 1)));
		return list;
	}

	static object ReadValue(BinaryReader r, int depth)
	{
		if (depth > MaxDepth + 2) throw new InvalidDataException("too deep");
		byte tag = r.ReadByte();
		switch (tag)
		{
			case TNull: return null;
			case (byte)TypeCode.Boolean: return r.ReadBoolean();
			case (byte)TypeCode.Single: return r.ReadSingle();
			case (byte)TypeCode.Double: return r.ReadDouble();
			case (byte)TypeCode.Decimal: return r.ReadDecimal();
			case (byte)TypeCode.String: return r.ReadString();
			case (byte)TypeCode.UInt64: return (ulong)r.ReadInt64();
			case TBytes:
				int n = Count(r);
				return r.ReadBytes(n);
			case TEnum: return new EnumVal { type = r.ReadString(), value = ReadValue(r, depth + 1) };
			case TList:
				var l = new ListVal { type = r.ReadString() };
				for (int i = Count(r); i > 0; i--) l.items.Add(ReadValue(r, depth + 1));
				return l;
			case TRecord: return new Rec { type = r.ReadString(), fields = ReadFields(r, depth) };
		}
		if (tag >= (byte)TypeCode.Char && tag <= (byte)TypeCode.Int64) return Convert.ChangeType(r.ReadInt64(), (TypeCode)tag);
		throw new InvalidDataException("bad tag " + tag);
	}

	static Type FindType(string name)
	{
		Type t;
		if (typeCache.TryGetValue(name, out t)) return t;
		t = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
		return typeCache[name] = t;
	}

	// Writes saved fields into a live object; a field that no longer exists or whose value doesn't fit is skipped.
	static void Fill(object o, List<KeyValuePair<string, object>> fields)
	{
		var known = Fields(o.GetType());
		foreach (var pair in fields)
		{
			var f = known.FirstOrDefault(x => x.Name == pair.Key);
			if (f == null) continue;
			try { f.SetValue(o, Make(pair.Value, f.FieldType, f.GetValue(o))); }
			catch (Exception) { }
		}
	}

	// Turns a read value into one of type t, reusing the live value (old) where it is of the saved type.
	static object Make(object raw, Type t, object old)
	{
		if (raw == null) return t.IsValueType ? old ?? Activator.CreateInstance(t) : null;
		if (raw is EnumVal e)
		{
			Type et = t.IsEnum ? t : FindType(e.type);
			raw = et != null && et.IsEnum ? Enum.ToObject(et, e.value) : e.value;
		}
		else if (raw is byte[] b && t != typeof(byte[]) && t != typeof(object))
		{
			var bl = new ListVal { type = typeof(byte[]).FullName };
			bl.items.AddRange(b.Cast<object>());
			raw = bl;
		}
		if (raw is ListVal l)
		{
			if (t == typeof(object)) t = FindType(l.type) ?? typeof(UnityScript.Lang.Array);
			var olds = old is IEnumerable && !(old is string) ? ((IEnumerable)old).Cast<object>().ToList() : new List<object>();
			Func<int, object> oldAt = i => i < olds.Count ? olds[i] : null;
			if (t.IsArray)
			{
				Type elem = t.GetElementType();
				var arr = System.Array.CreateInstance(elem, l.items.Count);
				for (int i = 0; i < arr.Length; i++) arr.SetValue(Make(l.items[i], elem, oldAt(i)), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elem = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < l.items.Count; i++) list.Add(Make(l.items[i], elem, oldAt(i)));
				return list;
			}
			if (t == typeof(UnityScript.Lang.Array))
			{
				var arr = new UnityScript.Lang.Array();
				for (int i = 0; i < l.items.Count; i++) arr.Add(Make(l.items[i], typeof(object), oldAt(i)));
				return arr;
			}
			throw new InvalidCastException();
		}
		if (raw is Rec rec)
		{
			Type rt = t.FullName == rec.type ? t : FindType(rec.type);
			if (rt == null || !t.IsAssignableFrom(rt) || !Savable(rt)) rt = t;
			object o = old != null && old.GetType() == rt ? old : New(rt);
			Fill(o, rec.fields);
			return o;
		}
		if (t.IsInstanceOfType(raw)) return raw;
		if (t.IsEnum) return Enum.ToObject(t, raw);
		return Convert.ChangeType(raw, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	static object New(Type t)
	{
		if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			return Activator.CreateInstance(t, true);
		return FormatterServices.GetUninitializedObject(t);
	}
}
