/*
 * Drives a sprite button on top of clickable. Start replaces OnDown and OnUp so presses swap the
 * btnUp and btnDown objects and forward to OnButtonDown and OnButtonUp. A disabled button ignores
 * both. Update fades the optional highlight sprite in while the pointer is over the button and out
 * otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class clickButton : clickable
{
	public GameObject btnUp;

	public GameObject btnDown;

	public GameObject btnDisabled;

	public GameObject btnHighlight;

	public Func<GameObject, object> OnButtonDown;

	public Func<GameObject, object> OnButtonUp;

	private bool _disabled;

	private float alfa;

	private tk2dBaseSprite hl;

	public override void Start()
	{
		OnDown = go => { clickDown(); };
		OnUp = go => { clickUp(); };
		// Applying the stored flag through the setter puts the up, down and disabled objects into
		// a matching state at startup.
		Disabled = _disabled;
		if ((bool)btnHighlight)
		{
			hl = (tk2dBaseSprite)btnHighlight.GetComponent(typeof(tk2dBaseSprite));
		}
	}

	public virtual void clickDown()
	{
		if (!_disabled)
		{
			if ((bool)btnUp)
			{
				btnUp.active = false;
			}
			if ((bool)btnDown)
			{
				btnDown.active = true;
			}
			if (OnButtonDown != null)
			{
				OnButtonDown(gameObject);
			}
			if ((bool)hl)
			{
				hl.active = false;
			}
		}
	}

	public virtual void clickUp()
	{
		if (!_disabled)
		{
			if ((bool)btnUp)
			{
				btnUp.active = true;
			}
			if ((bool)btnDown)
			{
				btnDown.active = false;
			}
			if (OnButtonUp != null)
			{
				OnButtonUp(gameObject);
			}
			if ((bool)hl)
			{
				hl.active = true;
				// Resetting the fade makes the highlight climb back from transparent after
				// release.
				alfa = 0f;
			}
		}
	}

	public virtual bool Disabled
	{
		get
		{
			return _disabled;
		}
		set
		{
			_disabled = value;
			if ((bool)btnUp)
			{
				btnUp.active = !_disabled;
			}
			if ((bool)btnDown)
			{
				btnDown.active = false;
			}
			if ((bool)btnDisabled)
			{
				btnDisabled.active = _disabled;
			}
		}
	}

	public virtual void ClickFunc(GameObject go)
	{
		if (!_disabled)
		{
			Debug.Log("OnClick:btn.name = " + name);
			OnClick(go);
		}
	}

	public override void Update()
	{
		if (!hl)
		{
			return;
		}
		if (MouseOver)
		{
			// At twice the delta time, a full fade from 0 to 1 takes half a second of Time2 time.
			alfa += Time2.deltaTime * 2f;
		}
		else
		{
			alfa -= Time2.deltaTime * 2f;
		}
		alfa = Mathf.Clamp(alfa, 0f, 1f);
		if (hl.color.a != alfa)
		{
			Color color = hl.color;
			color.a = alfa;
			hl.color = color;
		}
	}
}
