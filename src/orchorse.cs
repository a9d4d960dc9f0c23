/*
 * A unit with speed 100 whose state changes play matching clips on two animators, one on the Horse
 * child and one on the Zagrrabh child.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class orchorse : UnitComponent
{
	public orchorse()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 100;
		UnitStates = new string[] {"Idle", "Run", "Fall"};
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
			// Both children must exist under ModelHolder.
			Animator AHorse = (Animator)transform.FindChild("ModelHolder/Horse").GetComponent(typeof(Animator));
			Animator AZver = (Animator)transform.FindChild("ModelHolder/Zagrrabh").GetComponent(typeof(Animator));

			unitState = value;
			if((this.unitState == "Idle"))
			{
				AHorse.Play("idle");
				AZver.Play("idle_horse");
			}
			else if((this.unitState == "Run"))
			{
				AHorse.Play("Walk");
				AZver.Play("Walk_horse");
			}
			else if((this.unitState == "Fall"))
			{
				// During Fall the horse stays idle while only Zagrrabh plays its fall clip.
				AHorse.Play("idle");
				AZver.Play("Fall_horse");
			}
		}
	}

	/// <summary>
	/// Only forwards to the base handler.
	/// </summary>
	public override void UnitStopWork(Unit unit)
	{
		base.UnitStopWork(unit);
	}
}
