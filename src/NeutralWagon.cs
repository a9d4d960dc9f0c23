/*
 * A wagon unit that moves between the NeutralWagonPlace buildings. Run sets state to 1. Reaching
 * Idle resets state to 0 and sends a REACHED event. NeutralWagonPlace reads state, level and
 * IndexOfPlace to decide whether a click may send the wagon. After work stops, the wheel and
 * garbage parts are shown according to the level.
 */
using System;
using Boo.Lang;
using UnityEngine;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class NeutralWagon : UnitComponent
{
    Animator anim;
    public Int32 state;
    BuildingComponent [] wps;

	public NeutralWagon()
	{
	}

	public override void Start()
	{
        anim = (Animator)GetComponentInChildren(typeof(Animator));

        base.Start();
		speed = 200;
		UnitStates = new string[] {"Idle", "Run","Broken"};
        wps = BuildingsController.instance.GetBuildings(typeof(NeutralWagonPlace), 0);
        // Reorders the places so the second one found gets index 0, the third index 1 and the
        // first index 2. At least three places must exist.
        wps = new BuildingComponent[] { wps[1], wps[2], wps[0] };
	}

	public override string CurrentState
	{
        set
        {
            if (unitState == value)
                return;
            unitState = value;

            if (unitState == "Idle")
            {
                state = 0;
                anim.Play("Idle");
                // The event text joins the type, ":REACHED:" and the connected point's index, for
                // example "NeutralWagon:REACHED:3".
                TasksController.instance.CheckEvent(Runtime.RuntimeServices.op_Addition(Runtime.RuntimeServices.op_Addition(this.GetType(), ":REACHED:"), ConnectedPoint.Index.ToString()));
                
            }
            else if (unitState == "Run")
                anim.Play("Walk");
            else if (unitState == "Broken")
               anim.Play("Broken");
        }
	}

    public virtual void  Run(NeutralWagonPlace wp)
    {
        state = 1;
        base.Run(wp.ConnectedPoint);
    }

	public override void UnitStopWork(Unit unit)
	{
		base.UnitStopWork(unit);
        // At level 0 the wagon returns to Idle. The wheel appears from level 1 and the garbage
        // from level 2.
        if (Level == 0) CurrentState = "Idle";
        transform.FindChild("ModelHolder/l21_wagon/wheel_2").active = Level >= 1;
        transform.FindChild("ModelHolder/l21_wagon/wagon/garbage").active = Level >= 2;
    }

    public virtual Int32 IndexOfPlace(NeutralWagonPlace b)
    {
        return Radical.IndexOf(wps, b);
    }
}
