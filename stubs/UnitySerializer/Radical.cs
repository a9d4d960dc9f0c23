// Stand-in for the helpers of UnitySerializer's Radical library that the game calls.
using System.Collections;
using UnityEngine;

public static class Radical
{
	public static int IndexOf(IEnumerable list, object item)
	{
		int i = 0;
		foreach (var x in list) { if (Equals(x, item)) return i; i++; }
		return -1;
	}

	// Puts child under parent, keeping its local position, rotation and scale.
	public static void SetParent(Transform child, GameObject parent)
	{
		Vector3 p = child.localPosition, s = child.localScale;
		Quaternion r = child.localRotation;
		child.SetParent(parent.transform, false);
		child.localPosition = p; child.localRotation = r; child.localScale = s;
	}
}
