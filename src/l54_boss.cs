/*
 * Moves a boss unit at speed 25 around a closed loop of waypoints. Wherever a Laboratory sits by
 * its waypoint, it knocks those buildings down to level 0 and plays a repair effect. Anim runs a
 * frame after Start, collects the Laboratories and builds path by walking the loop. Reach, for
 * each waypoint passed to it, calls CheckIfResGenNear to set wp_resGen and wp_near, then attacks,
 * idles and resumes running.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang.Runtime;

[Serializable]
public class l54_boss : UnitComponent
{
    private int stepcount = 0;
    private BuildingComponent hole;
    private BuildingComponent[] resGens;

    private WayPoint wp_hole = null;
    private WayPoint wp_resGen = null;
    private WayPoint wp_near;
    public float pause;

    public override void Start()
    {
        base.Start();
        UnitStates = new string[] { "Undefined", "Idle", "Run", "Attack", "Stuck", "Death" };
        speed = 25;
        StartCoroutine_Auto(Anim());
    }
    // Use this for initialization
    public virtual IEnumerator Anim()
    {
        yield return null;

        for (int i = 0; i < BuildingsController.instance.Buildings.Length; i++)
            if (!hole && BuildingsController.instance.Buildings[i].building.Name == "l26_hole")
                hole = BuildingsController.instance.Buildings[i];


        // resGens here holds the Laboratory buildings, and their order decides which effect Reach
        // plays for each one.
        resGens = Tutorial.instance.GetBuildingAll("Laboratory");

        var wp = ConnectedPoint;
        WayPoint wp_prev = null;
        var wp_first = wp;

        wp_hole = wp;

        // Walks the ring by taking the neighbour not just left and appending each point to path.
        // It stops on returning to the start or after 20 steps. wp_hole stays at the start point
        // because no nearest-point search runs here.
        for (int i = 0; i < 20; i++)
        {
            path = RuntimeServices.AddArrays(typeof(WayPoint), path, new WayPoint[] { wp }) as WayPoint[];

            if (!RuntimeServices.EqualityOperator(wp.ConnectedWayPoints[0], wp_prev))
            {
                wp_prev = wp;
                wp = wp.ConnectedWayPoints[0];
            }
            else
            {
                wp_prev = wp;
                wp = wp.ConnectedWayPoints[1];
            }

            if (RuntimeServices.EqualityOperator(wp, wp_first))
            {
                break;
            }
        }

        currentPoint = 1;
        CurrentState = "Run";
    }

    public override string CurrentState
    {
        set
        {
            if (unitState == value) return;

            Animator animator = GetComponentInChildren(typeof(Animator)) as Animator;

            unitState = value;
            // Attack and Stuck both fire the attack trigger.
            if (unitState == "Idle")
                animator.SetTrigger("idle");
            else
            if (unitState == "Run")
                animator.SetTrigger("run");
            else
            if (unitState == "Attack")
                animator.SetTrigger("attack");
            else
            if (unitState == "Stuck")
                animator.SetTrigger("attack");
            else
            if (unitState == "Death")
                animator.SetTrigger("death");
        }
    }

    public override IEnumerator Reach(WayPoint wp)
    {
        // Wraps the index back to 1 once it runs past the end of path.
        if (currentPoint > path.Length) currentPoint = 1;
        
        CheckIfResGenNear(wp);
        
        if (RuntimeServices.EqualityOperator(wp, wp_resGen))
        {
            var resGns = WayPointsController.instance.Connected(wp_near);

            // Only buildings with no WaitingFor are hit. Each drops to level 0, and when it is the
            // first, second or third Laboratory it plays the Repair1, Repair3 or Repair2 effect
            // under el8level54.
            foreach (var resGen_ in resGns)
            if (resGen_ && resGen_.WaitingFor == null)
            {
                resGen_.Level = 0;
                
                if (resGen_ == resGens[0])
                    (LayerMapController.instance.transform.FindChild("el8level54/Repair1").GetComponent(typeof(ParticleSystem)) as ParticleSystem).Play();
                else
                if (resGen_ == resGens[1])
                    (LayerMapController.instance.transform.FindChild("el8level54/Repair3").GetComponent(typeof(ParticleSystem)) as ParticleSystem).Play();
                else
                if (resGen_ == resGens[2])
                    (LayerMapController.instance.transform.FindChild("el8level54/Repair2").GetComponent(typeof(ParticleSystem)) as ParticleSystem).Play();
            }

            StartCoroutine_Auto(Rotate((int)Angle3D, 180, 5));

            // The unit attacks for 2.3 seconds, then idles for 8, so 10.3 seconds pass in all
            // before it runs again.
            CurrentState = "Attack";
            yield return new WaitForSeconds(2.3f);
            
            CurrentState = "Idle";
            yield return new WaitForSeconds(8f);

            
            // If WaitingFor is set, the unit stays Idle.
            if (WaitingFor == null)
                CurrentState = "Run";
        }
        else
        {
            if (WaitingFor == null)
                CurrentState = "Run";
        }
    }

    public virtual void CheckIfResGenNear(WayPoint wp)
    {
        wp_resGen = null;
        
        // wp_resGen becomes wp only when a Laboratory is attached to the waypoint found within 250
        // units.
        wp_near = WayPointsController.instance.GetNearestInRange(wp, 250.0f);

        foreach (var ui in resGens)
        if (ui && RuntimeServices.EqualityOperator(ui.ConnectedPoint, wp_near))
            wp_resGen = wp;
    }


    /// <summary>
    /// The empty overrides keep the base icon updates from running.
    /// </summary>
    public override void UpdateIconRepair() { }
    public override void UpdateIconUpgrade() { }
    public override void UnitStopWork(Unit unit)
    {
        base.UnitStopWork(unit);
        if (Level == 1)
            CurrentState = "Run";
    }
    public override ReachableType GetReachable()
    {
        return unitState == "Idle" ? ReachableType.ConstructionSite : ReachableType.All_Spacetime;
    }

    /// <summary>
    /// The empty setter discards every assignment to Blocked.
    /// </summary>
    public override bool Blocked
    {
        set
        {
        }
    }
}
