/*
 * Loads environment art from Resources, parents it under /Level/Env and tracks each spawned
 * EnvComponent in an array. Add and Del rebuild that array, and Clear destroys every tracked
 * object and empties it. The static instance is set in Awake, so it is null if read before then.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnvController : MonoBehaviour {
	[System.NonSerialized]
	public static EnvController instance;
	private Transform _root;
	public EnvComponent[] Environments;

	public virtual void Awake() {
		instance = this;
	}
	
	public virtual Transform Root {
		get {
			// The lookup is lazy and cached; if /Level/Env is missing, Find returns null and
			// .transform throws.
			if (!_root) _root = GameObject.Find("/Level/Env").transform;
			return _root;
		}
	}
	
	public virtual void Clear() {
		foreach (EnvComponent ui in Environments)
			GameObject.Destroy(ui.gameObject);
		Environments = new EnvComponent[0];
	}

	public virtual EnvComponent Add(string name, string collection) {
		GameObject go = null;
		EnvComponent env = null;
		// A sprite at the path wins; a prefab is tried only if none loads, and if neither exists
		// Add returns null without changing Environments.
		Sprite s = Resources.Load("Art/Environments/" + collection + "/" + name, typeof(Sprite)) as Sprite;
		if (!s) {
			go = Resources.Load("Art/Environments/" + collection + "/" + name, typeof(GameObject)) as GameObject;
			if (!go) return null;
			go = (GameObject)Instantiate(go);
			go.name = collection + "_" + name;
			Animator animator = go.GetComponent<Animator>();
			// An empty state name with a random normalized time starts the default state at a
			// random point, so several copies start out of phase.
			if (animator) animator.Play(string.Empty, 0, UnityEngine.Random.value);
		} else {
			go = new GameObject(collection + "_" + name);
			go.AddComponent<SpriteRenderer>().sprite = s;
		}
		go.transform.SetParent(Root);
		env = go.GetComponent<EnvComponent>();
		// A prefab may already carry EnvComponent; a sprite object never does, so one is added.
		if (!env) env = go.AddComponent<EnvComponent>();
		env.Name = name;
		env.Collection = collection;
		List<EnvComponent> added = new List<EnvComponent>(Environments);
		added.Add(env);
		Environments = added.ToArray();
		return env;
	}
	
	public virtual void Del(EnvComponent env) {
		if (!env) return;
		List<EnvComponent> list = new List<EnvComponent>(Environments);
		// Remove drops only the first match; Destroy takes effect at the end of the frame.
		list.Remove(env);
		Environments = list.ToArray();
		Destroy(env.gameObject);
	}
}
