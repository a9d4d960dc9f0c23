/*
 * Controls a worker that walks to a building, works there with a tool animation and a particle
 * effect, and carries the building's output home. All behaviour funnels through the CurrentState
 * setter: entering Wait delivers carried resources, Run and Idle ask UnitStack to hand out free
 * work, and most changes end with UnitsController.CalculateWorkers. StartWork coordinates workers
 * that share a building's work points. StopWork collects the building's Give and heads home or
 * idles, and a worker that cannot start for home is marked stuck until UnStuck retries.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Worker : Unit
{
	
	[System.Serializable]
	public enum State
	{
		Wait, Idle, Run, Talk, WaitCompany, Happy, WorkWood,WorkFood, WorkWater, WorkDig, Inside, StuckWithRes, StuckWithoutRes, GoBack
	}
	
	[System.Serializable]
	public enum FXAnims
	{
		Wood,Stone,Crystall,
	}

	public FXAnims FXAnim;

	State _currentState;

	int[] _resources = new int[6];
	/// <summary>
	/// Returns the array itself rather than a copy, so callers see the live carried amounts.
	/// </summary>
	public virtual int[] Resources { get {return _resources;} }
	
	Transform _bag;
	Transform _axe;
	Transform _flask;
	Transform _showel;

	/// <summary>
	/// Only a six-slot array of zeros counts as empty; a null array or one of the wrong length
	/// counts as carrying something.
	/// </summary>
	static bool IsEmpty(int[] res) {
		if(res == null || res.Length != 6) return false;
		foreach(int r in res)
			if(r != 0) return false;
		return true;
	}

	public override void Init () {
		base.Init ();
		CurrentState = State.Wait;
		speed = 250;
		_bag = Model.FindChild("worker/worker_rig/root/spine.1/spine.2/bag");
		Transform hand = Model.FindChild("worker/worker_rig/root/spine.1/spine.2/shoulder.R/forearm.R/arm.R/hand.R");
		_axe = hand.FindChild("axe");
		_flask = hand.FindChild("flask");
		_showel = hand.FindChild("showel");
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
				active = false;
				// A worker without its own building settles at its target's connected point and is
				// removed with DelUnit at the end of this case.
				CurrentPosition = !ownbuilding ? TargetBuilding.ConnectedPoint : ownbuilding.ConnectedPoint;
				if(CurrentPosition != null)	Pos = CurrentPosition.Pos;
				if(!IsEmpty(_resources)){
					// The bonus adds one to each positive slot only; for example {3,0,2,0,0,0}
					// becomes {4,0,3,0,0,0}.
					if(BonusController.instance.IsActiveBonus(BonusType.more_from_workers))
						_resources = new int[] {(_resources[0]<=0?_resources[0]:_resources[0]+1),
								(_resources[1]<=0?_resources[1]:_resources[1]+1),
								(_resources[2]<=0?_resources[2]:_resources[2]+1),
								(_resources[3]<=0?_resources[3]:_resources[3]+1),
								(_resources[4]<=0?_resources[4]:_resources[4]+1),
								(_resources[5]<=0?_resources[5]:_resources[5]+1)};
					bgMusic.inst.play("collectres");
					iUI.instance.AddResources(_resources);
					Main m = ownbuilding as Main;					
					UIAnim.instance.ResourceFly(_resources,!ownbuilding ? TargetBuilding : ownbuilding);
					_resources = new int[6];					
					// A Main's bonus worker is removed on delivery unless the more_workers bonus
					// is active. The early return skips storing the new state, the UnitIn call and
					// the notifications below.
					if(m && m.bonusWorker==this && !BonusController.instance.IsActiveBonus(BonusType.more_workers)) {
						m.DelBonusWorker();						
						UnitsController.instance.CalculateWorkers();
						return;
					}
				} 
				if(!ownbuilding)
					UnitsController.instance.DelUnit(this);
				break;
			case State.Idle:
				animator.Play("Idle");
				break;
			case State.StuckWithRes:
				animator.Play("Idle");
				break;
			case State.StuckWithoutRes:
				animator.Play("Idle");
				break;
			case State.Happy:
				animator.Play("Happy");
				if(oldState == State.Wait && ownbuilding && (ownbuilding as Main))
					Pos = (ownbuilding as Main).HappyPos(this);
				break;
			case State.Talk:
				animator.Play("Idle");
				break;
			case State.WaitCompany:				
				animator.Play("Idle");
				break;
			case State.WorkFood:
				animator.Play("Use");	
				_axe.active = false;
				_flask.active = false;
				_showel.active = false;	
				break;
			case State.Run:
				animator.Play("Run");
				_bag.active = false;
				_axe.active = false;
				_flask.active = false;
				_showel.active = false;
				break;
			case State.WorkWood:
				animator.Play("Axe");	
				_axe.active = true;
				_flask.active = false;
				_showel.active = false;
				break;
			case State.WorkWater:
				animator.Play("Pour");
				bgMusic.inst.play("worker_water");
				_axe.active = false;
				_flask.active = true;
				_showel.active = false;
				break;
			case State.WorkDig:
				animator.Play("Dig");
				_axe.active = false;
				_flask.active = false;
				_showel.active = true;
				break;
			case State.Inside:
				Model.active = false;			
				Shadow.active = false;
				ShowIcon(true);
				break;
			case State.GoBack:
				// The bag is shown only when the worker is carrying something home.
				_bag.active = !IsEmpty(_resources);				
				animator.Play(!_bag.active ? "Bag" : "Bag");
				_axe.active = false;
				_flask.active = false;
				_showel.active = false;
				break;
			}
			_currentState = value;
			if(_currentState == State.Idle) {				
				GameController.instance.UpdateGameState(GameState.unitidle,this);
				UnitStack.instance.RunFreeUnitWork();
			} else 
				if(_currentState == State.Run) {
					// Only an empty-handed departure asks UnitStack to dispatch free work; a
					// loaded worker heading home does not.
					if(IsEmpty(_resources))
						UnitStack.instance.RunFreeUnitWork();
					GameController.instance.UpdateGameState(GameState.unitrun,this,TargetBuilding);
				}			
				
			if(_currentState == State.Wait) {
				if(ownbuilding)	ownbuilding.UnitIn(this);						
				GameController.instance.UpdateGameState(GameState.unitback,this);
				UnitStack.instance.RunFreeUnitWork();
			} else
				if(oldState == State.Wait)
					ownbuilding.UnitOut(this);	
			
			UnitsController.instance.CalculateWorkers();
		}
	}
	
	
	
	public override bool Run (BuildingComponent b,bool work) {
		bool r = base.Run(b,work);
		
		if(r) {			
			if(work)	VoiceOver();
			
			// With no home building, or with a target of the home's type, work false gives GoBack
			// and work true gives Run; any other target always uses Run.
			if(!ownbuilding || TargetBuilding.GetType() == ownbuilding.GetType() )
				if(work)
					CurrentState = State.Run;
				else
					CurrentState = State.GoBack;
			else
				CurrentState = State.Run;			
		}
		return r;
	}
	
	
	public override void UpdatePosition() {
		if ((CurrentState == State.Run || CurrentState == State.GoBack))	
			base.UpdatePosition();			
	}
	
	
	public override void StartWork (BuildingComponent b) {
		if(b != TargetBuilding)	return;		
												
		if(!ownbuilding || TargetBuilding.GetType() == ownbuilding.GetType()  ) {
			// At a home-type building, or at any target when the worker has no home, it works only
			// if the building is waiting for it; otherwise it has arrived and drops into Wait.
			if(TargetBuilding.WaitingFor!=this) {
				CurrentState = State.Wait;
				return;
			}			
		}
						
		WorkPoint[] wp = b.building.LevelParams[b.Level].WorkPoints;
		if(wp.Length > 0) {
			// If another worker holds a work point here and is still running or idle, this one
			// parks in WaitCompany and returns. At its own point, it turns to the point's angle
			// plus 180 degrees unless it is already waiting.
			foreach(WorkPoint w in wp)
				if(w.WaitingFor) {
					if(w.WaitingFor!=this) {
						if((w.WaitingFor as Worker).CurrentState == State.Run || (w.WaitingFor as Worker).CurrentState == State.Idle) {
							CurrentState = State.WaitCompany;
							return;
						}
					}else								
						if(CurrentState != State.WaitCompany)
							Rotate(-1,w.angle + 180,5);
											
				}									
		}
		
		
		if(b.building.LevelParams[b.Level].Time > 0) {
			string anim = b.building.LevelParams[b.Level].UnitAnim;
			int n = 0;
			State matchedState = State.WorkWood;
			// Uses the same positional name lookup as the enum order: a UnitAnim of "WorkDig" is
			// index 9 and gives State.WorkDig, and an unknown name falls back to WorkWood.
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
		// Once this worker starts, partners parked in WaitCompany at the other points are started
		// too, so a shared job begins together.
		if(wp.Length > 0) {
			foreach(WorkPoint w in wp)
				if(w.WaitingFor && w.WaitingFor!=this)
					if((w.WaitingFor as Worker).CurrentState == State.WaitCompany)
						(w.WaitingFor as Worker).StartWork(b);
						
		}
	}
	/** 
	Fires animation for the building b.
	**/
	public virtual IEnumerator AnimFX (BuildingComponent b)
	{
		 // The captured state ends the effect: the loop checks it every frame, and once the
		 // worker's state changes it stops the particles and destroys them two seconds later.
		 State state = CurrentState;
		 GameObject fx = null;		
		 fx = GetFXFor(b);
		 if(!fx) yield break;
		 sfx = ((GameObject)Instantiate(fx)).GetComponentInChildren(typeof(ParticleSystem)) as ParticleSystem;
		 sfx.transform.position = b.PosBuilding;
		 // The effect is placed at the building position, with z set 10 below the building's z.
		 float dist = b.transform.position.z - 10.0f;
		 Vector3 pos = sfx.transform.position;
		 pos.z = dist;
		 sfx.transform.position = pos;
		 while (true)
		 {
			
			 yield return null;
			 if(CurrentState != state) break;
		 }
		 sfx.Stop();
		 Destroy(sfx.gameObject,2);
	}
	
	
	public override void StopWork (BuildingComponent b) {		
		
		// A blocked building yields nothing: its reservation is cleared and the worker goes
		// through the Wait coroutine.
		if(b.Blocked) {
			print(b.WaitingFor);
			b.WaitingFor = null;
			StartCoroutine(Wait());			
		} else {
			_resources = b.Give;
			if(b.selectedResource!=null) b.selectedResource = null;
			Achievements.instance.IncResources(_resources);
			
			base.StopWork(b);
			
			// Loaded workers head to their home, or to the Main building when they have none; if
			// no route starts, they become StuckWithRes.
			if(!IsEmpty(_resources)) {				
				if(!Run(!ownbuilding ? BuildingsController.instance.GetBuilding(typeof(Main)) : ownbuilding,false))
					CurrentState = State.StuckWithRes;
			} else	StartCoroutine(Wait());
		}
	}
	
	public virtual void UnStuck () {
	
		if(CurrentState == State.StuckWithRes || CurrentState == State.StuckWithoutRes)		
			Run(!ownbuilding ? BuildingsController.instance.GetBuilding(typeof(Main)) : ownbuilding,false);					
		else
			Debug.LogWarning("I'm not stuck!");
		
	}
	
	public virtual void _Wait() {		
		StartCoroutine(Wait());
	}
	
	/// <summary>
	/// Skipped while AnimHappy is set. After at least one second of idling, the worker heads home;
	/// if that fails and it did not end in Wait, it becomes StuckWithoutRes.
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
		if(CurrentState == State.Idle)	{			
			if(Run(!ownbuilding ? BuildingsController.instance.GetBuilding(typeof(Main)) : ownbuilding,false)) yield break;
			if(CurrentState != State.Wait) CurrentState = State.StuckWithoutRes;
		}
	}
	
	public virtual GameObject GetFXFor(BuildingComponent b) {
		GameObject fx = null;
		// Sets FXAnim as a side effect. Named resource buildings get stone or wood effects. For
		// other buildings the result depends on the current state, so this must run after
		// StartWork has set the work state: WorkWood gives the repair effect and sound, while
		// WorkWater plays only a sound and returns null, which makes AnimFX exit.
		switch(b.building.Name) 
		{		
		    case "resCrystal" :
				fx = Res.instance.SFX_WorkStone;
				FXAnim = FXAnims.Crystall;
			break;		
		    case "CrystBlock" :
				fx = Res.instance.SFX_WorkStone;
				FXAnim = FXAnims.Crystall;
			break;		
		    case "rock" :
				fx = Res.instance.SFX_WorkStone;
				FXAnim = FXAnims.Stone;
			break;		
		    case "BigRock" :				
				fx = Res.instance.SFX_WorkStone;
				FXAnim = FXAnims.Stone;
			break;		
		    case "hugerock" :
				fx = Res.instance.SFX_WorkStone;
				FXAnim = FXAnims.Stone;
			break;		
		    case "Pit" :
				fx = Res.instance.SFX_WorkWood;
				FXAnim = FXAnims.Wood;
			break;		
		    case "woodblock" :																				
				fx = Res.instance.SFX_WorkWood;
				FXAnim = FXAnims.Wood;
			break;
		    case "treeblock" :																				
				fx = Res.instance.SFX_WorkWood;
				FXAnim = FXAnims.Wood;
			break;
		default:
		  	if(CurrentState == State.WorkWood )	{
		  		fx = Res.instance.SFX_Repair;
		  		bgMusic.inst.play("repair");		
		  	} else
		  		if(CurrentState == State.WorkWater ) {
			  		bgMusic.inst.play("worker_water");					  						  		
			  	}
		  	FXAnim = FXAnims.Wood;
		 	break; 
		}
        return fx; 
	}
		
	
	
	public virtual void VoiceOver() {
		
	}
	
	GameObject icon;
	public virtual GameObject Icon { 
		get {
			if(!icon)  {
				icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
				icon.name = "worker_icon";
				Sprite sprite = UnityEngine.Resources.Load("Art/GUI/Icons/units/" + icon.name,typeof(Sprite)) as Sprite;
				(icon.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer).sprite = sprite;
				icon.transform.SetParent(transform.parent);
				icon.layer = LayerMask.NameToLayer("UI");
			}
			return icon;
		}
	}

	public virtual void ShowIcon(bool show) {
		if(show)	Icon.transform.position = TargetBuilding.InfoPos  - new Vector2(0,26);
		Icon.SetActive(show);	
	}

	
	ParticleSystem sfx;

	public virtual ParticleSystem CurrentParticles { 
		get {
			// StartCoroutine runs AnimFX up to its first yield immediately, so sfx is already set
			// on return whenever the target building has an effect prefab.
			if(sfx == null)	StartCoroutine(AnimFX(TargetBuilding));
			return sfx;
		}
	}
		
	public override void OnDestroy() {
		base.OnDestroy();
		if(sfx)	Destroy(sfx.gameObject);
		Destroy(icon);
	}

	public virtual Transform SFX { 
		get {
			return sfx ? sfx.transform : null;
		}
	}
	#endregion
}
