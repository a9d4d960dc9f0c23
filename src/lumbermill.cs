/*
 * Shows the "anim" child and plays a saw sound while a unit works, then hides the child and defers
 * to the base when work stops.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
public class lumbermill : BuildingComponent
{
    public override bool UnitStartWork(Unit unit)
    {
        bgMusic.inst.play("el5_circular_saw");
        transform.FindChild("anim").active = true;
        return true;
    }

    public override void UnitStopWork(Unit unit)
    {
        transform.FindChild("anim").active = false;
        base.UnitStopWork(unit);
    }
}
