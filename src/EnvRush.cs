/*
 * Swings the z rotation of the "main/v1" and "main/v2" children by up to 5 degrees each frame. The
 * two sines have different periods, so the stalks move out of step, and real time drives them, so
 * the game's time scale does not affect them.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class EnvRush : EnvComponent {
	public virtual void Start() {
		StartCoroutine(Anim());
	}

	public virtual IEnumerator Anim() {
		Transform v1 = transform.FindChild("main/v1");
		Transform v2 = transform.FindChild("main/v2");

		while (true) {
			Vector3 angles1 = v1.eulerAngles;
			angles1.z = Mathf.Sin (Time.realtimeSinceStartup*1)*5;
			v1.eulerAngles = angles1;
			Vector3 angles2 = v2.eulerAngles;
			angles2.z = Mathf.Sin (Time.realtimeSinceStartup*0.7f)*5;
			v2.eulerAngles = angles2;
			yield return null;
		}
	}
}
