/*
 * Ties a building to its griffins. updateLevel runs on start and on every level change. It sets
 * the griffin units for the current level and keeps an icon panel in step, removing the panel at
 * level 0. OnWayPointConnect moves waiting griffins to the new waypoint, and UnitIn and UnitOut
 * pass arrivals and departures to the icons.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GriffinPlace : BuildingComponent
{
	private IconsController icons;
	public GriffinPlace()
	{
	}

	public override void Start()
	{
		base.Start();
		UpdateLevel = updateLevel;
		updateLevel();
	}

	public override void OnWayPointConnect()
	{
		Griffin a;
		int b = 0;
		Unit[] c = UnitsController.instance.Units(this);
		for (int d = c.Length; b < d; b++)
		{
			a = (object)c[b] as Griffin;
			bool flag1 = (bool)a;
			if (flag1)
			{
				// Only griffins in Wait are moved; the others stay where they are.
				bool flag2 = (a).CurrentState == Griffin.State.Wait;
				if (flag2)
				{
					c[b].CurrentPosition = ConnectedPoint;
					c[b].Pos = (c[b].CurrentPosition).Pos;
				}
			}
		}
	}

	public virtual void updateLevel()
	{
		// Units are set for the current level before the icons are rebuilt from them.
		UnitsController.instance.SetUnits(UnitType.griffin, this, Level);
		Unit[] a;
		bool flag1 = Level == 0;
		if (flag1)
		{
			icons = (IconsController)GetComponent(typeof(IconsController));
			bool flag2 = (bool)icons;
			if (flag2)
			{
				UnityEngine.Object.Destroy(icons);
			}
		}
		else
		{
			icons = (IconsController)GetComponent(typeof(IconsController));
			bool flag3 = !(bool)icons;
			if (flag3)
			{
				icons = (IconsController)gameObject.AddComponent(typeof(IconsController));
			}
			a = new Unit[0];
			int b = 0;
			Unit[] c = UnitsController.instance.Units(this);
			for (int d = c.Length; b < d; b++)
			{
				// Copies every unit of this place into a new array for the icons, which are set up
				// with offset (0,100).
				a = (Unit[])RuntimeServices.AddArrays(typeof(Unit), a, new Unit[1]{c[b]});
			}
			icons.Setup(a, new Vector2((float)0, (float)100));
		}
	}


	public override void UnitIn(Unit u)
	{
		// Does nothing when there is no icon panel, as at level 0.
		bool flag1 = (bool)icons;
		if (flag1)
		{
			icons.In(u);
		}
	}

	public override void UnitOut(Unit u)
	{
		bool flag1 = (bool)icons;
		if (flag1)
		{
			icons.Out(u);
		}
	}

	public override string GetInfoDesc()
	{
		string ret;
		// The base description is used only when LevelMax is zero or below; otherwise the text is
		// empty.
		ret = LevelMax <= 0 ? base.GetInfoDesc() : string.Empty;
		return ret;
	}
}
