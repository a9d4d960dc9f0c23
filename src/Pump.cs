/*
 * Rocks the pump's plank while at level 1. Awake links updateLevel to UpdateLevel, and updateLevel
 * starts Animate at level 1. Animate swings the plank until Level changes, then sets its angle
 * back to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Pump : BuildingComponent
{
	public Pump()
	{
	}

	public override void Awake()
	{
		base.Awake();
		UpdateLevel = updateLevel;
	}

	public virtual void updateLevel()
	{
		if (Level == 1)
		{
			StartCoroutine_Auto(Animate());
		}
	}

    public virtual IEnumerator Animate()
	{
		StartCoroutine_Auto(WaterGone());
		Transform p = transform.FindChild("img/plank");
        while (Level == 1)
		{
			Vector3 a = p.eulerAngles;
			// Swings between 260 and 360 degrees around 310, about once every 2.1 seconds, using
			// real time so time scaling does not affect it.
			a.z = 310f + Mathf.Sin(Time.realtimeSinceStartup * 3f) * 50f;
			p.eulerAngles = a;
			yield return null;
		}
		Vector3 rest = p.eulerAngles;
		rest.z = 0f;
		p.eulerAngles = rest;
	}

	public virtual IEnumerator WaterGone()
	{
		yield return new WaitForSeconds(2f);
	}
}
