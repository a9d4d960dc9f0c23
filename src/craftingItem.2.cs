/*
 * Drives one crafting ribbon and its entries. PanelSwitch slides the ribbon panel down or up by
 * itemCount times itemSize, resizes the parent container to follow it and turns the toggle arrow.
 * A _panelOpen flag tracks the current state and panelOpening blocks overlapping animations. Hover
 * makes the entry scale up slightly, and enter, exit and click are forwarded to
 * CraftingPanel.instance.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class craftingItem : MonoBehaviour
{
	private bool _panelOpen;
	private bool panelOpening;
	public int ribbonClosedPosition;
	public int ribbonOpenPosition;
	public int itemSize;
	
	/// <summary>
	/// Read again on every animation frame, so the slide distance follows the current item count.
	/// </summary>
	public int itemCount
	{
		get
		{
			return CraftingPanel.instance.GetItemsCount(transform);
		}
	}
	
	public bool panelOpen
	{
		get
		{
			return _panelOpen;
		}
	}
	
	public virtual void PanelSwitch(GameObject go)
	{
		StartCoroutine_Auto(_PanelSwitch(go));
	}
	
	/// <summary>
	/// The toggle object's first child is the arrow, its parent is the sliding panel and its
	/// grandparent is the container that is resized.
	/// </summary>
	public virtual IEnumerator _PanelSwitch(GameObject go)
	{
		// A toggle that arrives mid-animation is dropped, not queued.
		if (panelOpening)
		{
			yield break;
		}
		Transform arrow = go.transform.GetChild(0);
		panelOpening = true;
		RectTransform panel = (RectTransform)go.transform.parent.GetComponent(typeof(RectTransform));
		RectTransform container = (RectTransform)go.transform.parent.parent.GetComponent(typeof(RectTransform));
		float tmr = 0f;
		if (!_panelOpen)
		{
			while (tmr < 1f)
			{
				tmr = tmr + Time.deltaTime * 2f;
				// Opening over about 0.5 s: with 3 items of size 84 and the closed position 170, y
				// goes from 170 to 170 − 252 = −82.
				float single = Mathf.Lerp((float)ribbonClosedPosition, (float)(ribbonClosedPosition - itemCount * itemSize), tmr);
				Vector3 vector3 = panel.localPosition;
				vector3.y = single;
				panel.localPosition = vector3;
				// The container height is 120 plus the distance slid, so it reaches 372 in the
				// 3-item example.
				float single3 = 120f + (ribbonClosedPosition - panel.localPosition.y);
				Vector2 sizeDelta = container.sizeDelta;
				sizeDelta.y = single3;
				container.sizeDelta = sizeDelta;
				// The arrow turns from 270 to 90 degrees while opening. The closing branch
				// reverses this.
				float single6 = Mathf.Lerp(270f, 90f, tmr);
				Quaternion localRotation = arrow.localRotation;
				Vector3 vector34 = localRotation.eulerAngles;
				vector34.z = single6;
				localRotation.eulerAngles = vector34;
				arrow.localRotation = localRotation;
				yield return null;
			}
			// The state only flips once the loop finishes, so the state reads as unchanged while
			// the animation runs.
			_panelOpen = true;
		}
		else
		{
			while (tmr < 1f)
			{
				tmr = tmr + Time.deltaTime * 2f;
				// Closing runs the same slide in reverse, from the open offset back to
				// ribbonClosedPosition.
				float single9 = Mathf.Lerp((float)(ribbonClosedPosition - itemCount * itemSize), (float)ribbonClosedPosition, tmr);
				Vector3 vector38 = panel.localPosition;
				vector38.y = single9;
				panel.localPosition = vector38;
				float single12 = 120f + (ribbonClosedPosition - panel.localPosition.y);
				Vector2 vector23 = container.sizeDelta;
				vector23.y = single12;
				container.sizeDelta = vector23;
				float single15 = Mathf.Lerp(90f, 270f, tmr);
				Quaternion quaternion2 = arrow.localRotation;
				Vector3 vector40 = quaternion2.eulerAngles;
				vector40.z = single15;
				quaternion2.eulerAngles = vector40;
				arrow.localRotation = quaternion2;
				yield return null;
			}
			_panelOpen = false;
		}
		panelOpening = false;
	}
	
	public virtual void OnEnter(Transform ob)
	{
		CraftingPanel.instance.ShowInfo(ob);
	}

	public virtual void OnExit()
	{
		CraftingPanel.instance.ShowInfo(null);
	}

	public virtual void OnClick()
	{
		CraftingPanel.instance.Craft(transform);
	}
	
	public virtual IEnumerator ButtomZoomIn()
	{
		float tmr = 0f;
		while (tmr < 1f)
		{
			// The hover zoom between 0.7 and 0.75 scale takes about 0.1 s, and Lerp clamping ends
			// it exactly on the target.
			tmr = tmr + Time.deltaTime * 10f;
			transform.localScale = new Vector3(Mathf.Lerp(0.7f, 0.75f, tmr), Mathf.Lerp(0.7f, 0.75f, tmr), 1f);
			yield return null;
		}
	}
	
	public virtual IEnumerator ButtomZoomOut()
	{
		float tmr = 0f;
		while (tmr < 1f)
		{
			tmr = tmr + Time.deltaTime * 10f;
			transform.localScale = new Vector3(Mathf.Lerp(0.75f, 0.7f, tmr), Mathf.Lerp(0.75f, 0.7f, tmr), 1f);
			yield return null;
		}
	}
	
	/// <summary>
	/// Unity sends these mouse messages to objects with colliders, which start the hover zoom.
	/// </summary>
	public virtual void OnMouseEnter()
	{
		StartCoroutine_Auto(ButtomZoomIn());
	}

	public virtual void OnMouseExit()
	{
		StartCoroutine_Auto(ButtomZoomOut());
	}

	public void Main()
	{
	}

	public craftingItem()
	{
		// These are defaults that serialized values set on the component replace.
		ribbonClosedPosition = 170;
		ribbonOpenPosition = -85;
		itemSize = 84;
	}
}
