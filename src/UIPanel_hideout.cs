/*
 * Builds a button panel for a building's hideout: one button per distinct hidden unit type plus a
 * final "all" button, each wired to pointer enter, exit and click handlers. Hovering a button
 * shows its highlight, scales it up and stores the matching unit type in unitToRelease through
 * GetUnit. A click then releases that type, or passes UnitType.unknown for the "all" button,
 * before closing the panel. OnMouseIn must therefore run before OnMouseClick for the click to act
 * on the hovered type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class UIPanel_hideout : UIPanel
{
	[NonSerialized]
	public static UIPanel_hideout instance;
	private bool mouseClick;
	private UnitType unitToRelease;

	public UIPanel_hideout()
	{
		unitToRelease = UnitType.unknown;
	}
	
	/// <summary>
	/// Maps a button to a unit type by its position in Buttons. Any position past the type array is
	/// the extra "all" button. For example, with 2 types and 3 buttons, the third button has index
	/// 2, which is at least 2, so it returns UnitType.all. An object that is not one of the buttons
	/// gives UnitType.unknown.
	/// </summary>
	public UnitType GetUnit(GameObject ob)
	{
		UnitType[] unitTypeArray = building.HideOutComponent.UnitToReleaseWithoutDoubles;
		int num = 0;
		Transform[] buttons = Buttons;
		int length = buttons.Length;
		for (int num1 = 0; num1 < length; num1++)
		{
			if (ob == buttons[num1].gameObject)
			{
				if (num >= unitTypeArray.Length)
				{
					return UnitType.all;
				}
				else
				{
					return unitTypeArray[num];
				}
			}
			num++;
		}
		return UnitType.unknown;
	}

	public override void SetupUI()
	{
		base.SetupUI();
		UnitType[] unitTypeArray = building.HideOutComponent.UnitToReleaseWithoutDoubles;
		// With no hidden units, only a log message is written and no buttons are set up.
		if (unitTypeArray.Length == 0)
		{
			Debug.Log("У этого здания нет cпрятанных юнитов");
		}
		else
		{
			// The extra slot is the "all" button that follows the per-type buttons.
			base.SetButtonCount(unitTypeArray.Length + 1, 70);
			int num = 0;
			Transform[] buttons = Buttons;
			int length1 = buttons.Length;
			for (int num1 = 0; num1 < length1; num1++)
			{
				// Copying the button into a loop-local variable gives each lambda its own button
				// rather than the last one in the loop.
				Transform button = buttons[num1];
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener((param) => OnMouseIn(button.gameObject));
				EventTrigger.Entry entry2 = new EventTrigger.Entry();
				entry2.eventID = EventTriggerType.PointerExit;
				entry2.callback.AddListener((param) => OnMouseOut(button.gameObject));
				EventTrigger.Entry entry3 = new EventTrigger.Entry();
				entry3.eventID = EventTriggerType.PointerClick;
				entry3.callback.AddListener((param) => OnMouseClick(button.gameObject));
				EventTrigger eventTrigger = (EventTrigger)buttons[num1].GetComponent(typeof(EventTrigger));
				// Clearing first keeps repeated SetupUI calls from stacking duplicate handlers on
				// reused buttons.
				eventTrigger.delegates.Clear();
				eventTrigger.delegates.Add(entry);
				eventTrigger.delegates.Add(entry2);
				eventTrigger.delegates.Add(entry3);
				// Icon names are the enum value's name, or "all" for the extra button, giving
				// paths such as "Art/GUI/Icons/hideout/all".
				object obj = (num >= unitTypeArray.Length ? (object)"all" : (object)unitTypeArray[num]);
				Image component = (Image)buttons[num1].GetComponent(typeof(Image));
				component.sprite = (Sprite)Resources.Load("Art/GUI/Icons/hideout/" + obj, typeof(Sprite));
				component.SetNativeSize();
				buttons[num1].gameObject.SetActive(true);
				buttons[num1].localScale = Vector3.one;
				((BoxCollider)buttons[num1].GetComponent(typeof(BoxCollider))).size = new Vector3(!component.sprite ? 50f : component.sprite.rect.width, !component.sprite ? 50f : component.sprite.rect.height, 1f);
				// The "hl" child carries the same sprite at alpha 0, so hover handlers only need
				// to change alpha to show or hide the highlight.
				Image image = (Image)buttons[num1].FindChild("hl").GetComponent(typeof(Image));
				image.sprite = component.sprite;
				Color color = image.color;
				color.a = 0f;
				image.color = color;
				image.SetNativeSize();
				buttons[num1].FindChild("inactive").active = false;
				num++;
			}
		}
	}

	public void Awake()
	{
		instance = this;
	}
	
	public override void OnMouseIn(GameObject ob)
	{
		Color color = ((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color;
		// Half alpha shows the highlight while the pointer is over the button.
		color.a = 0.5f;
		((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color = color;
		StartCoroutine_Auto(ButtomZoomIn(ob));
		iUI.instance.MouseAtUIPanelButton = true;
		// The hovered type is kept until a click uses it or a later hover replaces it.
		unitToRelease = GetUnit(ob);
		iUI.instance.UpdateInfo(building);
	}

	public override void OnMouseOut(GameObject ob)
	{
		Color color = ((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color;
		color.a = 0f;
		((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color = color;
		StartCoroutine_Auto(ButtomZoomOut(ob));
		iUI.instance.MouseAtUIPanelButton = false;
		if (!mouseClick)
		{
			building.selectedResource = null;
		}
		iUI.instance.UpdateInfo(building);
		GameController.instance.BuildingOut(building, true);
		mouseClick = false;
	}

	public override void OnMouseClick(GameObject ob)
	{
		if (unitToRelease == UnitType.all)
		{
			// The "all" button releases with UnitType.unknown instead of passing UnitType.all
			// through.
			building.HideOutComponent.ReleaseUnits(UnitType.unknown);
		}
		else
		{
			building.HideOutComponent.ReleaseUnits(unitToRelease);
		}
		// Resetting keeps a later click that had no fresh hover from reusing this type.
		unitToRelease = UnitType.unknown;
		GameController.instance.activeBuilding = null;
		// Running the exit handler clears the highlight, scale and hover flag before the panel
		// hides.
		OnMouseOut(ob);
		HideUI();
	}
	
	public virtual IEnumerator ButtomZoomIn(GameObject go)
	{
		float tmr = 0f;
		// tmr grows by ten times the frame time, so the zoom lasts about 0.1 s. Mathf.Lerp clamps
		// tmr, so the final frame lands exactly on 1.1.
		while (tmr < 1f)
		{
			tmr = tmr + Time.deltaTime * 10f;
			go.transform.localScale = new Vector3(Mathf.Lerp(1f, 1.1f, tmr), Mathf.Lerp(1f, 1.1f, tmr), 1f);
			yield return null;
		}
	}
	
	public virtual IEnumerator ButtomZoomOut(GameObject go)
	{
		float tmr = 0f;
		while (tmr < 1f)
		{
			tmr = tmr + Time.deltaTime * 10f;
			// Mirrors the zoom-in, shrinking from 1.1 back to 1 over the same time.
			go.transform.localScale = new Vector3(Mathf.Lerp(1.1f, 1f, tmr), Mathf.Lerp(1.1f, 1f, tmr), 1f);
			yield return null;
		}
	}
}
