/*
 * Bobs the first child up and down on a sine wave for as long as the object runs. Each island gets
 * a random phase, a speed of 0.5 to 1.5 and an amplitude of 3 to 7.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class EnvIsland : EnvComponent {

	public virtual void Start() {
		StartCoroutine(Anim());
	}

	public virtual IEnumerator Anim() {
		Transform ui = transform.GetChild(0);
		float start = Random.value*100;
		float speed = 0.5f+Random.value;
		float amp = 3+Random.value*4;

		while (true) {
			Vector3 position = ui.localPosition;
			position.y = Mathf.Sin((Time.realtimeSinceStartup+start)*speed)*amp;
			ui.localPosition = position;
			yield return null;
		}
	}
}
