/*
 * Makes a collider respond to the mouse by handing each Unity mouse callback to
 * clickManager.instance, which runs the OnIn, OnOut, OnDown, OnUp and OnClick delegates. Start
 * looks for child objects _a and _d. When both exist, the object acts as a button: _a is a hover
 * glow and _d a pressed image, kept in step with MouseOver and MouseDown by Update.
 */
using System;
using UnityEngine;

[Serializable]
[SerializeAll]
public class clickable : MonoBehaviour
{
	public string command;

	public doAfterClick afterClick;

	public bool ClickImportant;

	public bool MouseOver;

	public bool MouseDown;

	[DoNotSerialize]
	public CompilerGenerated.xv OnIn;

	[DoNotSerialize]
	public CompilerGenerated.xv OnOut;

	[DoNotSerialize]
	public CompilerGenerated.xv OnDown;

	[DoNotSerialize]
	public CompilerGenerated.xv OnUp;

	[DoNotSerialize]
	public CompilerGenerated.xv OnClick;

	private GameObject _a;

	private GameObject _d;

	private bool _isButton;

	private float _tmr;

	private float _prevTmr;

	public clickable()
	{
		afterClick = doAfterClick.nothing;
	}

	public virtual void Start()
	{
		Transform transform = this.transform.FindChild("_a");
		if ((bool)transform)
		{
			_a = transform.gameObject;
		}
		Transform transform2 = this.transform.FindChild("_d");
		if ((bool)transform2)
		{
			_d = transform2.gameObject;
		}
		_isButton = _a && _d;
		MouseOver = false;
		MouseDown = false;
		if (_isButton)
		{
			_a.renderer.enabled = true;
			_d.renderer.enabled = false;
			axiTools.SetColor(_a, new Color(1f, 1f, 1f, 0f));
		}
	}

	public virtual bool isButton
	{
		get
		{
			return _isButton;
		}
	}

	public virtual void Update()
	{
		if (_isButton)
		{
			// At three times the delta time, the glow takes a third of a second to fade fully in
			// or out.
			_tmr += Time.deltaTime * (float)(MouseOver ? 1 : (-1)) * 3f;
			_tmr = Mathf.Clamp(_tmr, 0f, 1f);
			if (_prevTmr != _tmr)
			{
				axiTools.SetColor(_a, new Color(1f, 1f, 1f, _tmr));
			}
			// The pressed image shows only while the button is both pressed and hovered, so moving
			// off it while held hides it.
			bool flag2 = MouseDown;
			if (flag2)
			{
				flag2 = MouseOver;
			}
			_d.renderer.enabled = flag2;
			_prevTmr = _tmr;
		}
	}

	public virtual void OnMouseEnter()
	{
		clickManager.instance.mouseIn(this);
	}

	public virtual void OnMouseExit()
	{
		clickManager.instance.mouseOut(this);
	}

	public virtual void OnMouseDown()
	{
		clickManager.instance.mouseDown(this);
	}

	public virtual void OnMouseUp()
	{
		clickManager.instance.mouseUp(this);
	}

	public virtual void OnMouseUpAsButton()
	{
		clickManager.instance.mouseClick(this);
	}

	public virtual void OnMouseDrag()
	{
		clickManager.instance.mouseDrag(this);
	}
}
