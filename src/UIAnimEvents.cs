/*
 * Handles three star animation-end events. Each one shows the "back" child of the numbered star,
 * hides every sprite under the matching flying copy, stops that copy's particle effect and starts
 * Shake. Events 2 and 3 return early when their flying copy is inactive. Shake moves the
 * grandparent transform vertically for about half a second and then settles it. All shakes share
 * the shakeAnim flag, which lets a new shake cut short one that is running.
 */
using System.Collections;
using UnityEngine;

public class UIAnimEvents : MonoBehaviour 
{
	public bool shakeAnim;
	public void StarFlyEnd1()
	{
		Transform star_1 = transform.FindChild("1");
		star_1.FindChild("back").active = true;
		
		// The true argument also collects sprites on inactive children, so every sprite in the
		// flying copy is hidden.
		foreach (tk2dSprite spr in transform.FindChild("star_fly_1").GetComponentsInChildren(typeof(tk2dSprite), true))
			spr.renderer.enabled = false;
		
		((ParticleSystem)transform.FindChild("star_fly_1/fx").GetComponent(typeof(ParticleSystem))).Stop();
		StartCoroutine(Shake());
	}
	
	public void StarFlyEnd2()
	{
		if (!transform.FindChild("star_fly_2").active) return;
		Transform star_1 = transform.FindChild("2");
		star_1.FindChild("back").active = true;
		
		foreach (tk2dSprite spr in transform.FindChild("star_fly_2").GetComponentsInChildren(typeof(tk2dSprite), true))
			spr.renderer.enabled = false;
		
		((ParticleSystem)transform.FindChild("star_fly_2/fx").GetComponent(typeof(ParticleSystem))).Stop();
        StartCoroutine(Shake());
	}
	
	public void StarFlyEnd3()
	{
		if (!transform.FindChild("star_fly_3").active) return;
		Transform star_1 = transform.FindChild("3");
		star_1.FindChild("back").active = true;
		
		foreach (tk2dSprite spr in transform.FindChild("star_fly_3").GetComponentsInChildren(typeof(tk2dSprite), true))
			spr.renderer.enabled = false;
		
		((ParticleSystem)transform.FindChild("star_fly_3/fx").GetComponent(typeof(ParticleSystem))).Stop();
		StartCoroutine(Shake());
	}
	
	public IEnumerator Shake()
	{
		// A shake that is already running is told to stop by clearing the flag. This shake then
		// waits one frame so the earlier loop can see the cleared flag before the flag is raised
		// again.
		if (shakeAnim)
		{ shakeAnim = false; yield return null; }
		
		shakeAnim = true;
		
		var w = transform.parent.parent;
		var tmr = 0f;

		// tmr grows at twice real time and the loop stops at 1, so the motion lasts about 0.5
		// seconds.
		while (tmr < 1 && shakeAnim)
        {
            tmr += Time.deltaTime * 2;

			Vector3 lp = w.localPosition;
			// y moves from -29 up to -25 along a quarter sine wave; for example, tmr 0.5 gives -29
			// + 0.707 * 4, about -26.17.
			lp.y = -29 + Mathf.Sin(tmr * Mathf.PI / 2f) * 4;
			w.localPosition = lp;
			yield return null;
        }

		// The snap to rest happens only if no other shake cleared the flag, and it also sets x and
		// z to zero.
		if (shakeAnim)
			w.localPosition = new Vector3(0, -25, 0);
		
		shakeAnim = false;
	}
}
