/*
 * Plays the child Animator's Damaged state when the building initialises.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class TillianL1 : BuildingComponent
{
	public TillianL1()
	{
	}

	public override void Init()
	{
		base.Init();
		((Animator)GetComponentInChildren(typeof(Animator))).Play("Damaged");
	}
}
