using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Mine : BuildingComponent{ 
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
			if(value == animating)return;
			animating = value;
			Component[] anims = GetComponentsInChildren(typeof(Animator), true);
			foreach(Animator an in anims)an.enabled = !value;
		}
	}

	public virtual void updateState(){
		// Blocked mines neither accumulate time nor drop.
		if(Blocked)return;
		time+=Time.deltaTime;
		if(time>10){
			// Overshoot is kept so the next drop is not delayed.
			time-=10;
			GameController.instance.DropResources(Res,this);
		}
		// Highlight fires once per cycle in the final second.
		if(time>9 && !highlighted){
			highlighted = true;
			StartCoroutine(BuildingsController.instance.HighlightObject(gameObject,true));
		}else if(time<9 && highlighted)
			highlighted = false;
	}

	public virtual int[] Res{ 
		get{
			// Only four entries here, unlike the six in House and Laboratory; level 2 with the
			// bonus gives 4 of the third resource.
			return new int[]{0,0,Level * (BonusController.instance.IsActiveBonus(BonusType.buildings_x2)?2:1),0};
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
