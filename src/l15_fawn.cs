/*
 * A unit with speed 150 whose states play animator clips with the same names, except Run, which
 * plays Walk.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class l15_fawn : UnitComponent
{
	public l15_fawn()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 150;
		UnitStates = new string[] {"Idle", "Run", "Catch", "Use"};


		if(transform.name == "l35_treant")
		{
            // On the object named l35_treant, every box collider is disabled at start, including
            // inactive ones.
            foreach (BoxCollider c in transform.GetComponentsInChildren(typeof(BoxCollider),true))
                c.enabled = false;

		}


	}

	public override string CurrentState
	{
		set
		{
			// Returning early on an unchanged state avoids restarting the current clip.
			if((this.unitState == value))
				return;

            Animator animator = (Animator)GetComponentInChildren(typeof(Animator));

            unitState = value;
            if ((this.unitState == "Idle"))
                animator.Play("Idle");
            else if ((this.unitState == "Run"))
                animator.Play("Walk");
            else if ((this.unitState == "Catch"))
                animator.Play("Catch");
            else if ((this.unitState == "Use"))
                animator.Play("Use");
		}
	}
}
