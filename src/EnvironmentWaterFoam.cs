/*
 * Plays "water_foam" on the first child's Animator from a random normalised start time, and
 * exposes this object's local z rotation in degrees as FoamAngle.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentWaterFoam : EnvComponent {

	public virtual void Start() {
		Animator animator = transform.GetChild(0).GetComponent<Animator>();
		animator.Play("water_foam", -1, Random.value);
	}

	public virtual float FoamAngle {
		get {
			return transform.localRotation.eulerAngles.z;
		}
		set {
			Quaternion rotation = transform.localRotation;
			Vector3 angles = rotation.eulerAngles;
			angles.z = value;
			rotation.eulerAngles = angles;
			transform.localRotation = rotation;
		}
	}

}
