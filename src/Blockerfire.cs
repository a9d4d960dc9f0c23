/*
 * A building that stops all its particle effects and asks the buildings controller to delete it
 * when a unit stops working on it. When the deletion callback arrives, the game object is
 * destroyed two seconds later.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class Blockerfire : BuildingComponent
{
	public Blockerfire()
	{
	}

	public override void UnitStopWork(Unit unit)
	{
		// The true flag also collects inactive children, so every particle system below this
		// object is stopped.
		Component[] ps = GetComponentsInChildren(typeof(ParticleSystem), true);
       
            foreach (ParticleSystem ui in ps)
                ui.Stop();

		Del();
	}
	
	public virtual void Del()
	{
		BuildingsController.instance.Del(this, true);
	}
	
	public override void OnBuildingDel()
	{
		StartCoroutine_Auto(LateDel());
	}
	
	public virtual IEnumerator LateDel()
	{
		yield return new WaitForSeconds(2);
		Destroy(gameObject);
	}
}
