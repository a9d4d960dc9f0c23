/*
 * A unit with speed 60 whose state changes play animator clips with the same names.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class daughter : UnitComponent
{
	public daughter()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 60;
		UnitStates = new string[] {"Idle", "Walk", "Happy", "Using", "Magic"};
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
            Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
            unitState = value;
            // Walk from UnitStates has no branch, so SetState(1) records Walk but plays nothing.
            // Run, which the movement code sets, plays the Walk clip.
            if ((this.unitState == "Idle"))
                animator.Play("Idle");
            else if ((this.unitState == "Run"))
                animator.Play("Walk");
            else if ((this.unitState == "Happy"))
                animator.Play("Happy");
            else if ((this.unitState == "Using"))
                animator.Play("Using");
            else if ((this.unitState == "Magic"))
                animator.Play("Magic");

        }
	}
}
