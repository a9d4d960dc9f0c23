/*
 * Stands in for a single Fawn gameplay unit, mirroring its own position and yaw onto that unit.
 * The unit is made on first read of gpunit and handed to GameplayUnit in Start. The state setter
 * plays animations on a waiting Fawn, and a click reaches each Fawn among the bound units before
 * the base handler runs.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FawnPlace : UnitComponent {

	IconsController icons;
	Unit _gpunit;

	public override void Start () {
		base.Start();
		speed=250;
		// The state list has no "Spell" entry.
		UnitStates = new string[]{"Idle","Run","Talk","Happy","Pickup"};
		GameplayUnit = gpunit;
	}
	
	public virtual void SetPosition () {
		// ob3D's z coordinate is not carried over.
		gpunit.Pos = new Vector2(ob3D.position.x,ob3D.position.y);
	}
	
	public override Vector2 Pos {
		set { base.Pos=value; SetPosition(); }
	}
	
	public override float Angle3D {
		set {
			base.Angle3D=value;
			float _angle= value;
			// Only the y Euler angle of the model changes.
			Vector3 vector = gpunit.Model.localEulerAngles;
			vector.y = _angle;
			gpunit.Model.localEulerAngles = vector;
		}
	}
	
	public virtual Unit gpunit {
		get {
			// Requests one fawn unit for this component and caches the first element.
			if ( !_gpunit ) _gpunit = UnitsController.instance.SetUnits(UnitType.fawn,this,1)[0];
			return _gpunit;	
		}
	}
	
	public override string CurrentState {
		set {
			if ( unitState == value ) return;
			Animator anim = unitAnimator();
			// unitState is stored only once an animator is found, so a failed change can be
			// retried with the same value.
			if ( !anim ) return;
			unitState = value;
			anim.Play(unitState);
		}
	}
	
	/// <summary>
	/// Returns the animator of the first waiting Fawn, or null when none waits; CurrentState then
	/// keeps the old state.
	/// </summary>
	public virtual Animator unitAnimator () {
		int i = 0;
		Unit[] u = UnitsController.instance.Units(this);
		for (int l=u.Length ; i<l ; ++i) {
			Fawn a = u[i] as Fawn;
			if ( a && a.CurrentState==Fawn.State.Wait ) return (Animator)a.GetComponentInChildren(typeof(Animator));
		}
		return null;
	}
	
	public override void OnWayPointConnect () {
		// Moves the unit to the connected waypoint, then re-syncs its position.
		gpunit.CurrentPosition = ConnectedPoint;
		SetPosition();
	}
	
	public override string GetInfoDesc () {
		// A maximum level above zero returns an empty description.
		if ( LevelMax>0 ) return string.Empty;
		return base.GetInfoDesc();
	}
	
	public override bool BuildingClick ( GameObject ob ) {
		int i = 0;
		Unit[] u = UnitsController.instance.Units(this);
		for (int l=u.Length ; i<l ; ++i) {
			Fawn a = u[i] as Fawn;
			if ( a ) a.unitClick();
		}
		base.BuildingClick(ob);
		// The result is always false.
		return false;
	}
	
}
