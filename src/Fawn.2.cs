/*
 * Runs the same state machine for a second unit, with its own states and clips: Talk plays Use,
 * Stone plays Throw, Scare plays Threatened, and both Run and GoBack play Walk. Besides moving to
 * buildings, the unit can walk to a bare waypoint through Run(WayPoint). Reaching no building
 * leaves it Idle. Work picks a state from the level's UnitAnim, defaulting to Talk. After StopWork
 * the unit idles for about a second and then returns to its FawnPlace.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class Fawn : Unit
{
	public enum State
	{
		/// <summary>
		/// StartWork maps UnitAnim names to these members by their position, so the order and
		/// default values must stay as they are.
		/// </summary>
		Wait, Idle, Run, Talk, Stone, Pipe, Scare, Happy, Inside, GoBack
	}
	State _currentState;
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
        set
        {
            // Visibility is reset and the icon hidden before the switch; the previous state is
            // captured so that leaving Wait can call UnitOut.
            active = true;
            Model.active = true;
            Shadow.active = true;
            ShowIcon(false);
            var last_state = _currentState;
            switch (value)
            {
            case State.Wait:
                animator.Play("Idle");
                // When a connected point exists, position and yaw come from the FawnPlace 3D
                // anchor.
                CurrentPosition = ownbuilding.ConnectedPoint;
                if (CurrentPosition != null)
                {
                    Pos = (ownbuilding as FawnPlace).ob3D.position;
                    var ang = (ownbuilding as FawnPlace).Angle3D;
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
                animator.Play("Use");
                break;
            // Happy is stored here even while OutControl, because this setter never returns early.
            case State.Happy:
                animator.Play("Happy");
                break;
            case State.Stone:
                animator.Play("Throw");
                break;
            case State.Pipe:
                animator.Play("Pipe");
                break;
            case State.Scare:
                animator.Play("Threatened");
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
            // Only Idle, Run and Wait report to GameController, so GoBack and the work states move
            // without a notification.
            _currentState = value;
            if (_currentState == State.Idle)
                GameController.instance.UpdateGameState(GameState.unitidle, this);

            if (_currentState == State.Run)
                GameController.instance.UpdateGameState(GameState.unitrun, this, TargetBuilding);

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
	
	public override bool Run(BuildingComponent b,bool work)
	{
        if (base.Run(b, work))
        {
            if (work)
                VoiceOver();

            // Going to a building of the own type without work uses GoBack instead of Run, so no
            // unitrun event is raised for the trip home.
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
	/// <summary>
	/// An accepted waypoint move enters Run, which reports unitrun with whatever TargetBuilding is
	/// current.
	/// </summary>
	public override bool Run (WayPoint to)
	{
		if (base.Run (to))
		CurrentState = State.Run;
		return false;
	}
	public override void Reach (BuildingComponent b)
	{
		base.Reach (b);
		// Reaching no building, whether null or destroyed, sets Idle, and in Idle UpdatePosition
		// stops moving the unit.
		if (!b)
			CurrentState = State.Idle;
	}
	
	public override void UpdatePosition()
	{
		if (CurrentState != State.Run && CurrentState != State.GoBack) return;
		base.UpdatePosition();
	}
	
	public override void StartWork(BuildingComponent b)
	{
		// A unit arriving at a building like its own that is not waiting for it goes to Wait, and
		// base.StartWork is skipped.
		if (TargetBuilding.GetType()==ownbuilding.GetType() && TargetBuilding.WaitingFor != this)
		{
			CurrentState = State.Wait;
			return;}
		if (b.building.LevelParams[b.Level].Time > 0)
		{
			var anim = b.building.LevelParams[b.Level].UnitAnim;
			var n = 0;
			var st = State.Talk;
			// Example: "Stone" sits at index 4, giving State.Stone; an unmatched name keeps Talk.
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
			AnimFX(b);
		}
		base.StartWork(b);
	}
	public virtual void AnimFX(BuildingComponent b)
	{
	}
	public override void StopWork(BuildingComponent b)
	{
		base.StopWork(b);
        StartCoroutine(Wait());
    }
	
	public virtual IEnumerator Wait()
    {
        // The pause is skipped during the happy animation or while OutControl; after about one
        // second of frame time the unit goes home only if it is still Idle.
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
        // Example: a random value of 0.5 gives 2.5, truncated to clip 2.
        var r = (int)(UnityEngine.Random.value * 3 + 1);
        bgMusic.inst.play("tillian_voice" + r);
    }
    public virtual void unitClick()
	{
		if (CurrentState == State.Wait)
			bgMusic.inst.play("el5_tillian_hi");
	}
    public virtual GameObject Icon
    {
        get
        {
            // The icon is built on first access, including the hide call in every state change,
            // with a sprite loaded by the icon's name.
            if (!icon)
            {
                icon = (GameObject)Instantiate(Res.instance.prefabUnitIcon);
                icon.name = "tillian_icon";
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
        // The icon is placed 26 units below the target's InfoPos, so showing it needs a
        // TargetBuilding.
        if (show)
            this.Icon.transform.position = (Vector2)TargetBuilding.InfoPos - new Vector2(0, 26);
        Icon.SetActive(show);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        // The icon lives under the parent rather than the unit, so it is destroyed explicitly.
        Destroy(icon);
    }
}
