/*
 * Animates one resource pickup. Init sets the type, sound and delay, then starts Animate, which
 * throws the sprite out in a bouncing arc, rests it for up to five seconds and starts FlyAway.
 * Hovering the sprite sets mouseover, which cuts both waits short. FlyAway moves the sprite to the
 * matching counter in the top panel and credits one unit, while FastAway credits at once; both end
 * by deactivating the object.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class ResDropped : MonoBehaviour
{
	private bool mouseover;
	private int resType;
	private bool usesound;
	private float delay;

	public ResDropped()
	{
	}

	public virtual void Start()
	{
		// Hovering over the first child's clickable marks the pickup as touched.
		var component = (clickable) transform.GetChild(0).GetComponent(typeof (clickable));
		component.OnIn = go => MouseIn();
	}

	public virtual void Init(int r, bool sound, float d)
	{
		// Resets all state so a reused object starts fresh.
		mouseover = false;
		resType = 0;
		usesound = false;
		delay = 0;
		SetResource(r);
		UseSound(sound);
		SetDelay(d);
		StartCoroutine(Animate());
	}

	public virtual void SetDelay(float d)
	{
		delay = d;
	}

	public virtual void UseSound(bool sound)
	{
		usesound = sound;
	}

	public virtual void SetResource(int r)
	{
		resType = r;
		var component = (SpriteRenderer) transform.GetChild(0).GetComponent(typeof (SpriteRenderer));
		// r indexes both this table and FlyAway's panel names, so both need values 0–5 in the same
		// order.
		string[] array = {"wood", "food", "crystal", "water", "alchemy", "coin"};
		component.sprite =
			(Sprite) Resources.Load("Art/ResoursesUI/" + array[r], typeof (Sprite));
	}

	public virtual IEnumerator Animate()
	{
		if (usesound)
			bgMusic.inst.playforce("drop_resource", 4);
		Transform t = transform.GetChild(0);
		t.localPosition = new Vector3(0f, 0f, -100f);
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		// Picks an angle in radians between 120° and 240°. With x = sin·d and y = cos·d, the
		// sprite lands below its start, 25 to 35 units away.
		float angle = (120 + Random.value*120f) * 3.1415927f/180f;
		float distance = 25f + Random.value*10f;
		float tmr = 0;
		float bounce = 0f;
		Tutorial.instance.L04_2(t, MouseOver);
		while (tmr < 1 && !mouseover)
		{
			tmr += Time.deltaTime;
			Vector3 position = t.localPosition;
			position.x = Mathf.Lerp(0f, Mathf.Sin(angle)*distance, tmr);
			t.localPosition = position;
			position = t.localPosition;
			position.y = Mathf.Lerp(0f, Mathf.Cos(angle)*distance, tmr);
			t.localPosition = position;
			// Makes three half-sine hops over the first second, their height shrinking from 30 to
			// 0.
			bounce = Mathf.Abs(Mathf.Sin(tmr*3*3.1415927f))*Mathf.Lerp(30f, 0f, tmr);
			position = t.localPosition;
			position.y = t.localPosition.y + bounce;
			t.localPosition = position;
			yield return null;
		}
		Vector3 rounded = t.localPosition;
		// Snaps the final spot to a whole unit plus 0.5 on both axes.
		rounded.x = Mathf.RoundToInt(t.localPosition.x) + 0.5f;
		t.localPosition = rounded;
		rounded = t.localPosition;
		rounded.y = Mathf.RoundToInt(t.localPosition.y) + 0.5f;
		t.localPosition = rounded;
		tmr = 0;
		while (tmr < 5 && !mouseover)
		{
			tmr += Time.deltaTime;
			yield return null;
		}
		StartCoroutine(FlyAway());
	}

	public virtual void MouseIn()
	{
		mouseover = true;
	}

	public virtual bool MouseOver()
	{
		return mouseover;
	}

	public virtual IEnumerator FlyAway()
	{
		// Setting mouseover also ends Animate's loops if they are still running.
		mouseover = true;
		string[] resnames = {"r1", "r2", "r3", "r4", "r5", "coins"};
		float tmr = 0;
		Transform t = transform.GetChild(0);
		Vector3 from = t.position;
		Vector3 to = iUI.instance.root.FindChild("upperPanel/panel/" + resnames[resType]).position;
		to.z = from.z;
		while (tmr < 1)
		{
			// Doubling the step makes the flight take about half a second.
			tmr += Time.deltaTime * 2;
			t.position = Vector3.Slerp(from, to, tmr);
			yield return null;
		}
		// Unity's bool conversion is false once the object is destroyed, so no resource is added
		// in that case.
		if (!(bool) gameObject)
			yield break;
		var array = new int[6];
		array[resType] = 1;
		iUI.instance.AddResources(array);
		Destroy();
	}

	public virtual void FastAway()
	{
		var array2 = new int[6];
		array2[resType] = 1;
		iUI.instance.AddResources(array2);
		Destroy();
	}

	/// <summary>
	/// Only deactivates the object; it is not destroyed.
	/// </summary>
	public virtual void Destroy()
	{
		gameObject.SetActive(false);
	}

	public virtual void Main()
	{
	}
}
