// Stand-in for the Unity engine's static services: Time, Input, Screen, Application, Debug, PlayerPrefs,
// Resources, Cursor, LayerMask and the small settings classes. The host sets Input; Debug writes to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		// Each frame advances the clock by this fixed step; timeScale applies to the game's time.
		public static float step = 0.05f;
		static float _timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = Mathf.Max(0f, value); } }
		internal static void Advance()
		{
			unscaledDeltaTime = step;
			deltaTime = step * _timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
		internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; _timeScale = 1f; }
	}

	public enum KeyCode
	{
		Escape = 27, KeypadPlus = 270, F1 = 282, F2, F3, F4, F5, F6, F11 = 292, F12,
		RightShift = 303, LeftShift = 304, LeftControl = 306
	}

	public static class Input
	{
		// Keys are down for one frame: the one after the host presses them.
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly bool[] mouseUp = new bool[3];
		public static Vector3 mousePosition;

		// The host's side.
		public static void PressKey(KeyCode key) { down.Add(key); }
		public static void ReleaseMouseButton(int button) { mouseUp[button] = true; }

		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		// Unity's key names: "left ctrl", "left shift".
		public static bool GetKey(string name) { return GetKey(name == "left ctrl" ? KeyCode.LeftControl : (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true)); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
		// No wheel or stick is moved here.
		public static float GetAxis(string name) { return 0f; }
		internal static void EndFrame()
		{
			down.Clear();
			for (int i = 0; i < 3; i++) mouseUp[i] = false;
		}
		internal static void Reset() { EndFrame(); mousePosition = Vector3.zero; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen;
		public static bool showCursor = true;
		public static int sleepTimeout;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full)
		{
			width = w; height = h; fullScreen = full;
			Debug.Log("Screen " + w + "x" + h + (full ? " full screen" : " windowed"));
		}
	}

	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

	public static class Application
	{
		public static string dataPath = Path.Combine(Environment.CurrentDirectory, "Assets");
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string companyName = "Company";
		public static string productName = "Game";
		public static string persistentDataPath
		{
			get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), companyName), productName); }
		}
		public static bool isPlaying = true;
		public static bool isEditor;
		public static int targetFrameRate = -1;
		public static RuntimePlatform platform
		{
			get { return Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer; }
		}
		// Set when the game asks to quit; the host stops at the end of its frame.
		public static bool quitRequested;
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); quitRequested = true; }
	}

	public static class Debug
	{
		public static TextWriter output = Console.Out;
		public static void Log(object message) { output.WriteLine(message); }
		public static void LogWarning(object message) { output.WriteLine("Warning: " + message); }
		public static void LogError(object message) { output.WriteLine("Error: " + message); }
		// The exception and the frame that threw it.
		public static void LogException(Exception e)
		{
			string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
			output.WriteLine("Exception: " + e.GetType().FullName + ": " + e.Message + (at != "" ? "\n  " + at : ""));
		}
		public static void Break() { Log("Debug.Break"); }
	}

	// PlayerPrefs, kept in a file (one "key<TAB>type<TAB>value" line each) in the persistent data folder.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		public static string path;
		static string File() { return path ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		static Dictionary<string, string> Values()
		{
			if (values != null) return values;
			values = new Dictionary<string, string>();
			if (System.IO.File.Exists(File()))
				foreach (var line in System.IO.File.ReadAllLines(File()))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
				}
			return values;
		}
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(File()));
			System.IO.File.WriteAllLines(File(), Values().Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")).ToArray());
		}
		// Forgets what was read, so the next call reads the file again (a new run of the game).
		public static void Reload() { values = null; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values()[key] = value; Save(); }
		public static void DeleteAll() { Values().Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	// Resources reads Assets/Resources: text assets, NAME.prefab files (the parts they list, or blank), images as textures;
	// a prefab or text that isn't there is null, missing art is a blank placeholder.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textExt = { ".txt", ".xml", ".bytes", ".json", ".csv" }, imageExt = { ".png", ".jpg", ".jpeg" };

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o) && o) return o;
			string file = Path.Combine(Path.Combine(Application.dataPath, "Resources"), path);
			o = null;
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				if (System.IO.File.Exists(file + ".prefab"))
				{
					var g = Prefab(Path.GetFileName(path));
					// A prefab file lists its parts, one a line: "Component" on the root, "child/path: Component" or
					// "child/path:" below it, "child/path: inactive" for a part saved switched off; an empty file is a
					// blank prefab. The asset stays apart from the scene:
					// its components never wake, its clones' do.
					foreach (var line in System.IO.File.ReadAllLines(file + ".prefab"))
					{
						string l = line.Trim();
						int colon = l.IndexOf(':');
						Transform t = g.transform;
						if (colon >= 0)
							foreach (var n in l.Substring(0, colon).Trim().Split('/'))
							{
								Transform c = t.FindReal(n);
								if (c == null) { c = Prefab(n).transform; c.SetParent(t, false); }
								t = c;
							}
						l = l.Substring(colon + 1).Trim();
						if (l == "inactive") { t.gameObject.activeSelfField = false; continue; }
						var kind = l == "" ? null : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(l) ?? a.GetType("UnityEngine." + l)).FirstOrDefault(x => x != null);
						if (kind == null) continue;
						var part = (Component)Activator.CreateInstance(kind, true);
						part.go = t.gameObject;
						Cloner.SerializerDefaults(part);
						t.gameObject.components.Add(part);
					}
					g.activeSelfField = true;
					o = g;
				}
			}
			if (o == null && (type == typeof(TextAsset) || type == typeof(Object)))
			{
				string f = textExt.Select(e => file + e).FirstOrDefault(System.IO.File.Exists);
				if (f != null)
				{
					var bytes = System.IO.File.ReadAllBytes(f);
					o = new TextAsset { text = System.Text.Encoding.UTF8.GetString(bytes), bytes = bytes };
				}
			}
			if (o == null && type != typeof(GameObject) && type != typeof(TextAsset) && type != typeof(Object))
			{
				string f = imageExt.Select(e => file + e).FirstOrDefault(System.IO.File.Exists);
				var tex = new Texture2D(2, 2);
				if (f != null) tex.LoadImage(System.IO.File.ReadAllBytes(f));
				if (type == typeof(Texture2D) || type == typeof(Texture)) o = tex;
				else if (type == typeof(Sprite)) o = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
					o = (Object)Activator.CreateInstance(type, true);
			}
			if (o != null) { o.name = Path.GetFileName(path); loaded[key] = o; }
			return o;
		}
		public static void UnloadUnusedAssets() { }
		static GameObject Prefab(string name)
		{
			var g = Placeholders.Make(name);
			g.placeholder = false; g.transform.placeholder = false;
			return g;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		// The game's own layers take the free user layers from 8 on, in the order they are first named.
		public static int NameToLayer(string layerName)
		{
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}
	}

	public enum CursorMode { Auto }
	public static class Cursor
	{
		public static Texture2D current;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { current = texture; }
	}

	public static class SystemInfo { public static string graphicsDeviceVersion = "Stand-in renderer"; }
	public static class QualitySettings { public static int vSyncCount; }
	public static class AudioListener { public static bool pause; }
}
