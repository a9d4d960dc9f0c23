/*
 * A unit with speed 60 that maps Idle, Attack and Run to animator triggers.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class knightnew : UnitComponent
{
	public knightnew()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 60;
		UnitStates = new string[] {"Idle", "Attack", "Walk"};
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
			Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
			unitState = value;
			// Run, set by the movement code, fires walk. Walk from the state list has no branch
			// and fires nothing.
			if((this.unitState == "Idle"))
				animator.SetTrigger("idle");
			else if((this.unitState == "Attack"))
				animator.SetTrigger("attack");
			else if((this.unitState == "Run"))
				animator.SetTrigger("walk");
		}
	}
}
