/*
 * A building whose delete method removes it through the buildings controller.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Jester : BuildingComponent
{
	public Jester()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public virtual void delete()
	{
		BuildingsController.instance.Del(this, true);
	}
}
