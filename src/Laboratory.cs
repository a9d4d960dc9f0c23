/*
 * Runs the same 10-second production cycle as the other timed buildings, filling the fifth of six
 * resource slots. updateLevel does two jobs: it attaches the timer and slider hooks only at Level
 * above 0, and it shows one more piece of the Alchemy child hierarchy per level. A highlight
 * starts from second 9 of each cycle, and the slider coroutine reads the same time field.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Laboratory : BuildingComponent{ 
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
		// Level 1 shows Alchemy, level 2 adds stone piece 2, and level 3 adds piece 3. Lowering
		// the level hides them again in the same way.
		transform.FindChild("Alchemy").active = Level>0;
		transform.FindChild("Alchemy/philosopher_stone/2").active = Level>1;
		transform.FindChild("Alchemy/philosopher_stone/3").active = Level>2;
	}

	public override bool Blocked{
		set{ 
			base.Blocked = value;
			// The animating flag makes this idempotent, so repeated sets with the same value skip
			// the child Animator scan.
			if(value == animating)return;
			animating = value;
			Component[] anims = GetComponentsInChildren(typeof(Animator), true);
			foreach(Animator an in anims)an.enabled = !value;
		}
	}

	public virtual void updateState(){
		if(Blocked)return;
		time+=Time.deltaTime;
		// The remainder carries over, so a long frame does not lose production time.
		if(time>10){
			time-=10;
			GameController.instance.DropResources(Res,this);
		}
		if(time>9 && !highlighted){
			highlighted = true;
			StartCoroutine(BuildingsController.instance.HighlightObject(gameObject,true));
		}else if(time<9 && highlighted)
			highlighted = false;
	}

	public virtual int[] Res{ 
		get{
			// Amount is Level, doubled while the buildings_x2 bonus is active. For example, Level
			// 3 with the bonus gives 6.
			return new int[]{0,0,0,0,Level * (BonusController.instance.IsActiveBonus(BonusType.buildings_x2)?2:1),0};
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
			// The check comes after the yield, so the slider is written at least once before the
			// loop can stop.
			slider.value = time/10f;
			yield return null;
			if(!slider.active || GameController.instance.activeBuilding!=this)break;
		}
	}
}
