/*
 * A catbox variant that adds no members of its own to catbox.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class catbox_red : catbox
{
	public catbox_red()
	{
	}
}
