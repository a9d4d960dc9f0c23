/*
 * When a unit reaches the bush, the strawberry growth clip plays again before the base arrival
 * handling runs.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Foodbush : BuildingComponent
{
	public Foodbush()
	{
	}

	public override void UnitReached(Unit unit)
	{
		((Animator)transform.FindChild("Holder/Strawberry").GetComponent(typeof(Animator))).Play("Strawberry_bush_growth");
		base.UnitReached(unit);
	}
}
