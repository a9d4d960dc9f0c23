/*
 * Makes a building serve as a pickup point for the one golem unit, which it looks up lazily from
 * the units controller. GetReachable and BuildingClick both refuse while the golem is already
 * headed to a different pickup. A click either sends the golem here or toggles a menu whose drop
 * button empties the golem's hands. __Click raises a flag for one frame so a menu press is not
 * also handled as a building click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GolemPickup : BuildingComponent
{
	/// <summary>
	/// Set for one frame after a menu press; BuildingClick does nothing while it is set.
	/// </summary>
	private bool _uibtnclick;
	private Golem _golem;
	public GolemPickup()
	{
	}

	public virtual Golem golem
	{
		get
		{
			// Looks the golem up again whenever the cached reference converts to false, taking the
			// first golem listed.
			bool flag1 = !(bool) _golem;
			if (flag1)
			{
				_golem = (object) UnitsController.instance.GetAllUnits(UnitType.golem)[0] as Golem;
			}
			return _golem;
		}
	}

	public override void Start()
	{
		base.Start();
	}

	public override ReachableType GetReachable()
	{
		ReachableType ret1;
		bool flag1 = Unit == UnitType.golem;
		if (flag1)
		{
			// The last level uses the building's normal reachability, except when that last level
			// is 0. For example, with Levels 3 this applies at Level 2.
			bool flag2 = Level == Levels - 1 && Level != 0;
			if (flag2)
			{
				ret1 = base.GetReachable();
				return ret1;
			}
			// Otherwise the golem may come only when it carries nothing and is not bound for
			// another pickup. A golem already headed here still counts as reachable.
			bool flag3 = !(bool) golem.Pickup;
			if (flag3)
			{
				bool flag4 = (bool) golem.GoToPickup && golem.GoToPickup != this;
				ret1 = flag4 ? ReachableType.notready : ReachableType.reachable;
				return ret1;
			}
			else
			{
				ret1 = ReachableType.notready;
				return ret1;
			}
		}
		else
		{
			ret1 = base.GetReachable();
			return ret1;
		}
	}

	public override void UIButtonClick(GameObject btn)
	{
		// A button whose "inact" child is active is disabled and ignores presses.
		bool flag1 = btn.transform.FindChild("inact").active;
		if (flag1)
		{
			return;
		}
		else
		{
			bool flag2 = btn.name == "btn_drop";
			if (flag2)
			{
				((object) UnitsController.instance.GetAllUnits(UnitType.golem)[0] as Golem).DropItem();
				// Dropping the item resets this building to level 0.
				Level = 0;
			}
			ShowUI = false;
			StartCoroutine_Auto(__Click());
			return;
		}
	}

	public override bool BuildingClick(GameObject ob)
	{
		bool flag1 = _uibtnclick;
		if (flag1)
		{
		}
		else
		{
			bool flag2 = Unit != UnitType.golem;
			if (flag2)
			{
				base.BuildingClick(ob);
			}
			else
			{
				// The golem is sent on level Levels-2, while something is awaited, or while this
				// building is queued. Any other click only toggles the menu.
				bool flag3 = Level == Levels - 2 || (bool) WaitingFor || UnitStack.instance.InStack(this);
				if (flag3)
				{
					bool flag4 = (bool) golem.GoToPickup && golem.GoToPickup != this;
					if (flag4)
					{
					}
					else if (base.BuildingClick(ob))
					{
						// The golem is claimed only when the base click succeeds and no other
						// pickup holds it.
						golem.GoToPickup = this;
					}
				}
				else
				{
					ShowUI = !ShowUI;
				}
			}
		}
		return false;
	}

	public override string GetInfoDesc()
	{
		string ret1;
		bool flag1 = (bool) overUIbtn;
		if (flag1)
		{
			string key = overUIbtn.name;
			bool flag2 = key == "btn_drop";
			ret1 = flag2 ? "GolemPickup.drop" : base.GetInfoDesc();
		}
		else
		{
			ret1 = base.GetInfoDesc();
		}
		return ret1;
	}

	internal IEnumerator __Click()
	{
		_uibtnclick = true;
		yield return null;
		_uibtnclick = false;
	}
}
