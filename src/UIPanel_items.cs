/*
 * Shows the items a building gives at its current level as a row of buttons. When the building has
 * a buildingPlace, a final "X" button is appended that puts the building back onto its place.
 * Hovering an item stores it in building.selectedItem and refreshes the info views. A click either
 * hands the building to GameController.BuildingClick or runs the reset path. The mouseClick flag
 * lets a successful click keep selectedItem through the OnMouseOut that the click itself triggers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class UIPanel_items : UIPanel
{
	[NonSerialized]
	public static UIPanel_items instance;
	private bool mouseClick;
	
	/// <summary>
	/// Returns null for the trailing "X" button: the button's sibling index is compared with the
	/// last button index. Otherwise it returns the item at the same position as the button, or null
	/// if the object is not a button.
	/// </summary>
	public GiveItem GetItem(GameObject ob)
	{
		if ((bool)building.buildingPlace && ob.transform.GetSiblingIndex() == Buttons.Length - 1)
		{
			return null;
		}
		GiveItem[] giveItemArray = building.building.LevelParams[building.Level].GiveItems;
		int num = 0;
		Transform[] buttons = Buttons;
		int length1 = buttons.Length;
		for (int num1 = 0; num1 < length1; num1++)
		{
			if (ob == buttons[num1].gameObject)
			{
				return giveItemArray[num];
			}
			num++;
		}
		return null;
	}

	public override void SetupUI()
	{
		float panelSize = 92.3f;
		base.SetupUI();
		GiveItem[] giveItemArray = building.building.LevelParams[building.Level].GiveItems;
		// A building with no items but a buildingPlace still gets a panel holding only the "X"
		// button.
		if (giveItemArray.Length == 0 && !(bool)building.buildingPlace)
		{
			Debug.Log("У этого здания нет предметов");
		}
		else
		{
			// For example, 3 items plus a buildingPlace give 4 buttons, and the fourth is "X".
			base.SetButtonCount(giveItemArray.Length + (!(bool)building.buildingPlace ? 0 : 1), (int)panelSize);
			int num = 0;
			Transform[] buttons = Buttons;
			int length1 = buttons.Length;
			for (int num1 = 0; num1 < length1; num1++)
			{
				// The loop-local copy gives each handler lambda its own button.
				Transform button = buttons[num1];
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener((param) => OnMouseIn(button.gameObject));
				EventTrigger.Entry entry1 = new EventTrigger.Entry();
				entry1.eventID = EventTriggerType.PointerExit;
				entry1.callback.AddListener((param) => OnMouseOut(button.gameObject));
				EventTrigger.Entry entry2 = new EventTrigger.Entry();
				entry2.eventID = EventTriggerType.PointerClick;
				entry2.callback.AddListener((param) => OnMouseClick(button.gameObject));
				EventTrigger eventTrigger = (EventTrigger)buttons[num1].GetComponent(typeof(EventTrigger));
				// Clearing first keeps reused buttons from collecting duplicate handlers across
				// repeated setups.
				eventTrigger.delegates.Clear();
				eventTrigger.delegates.Add(entry);
				eventTrigger.delegates.Add(entry1);
				eventTrigger.delegates.Add(entry2);
				buttons[num1].gameObject.SetActive(true);
				Image component = (Image)buttons[num1].GetComponent(typeof(Image));
				// Item buttons load their icon by the inventory id of the item's name and are
				// shown at 0.71 scale. The "X" button keeps full scale.
				if (!building.buildingPlace || num != Buttons.Length - 1)
				{
					ItemParam itemParam = Inventory.instance.GetItemParam(giveItemArray[num].Name);
					component.sprite = (Sprite)Resources.Load("Art/Inventory/ui/" + itemParam.id, typeof(Sprite));
					buttons[num1].localScale = Vector3.one * 0.71f;
				}
				else
				{
					component.sprite = (Sprite)Resources.Load("Art/GUI/Icons/X", typeof(Sprite));
					buttons[num1].localScale = Vector3.one * 1f;
				}
				component.SetNativeSize();
				((BoxCollider)buttons[num1].GetComponent(typeof(BoxCollider))).size = new Vector3(!component.sprite ? 50f : component.sprite.rect.width, !component.sprite ? 50f : component.sprite.rect.height, 1f);
				Image image = (Image)buttons[num1].FindChild("hl").GetComponent(typeof(Image));
				image.sprite = component.sprite;
				Color color = image.color;
				color.a = 0f;
				image.color = color;
				image.SetNativeSize();
				buttons[num1].FindChild("inactive").active = false;
				// Each button runs its own show animation from the base panel.
				StartCoroutine_Auto(AnimShow(component));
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
		GiveItem giveItem;
		Color color = ((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color;
		color.a = 0.5f;
		((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color = color;
		iUI.instance.MouseAtUIPanelButton = true;
		giveItem = GetItem(ob);
		// A null item means the "X" button, so the info panel shows the destroy text instead of
		// item details.
		if (giveItem == null)
		{
			iUI.instance.UpdateInfo(building);
			InfoPanel.inst.UpdateInfo("BuildingPlace.destroy");
		}
		else
		{
			building.selectedItem = giveItem;
			GameController.instance.BuildingIn(building, true);
			iUI.instance.UpdateInfo(building);
		}
		// Forces the arrow cursor while the pointer is over a panel button.
		cursor.instance.ActiveCursor = CursorState.arrow;
	}

	public override void OnMouseOut(GameObject ob)
	{
		Color color = ((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color;
		color.a = 0f;
		((Image)ob.transform.FindChild("hl").GetComponent(typeof(Image))).color = color;
		iUI.instance.MouseAtUIPanelButton = false;
		// After a successful click, the selection survives this one exit call. The flag is reset
		// below so later exits clear it again.
		if (!mouseClick)
		{
			building.selectedItem = null;
		}
		iUI.instance.UpdateInfo(building);
		GameController.instance.BuildingOut(building, true);
		mouseClick = false;
	}

	public override void OnMouseClick(GameObject ob)
	{
		GiveItem giveItem = GetItem(ob);
		if (giveItem == null)
		{
			// Reset path: hide the panel, reactivate the place, take the building out of focus and
			// hand the building to the place to reset.
			iUI.instance.HideUIPanel();
			BuildingPlace component = building.buildingPlace;
			component.active = true;
			building.BuildingOut(null);
			component.ResetBuilding(building);
			OnMouseOut(ob);
		}
		else
		{
			// A true result keeps the selection through the OnMouseOut below.
			if (GameController.instance.BuildingClick(building))
			{
				mouseClick = true;
			}
			else if (GameController.instance.reachableType == ReachableType.noresouces)
			{
				return;
			}
			// Any other outcome clears the active building and runs the exit handling.
			GameController.instance.activeBuilding = null;
			OnMouseOut(ob);
		}
	}
}
