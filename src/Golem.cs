/*
 * Drives a golem unit through a state machine in which assigning CurrentState plays the matching
 * animator clip, reports Idle, Run and Wait to GameController, and moves the unit into or out of
 * its own building on entering or leaving Wait. Run chooses Run or GoBack, StartWork maps the
 * building level's UnitAnim name onto a State, and StopWork either stores a bridge, picks up an
 * item or starts the Wait coroutine that sends the golem home after about a second idle. While a
 * GolemPickup is carried, the walk clip changes, the item follows the model, and only targets
 * gathered in CanDropAt show drop icons. Abilities holds the golem's skill set, which
 * IsGolemReadyForWork checks against each building.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Golem : Unit{

[System.Serializable]
public enum State{
	Wait,
	Idle,
	Happy,
	Run,
	Kill,
	Pickup,
	BigBlocker,
	Bridge,
	Monster,
	GoBack,
}

private State _currentState;
private Ability _currentAbility;

private GolemBridge bridge;

private GolemPickup pickup;
private string _Idle = "Idle";
private string _Walk = "Walk";

public BuildingComponent GoToPickup;
/// <summary>
/// Filled by PickupItem with level-0 targets the item may be taken to, and emptied by
/// UpdateTargetIcons(false).
/// </summary>
private GolemTarget[] CanDropAt;

/// <summary>
/// Setting Wait here reads animator and ownbuilding, so both must already be set up by base.Init.
/// </summary>
public override void Init(){
	base.Init();
	CurrentState = State.Wait;
	speed = 250;
	SetAbilities(new Ability[]{Ability.Kill});
	CurrentAbility = Abilities[0];
}

public virtual string Idle{get{return this._Idle;} set{this._Idle = value;}}

public virtual string Walk{get{return this._Walk;} set{this._Walk = value;}}

public virtual State CurrentState{
	get{return this._currentState;}
	set{
	// Previous state, needed at the end so UnitOut runs only when the golem leaves Wait.
	State currentState = this._currentState;
	// Resets the speed that the carrying Idle branch below sets to 0.
	this.animator.speed = 1;
	
	switch(value){
		case State.Wait:
			animator.Play(Idle);
			// Wait snaps to the home waypoint and, if there is one, takes position and yaw from
			// the home building cast as GolemPlace.
			CurrentPosition = this.ownbuilding.ConnectedPoint;
			if(CurrentPosition != null){
				this.Pos = (ownbuilding as GolemPlace).ob3D.position;
				var angle = (ownbuilding as GolemPlace).Angle3D;
				var a = this.Model.localEulerAngles;
				a.y = angle;
				this.Model.localEulerAngles = a;
			}
		break;
		
		case State.Bridge:
			Idle = "Idle";
			animator.Play("bridge_start");
		break;
		
		case State.Pickup:
			// Later plain Idle calls play the carrying idle, because the Idle clip name is
			// switched here.
			Idle = "Idle_take";
			animator.Play("take_get");
		break;
		
		case State.Idle:
			if(CurrentAbility == Ability.Bridge) animator.Play("bridge_end");
			else if(CurrentAbility == Ability.Pickup && pickup) {
				// Normalized time 1 jumps to the last frame of take_get, and speed 0 holds that
				// frame as the carrying pose.
				animator.Play("take_get", -1, 1);
				this.animator.speed = 0;
			}
			else animator.Play(Idle);
		break;

		case State.Happy:
			animator.Play("Idle");
		break;

		case State.Kill:
			animator.Play("Fear");
		break;
		
		case State.BigBlocker:
			animator.Play("strong_kick");
		break;
		
		// Only swaps clip names, so the fist variants show up on the next Idle, Run or GoBack.
		case State.Monster:
			Idle = "Idle_fist";
			Walk = "Walk_fist";
		break;

		case State.Run:
			if(pickup) animator.Play("Walk_take_arm");
			else animator.Play(Walk);
		break;

		case State.GoBack:
			animator.Play(Walk);
		break;
	}
	// Stored after the switch, so code inside the switch still sees the old state.
	this._currentState = value;
	
	if(_currentState == State.Idle) GameController.instance.UpdateGameState(GameState.unitidle, this);
	else if(_currentState == State.Run) GameController.instance.UpdateGameState(GameState.unitrun, this, this.TargetBuilding);
	// Every assignment of Wait, even from Wait, calls UnitIn and reports unitback.
	if(_currentState == State.Wait){
		this.ownbuilding.UnitIn(this);
		GameController.instance.UpdateGameState(GameState.unitback, this);
	}
	else if(currentState == State.Wait) this.ownbuilding.UnitOut(this);
	}
}


/// <summary>
/// Always returns false; only a successful base.Run changes state, and a non-work trip to a
/// building of the home building's type becomes GoBack.
/// </summary>
public override bool Run(BuildingComponent b, bool work){
	if(base.Run(b, work)){
		if(work) VoiceOver();
		if( UnityRuntimeServices.GetTypeOf(this.TargetBuilding) == UnityRuntimeServices.GetTypeOf(this.ownbuilding)){ 
			if(work) CurrentState = State.Run;
			else CurrentState = State.GoBack;
		}else CurrentState = State.Run;
	}
	return false;
}

public override void UpdatePosition(){
	if(CurrentState != State.Run && CurrentState != State.GoBack) return;
	base.UpdatePosition();
	// Keeps the item 30 units ahead along the model's yaw; e.g. yaw 90 gives sin 1 and cos 0, so
	// the offset is (+30, 0).
	if(pickup) pickup.Pos = new Vector2(this.Pos.x+Mathf.Round(Mathf.Sin(this.Model.localEulerAngles.y*Mathf.PI/180)*30), this.Pos.y+Mathf.Round(Mathf.Cos(this.Model.localEulerAngles.y*Mathf.PI/180)*30));
}

public override void StartWork(BuildingComponent b){
	// Arriving at a home-type building that is not waiting for this unit ends the trip in Wait.
	if( UnityRuntimeServices.GetTypeOf(this.TargetBuilding) == UnityRuntimeServices.GetTypeOf(this.ownbuilding) && this.TargetBuilding.WaitingFor != this){
		CurrentState = State.Wait;
	}else{
		// A level with Time 0 leaves state and effects unchanged but still calls base.StartWork.
		if(b.building.LevelParams[b.Level].Time >0){
			string parName = b.building.LevelParams[b.Level].UnitAnim;
			int cc = 0;
			State st = State.Kill;
			// The index in GetNames matches the enum value because the values are sequential from
			// 0; e.g. "BigBlocker" stops at 6, giving State.BigBlocker, while a name with no match
			// leaves Kill.
			foreach(var str in System.Enum.GetNames(typeof(State))){
				if(str == parName){
					st = (State)cc;
					break;
				}
				cc++;
			}
			// When already carrying, a Pickup job just shows the held pose.
			if(st == State.Pickup && pickup) CurrentState = State.Idle;
			else{
				CurrentState = st;
				AnimFX(b);
			}
		}
		base.StartWork(b);
		if(CurrentState == State.BigBlocker) StartCoroutine(Anim(b));
	}
}
private IEnumerator Anim(BuildingComponent b){
	int work_time = b.building.LevelParams[b.Level].Time;
	// Waits the work time, quartered under speedup_x4, minus 0.4 s, so the shake starts just
	// before the kick ends; integer division turns Time 10 into 2, giving 1.6 s.
	yield return new WaitForSeconds((BonusController.instance.IsActiveBonus(BonusType.speedup_x4)?work_time/4:work_time) -0.4f);
	StartCoroutine(ShakeAnim());
}

public virtual void AnimFX(BuildingComponent b){
}

public override void StopWork(BuildingComponent b){
	base.StopWork(b);
	// Captured first, because PickupItem and Wait both switch the state to Idle.
	var work = CurrentState;

	if(CurrentState == State.Bridge)  bridge = b as GolemBridge;
	else if(CurrentState == State.Pickup)  PickupItem(b);
	else StartCoroutine( Wait() );
	if(work == State.Kill){

		// Kill jobs leave a destroy effect at the building, at the building's depth, removed after
		// 2 seconds.
		var eff01 = ((GameObject)Instantiate(Res.instance.SFX_DestroyMonster)).transform;

		eff01.position = b.PosBuilding;
		var effPos = eff01.position;
		effPos.z = b.PosZ;
		eff01.position = effPos;
		Destroy(eff01.gameObject, 2);
	}
}

public virtual IEnumerator Wait(){
	// While the happy animation runs, the golem neither idles nor returns home.
	if (UnitsController.instance.AnimHappy){yield break;}
	CurrentState = State.Idle;
	float tmr = 0;
	while(tmr<1) {
		tmr += Time.deltaTime;
		yield return null;
	}
	// Goes home as GoBack (work false) only if nothing else changed the state during the pause.
	if (CurrentState == State.Idle) this.Run(ownbuilding, false);
}

public virtual void VoiceOver(){
}


public virtual void unitClick() {
	if (CurrentState == State.Wait) {
		bgMusic.inst.play("el5_aerin_hi");
	}
}
public virtual IEnumerator ShakeAnim(){
	bgMusic.inst.play("rock_break");
	var cam=Camera.main.transform;
	var pos=cam.transform.localPosition;
	float tmr=0;
	while (tmr<1) {
		// Integer offsets from -5 to 4 on each axis shrink linearly to zero over about one second,
		// then the saved position is restored.
		cam.transform.localPosition=new Vector3(pos.x+UnityEngine.Random.Range(-5, 5)*(1-tmr), pos.y+UnityEngine.Random.Range(-5, 5)*(1-tmr), pos.z);
		tmr+=Time.deltaTime;
		yield return null;
	}
	cam.transform.localPosition=pos;
}



[System.Serializable]
public enum Ability{
	Kill,
	Pickup,
	BigBlocker,
	Bridge,
	Monster
}

public Ability[] Abilities;

public virtual void SetAbilities(Ability[] a) {
	Abilities = a;
}

/// <summary>
/// Adds only when absent and reports whether it did; DelAbility likewise reports whether anything
/// was removed.
/// </summary>
public virtual bool AddAbility(Ability a) {
	if (System.Array.IndexOf(Abilities, a) == -1) {
		Abilities = Abilities.Concat(new Ability[]{a}).ToArray();
		return true;
	}
	return false;
}
public virtual bool DelAbility(Ability a) {
	if (System.Array.IndexOf(Abilities, a) != -1) {
		var list = new List<Ability>(Abilities);
		list.Remove(a);
		Abilities = list.ToArray();
		return true;
	}
	return false;
}
public virtual Ability CurrentAbility{
	get{return this._currentAbility;}
	set{this._currentAbility = value;}
}

public virtual void DropItem(){
	StartCoroutine(Wait());
	pickup = null;
	GoToPickup = null;
}

public virtual void PickupItem(BuildingComponent b){
	pickup = b as GolemPickup;
	this.CurrentState = State.Idle;
	// First collects every building whose GolemTarget is at level 0.
	var arr = BuildingsController.instance.Buildings;
	GolemTarget a;
	GolemTarget[] canDrop = new GolemTarget[0];
	for(int ui = 0; ui < arr.Length; ui++){
		a = arr[ui].GetComponent(typeof(GolemTarget)) as GolemTarget;
		if(a && a.Level == 0) canDrop = canDrop.Concat(new GolemTarget[]{a}).ToArray();
	}
	WayPoint[] path;
	int cc;
	bool canDrop1;
	BuildingComponent[] targets;
	
	CanDropAt = new GolemTarget[0];
	foreach(var a1 in canDrop){
		a = a1 as GolemTarget;
		// Rejects a candidate if any waypoint on the shortest path from home touches a different
		// level-0 GolemTarget, so an empty target on the way blocks the ones beyond it.
		path = WayPointsController.instance.GetShortestPath(this.ownbuilding.ConnectedPoint, a.ConnectedPoint, true);
		cc = 0;
		canDrop1 = true;
		foreach(var wp in path){
			targets = WayPointsController.instance.Connected(wp);
			if(targets != null && targets.Length > 0 && (targets[0].GetComponent(typeof(GolemTarget)) as GolemTarget) && 
				(targets[0].GetComponent(typeof(GolemTarget)) as GolemTarget) != a && targets[0].Level == 0
			) canDrop1 = false;
			cc++;
		}
		if(canDrop1) CanDropAt = CanDropAt.Concat(new GolemTarget[]{a}).ToArray();
	}
	// Shows the stone icon on each accepted target.
	UpdateTargetIcons(true);
}
/// <summary>
/// On starting to walk with an item, unhooks it from its waypoint and resets the sole target there
/// to level 0, clearing WaitingFor and re-enabling its two colliders.
/// </summary>
public override void UnitStartWalk(){
	base.UnitStartWalk();
	if(!pickup) return;
	WayPoint cp = pickup.ConnectedPoint;
	pickup.ConnectedPoint = null;
	BuildingComponent[] targets = WayPointsController.instance.Connected(cp);
	if(targets != null && targets.Length == 1){
		GolemTarget target = targets[0] as GolemTarget;
		target.Level = 0;
		target.WaitingFor = null;
		target.Colliders[0].active = true;
		target.Colliders[1].active = true;
	}
}

/// <summary>
/// Returns -4 when the home GolemPlace is at level 2, -2 when the required ability is missing, -3
/// when the current ability matches but a GolemTarget gets nothing carried, else 0; Enum.Parse
/// throws if UnitAnim names no Ability.
/// </summary>
public virtual int IsGolemReadyForWork(BuildingComponent b){//Проверка может ли это голем сработать на этой постройке
	// 0 - можно
	// -2 - нет нужного таланта
	if((ownbuilding as GolemPlace).Level == 2) return -4;
	string parName = b.building.LevelParams[b.Level].UnitAnim;
	if(System.Enum.GetName(typeof(Ability), CurrentAbility) != parName){//Eсли это не значит что способность голема не совпаддает с тем что требуется от него на этом уровне здания
		Ability needAb = (Ability)System.Enum.Parse(typeof(Ability), parName);
		
		if(System.Array.IndexOf(Abilities, needAb) == -1) return -2;//если необходимая для применения на этой постройке способность не входит в число способностей голема, возвращаем -2
		
	}else if((b as GolemTarget) && !pickup) return -3;

	return 0;
	
}

public virtual GolemPickup Pickup{
	get{return this.pickup;}
}

public virtual void UpdateTargetIcons(bool show){
	GolemTarget a;
	foreach(var a1 in CanDropAt){
		a = a1 as GolemTarget;
		Transform stone = a.transform.FindChild("Icons/stone");
		// The hide call also empties CanDropAt, so a second hide does nothing.
		if(stone) (stone.GetComponent(typeof(Animator)) as Animator).SetTrigger((show)?"show":"hide");
	}
	if(!show) CanDropAt = new GolemTarget[0];
}
}
