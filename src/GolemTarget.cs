/*
 * Marks the place where the golem delivers what it carries. UnitStartWork sends the golem into
 * TargetReached instead of normal work. TargetReached ties the pickup to this target's waypoint,
 * raises the level, turns off the first two colliders and starts PickupDelivery. PickupDelivery
 * slides the pickup here in about half a second, hides it, makes the golem drop it and reports a
 * building upgrade.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GolemTarget : BuildingComponent
{
	private bool _uibtnclick;
	private Golem _golem;
	public GolemTarget()
	{
	}

	public virtual Golem golem
	{
		get
		{
			// Looks up the first listed golem whenever the cached reference converts to false.
			bool flag1 = !(bool) _golem;
			if (flag1)
			{
				_golem = (object) UnitsController.instance.GetAllUnits(UnitType.golem)[0] as Golem;
			}
			return _golem;
		}
	}

	public override bool UnitStartWork(Unit u)
	{
		bool ret_0;
		bool flag1 = Unit != UnitType.golem;
		if (flag1)
		{
			ret_0 = base.UnitStartWork(u);
		}
		else
		{
			TargetReached((object) u as Golem);
			// Returns false for the golem so normal work never starts.
			ret_0 = false;
		}
		return ret_0;
	}

	public override ReachableType GetReachable()
	{
		ReachableType ret_0;
		bool flag1 = Level == 0;
		// At level 0 the target is reachable only while the golem carries a pickup.
		ret_0 = flag1 ? (!(bool) golem.Pickup ? ReachableType.notready : ReachableType.reachable) : base.GetReachable();
		return ret_0;
	}

	public override bool BuildingClick(GameObject ob)
	{
		bool flag1 = base.BuildingClick(ob);
		if (flag1)
		{
			golem.UpdateTargetIcons(false);
		}
		// Always returns false; a successful base click also refreshes the golem's target icons.
		return false;
	}

	public virtual void TargetReached(Golem golem)
	{
		// The golem is kept in a holder that PickupDelivery reads.
		GolemHolder holder = new GolemHolder();
		holder.golem = golem;
		bool flag1 = !(bool) holder.golem.Pickup;
		if (flag1)
		{
			return;
		}
		else
		{
			holder.golem.Pickup.ConnectedPoint = ConnectedPoint;
			// Becomes level 1 when the building has two levels, otherwise level 2; for example,
			// Levels 3 gives 2.
			Level = Levels != 2 ? 2 : 1;
			Colliders[0].active = false;
			Colliders[1].active = false;
			StartCoroutine_Auto(new PickupDelivery(holder, this).Invoke());
			return;
		}
	}

	[Serializable]
	internal class GolemHolder
	{
		internal Golem golem;
		public GolemHolder()
		{
		}
	}

	[Serializable]
	internal class PickupDelivery
	{
		internal GolemTarget.GolemHolder holder;
		internal GolemTarget target;
		public PickupDelivery(GolemTarget.GolemHolder a, GolemTarget b)
		{
			holder = a;
			target = b;
		}

		public IEnumerator Invoke()
		{
			float tmr = 0;
			while (tmr < 1)
			{
				// Time is doubled, so the loop lasts about half a second. Each frame lerps from
				// the current position, so the motion also eases in.
				tmr += UnityEngine.Time.deltaTime * 2;
				holder.golem.Pickup.Pos = Vector2.Lerp(holder.golem.Pickup.Pos, target.Pos, tmr);
				yield return null;
			}

			holder.golem.Pickup.active = false;
			holder.golem.DropItem();
			GameController.instance.UpdateGameState(GameState.buildingupgrade, (new GolemTarget[]
			{
				target
			}));
		}
	}
}
