/*
 * A unit with speed 200 that maps Idle, Attack, Talk and Run to animator triggers.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class prince : UnitComponent
{

	public prince()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 200;
		UnitStates = new string[] {"Idle", "Attack", "Talk", "Run"};
	}

	public override string CurrentState
	{
		set
		{
			// Returning on an unchanged state keeps a repeated assignment from setting its trigger
			// again.
			if((this.unitState == value))
				return;
            Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
            unitState = value;
            // Run, set by the movement code, fires the walk trigger.
            if ((this.unitState == "Idle"))
                animator.SetTrigger("idle");
            else if ((this.unitState == "Attack"))
                animator.SetTrigger("attack");
            else if ((this.unitState == "Talk"))
                animator.SetTrigger("talk");
            else if ((this.unitState == "Run"))
                animator.SetTrigger("walk");
        }
	}
}
