// Stand-in for 2D Toolkit's camera, its anchors and its text mesh (global namespace, as 2D Toolkit is).
// The camera keeps its native resolution (the game's art is 1366x768) and renders at the screen's size, one
// unit a pixel, centred on the camera; the text mesh keeps its text and estimates its size. Nothing is drawn.
using System;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public Vector2 NativeResolution = new Vector2(1366, 768);
	public bool forceResolutionInEditor;
	public Vector2 resolution { get { return new Vector2(Screen.width, Screen.height); } }
	public Vector2 ScreenOffset { get { return Vector2.zero; } }
	public Rect ScreenExtents { get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); } }

	// As the component's required camera, a tk2dCamera brings a Camera along.
	void Awake() { if (!GetComponent<Camera>()) gameObject.AddComponent<Camera>(); }
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Vector2 AnchorOffsetPixels;
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";

	// The mesh is rebuilt when committed; there is no mesh here.
	public void Commit() { }

	// A plain estimate: each character 10 units wide, each line 20 high, centred on the object.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		int longest = 0, lines = 0;
		foreach (var line in (str ?? "").Split('\n')) { longest = Math.Max(longest, line.Length); lines++; }
		return new Bounds(Vector3.zero, new Vector3(longest * 10f, lines * 20f, 0f));
	}
}
