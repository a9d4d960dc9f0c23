/*
 * Rocks the "main/bush" child's z rotation each frame, following a sine of up to 5 degrees.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class EnvRollingStone : EnvComponent {
	public virtual void Start() {
		StartCoroutine(Anim());
	}

	public virtual IEnumerator Anim() {
		Transform bush = transform.FindChild("main/bush");

		float ang = 0f;
		while (true) {
			// A lerp by deltaTime eases the angle toward the sine, so the swing trails behind it.
			ang = Mathf.Lerp(ang, Mathf.Sin (Time.realtimeSinceStartup*1)*5, Time.deltaTime);
			Vector3 angles = bush.eulerAngles;
			angles.z = ang;
			bush.eulerAngles = angles;
			yield return null;
		}
	}
}
