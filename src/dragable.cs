/*
 * Makes an object follow the pointer while dragged. BeginDrag records the grab point and offsets,
 * then starts UpdatePosition, which moves the object each frame until EndDrag sets drag to End.
 * Movement can be clamped to limitBounds in local space. OnDragBegin, OnDrag and OnDragEnd report
 * the drag, and speed holds the pointer distance moved over the last frame.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class dragable : clickable
{
	private clickManager cm;
	public bool freezed;
	public dragType drag;
	[DoNotSerialize]
public CompilerGenerated.xv OnDragBegin;
	[DoNotSerialize]
public CompilerGenerated.xv OnDragEnd;
	[DoNotSerialize]
public CompilerGenerated.xw OnDrag;
	public bool limited;
	public Vector4 limitBounds;
	public bool dragDisable;
	private Vector2 _delta;
	private Vector3 clickOffset;
	private Vector3 offset;
	public float speed;
	public dragable()
	{
		drag = dragType.End;
		offset = Vector3.zero;
	}

	public virtual Vector2 clickPosition
	{
		get
		{
			Vector2 a = this._delta;
			// Flips y to top-down, e.g. screen height 720 and y 100 give 620.
			a.y = Screen.height - a.y;
			return a;
		}
	}

	public virtual Vector2 delta
	{
		get
		{
			return Input.mousePosition - (Vector3)this._delta;
		}
	}

	public virtual void BeginDrag(Vector2 p)
	{
		_delta = p;
		clickOffset = Input.mousePosition - (Vector3)p;
		// Offset is zeroed first so CalculateNewPos returns the raw pointer-based position, making
		// offset the gap from the object to it.
		offset = Vector3.zero;
		Vector3 newPos = CalculateNewPos();
		offset = transform.position - newPos;
		drag = dragType.Drag;
		if (OnDragBegin != null)
		{
			OnDragBegin(gameObject);
		}
		StartCoroutine_Auto(UpdatePosition());
	}

	public virtual void EndDrag()
	{
		// Returning early makes OnDragEnd fire once per drag.
		if (drag == dragType.End)
		{
			return;
		}
		drag = dragType.End;
		speed = 0;
		if (OnDragEnd != null)
		{
			OnDragEnd(gameObject);
		}
	}

	public virtual IEnumerator UpdatePosition()
	{
		Vector2 mPos = cursor.pos();
		while (drag == dragType.Drag)
		{
			{
				if (!freezed)
				{
				    transform.position = CalculateNewPos() + clickOffset;
				    if (limited)
				    {
				        // limitBounds holds min x, min y, max x, max y in x, y, z, w.
				        float clampedX = Mathf.Clamp(transform.localPosition.x, limitBounds.x, limitBounds.z);
				        Vector3 localPosition = transform.localPosition;
				        localPosition.x = clampedX;
				        transform.localPosition = localPosition;
				        float clampedY = Mathf.Clamp(transform.localPosition.y, limitBounds.y, limitBounds.w);
				        localPosition = transform.localPosition;
				        localPosition.y = clampedY;
				        transform.localPosition = localPosition;
				    }
				}
				if (OnDrag != null)
				{
				    // Unclamped drags report the pointer sample; clamped drags report the clamped
				    // local position.
				    if (!limited)
				    {
				        OnDrag((Vector3)mPos);
				    }
				    else
				    {
				        OnDrag(transform.localPosition);
				    }
				}
				yield return null;
				Vector2 prev_pos = mPos;
				mPos = mouse.Pos();
				// speed is the distance between successive samples; EndDrag resets it to zero.
				speed = (prev_pos - mPos).magnitude;
			}
		}
	}

	public virtual Vector3 CalculateNewPos()
	{
		Vector2 mousePos = mouse.Pos();
		Vector3 pos = cursor.pos();
		pos.z = transform.position.z;
		pos += offset;
		return pos;
	}

	public override void Start()
	{
		cm = clickManager.instance;
	}
	[Serializable]
	public enum dragType
	{
		Begin,
		Drag,
		End,
	}
}
