/*
 * A unit with speed 60 whose states fire lowercase animator triggers. Sit and Drink each have
 * their own trigger.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class fawn : UnitComponent
{
	public fawn()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 60;
		UnitStates = new string[] {"Idle", "Walk", "Broke", "Sit", "Drink"};
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
			Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
			unitState = value;
			// Both Walk from the state list and Run, which the movement code sets, fire the walk
			// trigger.
			if((this.unitState == "Idle"))
				animator.SetTrigger("idle");
			else if((this.unitState == "Walk") || (this.unitState == "Run"))
                animator.SetTrigger("walk");
			else if((this.unitState == "Broke"))
				animator.SetTrigger("broke");
			else if((this.unitState == "Drink"))
				animator.SetTrigger("drink");
			else if((this.unitState == "Sit"))
				animator.SetTrigger("sit");
		}
	}
}
