/*
 * Shows the arch_effect child only at level 1, using the UpdateLevel callback that Awake sets.
 */
using System;
using UnityEngine;

[Serializable]
public class Arch : BuildingComponent
{
	public Arch()
	{
	}

	public override void Awake()
	{
		base.Awake();
		UpdateLevel = updateLevel;
	}

    public virtual void updateLevel() => ((Component)transform.FindChild("arch_effect")).active = Level == 1;
}
