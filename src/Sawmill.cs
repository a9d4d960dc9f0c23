/*
 * Runs a building that produces resources on a ten-second cycle. Start stores updateLevel as
 * UpdateLevel and also runs it once. Above level 0, updateLevel installs updateState as the
 * per-tick update and updateProgress as the info progress hook. updateState drops Res through
 * GameController at each ten-second mark and highlights the building a second earlier. Setting
 * Blocked pauses the cycle and the child animators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class Sawmill : BuildingComponent
{
	
	/// <summary>
	/// Seconds into the current cycle, kept between 0 and about 10 by updateState and read by the
	/// progress slider.
	/// </summary>
	public float time;

	private bool highlighted;

	private bool animating;

	[NonSerialized]
	private Animator anim;

	public Sawmill()
	{
	}

	public override void Awake()
	{
		base.Awake();
		anim = (Animator) ((Component) ((Component) this).transform.FindChild("anim")).GetComponent(typeof(Animator));
	}

	public override void Start() 
	{
		base.Start();
		UpdateLevel = new CompilerGenerated.xn(((Sawmill) this).updateLevel);
		((Sawmill) this).updateLevel();
	}

	public virtual void updateLevel()
	{
		// Both hooks are cleared first, so a building at level 0 ends up with neither; at Level 2
		// they are re-installed and animator state "u2" plays.
		UpdateState = (CompilerGenerated.xn) null;
		InfoProgressHook = (CompilerGenerated.xp) null;
		if (((BuildingComponent) this).Level > 0)
		{
			UpdateState = new CompilerGenerated.xn(((Sawmill) this).updateState);
			InfoProgressHook = new CompilerGenerated.xp(((Sawmill) this).updateProgress);
		}
		anim.Play(RuntimeServices.op_Addition("u", ((BuildingComponent) this).Level.ToString()));
	}

	public override bool Blocked
	{
		set {
			base.Blocked = value;
			// animating holds the last applied Blocked value, so setting the same value again
			// skips the animator walk.
			if (value == animating) return;
			animating = value;
			// The true argument includes inactive children, so animators on hidden objects are
			// toggled too.
			Component[] animators = ((Component)this).GetComponentsInChildren(typeof(Animator), true);
			for (int i = 0; i < animators.Length; i++) ((Behaviour) (Animator) animators[i]).enabled = !value;
		}
	}

	public virtual void updateState()
	{
		if (((BuildingComponent) this).Blocked) return;
		time += Time.deltaTime;
		// Subtracting 10 instead of resetting keeps the overshoot: at 10.03 resources drop and
		// time becomes 0.03.
		if (!(time <= (float) 10))
		{
			time -= 10f;
			GameController.instance.DropResources(Res, (BuildingComponent) this);
		}
		// The highlight starts once per cycle after 9 seconds; the flag clears when time wraps
		// below 9, so the next cycle can highlight again.
		if (!(time <= (float) 9) && !highlighted)
		{
			highlighted = true;
			((BuildingComponent) this).StartCoroutine_Auto(BuildingsController.instance.HighlightObject(((Component) this).gameObject, true));
		}
		else if (!(time >= (float) 9) && highlighted) highlighted = false;
	}

	public virtual int[] Res
	{
		get { return (new int[] {
                    ((BuildingComponent) this).Level * (!BonusController.instance.IsActiveBonus(BonusType.buildings_x2) ? 1 : 2),
                    0,
                    0,
                    0
                }); }
	}

	public override string GetInfoDesc()
	{
		// At the maximum level the description is the building name with "_level3" appended;
		// otherwise the base description is used.
		return !(((BuildingComponent) this).LevelMax > 0 && ((BuildingComponent) this).Level == ((BuildingComponent) this).LevelMax) ? base.GetInfoDesc() : RuntimeServices.op_Addition(((BuildingComponent) this).building.Name, "_level3");
	}

	public override string GetInfoDescValue(string val)
	{
		// The "%gen" placeholder is filled with the text of Res.
		return !(val == "%gen") ? base.GetInfoDescValue(val) : iUI.instance.ResourcesToString(Res);
	}

	public virtual void updateProgress(Slider slider)
	{
		((BuildingComponent) this).StartCoroutine_Auto(((BuildingComponent) this).updateProgressAnim(slider));
	}

	public override IEnumerator updateProgressAnim(Slider slider)
	{
		while (true)
		{
			((Slider) slider).value = (float) time / (float) 10;
			yield return (object) null;
			// The check runs after the yield, so the slider is set at least once; the loop ends
			// when the slider is hidden or another building becomes active.
			if (!((Component) slider).active || (UnityEngine.Object) GameController.instance.activeBuilding != (UnityEngine.Object) this)
			{
				break;
			}
		}
	}
}
