/*
 * A Mouse variant that inherits everything from Mouse unchanged.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Mouse_grey : Mouse
{
	public Mouse_grey()
	{
	}
}
