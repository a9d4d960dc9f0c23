/*
 * A slow unit whose state setter fires an animator trigger instead of playing a clip directly.
 */
using UnityEngine;

[System.Serializable]
public class rat : UnitComponent {
	public override void Start () {
		base.Start ();
		speed = 60;
		UnitStates = new[] { "Idle", "Walk", "Fly", "Landing" };
	}
	public override string CurrentState { set {
			if (unitState == value) return;
			Animator anim = GetComponentInChildren (typeof(Animator)) as Animator;
			// "Idle", "Run", "Fly" and "Landing" each fire their trigger; any other value is only
			// stored.
			unitState = value;
			if (unitState == "Idle") {
				anim.SetTrigger("idle");
			} else if (unitState == "Run") {
				anim.SetTrigger("walk");
			} else if (unitState == "Fly") {
				anim.SetTrigger("fly");
			} else if (unitState == "Landing") {
				anim.SetTrigger("landing");
			}
		}
	}
}
