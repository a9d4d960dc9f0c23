/*
 * A tree that refills on a timer. When work stops, it plays the empty animation, becomes not
 * accessible and starts counting. After maxTime seconds it becomes accessible again and refreshes
 * the game state and info panel. It plays a renew sound when the game timer is nonzero. While the
 * tree is empty, the info slider shows the refill fraction and the description is blank.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityEngine.UI;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class inf_tree : BuildingComponent
{
	float maxTime;
	float time;
	bool notAccessable;
    Animator animator;

	public inf_tree()
	{
        maxTime = 5;
	}

    public override void Start()
    {
        base.Start();
        animator = (Animator)transform.GetComponentInChildren(typeof(Animator));

    }

 
    public override ReachableType GetReachable()
	{
        var r = ReachableType.reachable;
        if(notAccessable) r = ReachableType.notaccessable;
		return r;
	}

	public override void UnitStopWork(Unit unit)
	{
		base.UnitStopWork(unit);
		TreeTake();
	}

	public virtual void TreeTake()
	{
        animator.SetTrigger("makeEmpty");
		notAccessable = true;
		// The timer callback and progress hook exist only while the tree is empty. TreeRise clears
		// both.
		UpdateState = updateState;
		InfoProgressHook = updateProgress;
	}

	public virtual void TreeRise()
	{
		notAccessable = false;
		UpdateState = null;
		InfoProgressHook = null;
        GameController.instance.UpdateGameState(GameState.buildingupgrade, new inf_tree[] { this }); 
		iUI.instance.UpdateInfo();


	}

	public virtual void updateState()
	{
		time += Time.deltaTime;
		if(time > maxTime)
		{
			// The timer resets so the next emptying counts from zero.
			time = 0;
			TreeRise();
            if (TimerController.instance.TimeCurrent != 0) {
					    bgMusic.inst.play("renew");
                }

		}
	}
	
	public virtual void updateProgress(Slider slider)
	{
		StartCoroutine_Auto(updateProgressAnim(slider));
    }
	
	public override System.Collections.IEnumerator updateProgressAnim(Slider slider)
	{
		while(true)
		{
			// For example, 2.5 seconds of 5 gives a slider value of 0.5.
			slider.value =  time/maxTime;
			yield return null;
			// Stops once the slider is inactive or another building is selected.
			if(!slider.active || GameController.instance.activeBuilding != this) 
				break;
		}
	}
	
	public override String GetInfoDesc()
	{
		return !notAccessable ? Runtime.RuntimeServices.op_Addition(this.building.Name, "_info") : String.Empty;
	}
}
