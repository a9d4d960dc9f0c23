/*
 * A catbox variant with no behaviour beyond the inherited catbox code.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class catbox_blue : catbox
{
	public catbox_blue()
	{
	}
}
