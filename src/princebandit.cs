/*
 * A unit whose state setter plays the "talk", "away" or "walk" clip for the states "Idle", "Fear"
 * and "Run".
 */
using UnityEngine;

[System.Serializable]
public class princebandit : UnitComponent {
	public override void Start () {
		base.Start ();
		// Set after base.Start, so it replaces the base speed.
		speed = 200;
		UnitStates = new[] { "Idle", "Fear", "Run" };
	}
	public override string CurrentState { set {
			if (unitState == value) return;
			Animator anim = GetComponentInChildren (typeof(Animator)) as Animator;
			unitState = value;
			if (unitState == "Idle") {
				anim.Play ("talk");
			} else if (unitState == "Fear") {
				anim.Play ("away");
			} else if (unitState == "Run") {
				anim.Play ("walk");
			}
		}
	}
}
