/*
 * Drives one unit through a small state machine. Assigning CurrentState resets visibility, plays
 * the matching animator clip and reports idle, run and return events to GameController. Run sends
 * the unit to a building, and UpdatePosition moves it only while it is in Run or GoBack. StartWork
 * picks a work animation from the building level and starts a delayed effect. StopWork lets the
 * unit idle for about a second, then sends it back to its own building, where Wait registers it
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Aerin : Unit
{
	/// <summary>
	/// StartWork casts a name's position in Enum.GetNames to State, which matches only while
	/// members keep default consecutive values from zero.
	/// </summary>
	public enum State
	{
		Wait, Idle, Run, Talk, Happy, Spell, Pickup, Ghost, Inside, GoBack
	}
	State _currentState;
	Transform ghost;
	GameObject icon;
    public override void Init()
	{
		base.Init();
		CurrentState = State.Wait;
		speed = 250;
	}
	public virtual State CurrentState
	{
        get
        {
            return _currentState;
        }
        // Each assignment first shows unit, model and shadow and hides the icon, so only Inside
        // has to hide them again; the old state is kept to detect leaving Wait.
        set
		{
			active = true;
			Model.active = true;
			Shadow.active = true;
			ShowIcon(false);
			var last_state = _currentState;
			switch (value)
			{
			case State.Wait:
				animator.Play("Idle");
				// Wait places the unit at its own building, taking position and model yaw from the
				// AerinPlace 3D anchor when a connected point exists.
				CurrentPosition = ownbuilding.ConnectedPoint;
				if (CurrentPosition != null)
				{
					Pos = (ownbuilding as AerinPlace).ob3D.position;
					var ang = (ownbuilding as AerinPlace).Angle3D;
					Vector3 rot;
					rot = Model.localEulerAngles;
					rot.y = ang;
					Model.localEulerAngles = rot;
				}
				break;
			case State.Idle:
				animator.Play("Idle");
				break;
			case State.Talk:
				animator.Play("Talk");
				break;
			case State.Spell:
                animator.Play("Spell");
                bgMusic.inst.play("aerin_spell");
                break;
			case State.Pickup:
				animator.Play("Pickup");
				break;
			case State.Happy:
				// While OutControl, Happy returns before storing the state, so the old state
				// stays, though the visibility reset above has already run.
				if (OutControl) return;
				animator.Play("Happy");
				break;
			case State.Run:
                animator.Play("Run");
				break;
			case State.Ghost:
				animator.Play("Ghost");
				ghost.active = true;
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
			_currentState = value;
			if (_currentState == State.Idle)
				GameController.instance.UpdateGameState(GameState.unitidle, this);
			
			if (_currentState==State.Run)
				GameController.instance.UpdateGameState(GameState.unitrun,this,TargetBuilding);
			
			// Entering Wait calls UnitIn every time, even from Wait; leaving Wait for any other
			// state calls UnitOut.
			if (_currentState == State.Wait)
			{
				ownbuilding.UnitIn(this);
				GameController.instance.UpdateGameState(GameState.unitback, this);
			}
			else
			if (last_state == State.Wait)
				ownbuilding.UnitOut(this);
		}
	}
	public override bool Run(BuildingComponent b, bool work)
	{
		if (base.Run(b, work))
		{
			if (work)
			VoiceOver();

            // A target of the same type as the own building is the way home: without work the unit
            // uses GoBack, which sends no unitrun event.
            if (TargetBuilding.GetType() == ownbuilding.GetType())
				if (work) 
					CurrentState = State.Run;
					else
					CurrentState = State.GoBack;
			else
				CurrentState = State.Run;

		}
		
		return false;
	}
    public override void UpdatePosition()
    {
        if (CurrentState != State.Run && CurrentState!=State.GoBack) return;
        base.UpdatePosition();
    }
    public override void StartWork(BuildingComponent b)
	{
		// Arriving at a building like its own that is not waiting for this unit parks it in Wait
		// and skips base.StartWork.
		if (TargetBuilding.GetType()==ownbuilding.GetType()&&TargetBuilding.WaitingFor != this)
		{
			CurrentState = State.Wait;
			return;}
		if (b.building.LevelParams[b.Level].Time > 0)
		{
			var anim = b.building.LevelParams[b.Level].UnitAnim;
			var n = 0;
			var st = State.Spell;
			// Example: "Pickup" sits at index 6, giving State.Pickup; a name with no match keeps
			// Spell.
			foreach (var i in Enum.GetNames(typeof(State)))
			{
				if (i == anim)
				{
					st = (State)n;
					break;
				}
				n++;
			}
			CurrentState = st;
			StartCoroutine(AnimFX(b));
		}
		base.StartWork(b);
	}

	public virtual IEnumerator AnimFX(BuildingComponent b)
	{
		// The effect appears half a second after work starts, at the building position with z from
		// PosZ, and is destroyed after two seconds.
		yield return new WaitForSeconds (0.5f);
         var sfx = ((GameObject)GameObject.Instantiate(Res.instance.SFX_ActionAerin)).transform;
         sfx.localPosition = b.PosBuilding;
        var pos = sfx.position;
        pos.z = b.PosZ;
        sfx.position = pos;
        Destroy(sfx.gameObject, 2f);
        bgMusic.inst.play("aerin_spell");
    }
	
	public override void StopWork(BuildingComponent b)
	{
		base.StopWork(b);
        StartCoroutine(Wait());
    }
	
	public virtual IEnumerator Wait()
    {
        // No idle pause happens during the happy animation or while OutControl; the unit goes home
        // afterwards only if nothing changed its Idle state.
        if (UnitsController.instance.AnimHappy) yield break;
        if (OutControl) yield break;
        CurrentState = State.Idle;
        float tmr = 0;
        while (tmr < 1)
        {
            tmr += Time.deltaTime;
            yield return null;
        }
        if (CurrentState == State.Idle)
            Run(ownbuilding, false);
    }
	public virtual void VoiceOver()
	{
		// Example: a random value of 0.7 gives 2.4, truncated to clip 2.
		var r = (int)(UnityEngine.Random.value*2+1);
		bgMusic.inst.play("aerin_voice"+r);
	}
	public virtual void unitClick()
	{
		if (CurrentState == State.Wait)
			bgMusic.inst.play("el5_aerin_hi");
	}

    public virtual GameObject Icon
    {
        get
        {
            // The icon is created on first use, which includes the hide call in the setter, and is
            // parented beside the unit.
            if (!icon)
            {
                icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
                icon.name = "aerin_icon";
                var sprite = (Sprite)Resources.Load("Art/GUI/Icons/units/" + icon.name, typeof(Sprite));
                icon.GetComponent<SpriteRenderer>().sprite = sprite;
            icon.transform.SetParent(transform.parent);
                icon.layer = LayerMask.NameToLayer("UI");
            }
            return icon;
        }
    }
    public virtual void ShowIcon(bool show)
    {
        // Showing the icon needs a TargetBuilding, since the icon is placed 26 units below that
        // building's InfoPos.
        if (show)
            this.Icon.transform.position = (Vector2)TargetBuilding.InfoPos - new Vector2(0, 26);
        Icon.SetActive(show);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(icon);
    }
}
