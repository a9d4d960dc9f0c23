/*
 * Parameterless handlers on an object under a Worker or Golem: they find and cache the parent unit
 * on first use, play the worker's dig effect chosen by FXAnim, play a golem hit sound, and
 * activate a chain object.
 */
using UnityEngine;

public class UnitAnimEvents : MonoBehaviour {
	Worker worker;
	Golem golem;
	ParticleSystem[] fx;
	
	public virtual void InitWorker() {
		if (worker != null) return;
		worker = GetComponentInParent(typeof(Worker)) as Worker;
		if (!worker) print("worker script not found!"); else {
			// Order matches FXAnims: wood, stone, crystall.
			fx = new ParticleSystem[] {
				(worker.transform.FindChild("sfx/dig_wood").GetComponent(typeof(ParticleSystem)) as ParticleSystem),
				(worker.transform.FindChild("sfx/dig_stone").GetComponent(typeof(ParticleSystem)) as ParticleSystem),
				(worker.transform.FindChild("sfx/dig_crystall").GetComponent(typeof(ParticleSystem)) as ParticleSystem)
			};
		}
	}

	public virtual void InitGolem() {
		if (golem != null) return;
		golem = GetComponentInParent(typeof(Golem)) as Golem;
		if (!golem) print("golem script not found!");
	}

	public virtual void WoodSnd() {
		if (!worker) InitWorker();
		
		// fx[0]'s parent is the shared "sfx" object, so moving it 100 below the target building's
		// PosZ moves all three effects.
		float z = worker.TargetBuilding.PosZ - 100;
		Vector3 v = fx[0].transform.parent.position;
		v.z = z;
		fx[0].transform.parent.position  = v;
		switch (worker.FXAnim) {
			case Worker.FXAnims.Wood:
				fx[0].Play();
				break;
			case Worker.FXAnims.Stone:
				fx[1].Play();
				break;
			case Worker.FXAnims.Crystall:
				fx[2].Play();
				break;
		}
	}
	
	public virtual void GolemStrongKick() {
		bgMusic.inst.playforce("rock_hit");
	}
	
	public virtual void Frankenstein_chainDown() {
		transform.parent.FindChild("Frankenstein_chain").gameObject.SetActive(true);
	}
	public virtual void Main() {
	}

}
