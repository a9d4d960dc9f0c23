/*
 * When a unit stops working here, the key sprite under Level0/img is switched on before the base
 * stop-work handling runs.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Mouse : BuildingComponent
{
	public Mouse()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}
	
	public override void UnitStopWork(Unit unit)
	{
		delete();
		base.UnitStopWork(unit);
	}
	
	public virtual void delete()
	{
		SpriteRenderer key = (SpriteRenderer)transform.FindChild("Level0/img/key").GetComponent(typeof(SpriteRenderer));
        key.active = true;
    }
}
