/*
 * Exposes the first child's local x and y rotation in degrees as two properties. Each setter
 * writes one Euler component and sends it back through the rotation.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentWaterfall : EnvComponent {

	public virtual void Start() {
	}

	public virtual float FoamAngleX {
		get {
			// The value is read back from the quaternion, so it falls in 0 to 360; setting -30
			// reads back as 330.
			return transform.GetChild(0).localRotation.eulerAngles.x;
		}
		set {
			Quaternion rotation = transform.GetChild(0).localRotation;
			Vector3 angles = rotation.eulerAngles;
			angles.x = value;
			rotation.eulerAngles = angles;
			transform.GetChild(0).localRotation = rotation;
		}
	}

	public virtual float FoamAngleY {
		get {
			return transform.GetChild(0).localRotation.eulerAngles.y;
		}
		set {
			Quaternion rotation = transform.GetChild(0).localRotation;
			Vector3 angles = rotation.eulerAngles;
			angles.y = value;
			rotation.eulerAngles = angles;
			transform.GetChild(0).localRotation = rotation;
		}
	}

}
