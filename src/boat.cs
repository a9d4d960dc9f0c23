/*
 * A unit with speed 100 and the states Idle and Run. Its state setter records the new value and
 * plays no animation.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class boat : UnitComponent
{
	public boat()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 100;
		UnitStates = new string[] {"Idle", "Run"};
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
			unitState = value;
			if((this.unitState == "Idle"))
			{
				return;
			}
			else if((this.unitState == "Run"))
			{
			}
		}
	}
}
