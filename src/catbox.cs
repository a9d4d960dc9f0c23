/*
 * When the level becomes 1, plays the catbox clip on the first animator found on this object or
 * its children.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class catbox : BuildingComponent
{
	public catbox()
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
			Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
			animator.Play("catbox");
		}
	}
}
