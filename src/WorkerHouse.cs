/*
 * A building that houses workers. Its level sets how many workers UnitsController keeps for it. An
 * IconsController shows which workers are home; it is added from level 1 and removed at level 0.
 * Units entering and leaving update those icons and play door sounds, and waiting workers follow
 * the house to a newly connected waypoint. When a placed house is destroyed, its waiting workers
 * are removed and those heading back are switched to waiting.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Object = UnityEngine.Object;


[Serializable]
public class WorkerHouse : BuildingComponent
{
    private IconsController icons;

    public override Vector2 IconUpgradePos
    {
        // The upgrade icon sits 140 units above the house.
        get { return transform.position + (Vector3) new Vector2(0, 140); }
    }
    
    public override void Start()
    {
        base.Start();
        UpdateLevel = this.updateLevel;
        // Called once directly, so the starting level takes effect without waiting for a level
        // change.
        updateLevel();
    }

    public override void OnWayPointConnect()
    {
        foreach (var unit in UnitsController.instance.Units(this))
        {
            Worker w = unit as Worker;
            if (w && w.CurrentState == Worker.State.Wait)
            {
                unit.CurrentPosition = ConnectedPoint;
                unit.Pos = unit.CurrentPosition.Pos;
            }
        }
    }

    public virtual void updateLevel()
    {
        // The worker count equals Level, so level 3 asks for three workers.
        UnitsController.instance.SetUnits(UnitType.worker, this, Level);
        if (Level == 0)
        {
            icons = (IconsController) gameObject.GetComponent(typeof(IconsController));
            if (icons) Object.Destroy(icons);
        }
        else
        {
            icons = (IconsController)gameObject.GetComponent(typeof(IconsController));
            if (!icons) icons = (IconsController) gameObject.AddComponent(typeof(IconsController));

            // Gathers the house's units into an array for icons.Setup, with the icons placed 100
            // units above.
            Unit[] units = new Unit[] {};
            foreach (Unit unit in UnitsController.instance.Units(this))
                units = (Unit[]) RuntimeServices.AddArrays(typeof(Unit), units, new[] {unit});
            icons.Setup(units, new Vector2(0, 100));
        }
    }
    public override void UnitIn(Unit u)
    {
        if (icons) icons.In(u);
        // The door sound is skipped once the game has ended.
        if (!GameController.instance.gameEnd) bgMusic.inst.play("door_close");
    }
    /// <summary>
    /// Returns false when there are no icons, as at level 0.
    /// </summary>
    public virtual bool AllHome() { return icons && icons.AllHome(); }
    public override void UnitOut(Unit u)
    {
        if (icons) icons.Out(u);
        bgMusic.inst.play("door_open");
        bgMusic.inst.playforce("running");
    }

    public override string GetInfoDesc() { return LevelMax > 0 && Level == LevelMax ? string.Empty : base.GetInfoDesc(); }

    public override void OnDestroy()
    {
        // Only a house without buildingPlace goes through the base cleanup.
        if (!buildingPlace) base.OnDestroy();
        else
        {
            BuildingComponent main = BuildingsController.instance.GetBuilding(typeof(Main));
            foreach (var t in UnitsController.instance.Units(this))
            {
                Worker w = t as Worker;
                Worker.State s = w.CurrentState;
                // Waiting workers are deleted. Workers in GoBack lose their home and switch to
                // waiting. Workers in any other state are left alone.
                if (s == Worker.State.Wait) UnitsController.instance.DelUnit(t);
                else if (s == Worker.State.GoBack)
                {
                    w.ownbuilding = null;
                    w._Wait();
                }
            }
        }
    }
}
