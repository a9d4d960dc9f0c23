/*
 * A berry bush that regrows after it is harvested. When a unit stops work, the bush drops to level
 * 0 and fires the growth animation. updateLevel is installed in LateInit and attaches the growth
 * timer and the progress hook only while Level is 0. After maxTime seconds the timer raises the
 * level and reports an upgrade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Berrybush : BuildingComponent {

	public float maxTime;
	float time;
	Transform res;
	int _resource;
	Animator animator;
	
	public Berrybush () {
		// Six seconds unless the serialized field holds another value.
		maxTime = 6;
	}
	
	public override void Awake () {
		base.Awake();
		animator = (Animator)transform.FindChild("Holder/Strawberry").GetComponent(typeof(Animator));
	}

	public override void LateInit () {
		UpdateLevel=updateLevel;
		// Starts grown, so updateLevel leaves the timer detached.
		Level = 1;
	}
	
	public override void UnitStopWork ( Unit unit ) {
		base.UnitStopWork(unit);
		Level = 0;
		animator.SetTrigger("growth");
	}
	
	public virtual void updateLevel () {
		UpdateState = updateState;
		InfoProgressHook = updateProgress;
		// Both hooks are set first and then cleared for any level other than 0.
		if ( Level != 0 ) {
			UpdateState=null;
			InfoProgressHook=null;
		}
		if ( Level==0) bgMusic.inst.play("pickupres");
	}
	
	public virtual void updateState () {
		if ( Blocked ) return;
		time += Time.deltaTime;
		if ( time>maxTime ) {
			// Resets to zero, dropping any overshoot; with maxTime 6 the level rises on the first
			// frame where time exceeds 6.
			time=0;
			Level = Level + 1;
			GameController.instance.UpdateGameState(GameState.buildingupgrade,this);
			// The renew sound is skipped while TimeCurrent is 0.
			if (TimerController.instance.TimeCurrent==0) return;
			bgMusic.inst.play("renew");
		}
	}

	public virtual void updateProgress (Slider slider) {
		StartCoroutine(updateProgressAnim(slider));
	}
	
	public override IEnumerator updateProgressAnim (Slider slider) {
		while ( true ) {
			slider.value = time/maxTime;
			yield return null;
			// The check runs after the yield, so the slider is set at least once. The loop ends
			// when the slider is inactive or another building becomes active.
			if ( ! slider.active || GameController.instance.activeBuilding!=this ) break;
		}
	}

}
