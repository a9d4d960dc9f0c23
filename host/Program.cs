// The start: Unity's part and no more. It builds the scene, runs the frame loop and takes a player's commands,
// one a line, from standard input or from the file named as an argument, and prints what a player would see.
//   frames N | call Type.Method [args] | click PATH | hover [PATH] | drag PATH DX DY | key NAME[+NAME] [COMMAND] | type TEXT | gui TEXT
//   | show PATH | show gui
// Other arguments "Type.field=value" set inspector values before the first frame.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class Program
	{
		readonly TextWriter output;
		Scene lastScene = Scene.undefined;
		// The object the mouse is over: the last one clicked, dragged or hovered.
		GameObject over;

		public Program(TextWriter output) { this.output = output; }

		public static int Main(string[] args)
		{
			string file = args.FirstOrDefault(a => !a.Contains("="));
			GameScene.Build(args.Where(a => a.Contains("=")));
			var program = new Program(Console.Out);
			using (TextReader input = file != null ? new StreamReader(file) : Console.In)
			{
				program.Frames(1);
				string line;
				while ((line = input.ReadLine()) != null && !Application.quitRequested) program.Run(line);
			}
			return 0;
		}

		// Runs frames, printing each screen change.
		public void Frames(int n)
		{
			for (int i = 0; i < n && !Application.quitRequested; i++)
			{
				Engine.Frame();
				var sc = SceneController.instance;
				if (sc != null && sc.currentScene != lastScene)
				{
					lastScene = sc.currentScene;
					output.WriteLine("[scene] " + lastScene);
				}
			}
		}

		public void Run(string line)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) return;
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			try
			{
				switch (cmd)
				{
					case "frames": Frames(int.Parse(arg)); break;
					case "call": Call(arg); Frames(1); break;
					case "click": Click(arg); break;
					case "hover": Hover(arg); break;
					case "drag": Drag(arg); break;
					// Keys held together are joined by '+': "key LeftControl+F1"; a command after them runs with them held
					// in its first frame: "key LeftControl gui ↑".
					case "key":
						string[] keys = arg.Split(new[] { ' ' }, 2);
						foreach (var k in keys[0].Split('+')) Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), k, true));
						if (keys.Length > 1) Run(keys[1]); else Frames(1);
						break;
					// Into the focused UI input field, or else into the on-screen (IMGUI) text field of the next OnGUI pass.
					case "type":
						bool field = UnityEngine.UI.InputField.TypeText(arg);
						if (!field) GUI.Type(arg);
						Frames(1);
						if (!field && !GUI.typed) output.WriteLine("no input field has the focus");
						break;
					case "gui":
						GUI.Click(arg);
						Frames(1);
						if (!GUI.clicked) output.WriteLine("no button \"" + arg + "\" on screen");
						break;
					case "show":
						if (arg != "gui") { Show(arg); break; }
						// What the last OnGUI pass drew, in order.
						output.WriteLine("gui:");
						foreach (var d in GUI.drawn) output.WriteLine("  " + d);
						break;
					default: output.WriteLine("unknown command: " + cmd); break;
				}
			}
			catch (Exception e)
			{
				output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
			}
		}

		// What a button wired in the scene does: a public method of the live component of that type.
		void Call(string arg)
		{
			string[] parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int dot = parts[0].LastIndexOf('.');
			var target = GameScene.Find(parts[0].Substring(0, dot));
			string name = parts[0].Substring(dot + 1);
			var args = parts.Skip(1).ToArray();
			var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
			if (m == null) throw new ArgumentException("no method " + parts[0] + " with " + args.Length + " arguments");
			var values = m.GetParameters().Select((p, i) => GameScene.Convert(args[i], p.ParameterType)).ToArray();
			object r = m.Invoke(m.IsStatic ? null : target, values);
			if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
		}

		// The mouse moves onto the object at PATH and presses: the object it leaves gets OnMouseExit first.
		GameObject Press(string path)
		{
			var go = GameScene.At(path);
			if (!go) { output.WriteLine("nothing at " + path); return null; }
			if (over && over != go) over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
			over = go;
			foreach (var msg in new[] { "OnMouseEnter", "OnMouseDown" }) go.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
			Frames(1);
			return go;
		}

		// The mouse moves onto the object at PATH without a press (with no PATH, off every object): the object it leaves gets
		// OnMouseExit, the one it enters OnMouseEnter.
		void Hover(string path)
		{
			var go = path == "" ? null : GameScene.At(path);
			if (path != "" && !go) { output.WriteLine("nothing at " + path); return; }
			if (over && over != go) over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
			if (go && go != over) go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
			over = go;
			Frames(1);
		}

		// The mouse messages Unity sends for a click on the object at PATH.
		void Click(string path)
		{
			var go = Press(path);
			if (!go) return;
			Input.ReleaseMouseButton(0);
			foreach (var msg in new[] { "OnMouseUp", "OnMouseUpAsButton" }) go.SendMessage(msg, SendMessageOptions.DontRequireReceiver);
			Frames(1);
		}

		// A drag of the object at PATH: pressed, the mouse moved by (DX, DY) screen pixels over five frames with
		// OnMouseDrag each frame, as Unity sends it while the button is held, then released (OnMouseUp).
		void Drag(string arg)
		{
			string[] parts = arg.Split(' ');
			Vector3 from = Input.mousePosition, by = new Vector3(float.Parse(parts[1]), float.Parse(parts[2]), 0f);
			var go = Press(parts[0]);
			if (!go) return;
			for (int i = 1; i <= 5; i++)
			{
				Input.mousePosition = from + by * (i / 5f);
				go.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
				Frames(1);
			}
			Input.ReleaseMouseButton(0);
			go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			Frames(1);
		}

		// Whether the object at PATH is active, and the texts under it.
		void Show(string path)
		{
			var go = GameScene.At(path);
			if (!go) go = Engine.AllComponents(typeof(Transform)).Select(c => c.gameObject).FirstOrDefault(g => Path(g.transform) == "/" + path.TrimStart('/'));
			if (!go) { output.WriteLine("nothing at " + path); return; }
			output.WriteLine(path + ": " + (go.activeInHierarchy ? "active" : "inactive"));
			var texts = go.GetComponentsInChildren<Component>(true).Concat(Engine.PlaceholderComponents().Where(c => c.transform.IsChildOf(go.transform)));
			foreach (var c in texts)
			{
				string text = c is UnityEngine.UI.Text t ? t.text : c is tk2dTextMesh m ? m.text : c is TMPro.TMP_Text p ? p.text : c is TextMesh x ? x.text : null;
				if (!string.IsNullOrEmpty(text)) output.WriteLine("  " + Path(c.transform) + ": " + text);
			}
		}

		static string Path(Transform t) { return (object)t.parent == null ? "/" + t.name : Path(t.parent) + "/" + t.name; }
	}
}
