/*
 * Builds the info header key from the name of the current skin's child under "_skins" plus a
 * "_header" suffix.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class BigBeast : BuildingComponent
{
	public BigBeast()
	{
	}

	public override string GetInfoHeader()
	{
		return Boo.Lang.Runtime.RuntimeServices.op_Addition(transform.FindChild("_skins").GetChild(base.Skin).name, "_header");
	}
}
