/*
 * Produces one resource type over time once built. While unblocked, updateState adds up elapsed
 * time and every 10 seconds drops the Res amounts through GameController. From second 9 it starts
 * a highlight so the building is flagged before each drop. updateLevel, installed as the
 * UpdateLevel hook in Awake, attaches the timer and slider hooks only when Level is above 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class House : BuildingComponent{ 
	public float time;
	bool highlighted,animating;

	public override void Awake(){
		base.Awake();
		UpdateLevel = updateLevel;
	}

	public virtual void updateLevel(){
		UpdateState = null;
		InfoProgressHook = null;
		if(Level>0){
			UpdateState = updateState;
			InfoProgressHook = updateProgress;
		}
	}

	public override bool Blocked{
		set{ 
			base.Blocked = value;
			// Animators are switched only when the blocked state actually changes, which the
			// animating flag tracks.
			if(value == animating)return;
			animating = value;
			Component[] anims = GetComponentsInChildren(typeof(Animator), true);
			foreach(Animator an in anims)an.enabled = !value;
		}
	}

	public virtual void updateState(){
		if(Blocked)return;
		time+=Time.deltaTime;
		if(time>10){
			// Subtracting keeps the overshoot for the next cycle: 9.95 plus a 0.1 step gives 0.05,
			// not 0.
			time-=10;
			GameController.instance.DropResources(Res,this);
		}
		// The highlighted flag stops the highlight from restarting every call in the 9 to 10
		// window, and it clears once time wraps below 9.
		if(time>9 && !highlighted){
			highlighted = true;
			StartCoroutine(BuildingsController.instance.HighlightObject(gameObject,true));
		}else if(time<9 && highlighted)
			highlighted = false;
	}

	public virtual int[] Res{
		get{
			// Level 2 with the doubling bonus yields 4 in the last of six slots.
			return new int[]{0,0,0,0,0,Level * (BonusController.instance.IsActiveBonus(BonusType.buildings_x2)?2:1)};
		}
	}

	public override string GetInfoDesc(){
		return LevelMax>0 && Level==LevelMax?building.Name+"_level3":base.GetInfoDesc();
	}

	public override string GetInfoDescValue(string val){
		return val=="%gen"?iUI.instance.ResourcesToString(Res):base.GetInfoDescValue(val);
	}

	public virtual void updateProgress(Slider slider){
		StartCoroutine(updateProgressAnim(slider));
	}

	public override IEnumerator updateProgressAnim(Slider slider){
		while(true){
			slider.value = time/10f;
			yield return null;
			if(!slider.active || GameController.instance.activeBuilding!=this)break;
		}
	}
}
