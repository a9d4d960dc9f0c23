/*
 * Runs a unit through a state machine held in the CurrentState setter, which re-shows the model,
 * hides the icon, plays the state's animation and reports idle, run or return to GameController.
 * Run picks the walking state, StartWork maps the building level's UnitAnim name to a state, and
 * StopWork starts Wait, which sends the unit home after about a second.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Ведьмак
/// </summary>
[System.Serializable]
public class Witcher : Unit
{

	[System.Serializable]
	public enum State
	{
		Wait, Idle, Run, Talk, Happy, Attack, Pickup, Inside, GoBack
	}

	State _currentState;

	public override void Init () {
		base.Init ();
		// Setting Wait runs the whole setter: ShowIcon(false) creates the icon on this first call,
		// the unit is placed on its WitcherPlace anchor and it is registered with UnitIn.
		CurrentState = State.Wait;
		speed = 250;
	}
	
	#region UNIT INHERITED
	public virtual State CurrentState {
		get {
			return _currentState;
		}
		set {
			active = true;
			Model.active = true;
			Shadow.active = true;
			ShowIcon(false);
			State oldState = _currentState;
			switch (value) {
			case State.Wait:
				animator.Play("Idle");
				CurrentPosition = ownbuilding.ConnectedPoint;
				if(CurrentPosition != null) {
					Pos = (ownbuilding as WitcherPlace).ob3D.position;
					Model.localEulerAngles = new Vector3(Model.localEulerAngles.x,(ownbuilding as WitcherPlace).Angle3D,Model.localEulerAngles.z);
				}
				break;
			case State.Idle:
				animator.Play("Idle");
				break;
			case State.Talk:
				animator.Play("Idle");
				break;
			case State.Attack:
				animator.Play("Attack");
				break;
			case State.Pickup:
				animator.Play("Idle");
				break;
			case State.Happy:
				animator.Play("Idle");
				break;
			case State.Run:
				animator.Play("Walk");
				break;
			case State.Inside:
				Model.active = false;			
				Shadow.active = false;
				ShowIcon(true);
				break;
			case State.GoBack:
				animator.Play("Walk");
				break;
			}
			_currentState = value;
			
			if(_currentState == State.Idle) 
				GameController.instance.UpdateGameState(GameState.unitidle,this);
			else if(_currentState == State.Run) 
				GameController.instance.UpdateGameState(GameState.unitrun,this,TargetBuilding);				
				
			// Home registration follows the transition: UnitIn on entering Wait, and UnitOut only
			// when the previous state was Wait, so the building sees each arrival and each
			// departure once.
			if(_currentState == State.Wait) {
				ownbuilding.UnitIn(this);
				GameController.instance.UpdateGameState(GameState.unitback,this);
			} else
				if(oldState == State.Wait)
					ownbuilding.UnitOut(this);
		}
	}
	
	
	
	public override bool Run (BuildingComponent b,bool work) {
		if( base.Run(b,work) ) {
			if(work)	VoiceOver();
			
			// A target of the same type as home with work false is a return trip and uses GoBack;
			// any other target, or work true, uses Run.
			if(TargetBuilding.GetType() == ownbuilding.GetType() )
				if(work)
					CurrentState = State.Run;
				else
					CurrentState = State.GoBack;
			else
				CurrentState = State.Run;			
		}
		return false;
	}
	
	
	public override void UpdatePosition() {
		if ((CurrentState == State.Run || CurrentState == State.GoBack))	
			base.UpdatePosition();			
	}
	
	
	public override void StartWork (BuildingComponent b) {		
		if(TargetBuilding.GetType() == ownbuilding.GetType() && TargetBuilding.WaitingFor!=this) {
			CurrentState = State.Wait;
			return;
		}			
										
		if(b.building.LevelParams[b.Level].Time > 0) {
			string anim = b.building.LevelParams[b.Level].UnitAnim;
			int n = 0;
			State matchedState = State.Attack;
			// Matches UnitAnim against the enum names by position, which works because State is
			// numbered from 0 in declaration order; for example "Attack" is found at index 5 and
			// gives State.Attack, and an unknown name keeps the Attack fallback.
			foreach(string name in System.Enum.GetNames(typeof(State))) {
				if(name == anim) {
					matchedState = (State)n;
					break;
				} 
				n++;
			}
			CurrentState = matchedState;		
			StartCoroutine(AnimFX(b));
		}
		
		base.StartWork(b);
	}
	/** 
	Fires animation for the building b.
	**/
	public virtual IEnumerator AnimFX (BuildingComponent b) 
	{
		yield return new WaitForSeconds(0.5f);
		bgMusic.inst.play("aerin_spell");	
	}
	
	
	public override void StopWork (BuildingComponent b) {					
		base.StopWork(b);	
		StartCoroutine(Wait());		
	}
	
	
	/// <summary>
	/// Skipped entirely while UnitsController.AnimHappy is set. Otherwise the unit idles for at
	/// least one second of accumulated frame time, and goes home only if nothing changed its state
	/// in the meantime.
	/// </summary>
	public virtual IEnumerator Wait() {
		
		if(UnitsController.instance.AnimHappy)
			yield break;
			
		CurrentState = State.Idle;
		float tmr = 0;
		while(tmr < 1.0f) {
			tmr+=Time.deltaTime;
			yield return null;
		}
		if(CurrentState == State.Idle)	Run(ownbuilding,false);
	}
	
	public virtual void VoiceOver() {
		// Random.value lies in [0,1], so n is 1 or 2, and it is 3 only when Random.value returns
		// exactly 1.
		int n = (int)(Random.value * 2.0f) + 1;		
		bgMusic.inst.play("mortessa_voice" + n);
	}
	
	public virtual void unitClick () {
		if(CurrentState == State.Wait)
			bgMusic.inst.play("mortessa_voice3");
	}
	

	GameObject icon;
	public virtual GameObject Icon { 
		get {
			if(!icon)  {
				icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
				icon.name = "aerin_icon";
				Sprite sprite = UnityEngine.Resources.Load("Art/GUI/Icons/units/" + icon.name,typeof(Sprite)) as Sprite;
				(icon.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer).sprite = sprite;
				icon.transform.SetParent(transform.parent);
				icon.layer = LayerMask.NameToLayer("UI");
			}
			return icon;
		}
	}

	public virtual void ShowIcon(bool show) {		
		// Each time the icon is shown, it is placed 26 units below the target building's info
		// position.
		if(show)	Icon.transform.position = TargetBuilding.InfoPos  - new Vector2(0,26);
		Icon.SetActive(show);	
	}

	public override void OnDestroy() {
		base.OnDestroy();
		Destroy(icon);
	}

	#endregion
}
