/*
 * Plays the "OnClick" state on its own Animator when clicked, if there is one.
 */
using UnityEngine;

[System.Serializable]
public class EnvClickable:EnvComponent
{
	public virtual void OnMouseDown()
	{
		Animator a = GetComponent<Animator>();
		if (a) a.Play ("OnClick");
	}
}
