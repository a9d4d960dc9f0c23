/*
 * Drives a second unit as a state machine built on Unit, following the same flow as Mortessa with
 * extra states. Fell and Damaged are new: Fell freezes all later transitions, and Damaged disables
 * part of the owning building until the state changes. Setting CurrentState plays animations,
 * toggles the model, shadow and icon, and notifies GameController and the owning building. Run,
 * Reach and StartWork choose states when the unit moves or works. StopWork starts the Wait
 * coroutine, which idles the unit and then sends it home.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Sonya : Unit
{
	/// <summary>
	/// Backing field that only the CurrentState setter writes.
	/// </summary>
	private State _currentState;
	/// <summary>
	/// Created lazily by Icon and destroyed in OnDestroy.
	/// </summary>
	private GameObject icon;
	
	public override void Init ()
	{
		base.Init ();
		
		// The first state change touches Icon through ShowIcon(false), so the icon is created
		// here.
		CurrentState = State.Wait;
        speed = 250;
	}

	//-------------------------------------------------
	public virtual State CurrentState
	{
		get { return _currentState; }
		set
		{
			// These resets run before the Fell check, so even a rejected change re-shows the model
			// and hides the icon.
			active = true;
			Model.active = true;
			Shadow.active = true;
			ShowIcon(false);

			// Once Fell is set, no later assignment changes the state.
			if (_currentState == State.Fell)
			    return;

			// Kept so that leaving Wait or Damaged can be detected after the overwrite.
			State oldCurrentState = _currentState;
	
			switch (value)
			{
				case State.Wait:
					animator.Play("Idle");
				
					// The unit snaps to the connected point and copies position and facing from
					// its building's 3D object only when that point exists.
					CurrentPosition = ownbuilding.ConnectedPoint;
					if (CurrentPosition != null)
					{
						Pos = (ownbuilding as SonyaPlace).ob3D.position;
						
						var angle = (ownbuilding as SonyaPlace).Angle3D;
						var t = Model.localEulerAngles;
						t.y = angle;
						Model.localEulerAngles = t;
					}
				break;
				
				case State.Idle:
					animator.Play("Idle");
				break;
				
				case State.Talk:
					animator.Play("Idle");
				break;

				case State.Spell:
					animator.Play("Idle");
				break;
				
				case State.Pickup:
					animator.Play("Using");
				break;
				                                                      
				case State.Happy:
                    // While OutControl is set, Happy returns early, so the state stays unchanged
                    // and no notifications are sent.
                    if(OutControl) return;
					animator.Play("Happy");
				break;
				
				case State.Run:
					animator.Play("Run");
				break;

				case State.Fell:
					animator.Play("Fell");
				break;
				
				case State.Damaged:
		              	animator.Play("Idle_fell");
					// The parent of the building's first collider is disabled while the unit stays
					// Damaged.
					ownbuilding.Colliders[0].transform.parent.active = false;
				break;

				case State.Inside:
					Model.active = false;
					Shadow.active = false;
					ShowIcon(true);
				break;

				case State.GoBack:
					animator.Play("Run");
				break;
			}
			
			// Assigned before the notifications, so listeners reading CurrentState see the new
			// state.
			_currentState = value;

			if (_currentState == State.Idle)
			    GameController.instance.UpdateGameState(GameState.unitidle, this);
			else if (_currentState == State.Run)
			    GameController.instance.UpdateGameState(GameState.unitrun, this, TargetBuilding);
			
			// Entering Wait checks the unit in, and leaving Wait checks it out, keeping UnitIn and
			// UnitOut paired.
			if (_currentState == State.Wait)
			{
				ownbuilding.UnitIn(this);
				GameController.instance.UpdateGameState(GameState.unitback, this);
			}
			else if (oldCurrentState == State.Wait)
        			    ownbuilding.UnitOut(this);
        		// Any transition away from Damaged re-enables the collider parent that entering
        		// Damaged disabled.
        		if (oldCurrentState == State.Damaged)
        			ownbuilding.Colliders[0].transform.parent.active = true;
		}
	}

	//-------------------------------------------------
	public override bool Run(BuildingComponent b, bool work)
    {
        // A state is set only when base.Run accepts the move. The method returns false in every
        // case.
        if (base.Run(b, work))
        {
            if (work)
                VoiceOver();

            // A target of the same type as the unit's own building gives Run when working and
            // GoBack otherwise; any other target gives Run.
            if ((object)TargetBuilding.GetType() == (object)ownbuilding.GetType()) CurrentState = ( work ) ? State.Run : State.GoBack;
            else CurrentState = State.Run;
        }

        return false;
    }

    /// <summary>
    /// Moving to a waypoint always uses Run once base.Run accepts it. The method still returns
    /// false.
    /// </summary>
    public override bool Run(WayPoint to)
    {
        if (base.Run(to))
            CurrentState = State.Run;

        return false;
    }

    public override void Reach(BuildingComponent b)
    {
        base.Reach(b);

        // Reaching no building, meaning null or destroyed under Unity's bool test, leaves the unit
        // Idle.
        if(!b) CurrentState = State.Idle;
    }
    
    //-------------------------------------------------
	public override void UpdatePosition()
    {
        // The position advances only in Run and GoBack.
        if (CurrentState == State.Run || CurrentState == State.GoBack)
			base.UpdatePosition();
    }
    
    //-------------------------------------------------
	public override void StartWork(BuildingComponent b)
    {
        // At a building of its own building's type that is not waiting for this unit, it parks and
        // skips base.StartWork.
        if ((object)TargetBuilding.GetType() == (object)ownbuilding.GetType() && TargetBuilding.WaitingFor != this)
        {
            CurrentState = State.Wait;
            return;
        }

		// Only timed work changes the state and plays the effect; base.StartWork always runs after
		// this point.
		if (b.building.LevelParams[b.Level].Time > 0)
        {
            var anim = b.building.LevelParams[b.Level].UnitAnim;
			var i = 0;
            var state = State.Spell;
			// The index of a matching name becomes the State value because members are numbered 0
			// upward. For example, "Fell" matches at index 8, giving State.Fell. An unmatched name
			// keeps Spell, which here plays the "Idle" animation.
			foreach ( var n in System.Enum.GetNames(typeof(State)) )
			{
				if (n == anim)
				{
					state = (State)i;
					break;
				}
				++i;
			}
			CurrentState = state;

            StartCoroutine(AnimFX(b));
        }

        base.StartWork(b);
    }

    //-------------------------------------------------
	public virtual IEnumerator AnimFX(BuildingComponent b)
    {
        // After half a second, the effect appears at the building with z from PosZ and is removed
        // 2 seconds later.
        yield return new WaitForSeconds(0.5f);

        var sfx = ((GameObject)Instantiate(Res.instance.SFX_ActionAerin)).transform;
        sfx.localPosition = b.PosBuilding;
        {var _ = b.PosZ; var __ = sfx.position;__.z = _;sfx.position = __;}
        Destroy(sfx.gameObject, 2);
        
        bgMusic.inst.play("aerin_spell");
    }

	//-------------------------------------------------
	public override void StopWork(BuildingComponent b)
	{
		base.StopWork(b);
		StartCoroutine(Wait());
	}

	//-------------------------------------------------
	public virtual IEnumerator Wait()
	{
		// Neither AnimHappy nor OutControl lets the unit idle or be sent home.
		if (UnitsController.instance.AnimHappy)
		    yield break;
	    if (OutControl)
	        yield break;

		CurrentState = State.Idle;

		var tmr = 0f;
		// After about one second of frames, the unit heads to its own building with work false,
		// but only if it is still Idle.
		while (tmr < 1f)
		{
			tmr += Time.deltaTime;
			yield return null;
		}

		if (CurrentState == State.Idle)
			Run(ownbuilding, false);
	}

	//-------------------------------------------------
	// Called by TillianHouse when its level changes; Sonya keeps no timer of her own to reset,
	// so there is nothing to update.
	public virtual void updateTimer()
	{
	}

	//-------------------------------------------------
	public virtual void VoiceOver()
	{
		// Random.value 0.4 gives 2.2, which truncates to 2; 0.9 gives 3.7, which truncates to 3.
		var rnd = (int)(Random.value * 3f + 1);
		bgMusic.inst.play("sonja_voice" + rnd);
	}

	//-------------------------------------------------
	public virtual void unitClick()
	{
		// A click plays a greeting only while the unit waits at home.
		if (CurrentState == State.Wait)
			bgMusic.inst.play("el5_aerin_hi");
	}

	//-------------------------------------------------
	public virtual GameObject Icon
	{
		get
		{
			// The icon is built on first access, parented to the unit's parent, and put on the UI
			// layer.
			if (!icon)
			{
				icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
				icon.name = "sonya_icon";
				var s = (Sprite)Resources.Load("Art/GUI/Icons/units/" + icon.name, typeof(Sprite));
				(icon.GetComponent(typeof(SpriteRenderer)) as SpriteRenderer).sprite = s;
				icon.transform.SetParent( transform.parent );
				icon.layer = LayerMask.NameToLayer("UI");
			}
			return icon;
		}
	}

	//-------------------------------------------------
	public virtual void ShowIcon(bool show)
	{
		if( show )
			Icon.transform.position = TargetBuilding.InfoPos-new Vector2(0, 26);
		
		Icon.active = show;
	}

    //-------------------------------------------------
	public override void OnDestroy()
    {
        base.OnDestroy();
        // Because the icon is a sibling rather than a child, it has to be destroyed explicitly
        // here.
        Destroy( icon );
    }
    
	//--
	public enum State
	{
		/// <summary>
		/// Members keep implicit sequential values, which StartWork's index-to-State cast relies
		/// on.
		/// </summary>
		Wait,
		Idle,
		Run,
		Talk,
		Happy,
		Spell,
		Pickup,
		Ghost,
		Fell,
		Damaged,
		Inside,
		GoBack,
	}
}
