/*
 * Drives a griffin unit with the same Wait, Idle, Run and GoBack flow as other units, plus an
 * Attack state. StartWork maps the level's UnitAnim name onto a State, defaulting to Attack, and
 * starts a delayed attack effect; StopWork spawns a destroy effect, hides the attack effect and
 * starts the Wait coroutine that sends the griffin home after about a second idle.
 */
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Griffin : Unit{


[System.Serializable]
public enum State{
	Wait,
	Idle,
	Run,
	Attack,
	GoBack,
}

private State _currentState;

public override void Init(){
	base.Init();
	CurrentState = State.Wait;
	speed = 250;
}

public virtual State CurrentState{
	get{return this._currentState;}
	set{
	// The unit is active in every state but Wait.
	this.active = true;
	State currentState = this._currentState;
	// Stored before the switch, so the checks below see the new state and the local keeps the old
	// one for UnitOut.
	this._currentState = value;
	switch(value){
		case State.Wait:
			this.active = false;
			CurrentPosition = this.ownbuilding.ConnectedPoint;
			// Wait snaps the griffin onto the home waypoint's position when one exists.
			if(CurrentPosition != null) this.Pos = CurrentPosition.Pos;
		break;
		

		case State.Idle:
			animator.Play("Idle");
		break;


		case State.Attack:
			animator.Play("Attack");
		break;
		

		case State.Run:
			animator.Play("Run");
		break;


		case State.GoBack:
			animator.Play("Run");
		break;
	}
	if(_currentState == State.Idle) GameController.instance.UpdateGameState(GameState.unitidle, this);
	else if(_currentState == State.Run) GameController.instance.UpdateGameState(GameState.unitrun, this, this.TargetBuilding);
	if(_currentState == State.Wait){
		this.ownbuilding.UnitIn(this);
		GameController.instance.UpdateGameState(GameState.unitback, this);
	}
	else if(currentState == State.Wait) this.ownbuilding.UnitOut(this);
	}
}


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
}

public override void StartWork(BuildingComponent b){

	if( UnityRuntimeServices.GetTypeOf(this.TargetBuilding) == UnityRuntimeServices.GetTypeOf(this.ownbuilding) && this.TargetBuilding.WaitingFor != this){
		CurrentState = State.Wait;
	}else{
		if(b.building.LevelParams[b.Level].Time >0){
			string parName = b.building.LevelParams[b.Level].UnitAnim;
			int cc = 0;
			State st = State.Attack;
			// Same name-to-index lookup as the enum order; an unknown name keeps Attack.
			foreach(var str in System.Enum.GetNames(typeof(State))){
				if(str == parName){
					st = (State)cc;
					break;
				}
				cc++;
			}
			CurrentState = st;
			StartCoroutine(AnimFX(b));
		}
		base.StartWork(b);
	}
}
public virtual IEnumerator AnimFX(BuildingComponent b){
	// After half a second plays the particles, shows the attack effect child and plays the sound;
	// StopWork hides that child again.
	yield return new WaitForSeconds(0.5f);
	GetComponentInChildren<ParticleSystem>().Play();
	this.transform.FindChild("gryphon_attack_effect").gameObject.SetActive(true);
	bgMusic.inst.play("beastaway");
}

public override void StopWork(BuildingComponent b){
	var eff02 = ((GameObject)Instantiate(Res.instance.SFX_DestroyMonster)).transform;
	eff02.position = b.PosBuilding;
	var effPos = eff02.position;
	effPos.z = b.PosZ;
	eff02.position = effPos;
	Destroy(eff02.gameObject, 2);
	base.StopWork(b);
	// Starts the one-second idle that ends in GoBack unless the state changes first.
	StartCoroutine(Wait());
	this.transform.FindChild("gryphon_attack_effect").gameObject.SetActive(false);
}

public virtual IEnumerator Wait(){
	if (UnitsController.instance.AnimHappy){yield break;}
	CurrentState = State.Idle;
	float tmr = 0;
	while(tmr<1) {
		tmr += Time.deltaTime;
		yield return null;
	}
	if (CurrentState == State.Idle) this.Run(ownbuilding, false);
}

public virtual void VoiceOver(){
	bgMusic.inst.play("gryphon_voice1");
}
}
