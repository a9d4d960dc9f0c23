/*
 * Waits a random 0 to 1.1 seconds once, then plays "wind" on every child Animator.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DecorGrass2 : EnvComponent {
	public virtual void Start() {
		StartCoroutine(playAnimation());
	}
	public virtual IEnumerator playAnimation() {
		// Inactive children are included.
		var animators = gameObject.transform.GetComponentsInChildren (typeof(Animator), true);
		yield return new WaitForSeconds(Random.Range (0f,1.1f));
		foreach (Animator animator in animators) animator.Play("wind");
	}
}
