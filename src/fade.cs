/*
 * Fades a full-screen black sprite in and out. In raises alpha from 0 to 1, runs the callback at
 * full black, then starts Out, which lowers alpha to 0 and hides the renderer. state is 1 while
 * fading in, 2 while fading out and 0 when idle; fading is true while the sprite is shown.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class fade : MonoBehaviour
{
	[NonSerialized]
public static fade instance;
	private float tmr;
	private tk2dSlicedSprite spr;
	public float progress;
	public int state;
	public fade()
	{
	}

	public virtual void Awake()
	{
		instance = this;
		renderer.enabled = false;
		spr = (tk2dSlicedSprite)GetComponent(typeof(tk2dSlicedSprite));
		spr.dimensions = new Vector2(Screen.width, Screen.height);
	}

	public virtual IEnumerator In(CompilerGenerated.xn f)
	{
		this.spr.dimensions = new Vector2(Screen.width, Screen.height);
		renderer.enabled = true;
		tk2dSlicedSprite spr = (tk2dSlicedSprite)GetComponent(typeof(tk2dSlicedSprite));
		tmr = 0;
		state = 1;
		while (tmr < 1)
		{
			// Adding twice the frame delta makes tmr reach 1 in about half a second; progress
			// mirrors it as a percentage.
			tmr = tmr + Time2.deltaTime * 2f;
			((tk2dBaseSprite)spr).color = new Color((float)0, (float)0, (float)0, tmr);
			progress = tmr * 100f;
			yield return null;
		}
		progress = 100;
		if (f != null)
		{
			f();
		}
		StartCoroutine_Auto(Out());
	}

	public virtual IEnumerator Out()
	{
		this.spr.dimensions = new Vector2(Screen.width, Screen.height);
		// Waits until In has set progress to exactly 100.
		while (progress != 100)
		{
			yield return null;
		}
		state = 2;
		tk2dSlicedSprite spr = (tk2dSlicedSprite)GetComponent(typeof(tk2dSlicedSprite));
		tmr = 0;
		while (tmr < 1)
		{
			tmr = tmr + Time2.deltaTime * 2f;
			((tk2dBaseSprite)spr).color = new Color((float)0, (float)0, (float)0, 1 - tmr);
			yield return null;
		}
		renderer.enabled = false;
		state = 0;
	}

	public virtual bool fading
	{
		get
		{
			return renderer.enabled;
		}
	}

	public virtual void Main()
	{
	}
}
