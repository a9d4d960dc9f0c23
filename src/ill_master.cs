/*
 * Registers a level-change callback that tests for level 1 and then does nothing further.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class ill_master : BuildingComponent
{
	public ill_master()
	{
	}

	public override void Awake()
	{
		base.Awake();
		UpdateLevel = updateLevel;
	}

	public virtual void updateLevel()
	{
		if((this.Level == 1))
		{
		}
	}
}
