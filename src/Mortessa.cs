/*
 * Drives one unit's behaviour as a state machine layered on Unit. Setting CurrentState plays an
 * animation, toggles the model, shadow and a lazily built icon, and tells GameController and the
 * owning building when the unit goes idle, runs, or comes back. Run and StartWork pick the next
 * state when the unit is sent somewhere or begins a job. StopWork starts the Wait coroutine, which
 * idles the unit for about a second and then sends it home. AnimFX adds a delayed effect and sound
 * to timed work.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Mortessa : Unit
{
	/// <summary>
	/// Backing field that only the CurrentState setter writes, after the entry actions for the new
	/// state have run.
	/// </summary>
	private State _currentState;
	/// <summary>
	/// Built on first use by Icon and destroyed in OnDestroy.
	/// </summary>
	private GameObject icon;
	
	public override void Init ()
	{
		base.Init ();
		
		// The first state change calls ShowIcon(false), which reads Icon, so the icon object is
		// created here. Wait also parks the unit at its own building.
		CurrentState = State.Wait;
		speed = 250;
	}

	//-------------------------------------------------
	public virtual State CurrentState
	{
		get { return _currentState; }
		set
		{
			// Each transition first restores the model and shadow and hides the icon, so only
			// Inside leaves the model hidden and the icon shown.
			active = true;
			Model.active = true;
			Shadow.active = true;
			ShowIcon(false);
			
			// Kept so that leaving Wait can be detected after _currentState is overwritten.
			State oldCurrentState = _currentState;
	
			switch (value)
			{
				case State.Wait:
					animator.Play("Idle");
				
					// The unit snaps to its building's connected point; position and facing are
					// copied from the building's 3D object only when that point exists.
					CurrentPosition = ownbuilding.ConnectedPoint;
					if (CurrentPosition != null)
					{
						Pos = (ownbuilding as MortessaPlace).ob3D.position;
						
						var angle = (ownbuilding as MortessaPlace).Angle3D;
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
					animator.Play("Magic");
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
			
			// Assigned before the notifications below, so listeners reading CurrentState see the
			// new state.
			_currentState = value;

			if (_currentState == State.Idle)
			    GameController.instance.UpdateGameState(GameState.unitidle, this);
			else if (_currentState == State.Run)
			    GameController.instance.UpdateGameState(GameState.unitrun, this, TargetBuilding);
			
			// Entering Wait checks the unit into its building, and leaving Wait checks it out, so
			// UnitIn and UnitOut stay paired.
			if (_currentState == State.Wait)
			{
				ownbuilding.UnitIn(this);
				GameController.instance.UpdateGameState(GameState.unitback, this);
			}
			else if (oldCurrentState == State.Wait)
        			ownbuilding.UnitOut(this);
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

			// If the target has the same type as the unit's own building, work chooses Run and a
			// plain return chooses GoBack. Any other target uses Run.
			if ((object)TargetBuilding.GetType() == (object)ownbuilding.GetType()) CurrentState = ( work ) ? State.Run : State.GoBack;
		    else CurrentState = State.Run;
		}

		return false;
	}

	//-------------------------------------------------
	public override void UpdatePosition()
	{
		// Movement advances only in Run and GoBack; every other state holds the unit in place.
		if (CurrentState == State.Run || CurrentState == State.GoBack)
			base.UpdatePosition();
	}

    //-------------------------------------------------
	public override void StartWork(BuildingComponent b)
	{
	    // At a building of its own building's type that is not waiting for this unit, it parks in
	    // Wait and skips base.StartWork.
	    if ((object)TargetBuilding.GetType() == (object)ownbuilding.GetType() && TargetBuilding.WaitingFor != this)
	    {
            CurrentState = State.Wait;
            return;
	    }

		// Only timed work (Time > 0) changes the animation and plays the effect; base.StartWork
		// runs in both cases.
		if (b.building.LevelParams[b.Level].Time > 0)
        {
			var anim = b.building.LevelParams[b.Level].UnitAnim;
			var i = 0;
            var state = State.Spell;
			// The index of a matching name becomes the State value, which works because members
			// are numbered 0 upward. For example, "Pickup" matches at index 6, giving
			// State.Pickup. An unmatched name keeps Spell.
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
        // The effect appears half a second after work starts, at the building with z taken from
        // PosZ, and is removed 2.5 seconds later.
        yield return new WaitForSeconds(0.5f);

        var sfx = ((GameObject)Instantiate(Res.instance.SFX_ActionMortessa)).transform;
        sfx.localPosition = b.PosBuilding;
        {var _ = b.PosZ; var __ = sfx.position;__.z = _;sfx.position = __;}
        Destroy(sfx.gameObject, 2.5f);
        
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
		// While AnimHappy is set, the unit keeps its current state and is not sent home.
		if (UnitsController.instance.AnimHappy)
		    yield break;

		CurrentState = State.Idle;

		var tmr = 0f;
		// The loop counts about one second of frames. If nothing else changed the state meanwhile,
		// the unit is sent to its own building with work false.
		while (tmr < 1f)
		{
			tmr += Time.deltaTime;
			yield return null;
		}

		if (CurrentState == State.Idle)
			Run(ownbuilding, false);
	}

	//-------------------------------------------------
	public virtual void VoiceOver()
	{
		// Random.value 0.4 gives 1.8, which truncates to 1; 0.7 gives 2.4, which truncates to 2.
		var rnd = (int)(Random.value * 2f + 1);
		bgMusic.inst.play("mortessa_voice" + rnd);
	}

	//-------------------------------------------------
	public virtual void unitClick()
	{
		// A click plays a greeting only while the unit waits at home.
		if (CurrentState == State.Wait)
			bgMusic.inst.play("mortessa_voice3");
	}

	//-------------------------------------------------
	public virtual GameObject Icon
	{
		get
		{
			// The icon is parented to the unit's parent rather than to the unit, and it is drawn
			// on the UI layer.
			if (!icon)
			{
				icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
				icon.name = "aerin_icon";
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
		// Because the icon is a sibling rather than a child, it is not removed with the unit and
		// has to be destroyed here.
		Destroy( icon );
	}
	
	//--
	public enum State
	{
		/// <summary>
		/// Members keep implicit sequential values, which StartWork relies on when it casts a
		/// name's index to State.
		/// </summary>
		Wait,
		Idle,
		Run,
		Talk,
		Happy,
		Spell,
		Pickup,
		Inside,
		GoBack,
	}
}
