/*
 * Ties a Sonya gameplay unit to a building. The gpunit property creates the unit on first use.
 * Pos, Angle3D and OnWayPointConnect copy the building's position, rotation and connected point
 * onto that unit. CurrentState plays on the animator of a Sonya waiting at the building, and
 * clicks are forwarded to every Sonya unit.
 */
using System;
using UnityEngine;

[Serializable]
public class SonyaPlace : UnitComponent
{
	[NonSerialized]
	private IconsController icons;

	[NonSerialized]
	private Unit _gpunit;

	public SonyaPlace()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = (float) 250;
		UnitStates = new string[6]
		{
			"Idle",
			"Run",
			"Talk",
			"Happy",
			"Spell",
			"Pickup"
		};
		((UnitComponent) this).GameplayUnit = (object) gpunit;
	}

	public virtual void SetPosition()
	{
		// Uses ob3D's position, not the value passed to Pos, so the unit follows the 3D object's x
		// and y.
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
			// The Unity null check also counts a destroyed unit as missing, so a new one is
			// requested; only the first returned unit is kept.
			if (!(bool) (UnityEngine.Object) _gpunit) _gpunit = UnitsController.instance.SetUnits(UnitType.sonya, (BuildingComponent) this, 1)[0];
			return _gpunit;
		}
	}

	public override string CurrentState
	{
		set {
            if (unitState == value) return;
			Animator animator = unitAnimator();
			// unitState stays unchanged when no waiting Sonya exists, so a later set of the same
			// state is still applied.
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
			Sonya sonya = units[i] as Sonya;
			// Only a Sonya in the Wait state is animated; the first match wins.
			if ((bool) (UnityEngine.Object) sonya && sonya.CurrentState == Sonya.State.Wait)
			{
				return (Animator) ((Component) sonya).GetComponentInChildren(typeof(Animator));
			}
		}
		return null;
	}

	public override void OnWayPointConnect()
	{
		gpunit.CurrentPosition = ((BuildingComponent) this).ConnectedPoint;
		SetPosition();
	}

	public override string GetInfoDesc()
	{
		return ((BuildingComponent) this).LevelMax <= 0 ? base.GetInfoDesc() : string.Empty;
	}

	public override bool BuildingClick(GameObject ob)
	{
		Unit[] units = UnitsController.instance.Units((BuildingComponent) this);
		for (int i = 0; i < units.Length; i++)
		{
			Sonya sonya = units[i] as Sonya;
			if ((bool) (UnityEngine.Object) sonya) sonya.unitClick();
		}
		// Returns false after each Sonya and the base class have handled the click.
		base.BuildingClick(ob);
		return false;
	}
	
}
