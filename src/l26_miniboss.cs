/*
 * Moves a boss unit around a closed loop of waypoints. Near ResGen buildings it stops and blocks
 * them for a while, and it ends once the hole building reaches level 2. Anim runs a frame after
 * Start: it finds the hole and the ResGens, builds path by walking the loop and picks the waypoint
 * nearest the hole. Reach handles each waypoint passed to it, first calling CheckIfResGenNear to
 * set wp_resGen and wp_near.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang.Runtime;

[Serializable]
public class l26_miniboss : UnitComponent
{
    private int stepcount = 0;
    private BuildingComponent hole;
    private BuildingComponent[] resGens;

    private WayPoint wp_hole = null;
    private WayPoint wp_resGen = null;
    private WayPoint wp_near;

    public override void Start()
    {
        base.Start();
        UnitStates = new string[] { "Undefined", "Idle", "Run", "Attack", "Stuck", "Death" };
        StartCoroutine_Auto(Anim());
    }
    // Use this for initialization
    public virtual IEnumerator Anim()
    {
        yield return null;

        // Keeps the first building named l26_hole; later matches are skipped because hole is
        // already set.
        for (int i = 0; i < BuildingsController.instance.Buildings.Length; i++)
            if (!hole && BuildingsController.instance.Buildings[i].building.Name == "l26_hole")
                hole = BuildingsController.instance.Buildings[i];

        resGens = Tutorial.instance.GetBuildingAll("ResGen");

        // Without the hole the path is never built and the state never becomes Run.
        if (!hole)
        {
            Debug.Log("объект l26_hole не найден");
            yield break;
        }

        var wp = ConnectedPoint;
        WayPoint wp_prev = null;
        var wp_first = wp;

        wp_hole = wp;

        // Steps to whichever of the first two neighbours was not just left. On a ring A-B-C-D,
        // path gains A, B, C, D and the walk stops on coming back to A; 20 steps is the cap if A
        // never comes back.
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

            // wp_hole ends up as the visited waypoint closest to the hole, counting the unit's own
            // starting point.
            if (Vector2.Distance(wp.Pos, hole.Pos) < Vector2.Distance(wp_hole.Pos, hole.Pos))
                wp_hole = wp;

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
            // Attack and Stuck reuse the idle trigger, and Death plays the fall clip directly
            // instead of setting a trigger.
            if (unitState == "Idle")
                animator.SetTrigger("idle");
            else
            if (unitState == "Run")
                animator.SetTrigger("run");
            else 
            if (unitState == "Attack") 
                animator.SetTrigger("idle");
            else
            if (unitState == "Stuck")
                animator.SetTrigger("idle");
            else
            if (unitState == "Death")
                animator.Play("fall");
        }
    }

    public override IEnumerator Reach(WayPoint wp)
    {
        // Wraps the index back to 1 once it runs past the end of path, so the loop repeats.
        if (currentPoint > path.Length) currentPoint = 1;
        // At the hole's waypoint, with the hole at level 2, the unit switches to Death, raises its
        // own Level and reports an upgrade; it never returns to Run.
        if (RuntimeServices.EqualityOperator(wp, wp_hole) && hole.Level == 2)
        {
            CurrentState = "Idle";
            StartCoroutine_Auto(Rotate((int)Angle3D, 180, 5));
            CurrentState = "Death";

            Level++;
            GameController.instance.UpdateGameState(GameState.buildingupgrade, this);

            yield break;
        }

        
        CheckIfResGenNear(wp);
        
        // True only when CheckIfResGenNear found a ResGen attached to wp_near.
        if (RuntimeServices.EqualityOperator(wp, wp_resGen))
        {
            var resGns = WayPointsController.instance.Connected(wp_near);

            // Blocks each building connected to wp_near. For level 1 buildings it also clears the
            // Accessible flag of their second LevelParams entry; both are restored after the wait.
            foreach (var resGen_ in resGns)
            if (resGen_)
            {
                resGen_.Blocked = true;
                if (resGen_.Level == 1)
                    resGen_.building.LevelParams[1].Accessible = false;
            }

            StartCoroutine_Auto(Rotate((int)Angle3D, 180, 5));

            CurrentState = "Idle";
            // The unit stays idle for 2.3 plus 7 seconds, 9.3 seconds in all, before the buildings
            // are released.
            yield return new WaitForSeconds(2.3f);
            
            
            yield return new WaitForSeconds(7f);

            var i = 0;
            var count = resGns.Length;
            while (i < count)
            {
                if (resGns[i])
                    resGns[i].Blocked = false;
                if (resGns[i].Level == 1)
                    resGns[i].building.LevelParams[1].Accessible = true;
                i++;
            }
            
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
        
        wp_near = WayPointsController.instance.GetNearestInRange(wp, 150.0f);

        foreach (var ui in resGens)
        if (ui && RuntimeServices.EqualityOperator(ui.ConnectedPoint, wp_near))
            wp_resGen = wp;
    }

    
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

    public override bool Blocked
    {
        set
        {
        }
    }
}
