/*
 * Tracks composite items built from several parts. Each MultyItem holds a list of part ids, one
 * collected flag per part, and a UI card created under the panel's single static instance. Awake
 * must set that instance before any MultyItem is constructed, because the constructor parents and
 * positions its card through it. Collect and isMultyItem match part ids against unset flags.
 * CheckAll and Craft turn a fully collected card into a dropped item, and Del restacks the
 * remaining cards in a column 70 units apart.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class MultyItemPanel : MonoBehaviour
{
	[NonSerialized] public static MultyItemPanel instance;
	public MultyItem[] MultyItems;
	private bool panelOpen;

	public MultyItemPanel()
	{
		// Starts empty, so the loops below see a zero-length array before anything is added.
		MultyItems = new MultyItem[0];
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
	}

	public virtual void Reset()
	{
		// Empties the list and destroys every child card together, because each entry refers to
		// its card through T.
		MultyItems = new MultyItem[0];
		for (var i = 0; i < transform.childCount; i++) Destroy(transform.GetChild(i).gameObject);
	}

	public virtual void Del(MultyItem i)
	{
		// Builds a new array of the kept entries and moves each to y = 100 - 70 × its new slot.
		// With three kept entries they land at 100, 30 and -40. Every entry equal to i is dropped
		// and its card destroyed.
		var multyItems = new MultyItem[0];
		int posi = 0;
		int index = 0;
		MultyItem[] items = MultyItems;
		int count = items.Length;
		while (index < count)
		{
			if (!RuntimeServices.EqualityOperator(items[index], i))
			{
				multyItems =
					(MultyItem[])
						RuntimeServices.AddArrays(typeof(MultyItem), multyItems, new[] {items[index]});
				int startPosY = 100;
				int posY = startPosY - posi*70;
				posi++;
				UnityEngine.Vector3 localPosition = items[index].T.localPosition;
				localPosition.y = posY;
				items[index].T.localPosition = localPosition;
			}
			else
			{
				Destroy(items[index].T.gameObject);
			}
			index++;
		}
		MultyItems = multyItems;
	}

	/// <summary>
	/// For each MultyItem, marks the first matching part that is not yet collected; the break only
	/// leaves the inner loop, so one call can set a flag in several items. The element is written
	/// directly rather than through the Collected setter, so CheckFX does not run here.
	/// </summary>
	public virtual void Collect(string item)
	{
		int index = 0;
		MultyItem[] multyItems = MultyItems;
		int count = multyItems.Length;
		while (index < count)
		{
			int collectedIndex = 0;
			int pos = 0;
			string[] parts = multyItems[index].Items;
			int partsCount = parts.Length;
			while (pos < partsCount)
			{
				if (item == parts[pos] && !multyItems[index].Collected[collectedIndex])
				{
					multyItems[index].Collected[collectedIndex] = true;
					break;
				}
				collectedIndex++;
				pos++;
			}
			index++;
		}
	}

	public virtual MultyItem isMultyItem(string item)
	{
		// Converts the string to its id through the inventory's item lookup before comparing,
		// unlike Collect, which compares the string as given.
		item = Inventory.instance.GetItemParam(item).id;
		int index = 0;
		MultyItem[] multyItems = MultyItems;
		int count = multyItems.Length;
		// Returns the first item that still needs this part. Null means there is no open slot,
		// including when every item listing the part already has it collected.
		while (index < count)
		{
			int collectedIndex = 0;
			int pos = 0;
			string[] parts = multyItems[index].Items;
			int partsCount = parts.Length;
			while (pos < partsCount)
			{
				if (item == parts[pos] && !multyItems[index].Collected[collectedIndex])
				{
					return multyItems[index];
				}
				collectedIndex++;
				pos++;
			}
			index++;
		}
		return null;
	}

	public virtual void ShowInfo(Transform t)
	{
		// Looks up the info popup under the inventory's parent; passing null hides it and skips
		// the rest.
		var transform = Inventory.instance.transform.parent.FindChild("InfoItemCrafted");
		var component = (Text) transform.GetChild(0).GetComponent(typeof (Text));
		transform.gameObject.SetActive(t != null);
		if (transform.gameObject.activeSelf)
		{
			string s = null;
			int index = 0;
			MultyItem[] multyItems = MultyItems;
			int i;
			// If several entries share the transform, the last one's name wins. If none matches, s
			// stays null and is still passed to ItemParam.
			for (i = multyItems.Length; index < i; index++)
				if (t == multyItems[index].T)
					s = multyItems[index].Name;
			component.text = LanguageManager_js.GetText("UI.MultyItem") +
			                LanguageManager_js.GetText("UI.Item_" + new ItemParam(s).id);
			// Places the popup 50 units right of the card, at the card's height.
			float num = t.position.x + 50;
			UnityEngine.Vector3 position = transform.position;
			position.x = num;
			transform.position = position;
			float num2 = t.position.y;
			UnityEngine.Vector3 vector = transform.position;
			vector.y = num2;
			transform.position = vector;
		}
	}

	/// <summary>
	/// Returns the last entry whose card is t and whose parts are all collected, or null; the loop
	/// does not stop at the first hit.
	/// </summary>
	public virtual MultyItem CheckAll(Transform t)
	{
		MultyItem multyItem = null;
		int index = 0;
		MultyItem[] multyItems = MultyItems;
		int count = multyItems.Length;
		while (index < count)
		{
			if (t == multyItems[index].T && multyItems[index].CollectedAll)
				multyItem = multyItems[index];
			index++;
		}
		return multyItem;
	}

	public virtual void Craft(Transform t)
	{
		MultyItem multyItem = CheckAll(t);
		if (multyItem != null)
		{
			// Spawns the new item where the card appears: the main camera projects the card
			// position to screen space, and the UI camera maps it back into world space.
			var transform = ((GameObject) Instantiate(Res.instance.prefabItemDropped)).transform;
			UnityEngine.Vector3 position = t.position;
			position = UnityEngine.Camera.mainCamera.WorldToScreenPoint(position);
			position = iUI.instance.camUI.camera.ScreenToWorldPoint(position);
			transform.position = position;
			var component = (ItemDropped) transform.GetComponent(typeof (ItemDropped));
			component.SetItem(multyItem.Name);
			ShowInfo(null);
			UnityScript.Lang.Array array = MultyItems;
			array.Remove(multyItem);
			MultyItems = (MultyItem[]) array.ToBuiltin(typeof (MultyItem));
			// The entry is gone from the list, so Del only restacks the rest.
			Del(multyItem);
			Destroy(t.gameObject);
			return;
		}
		// When the card is not complete, plays an error sound and shakes the card's image instead.
		bgMusic.inst.playforce("block_error");
		StartCoroutine(iUI.instance.AnimBulk(t.FindChild("frame/fullItemImage"), 0.2f, 5f));
	}

	/// <summary>
	/// Returns the part count of the first entry whose card is t, or 0 when no entry owns it.
	/// </summary>
	public virtual int GetItemsCount(Transform t)
	{
		int index = 0;
		MultyItem[] multyItems = MultyItems;
		int count = multyItems.Length;
		while (index < count)
		{
			if (t == multyItems[index].T)
				return multyItems[index].Items.Length;
			index++;
		}
		return 0;
	}

	public virtual void Ok()
	{
	}

	public virtual void Show(string item)
	{
		_Show(item);
	}

	public virtual void _Show(string item)
	{
	}
}

/// <summary>
/// One composite item: its name, part ids, one collected flag per part and its card transform. The
/// flags array is kept the same length as the parts array.
/// </summary>
[Serializable]
public class MultyItem
{
	private string _name;
	private string[] _items;
	private bool[] _collected;
	private bool _picked;
	private Transform _t;

	public MultyItem(string name, string[] items)
	{
		_name = name;
		_items = items;
		_picked = false;
		// One flag per part, all false at start.
		_collected = new bool[_items.Length];
		_t = null;
		Transform transform = ((GameObject) UnityEngine.Object.Instantiate(Res.instance.multyItem)).transform;
		transform.SetParent(MultyItemPanel.instance.transform);
		// Stacks the card by the panel's current entry count, matching Del's layout. With two
		// entries already listed, y = 100 - 2 × 70 = -40.
		transform.localPosition = new UnityEngine.Vector3(0f, 100 - MultyItemPanel.instance.MultyItems.Length*70, -1f);
		_t = transform;
		// Loads the card sprite by the item's id from the inventory UI art folder. Both particle
		// renderers are then moved to the "ui" sorting layer so they draw with the card.
		var sprite = (Sprite) Resources.Load("Art/Inventory/ui/" + new ItemParam(_name).id, typeof (Sprite));
		((Image) transform.FindChild("frame/fullItemImage").GetComponent(typeof (Image))).sprite = sprite;
		((ParticleSystem) transform.FindChild("frame/fx").GetComponent(typeof (ParticleSystem))).renderer.sortingLayerName
			= "ui";
		((ParticleSystem) transform.FindChild("frame/fx/stars").GetComponent(typeof (ParticleSystem)))
			.renderer.sortingLayerName = "ui";
	}

	public virtual bool[] Collected
	{
		get { return _collected; }
		set
		{
			_collected = value;
			// Replacing the whole array refreshes the particle effect; writing single elements
			// does not.
			CheckFX();
		}
	}

	public virtual string[] Items
	{
		get { return _items; }
		// Rebuilds the flags to the new part count, keeping existing flags by index and padding
		// with false. For example, flags [true, false] with three new parts give [true, false,
		// false], and extra old flags are dropped. CheckFX is not called here.
		set
		{
			_items = value;
			bool[] array = new bool[0];
			for (int i = 0; i < _items.Length; i++)
			{
				if (_collected.Length > i)
					array =
						(bool[]) RuntimeServices.AddArrays(typeof (bool), array, new[] {_collected[i]});
				else
					array = (bool[]) RuntimeServices.AddArrays(typeof (bool), array, new bool[1]);
			}
			_collected = array;
		}
	}

	/// <summary>
	/// Returns the first index of value, or -1.
	/// </summary>
	public virtual int IndexOf(string value)
	{
		for (int i = 0; i < _items.Length; i++)
			if (_items[i] == value)
				return i;
		return -1;
	}

	/// <summary>
	/// Marks the first uncollected slot of value and updates the effect. Returns false when value
	/// is absent or every matching slot is already set.
	/// </summary>
	public virtual bool Collect(string value)
	{
		for (int i = 0; i < _items.Length; i++)
			if (_items[i] == value && !_collected[i])
			{
				_collected[i] = true;
				CheckFX();
				return true;
			}
		return false;
	}

	public virtual string Name
	{
		get { return _name; }
		set { _name = value; }
	}

	public virtual bool Picked
	{
		get { return _picked; }
		set { _picked = value; }
	}

	public virtual Transform T
	{
		get { return _t; }
		set { _t = value; }
	}

	public virtual void setAllImages()
	{
		var sprite = (Sprite) Resources.Load("Art/Inventory/ui/" + new ItemParam(_name).id, typeof (Sprite));
		((Image) _t.FindChild("frame/fullItemImage").GetComponent(typeof (Image))).sprite = sprite;
	}

	/// <summary>
	/// True when no flag is false, which includes an item with zero parts.
	/// </summary>
	public virtual bool CollectedAll
	{
		get
		{
			bool flag = true;
			int index = 0;
			bool[] collected = Collected;
			int count = collected.Length;
			while (index < count)
			{
				if (!collected[index])
					flag = false;
				index++;
			}
			return flag;
		}
	}

	/// <summary>
	/// Plays the card's "frame/fx" particles while all parts are collected and stops them
	/// otherwise.
	/// </summary>
	public virtual void CheckFX()
	{
		if (CollectedAll)
			((ParticleSystem) _t.FindChild("frame/fx").GetComponent(typeof (ParticleSystem))).Play();
		else
			((ParticleSystem) _t.FindChild("frame/fx").GetComponent(typeof (ParticleSystem))).Stop();
	}
}
