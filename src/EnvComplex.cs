/*
 * Treats the direct children of a "main" child as named parts that can be listed and switched on
 * or off by name. Awake runs the base setup first, then gathers these parts in child order and
 * activates them. Name lookups act on the first matching part, and an unknown name reads as false.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class EnvComplex : EnvComponent {

	public override void Awake() {
		base.Awake();

		elements = new Transform[0];
		Transform main = transform.FindChild("main");
		if (!main) return;
		foreach (Transform ui in main) {
			elements = elements.Concat(new[] { ui }).ToArray();
			ui.active = true;
		}
	}

	public virtual string[] names {
		get {
			string[] ret = new string[0];
			for (int i = 0; i<elements.Length; i++) ret = ret.Concat(new[] { elements[i].name }).ToArray();
			return ret;
		}
	}

	public virtual bool getName(string name) {
		for (int i = 0; i<elements.Length; i++) if (elements[i].name == name) return elements[i].active;
		return false;
	}

	public virtual void setName(string name, bool v) {
		for (int i = 0; i<elements.Length; i++) if (elements[i].name == name) {
			elements[i].active = v;
			break;
		}
	}

	public Transform[] elements;

}
