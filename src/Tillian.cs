/*
 * Runs a Tillian unit through a state machine whose setter plays the matching animation, toggles
 * the model, shadow and icon, and reports idle, run and return events to GameController. Run
 * chooses Run or GoBack depending on whether the target has the same type as the home building.
 * StartWork picks an animation state from the building level's UnitAnim and spawns a short effect.
 * StopWork starts a one-second idle pause, after which the unit heads home. Entering Wait calls
 * UnitIn on the home building, and leaving Wait calls UnitOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tillian : Unit {
	public enum State {Wait, Idle, Run, Talk, Pickup, Appliance, Happy, Inside, GoBack}
	private State _currentState;
	private GameObject icon = null;

	public override void Init () {
		base.Init ();
		CurrentState = State.Wait;
		speed = 250;
	}

	public virtual State CurrentState {
		get { return _currentState; }
		// Visibility is reset and the icon hidden first, so each case changes only what differs;
		// Inside then hides model and shadow and shows the icon.
		set {
			active = true;
			Model.active = true;
			Shadow.active = true;
			ShowIcon(false);
			
			// The old state is kept so that UnitOut is called only on the step out of Wait.
			State oldSt = _currentState;
			switch (value) {
			case State.Wait:
				animator.Play ("Idle");
				// Wait snaps the unit to its home's 3D position and sets the model's Y angle to
				// the place's Angle3D, treating ownbuilding as a TillianPlace.
				CurrentPosition = ownbuilding.ConnectedPoint;
				if (CurrentPosition != null) {
					Pos = (ownbuilding as TillianPlace).ob3D.position;
					float maxAng = (ownbuilding as TillianPlace).Angle3D;
					Vector3 euler;
					euler = Model.localEulerAngles;
					Model.localEulerAngles =
					euler = new Vector3(euler.x,maxAng,euler.z);
				}
				break;
			case State.Idle:
				animator.Play ("Idle");
				break;
			case State.Talk:
				animator.Play ("Idle");
				break;
			case State.Pickup:
				animator.Play ("Magic");
				bgMusic.inst.play ("tillian_spell");
				break;
			case State.Happy:
				animator.Play ("Happy");
				break;
			case State.Appliance:
				animator.Play ("Appliance");
				break;
			case State.Run:
				animator.Play ("Walk");
				break;
			case State.Inside:
				Model.active = false;
				Shadow.active = false;
				ShowIcon(true);
				break;
			case State.GoBack:
				animator.Play ("Walk");
				break;
			}
			// The new state is stored before GameController is notified, so listeners reading
			// CurrentState see it.
			_currentState = value;
			if (_currentState==State.Idle) GameController.instance.UpdateGameState (GameState.unitidle,this);
			else if (_currentState==State.Run) GameController.instance.UpdateGameState (GameState.unitrun,this,TargetBuilding);
			if (_currentState == State.Wait) {
				ownbuilding.UnitIn (this);
				GameController.instance.UpdateGameState (GameState.unitback,this);
			} else if (oldSt==State.Wait) ownbuilding.UnitOut (this);
		}
	}
	
	public override bool Run (BuildingComponent b, bool work) {
		if (base.Run (b, work)) {
			if (work) VoiceOver ();
			// A target of the home building's type means a trip home: with work it uses Run,
			// without work it uses GoBack.
			if (TargetBuilding.GetType()==ownbuilding.GetType()) {
				if (work) CurrentState = State.Run;
				else CurrentState = State.GoBack;
			} else CurrentState = State.Run;
		}
		// Returns false whatever the base call returned.
		return false;
	}
	
	public override void UpdatePosition () {
		// Movement advances only in Run or GoBack; in every other state the unit stays put.
		if (CurrentState != State.Run && CurrentState != State.GoBack) return;
		base.UpdatePosition ();
	}
	
	public override void StartWork (BuildingComponent b) {
		// Arriving at a building of the home type that is not waiting for this unit sends it into
		// Wait and skips the work.
		if (TargetBuilding.GetType()==ownbuilding.GetType() && TargetBuilding.WaitingFor!=this) {
			CurrentState = State.Wait;
			return;
		}
		if(b.building.LevelParams[b.Level].Time>0){
			string anim = b.building.LevelParams[b.Level].UnitAnim;
			int c = 0;
			State state = State.Pickup;
			// UnitAnim is matched against the State names by position; for "Happy", c reaches 6
			// and State.Happy is chosen. If nothing matches, Pickup is kept.
			foreach(string s in System.Enum.GetNames (typeof(State))) {
				if (s == anim) {
					state = (State)c;
					break;
				}
				c++;
			}
			CurrentState = state;
			StartCoroutine(AnimFX(b));
		}
		base.StartWork (b);
	}
	
	public virtual IEnumerator AnimFX(BuildingComponent b){
		// The effect appears half a second after the animation starts, at the building's position
		// with its PosZ depth, and is destroyed two seconds later.
		yield return new WaitForSeconds(0.5f);
		Transform sfx = (Instantiate (Res.instance.SFX_ActionTillian) as GameObject).transform;
		sfx.position = b.PosBuilding;
		Vector3 pos = sfx.position;
		pos.z = b.PosZ;
		sfx.position = pos;
		Destroy (sfx.gameObject, 2);
	}
	
	public override void StopWork (BuildingComponent b) {
		base.StopWork (b);
		StartCoroutine (Wait ());
	}
	
	public virtual IEnumerator Wait () {
		// While AnimHappy is set, the pause is skipped and the current state is left unchanged.
		if (UnitsController.instance.AnimHappy) yield break;
		CurrentState = State.Idle;
		float tmr = 0;
		while (tmr<1) {
			tmr += Time.deltaTime;
			yield return null;
		}
		// The unit returns home only if nothing changed its state during the second.
		if (CurrentState == State.Idle) Run (ownbuilding,false);
	}
	
	// Called by TillianHouse when its level changes; Tillian keeps no timer of his own to
	// reset, so there is nothing to update.
	public virtual void updateTimer () {
	}
	
	public virtual void VoiceOver () {
		// The random value is scaled to pick a numbered voice clip; for example, 0.5 gives 2.5,
		// which truncates to clip 2.
		int n = (int)(Random.value*3+1);
		bgMusic.inst.play ("tillian_voice"+n);
	}
   
    public virtual void unitClick () {
	    if (CurrentState==State.Wait) bgMusic.inst.play ("el5_tillian_hi");
	}
	
	public virtual GameObject Icon {
		get { 
			// The icon is built once and cached: its sprite is loaded by the icon's name, it is
			// parented beside the unit, and it is placed on the UI layer.
			if(!icon){
				icon = Instantiate (Res.instance.prefabUnitIcon) as GameObject;
				icon.name = "tillian_icon";
				var icn = Resources.Load("Art/GUI/Icons/units/"+icon.name, typeof(Sprite)) as Sprite;
				(icon.GetComponent (typeof(SpriteRenderer)) as SpriteRenderer).sprite = icn;
				icon.transform.SetParent(transform.parent);
				icon.layer = LayerMask.NameToLayer ("UI");
			}
			return icon;
		}
	}
	
	public virtual void ShowIcon(bool show){ 
		
		if(show) 
			Icon.transform.position = TargetBuilding.InfoPos - new Vector2(0,26);
		Icon.SetActive(show);
		
	}
	
	public override void OnDestroy(){
		
		base.OnDestroy();
		// The icon sits under the unit's parent rather than the unit, so it has to be destroyed
		// explicitly here.
		Destroy(icon);
		
	}
}
