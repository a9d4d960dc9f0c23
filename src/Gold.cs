/*
 * Gold chest that plays its open animation when a unit starts work at level 1. When the unit stops
 * work, it removes itself, reports the pickup at its connected point and animates the gold amount
 * flying to the UI.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Gold : BuildingComponent
{
	public Gold()
	{
	}

	public override bool UnitStartWork(Unit unit)
	{
		if (Level == 1)
			((Animator)transform.FindChild("_skins/chest").GetComponentInChildren(typeof(Animator))).Play("golden_chest_cap|chest_open");
		return true;
	}

	public override void UnitStopWork(Unit unit)
	{
		base.UnitStopWork(unit);
		BuildingsController.instance.Del(this, true);
		CEController.instance.PickupGold(ConnectedPoint.Index);
		// Gives 50 gold when the leaf skin is active and 250 otherwise.
		int gold = !((Component)transform.FindChild("_skins/leaf")).active ? 250 : 50;
		StartCoroutine_Auto(UIAnim.instance.GoldFly(gold, this));
	}
}
