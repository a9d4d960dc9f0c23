/*
 * When a golem carrying an item arrives, plays the item's pouring animation, drops it here and
 * disables two colliders; a second later it switches this place's level and reports an upgrade.
 */
using UnityEngine;

using System;

[Serializable]
public class l4_bowlplace : GolemTarget
{
	public override void TargetReached(Golem golem)
	{
		//Полить цветок
		
        if (!golem.Pickup) return;
		golem.Pickup.ConnectedPoint = this.ConnectedPoint;
		
		Colliders[0].active = false;
		Colliders[1].active = false;
		
		var animator = golem.Pickup.GetComponentInChildren(typeof(Animator)) as Animator;
		animator.Play("pouring");
		
        golem.DropItem();
		
		StartCoroutine( FlowerAndBowlUp() );
	}
	
	System.Collections.IEnumerator FlowerAndBowlUp()
	{
		yield return new WaitForSeconds(1);
		
		// Places with two levels go to level 1, others to level 2.
		Level = Levels != 2 ? 2 : 1;
		GameController.instance.UpdateGameState(GameState.buildingupgrade, this);
	}
}
