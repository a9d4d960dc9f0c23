/*
 * Converts the mouse position from screen pixels into the 2D camera's resolution: x is scaled and
 * shifted by the left screen extent, y is only scaled.
 */
using System;
using UnityEngine;

[Serializable]
public class mouse : MonoBehaviour
{
	[NonSerialized]
private static tk2dCamera c;
	public mouse()
	{
	}

	public virtual void Start()
	{
		c = (tk2dCamera)((Camera)Camera.main).GetComponent(typeof(tk2dCamera));
	}

	public static Vector2 Pos()
	{
		if (!c)
		{
			c = (tk2dCamera)((Camera)Camera.main).GetComponent(typeof(tk2dCamera));
		}
		Vector3 pos = Input.mousePosition;
		pos.x = pos.x * c.resolution.x / Screen.width + c.ScreenExtents.left;
		pos.y = pos.y * c.resolution.y / Screen.height;
		return pos;
	}

	public virtual void Main()
	{
	}
}
