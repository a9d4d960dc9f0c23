/*
 * Each level change above 1 plays the pole clip and swings one lever child back from 60 degrees to
 * 0.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class Sluice : BuildingComponent
{
	public Sluice()
	{
	}

	public override void Awake()
	{
		base.Awake();
		UpdateLevel = updateLevel;
	}

	public virtual void updateLevel()
	{
		if((this.Level > 1))
		{
			((Animator)transform.FindChild("shest").GetComponent(typeof(Animator))).Play("shest");
			// The lever is the child named "r" plus the previous level, for example r2 at level 3.
			StartCoroutine_Auto(AnimLever(transform.FindChild(Runtime.RuntimeServices.op_Addition("r", (Level-1).ToString()))));

			if((this.Level == 4))
			{
			}
		}
	}

	public virtual System.Collections.IEnumerator AnimLever(Transform t)
	{
		float tmr = 0;
		while(tmr < 1)
		{
			tmr += Time.deltaTime;
			// SmoothStep eases z from 60 to 0 as tmr goes from 0 to 1, taking about one second.
			float tt1 = Mathf.SmoothStep(60,0,tmr);
			t.eulerAngles = new Vector3(t.eulerAngles.x, t.eulerAngles.y, tt1);
			yield return null;
		}
	}
}
