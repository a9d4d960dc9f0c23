// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event, TextEditor) and its
// low-level drawing (GL, Graphics, Gizmos). Controls draw nothing, but each pass keeps a list of what it drew; a button,
// toggle or grid item whose text the host names with GUI.Click reports a click in the next OnGUI pass; text fields keep
// their text, and the first one of the next pass takes what the host types with GUI.Type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { MiddleLeft }

	public class GUIStyleState { public Texture2D background; }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { alignment = other.alignment; normal.background = other.normal.background; }
	}

	public sealed class GUISkin
	{
		public GUIStyle box = new GUIStyle(), button = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public sealed class Event
	{
		public static Event current = new Event();
		// GUI space: the top-left origin, from the mouse position the host sets.
		public Vector2 mousePosition { get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); } }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
		public static void RotateAroundPivot(float angle, Vector2 pivot) { }
	}

	// The clipboard goes through GUIUtility.systemCopyBuffer.
	public sealed class TextEditor
	{
		public string text = "";
		bool all;
		public void OnFocus() { }
		public void SelectAll() { all = true; }
		public void Copy() { GUIUtility.systemCopyBuffer = text; }
		// Paste replaces the selection, or adds at the end (the cursor) when nothing is selected.
		public void Paste() { text = (all ? "" : text) + GUIUtility.systemCopyBuffer; all = false; }
	}

	public static class GUI
	{
		static string request, current, typing, keys;
		// What the last pass drew, in order ("box: text", "button: text", "toggle: [x] text", "field: text"…), and
		// whether the last click and the last typing met their control.
		public static readonly List<string> drawn = new List<string>();
		public static bool clicked, typed;
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// The host's side: a click on the control with this text in the next OnGUI pass.
		public static void Click(string text) { request = text; clicked = false; }
		// The host's side: text typed into the first text field of the next OnGUI pass ('\b' deletes the last character).
		public static void Type(string text) { typing = text; typed = false; }
		internal static void BeginPass() { current = request; keys = typing; request = typing = null; drawn.Clear(); }
		internal static void EndPass() { current = keys = null; }
		internal static bool Hit(string shown, string text)
		{
			drawn.Add(shown);
			if (current == null || text != current) return false;
			current = null;
			clicked = true;
			return true;
		}
		internal static string Field(string text)
		{
			if (keys != null) { text = Typed(text, keys); keys = null; typed = true; }
			drawn.Add("field: " + text);
			return text;
		}
		internal static string Typed(string text, string s)
		{
			foreach (char c in s)
				if (c != '\b') text += c;
				else if (text.Length > 0) text = text.Substring(0, text.Length - 1);
			return text;
		}
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scroll, params GUILayoutOption[] options) { return scroll; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.drawn.Add("label: " + text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.drawn.Add("box: " + text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Box(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Hit("button: " + text, text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Hit("toggle: " + Mark(value) + text, text) ? !value : value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Field(text); }
		public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return value; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return Choice(selected, texts); }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return Choice(selected, texts); }
		static int Choice(int selected, string[] texts)
		{
			int hit = selected;
			for (int i = 0; i < texts.Length; i++) if (GUI.Hit("choice: " + Mark(i == selected) + texts[i], texts[i])) hit = i;
			return hit;
		}
		static string Mark(bool on) { return on ? "[x] " : "[ ] "; }
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	// GL draws nothing, except that Clear fills the active render target.
	public static class GL
	{
		public const int TRIANGLES = 4, QUADS = 7, LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void MultiTexCoord(int unit, Vector3 v) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			var rt = RenderTexture.active;
			if (clearColor && rt != null)
			{
				var px = new Color[rt.pixels.width * rt.pixels.height];
				for (int i = 0; i < px.Length; i++) px[i] = backgroundColor;
				rt.pixels.SetPixels(px);
			}
		}
	}

	// Graphics.Blit copies the source's pixels, scaled, into the target, which becomes the active one; the material's
	// shader is not run.
	public static class Graphics
	{
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			RenderTexture.active = dest;
			Texture2D src = source as Texture2D ?? (source as RenderTexture)?.pixels;
			Texture2D dst = dest != null ? dest.pixels : null;
			if (src == null || dst == null) return;
			for (int y = 0; y < dst.height; y++)
				for (int x = 0; x < dst.width; x++)
					dst.SetPixel(x, y, src.GetPixel(x * src.width / Math.Max(dst.width, 1), y * src.height / Math.Max(dst.height, 1)));
		}
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}
}
