/*
 * A farm that drops resources every 10 seconds while its level is above 0 and it is not blocked.
 * updateLevel attaches the timer and the progress hook only when Level is above 0. Res is the
 * drop: its second slot equals Level, doubled while the buildings_x2 bonus is active, so level 3
 * with the bonus yields {0,6,0,0}. While blocked the timer pauses and the animators are switched
 * off.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Farm : BuildingComponent {

	public float time;
	bool highlighted;
	bool animating;
	
	public override void Awake () {
		base.Awake();
		UpdateLevel=updateLevel;
	}
	
	public virtual void updateLevel () {
		UpdateState = null;
		InfoProgressHook = null;
		if ( Level>0 ) {
			UpdateState=updateState;
			InfoProgressHook=updateProgress;
		}
	}
	
	public override bool Blocked {
		set {
			base.Blocked = value;
			// Animators, including those on inactive children, are toggled only when the blocked
			// flag actually changes.
			if ( value == animating ) return;
			animating = value;
			Component[] a = GetComponentsInChildren(typeof(Animator),true);
			foreach ( Animator o in a ) o.enabled = !value;
		}
	}
	
	public virtual void updateState () {
		if ( Blocked ) return;
		time+=Time.deltaTime;
		if ( time>10 ) {
			// Subtracting keeps the overshoot; 10.03 becomes 0.03.
			time-=10;
			GameController.instance.DropResources(Res,this);
		}
		// Highlights once when the timer passes 9 seconds. The flag clears after the timer wraps
		// below 9.
		if (time>9 && !highlighted) {
			highlighted = true;
			StartCoroutine(BuildingsController.instance.HighlightObject(gameObject,true));
		} else if (time<9 && highlighted) highlighted = false;
	}
	
	public virtual int[] Res {
		get { return new int[]{0,Level*((!BonusController.instance.IsActiveBonus(BonusType.buildings_x2))?1:2),0,0}; }
	}

	public override string GetInfoDesc () {
		// At maximum level the description key is the building name plus "_level3".
		if ( LevelMax>0 && Level==LevelMax ) return (string)RuntimeServices.op_Addition(building.Name,"_level3");
		return base.GetInfoDesc();
	}
	
	public override string GetInfoDescValue ( string val ) {
		// The "%gen" placeholder becomes the text of the current drop.
		if ( val == "%gen" ) return iUI.instance.ResourcesToString(Res);
		return base.GetInfoDescValue(val);
	}

	public virtual void updateProgress (UnityEngine.UI.Slider slider) {
		StartCoroutine(updateProgressAnim(slider));
	}
	
	public override IEnumerator updateProgressAnim (UnityEngine.UI.Slider slider) {
		while ( true ) {
			slider.value = time/10;
			yield return null;
			if ( ! slider.active || GameController.instance.activeBuilding!=this ) break;
		}
	}

}
