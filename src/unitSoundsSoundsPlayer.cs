/*
 * Receives animation events for units and decor. It plays named sounds through bgMusic, starts the
 * owning worker's particles on axe and spade strikes, and forwards panel-counter and
 * building-removal calls. The worker is looked up on the grandparent transform the first time it
 * is needed and then cached.
 */
using UnityEngine;

public class unitSoundsSoundsPlayer : MonoBehaviour 
{
	private Worker _worker;
	public Worker worker
	{
		get 
		{
			if (!_worker)
				_worker = (Worker)transform.parent.parent.GetComponent(typeof(Worker));
			return _worker;
		}
	}
	private int dog_sneeze;
	
	public void WorkAxe()
	{
		if (worker)
		{
			Worker.FXAnims FXAnim = worker.FXAnim;
			// Wood strikes play one sound and stone or crystal strikes play another; any other
			// FXAnim value plays nothing and starts no particles.
			if (FXAnim == Worker.FXAnims.Wood)
			{
				bgMusic.inst.playforce("workAxe", 2);
				worker.CurrentParticles.Play();
			}
			else
				if (FXAnim == Worker.FXAnims.Stone || FXAnim == Worker.FXAnims.Crystall)
				{
					bgMusic.inst.playforce("workPAxe", 2);
					worker.CurrentParticles.Play();
				}
		}	
	}
	
	public void WorkSpade()
	{
		// The shovel sound plays before any check, so it is heard even when the worker has no
		// particles.
		bgMusic.inst.playforce("workShovel");
        if (!worker.CurrentParticles) return;
		if (worker)
		{
			Worker.FXAnims FXAnim = worker.FXAnim;
			if (FXAnim == Worker.FXAnims.Wood)
				worker.CurrentParticles.Play();
			else
				if (FXAnim == Worker.FXAnims.Stone || FXAnim == Worker.FXAnims.Crystall)
					worker.CurrentParticles.Play();
		}	
	}

	public void RabitSound()
	{
		bgMusic.inst.play("el5_rabbit");
	}	
	public void DuckSound()
	{
		bgMusic.inst.play("el5_duck_quack");
	}	
	public void FrogSound()
	{
		bgMusic.inst.play("el5_frog");
	}	
	
    public void cePanelOpenCounterDecrease()
    {
        iUI.instance.cePanelOpenCounterDecrease(this.gameObject);
    }

    public void windowsWinnerStar()
    {
        bgMusic.inst.play("");
    }

	public void deleteL24_head()
	{
		BuildingComponent bc = BuildingsController.instance.GetBuildingByIndex("l24_head", 0);
		// The building is deleted only when a building with that name is found.
		if (bc) BuildingsController.instance.Del(bc, true);
	}
	
	public void DogSneeze()
	{
		// The post-increment compares the old count, so the sneeze plays on the first four calls
		// only.
		if (dog_sneeze++ > 3) return;
		bgMusic.inst.playforce("dog_sneeze");
	}
}
