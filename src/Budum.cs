/*
 * A unit with speed 60 and the states Idle and Attack, each mapped to an animator trigger.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Budum : UnitComponent
{
	public Budum()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 60;
		UnitStates = new string[] {"Idle", "Attack"};
	}

	public override string CurrentState
	{
		set
		{
			// Assigning the state it already has returns early, so a trigger fires only on a real
			// change.
			if((this.unitState == value))
				return;
			Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
			unitState = value;
			if((this.unitState == "Idle"))
				animator.SetTrigger("idle");
			else if((this.unitState == "Attack"))
				animator.SetTrigger("attack");
			
		}
	}
}
