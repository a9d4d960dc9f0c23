/*
 * Tracks units that hide inside a building. A click opens the hideout panel when units are inside;
 * otherwise it sends every unit whose type is listed in the current level's HideUnits to run to
 * the building. Each arrival is appended to unitToRelease, and once no listed unit remains
 * outside, the building goes up one level and a buildingupgrade state is reported. Units leave one
 * at a time through ReleaseUnit, which sends each one back to its own building and drops it from
 * the array.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class HideOut
{
    /// <summary>
    /// Owning building; its current level's params supply HideUnits and Time.
    /// </summary>
    private BuildingComponent bc;
    /// <summary>
    /// Units currently inside, in arrival order; it starts empty rather than null.
    /// </summary>
    private Unit[] unitToRelease;

    public HideOut(BuildingComponent component)
    {
        this.bc = component;
        this.unitToRelease = new Unit[0];
    }

    public virtual bool BuildingClick()
    {
        // While the editor is active the click is not handled and false is returned.
        if (null != EditorController.instance && EditorController.instance.Active)
        {
            return false;
        }
        if (((System.Array)this.unitToRelease).Length > 0)
        {
            ((UIPanel)UIPanel_hideout.instance).ShowUI(this.bc);
            return true;
        }
        else
        {
            Unit[] allUnits = UnitsController.instance.AllUnits;
            // Zeroes the current level's Time entry before units are called in.
            this.bc.building.LevelParams[this.bc.Level].Time = 0;
            Dictionary<int, bool> hideUnits = this.bc.building.LevelParams[this.bc.Level].HideUnits;
            Unit[] array = allUnits;
            foreach (Unit unit in array)
            {
                if (unit.unitType != UnitType.unknown)
                {
                    // Only the key is checked; the bool stored for a unit type is not read.
                    if (hideUnits.ContainsKey((int)unit.unitType))
                    {
                        unit.Run(this.bc, false);
                    }
                }
            }
            return true;
        }
    }

    public virtual void UnitReached(Unit unit)
    {
        this.unitToRelease = (Unit[])RuntimeServices.AddArrays(typeof(Unit), this.unitToRelease, new Unit[]
        {
            unit
        });
        UnitsController.instance.SetUnitState(unit, "Inside");
        Unit[] allUnits = UnitsController.instance.AllUnits;
        int num = 0;
        Dictionary<int, bool> hideUnits = this.bc.building.LevelParams[this.bc.Level].HideUnits;
        Unit[] array = allUnits;
        foreach (Unit unit2 in array)
        {
            if (unit2.unitType != UnitType.unknown)
            {
                if (hideUnits.ContainsKey((int)unit2.unitType))
                {
                    // Units already inside are not counted; e.g. with three listed units and two
                    // inside, num is 1 and nothing else happens.
                    if (axiTools.Contains((UnityScript.Lang.Array)(System.Array)this.unitToRelease, unit2))
                    {
                        continue;
                    }
                    num++;
                }
            }
        }
        if (0 != num)
        {
            return;
        }
        else
        {
            // No listed unit is left outside, so the building rises by one level.
            this.bc.Level = this.bc.Level + 1;
            GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]
            {
                this.bc
            });
            return;
        }
    }

    public virtual void UnitStopWork(Unit unit)
    {
    }

    public virtual Unit[] UnitToRelease
    {
        get
        {
            return this.unitToRelease;
        }
    }

    public virtual UnitType[] UnitToReleaseWithoutDoubles
    {
        get
        {
            // Unique unit types in order of first appearance, e.g. units of types A, B, A give [A,
            // B].
            UnitType[] array = new UnitType[0];
            Unit[] array2 = this.unitToRelease;
            foreach (Unit unit in array2)
            {
                if (axiTools.Contains((UnityScript.Lang.Array)(System.Array)array, unit.unitType))
                {
                    continue;
                }
                else
                {
                    array = (UnitType[])RuntimeServices.AddArrays(typeof(UnitType), array, new UnitType[]
                    {
                        unit.unitType
                    });
                }
            }
            return array;
        }
    }

    public virtual void ReleaseUnit(Unit unit)
    {
        // The unit is sent to its own building before it is removed from the array.
        UnitsController.instance.Run(unit, unit.ownbuilding, false);
        this.DeleteUnitFromArray(unit);
    }

    public virtual void DeleteUnitFromArray(Unit unit)
    {
        UnityScript.Lang.Array array = (UnityScript.Lang.Array)(System.Array)this.unitToRelease;
        array.Remove(unit);
        this.unitToRelease = ((Unit[])array.ToBuiltin(typeof(Unit)));
    }

    public virtual void ReleaseUnits(UnitType unitType)
    {
        this.bc._localCourutine(unitType);
    }
}
