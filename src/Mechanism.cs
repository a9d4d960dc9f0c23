/*
 * When the level becomes 1, it waits two seconds and then deletes the Jester building found
 * through the buildings controller.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Mechanism : BuildingComponent
{
	public Mechanism()
	{
	}

	public override void Awake()
	{
		base.Awake();
		// Puts updateLevel in the base class's UpdateLevel slot.
		UpdateLevel = updateLevel;
	}

	public virtual void updateLevel()
	{
		if((this.Level == 1))
			StartCoroutine_Auto(Animate());
	}

	public virtual IEnumerator Animate()
	{
		yield return new WaitForSeconds(2);
		
		Jester j = (Jester)BuildingsController.instance.GetBuilding(typeof(Jester));
		j.delete();
	}
}
