/*
 * Manages the main building's workers and its door animation. updateLevel sizes the worker pool to
 * Level+1, plus one when a bonus worker exists, and rebuilds the icon strip from the units owned
 * here. When units leave, the door timer is shared between UnitOut, OpenDoor and WaitForClosing. A
 * unit leaving while the door is mid-swing stays invisible until the timer returns to exactly 0,
 * then appears and reopens the door. Start calls updateLevel once directly so the workers exist
 * before any level change.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

[System.Serializable]
public class Main : BuildingComponent{
	IconsController icons;
	public int workers = 0;
	float doorTimer;
	Animator door,anim;
	public Worker bonusWorker = null;

	public override void Awake(){
		base.Awake();
		// The door and body animators are looked up once by child path. Both children must exist
		// or later Play calls fail.
		door = (Animator)transform.FindChild("door/door_anim").GetComponent(typeof(Animator));
		anim = (Animator)transform.FindChild("anim").GetComponent(typeof(Animator));
	}

	public override void Start(){
		base.Start();
		UpdateLevel = updateLevel;
		updateLevel();
	}

	public override void OnWayPointConnect(){
		// Only workers in the Wait state are snapped to the newly connected waypoint; workers in
		// other states keep their positions.
		foreach(Unit u in UnitsController.instance.Units(this))if(u is Worker && ((Worker)u).CurrentState==Worker.State.Wait){
			u.CurrentPosition = ConnectedPoint;
			u.Pos = u.CurrentPosition.Pos;
		}
	}

	public virtual void updateLevel(){
		// Level 2 with a bonus worker gives 2+1+1 = 4 workers.
		UnitsController.instance.SetUnits(UnitType.worker,this,Level+1+(bonusWorker?1:0));
		icons = (IconsController)GetComponent(typeof(IconsController));
		// The IconsController is added on demand, so a prefab without one still works.
		if(!icons)icons = (IconsController)gameObject.AddComponent(typeof(IconsController));
		Unit[] us = new Unit[0];
		foreach(Unit u in UnitsController.instance.Units(this))us=us.Concat(new Unit[]{u}).ToArray();
		icons.Setup(us,new Vector2(15,100));
		// The workers count is what the %workers info placeholder shows.
		workers = UnitsController.instance.GetUnits(this,UnitType.worker).Length;
		anim.Play("u"+Level);
	}

	public override void UnitIn(Unit u){
		if(icons)icons.In(u);
		if(!GameController.instance.gameEnd){
			bgMusic.inst.play("door_close");
			door.Play("door_anim");
		}
	}

	public override void UnitOut(Unit u){
		// Only one door swing runs at a time. A second unit leaving during a swing is hidden at
		// scale 0 and queued by WaitForClosing.
		if(IsDoorClosed){
			u.transform.localScale = Vector3.one;
			if(icons)icons.Out(u);
			StartCoroutine(OpenDoor());
		}else{
			u.transform.localScale = Vector3.one*0f;
			StartCoroutine(WaitForClosing(u));
		}
	}

	public virtual IEnumerator OpenDoor(){
		bgMusic.inst.play("door_open");
		bgMusic.inst.playforce("running");
		door.Play("door_anim");
		// The countdown ends slightly below 0, so it is reset to exactly 0 because IsDoorClosed
		// tests equality with 0.
		doorTimer = 0.2f;
		while(doorTimer>0){
			doorTimer-=Time.deltaTime;
			yield return null;
		}
		doorTimer = 0;
	}

	public virtual IEnumerator WaitForClosing(Unit u){
		while(doorTimer!=0)yield return null;
		// The unit is shown again only after the earlier swing ended, then it triggers its own
		// swing.
		u.transform.localScale = Vector3.one;
		if(icons)icons.Out(u);
		StartCoroutine(OpenDoor());
	}

	public virtual bool IsDoorClosed{
		get{ return doorTimer==0;}
	}

	public override string GetInfoDesc(){
		return LevelMax>0 && Level==LevelMax?building.Name+"_level2":base.GetInfoDesc();
	}

	public override string GetInfoDescValue(string val){
		return val=="%workers"?workers.ToString():base.GetInfoDescValue(val);
	}

	public virtual void AddBonusWorker(){ 
		// At most one bonus worker exists, and a second call does nothing.
		if(bonusWorker)return;
		bonusWorker = (Worker)UnitsController.instance.AddUnit(UnitType.worker,this);
		Unit[] us = new Unit[0];
		foreach(Unit u in UnitsController.instance.Units(this))us=us.Concat(new Unit[]{u}).ToArray();
		icons.Setup(us,new Vector2(0,100));
		// The new worker is set to Wait so OnWayPointConnect treats it like the resting workers.
		bonusWorker.CurrentState = Worker.State.Wait;
		workers = UnitsController.instance.GetUnits(this,UnitType.worker).Length;
	}

	public virtual void DelBonusWorker(){
		Unit[] us = new Unit[0];
		// The unit is removed first so the rebuilt icon list no longer contains it.
		UnitsController.instance.DelUnit(bonusWorker);
		foreach(Unit u in UnitsController.instance.Units(this))us=us.Concat(new Unit[]{u}).ToArray();
		icons.Setup(us,new Vector2(0,100));
		bonusWorker = null;
		workers = UnitsController.instance.GetUnits(this,UnitType.worker).Length;
	}

	public virtual Vector2 HappyPos(Unit unit){
		// A slot is picked by the unit's order in this building's unit list. The first unit gets
		// offset (0,-20) from Pos and the second (30,-20). A unit not owned here gets the zero
		// vector.
		int i = 0;
		Vector2[] ps = new Vector2[]{new Vector2(0,-20),new Vector2(30,-20),new Vector2(-30,-20),new Vector2(60,-20),new Vector2(-30,-20)};
		foreach(Unit u in UnitsController.instance.Units(this)){
			if(u==unit)return Pos+ps[i];
			i++;
		}
		return new Vector2();
	}
}
