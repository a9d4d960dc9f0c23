/*
 * Keeps a Tillian gameplay unit tied to a building. gpunit creates the unit on first access.
 * Setting Pos or Angle3D, or connecting to a waypoint, moves or turns that unit to match.
 * Animation states go to a Tillian waiting at the building, and a click on the building is passed
 * to each Tillian.
 */
using System;
using UnityEngine;

[Serializable]
public class TillianPlace : UnitComponent
{
	[NonSerialized]
	private IconsController icons;

	[NonSerialized]
	private Unit _gpunit;

	public TillianPlace()
	{
	}

	public override void Start()
	{
		// gpunit is read at the end of Start, so the Tillian unit exists once Start has run.
		base.Start();
		speed = (float) 250;
		UnitStates = new string[5]
		{
			"Idle",
			"Run",
			"Talk",
			"Happy",
			"Pickup"
		};
		((UnitComponent) this).GameplayUnit = (object) gpunit;
	}

	public virtual void SetPosition()
	{
		// Copies x and y of ob3D's position, ignoring the value given to Pos.
		gpunit.Pos = new Vector2(((BuildingComponent) this).ob3D.position.x, ((BuildingComponent) this).ob3D.position.y);
	}

	public override Vector2 Pos
	{
		set {
			base.Pos = value;
			SetPosition();
		}
	}

	public override float Angle3D
	{
		set {
			base.Angle3D = value;
			// Only the model's y rotation takes the new angle; x and z are kept.
			Vector3 euler = gpunit.Model.localEulerAngles;
			euler.y = value;
			gpunit.Model.localEulerAngles = euler;
		}
	}

	public virtual Unit gpunit
	{ get {
			// A missing or destroyed unit is replaced by the first of one newly set Tillian for
			// this building.
			if (!(bool) (UnityEngine.Object) _gpunit) _gpunit = UnitsController.instance.SetUnits(UnitType.tillian, (BuildingComponent) this, 1)[0];
			return _gpunit;
		}
	}

	public override string CurrentState
	{
		set {
            if (unitState == value) return;
			Animator animator = unitAnimator();
			// Without a waiting Tillian the request is dropped and unitState kept, so the same
			// state can be retried.
			if (animator == null) return;
            unitState = value;
			animator.Play(unitState);
		}
	}

	public virtual Animator unitAnimator()
	{
		Unit[] units = UnitsController.instance.Units((BuildingComponent) this);
		for (int i = 0; i < units.Length; i++)
		{
			Tillian tillian = units[i] as Tillian;
			// The first Tillian in the Wait state supplies the animator.
			if ((bool) (UnityEngine.Object) tillian && tillian.CurrentState == Tillian.State.Wait)
			{
				return (Animator) ((Component) tillian).GetComponentInChildren(typeof(Animator));
			}
		}
		return null;
	}

	public override void OnWayPointConnect()
	{
		// The unit takes the building's connected point before its position is re-synced.
		gpunit.CurrentPosition = ((BuildingComponent) this).ConnectedPoint;
		SetPosition();
	}

	public override string GetInfoDesc()
	{
		// Returns an empty description whenever LevelMax is above zero.
		return ((BuildingComponent) this).LevelMax <= 0 ? base.GetInfoDesc() : string.Empty;
	}

	public override bool BuildingClick(GameObject ob)
	{
		Unit[] units = UnitsController.instance.Units((BuildingComponent) this);
		for (int i = 0; i < units.Length; i++)
		{
			Tillian tillian = units[i] as Tillian;
			if ((bool) (UnityEngine.Object) tillian) tillian.unitClick();
		}
		base.BuildingClick(ob);
		// Always returns false after each Tillian and the base class handle the click.
		return false;
	}
}
