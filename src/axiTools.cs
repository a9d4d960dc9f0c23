using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class axiTools
{
	// The transform that input is locked to while Lock(true) holds: nothing lies under it, so no
	// click passes clickManager.CanPass.
	static Transform lockRoot;

	/// <summary>
	/// The heading from one point to another in degrees, 0 to 360: 0 is up, 90 right (a model's yaw).
	/// </summary>
	public static float Angle(Vector2 from, Vector2 to)
	{
		float a = Mathf.Atan2(to.x - from.x, to.y - from.y) * Mathf.Rad2Deg;
		return a < 0 ? a + 360f : a;
	}

	public static bool Contains(UnityScript.Lang.Array array, object item)
	{
		foreach (object o in array) if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(o, item)) return true;
		return false;
	}

	/// <summary>
	/// Puts an object and its children on a layer; the unit icons ("icons") keep theirs.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform t in go.transform) if (t.name != "icons") SetLayerRecursively(t.gameObject, layer);
	}

	/// <summary>
	/// Puts an object and all its children, the unit icons too, on a layer.
	/// </summary>
	public static void SetLayerRecursivelyWithIcons(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform t in go.transform) SetLayerRecursivelyWithIcons(t.gameObject, layer);
	}

	/// <summary>
	/// Locks the player's input (true) while a dialogue or the tutorial animates, and unlocks it
	/// (false), through clickManager's lock stack.
	/// </summary>
	public static void Lock(bool on)
	{
		if (on)
		{
			if (!lockRoot) lockRoot = new GameObject("inputLock").transform;
			clickManager.instance.Lock(lockRoot);
		}
		else clickManager.instance.Unlock();
	}

	/// <summary>
	/// Tints every sprite of an object and its children.
	/// </summary>
	public static void SetColor(GameObject go, Color color)
	{
		foreach (SpriteRenderer r in go.GetComponentsInChildren<SpriteRenderer>(true)) r.color = color;
		foreach (tk2dBaseSprite s in go.GetComponentsInChildren<tk2dBaseSprite>(true)) s.color = color;
		foreach (MeshRenderer r in go.GetComponentsInChildren<MeshRenderer>(true)) r.material.color = color;
	}

	/// <summary>
	/// Gives the object's MeshFilter a quad of width x height, centred, at depth z; flipV turns
	/// the texture upside down (a render texture).
	/// </summary>
	public static void CreateMesh(GameObject go, int width, int height, int z, int flipV)
	{
		Mesh mesh = new Mesh();
		float w = width / 2f, h = height / 2f;
		mesh.vertices = new Vector3[] { new Vector3(-w, -h, z), new Vector3(-w, h, z), new Vector3(w, h, z), new Vector3(w, -h, z) };
		mesh.uv = flipV == 1
			? new Vector2[] { new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1) }
			: new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateBounds();
		((MeshFilter)go.GetComponent(typeof(MeshFilter))).mesh = mesh;
	}

	/// <summary>
	/// Hides an object: its renderers and those of its children stop drawing.
	/// </summary>
	public static void Hide(GameObject go)
	{
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) r.enabled = false;
	}
}
