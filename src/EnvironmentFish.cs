/*
 * Starts the first child's "decorFishAnimation" at a random point within its length, so each fish
 * begins at a different moment of the cycle.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentFish : EnvComponent {

	public virtual void Start() {
		Animation animation = transform.GetChild(0).GetComponent<Animation>();
		animation["decorFishAnimation"].time = Random.value*animation["decorFishAnimation"].length;
		animation.Play("decorFishAnimation");
	}
}
