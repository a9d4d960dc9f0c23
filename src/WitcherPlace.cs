/*
 * A unit component that owns one gameplay witcher, created on first access of gpunit, and keeps
 * that unit in step with itself. Position and yaw changes are copied to the unit. State changes
 * play the matching animation on a witcher that is waiting here. The component ignores clicks and
 * shows no info text when it has a maximum level.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
public class WitcherPlace : UnitComponent
{
    IconsController icons;
    Unit _gpunit;


    public override void Start()
    {
        base.Start();
        speed = 250;
        UnitStates = new[] {"Idle", "Run", "Talk", "Happy", "Attack", "Pickup"};
        // Reading gpunit here creates the witcher if none exists yet.
        GameplayUnit = gpunit;
    }

    /// <summary>
    /// Copies the 3D object's x and y, not the value that was passed to Pos.
    /// </summary>
    public virtual void SetPosition() { gpunit.Pos = new Vector2(ob3D.position.x, ob3D.position.y); }

    public override Vector2 Pos
    {
        get { return base.Pos; }
        set
        {
            base.Pos = value;
            SetPosition();
        }
    }

    public override float Angle3D
    {
        get { return base.Angle3D; }
        set
        {
            base.Angle3D = value;
            var v = gpunit.Model.localEulerAngles;
            // Only the y Euler angle changes; x and z are kept.
            gpunit.Model.localEulerAngles = new Vector3(v.x, value, v.z);
        }
    }

    public virtual Unit gpunit
    {
        get
        {
            // SetUnits is asked for one witcher, and the first result is cached.
            if (!_gpunit) _gpunit = UnitsController.instance.SetUnits(UnitType.witcher, this, 1)[0];
            return _gpunit;
        }
    }

    public override string CurrentState
    {
        set
        {
            if (unitState == value) return;
            Animator u = unitAnimator();
            // unitAnimator returns null when no witcher is waiting, and the old state is kept.
            if (u == null) return;
            unitState = value;
            u.Play(unitState);
        }
    }

    public virtual Animator unitAnimator()
    {
        // Returns the Animator of the first unit that is a Witcher in the Wait state.
        foreach (var unit in UnitsController.instance.Units(this))
        {
            Witcher w = unit as Witcher;
            if (w && w.CurrentState == Witcher.State.Wait)
                return (Animator) w.GetComponentInChildren(typeof(Animator));
        }
        return null;
    }

    public override void OnWayPointConnect()
    {
        // Moves the witcher onto the newly connected waypoint and snaps its position.
        gpunit.CurrentPosition = ConnectedPoint;
        SetPosition();
    }

    public override string GetInfoDesc() { return LevelMax > 0 ? string.Empty : base.GetInfoDesc(); }

    public override bool BuildingClick(GameObject ob) { return false; }
}
