/*
 * Places the Mortessa character at a map spot and forwards position, facing and animation state to
 * the gameplay unit. That unit is created lazily the first time gpunit is read.
 */
using UnityEngine;

[System.Serializable]
public class MortessaPlace : UnitComponent{
	IconsController icons;
	Unit _gpunit;

	public override void Start(){
		base.Start();
		speed = 250;
		// These are the animator state names this placement can request through CurrentState.
		UnitStates = new string[]{"Idle","Run","Talk","Happy","Spell","Pickup"};
		GameplayUnit = gpunit;
	}

	public virtual void SetPosition(){
		// Only the x and y of the 3D anchor are copied, so the gameplay unit's 2D position follows
		// the model.
		gpunit.Pos = new Vector2(ob3D.position.x, ob3D.position.y);
	}

	public override Vector2 Pos{
		set{
			base.Pos = value;
			SetPosition();
		}
	}

	public override float Angle3D{
		set{
			base.Angle3D = value;
			Vector3 angles = gpunit.Model.localEulerAngles;
			angles.y = value;
			gpunit.Model.localEulerAngles = angles;
		}
	}

	public virtual Unit gpunit{
		get{
			// The unit is requested from UnitsController only while none is cached, so every later
			// read returns the same unit.
			if(!_gpunit)_gpunit = UnitsController.instance.SetUnits(UnitType.mortessa,this,1)[0];
			return _gpunit;
		}
	}

	public override string CurrentState{
		set{ 
			if(unitState == value)return;
			Animator anim = unitAnimator();
			// With no waiting Mortessa animator the stored state stays unchanged, so a later set
			// of the same value is retried instead of skipped.
			if(anim == null)return;
			unitState = value;
			anim.Play(unitState);
		}
	}

	public virtual Animator unitAnimator(){
		foreach(Unit u in UnitsController.instance.Units(this)){
			Mortessa m = u as Mortessa;
			if(m && m.CurrentState==Mortessa.State.Wait)return (Animator)m.GetComponentInChildren(typeof(Animator));
		}
		return null;
	}

	public override void OnWayPointConnect(){
		gpunit.CurrentPosition = ConnectedPoint;
		SetPosition();
	}

	public override string GetInfoDesc(){
		// An empty description is returned whenever LevelMax is positive.
		return LevelMax>0?string.Empty:base.GetInfoDesc();
	}

	public override bool BuildingClick(GameObject ob){
		return false;
	}
}
