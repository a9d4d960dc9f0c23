/*
 * Keeps the player's items as a flat array in which each id appears once and repeats raise that
 * entry's count. Add either increments an existing entry or creates a new Item. It then bumps a
 * per-id pickup counter, fires OnAdd and every subscriber in _onItemAdd, and reports itempickup to
 * GameController. Del removes an amount by id or one unit by instance, and drops the entry when
 * its count reaches the amount asked for. Rearange stacks the item objects 80 units apart, and
 * ShowInfo shows or hides a sized tooltip beside the inventory.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine; 
using UnityEngine.UI;
using UnityScript.Lang;
using System.Collections.Generic;
using Array = UnityScript.Lang.Array;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;
using Screen = UnityEngine.Screen;

[Serializable]
public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, so the inventory that woke most recently becomes the shared instance.
    /// </summary>
    [NonSerialized] public static Inventory instance;
    public System.Action OnAdd;
    public string preloadedItems;
    private System.Action[] _onItemAdd;
    private Item[] _items;
    private Dictionary<string, int> _collectCounter;

    public Inventory()
    {
        // Created in the constructor so subscribers can register before Awake runs.
        _onItemAdd = new System.Action[0];
        _collectCounter = new Dictionary<string, int>();
    }

    virtual public void Awake()
    {
        instance = this;
        _collectCounter.Clear();
        _items = new Item[0];
    }

    virtual public void Add_OnAdd(System.Action f)
    {
        // Handlers are appended to a new array. Adding the same handler twice makes it run twice
        // for each add.
        _onItemAdd = (System.Action[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof (System.Action), _onItemAdd, new System.Action[] {f});
    }

    virtual public void Del_OnAdd(System.Action f)
    {
        Array a = (Array) (System.Array) _onItemAdd;
        a.Remove(f);
        // The list is rebuilt with the delegate's runtime type as the element type.
        _onItemAdd = (System.Action[]) a.ToBuiltin(f.GetType());
    }

    virtual public void _OnAdd()
    {
        System.Action f;
        foreach (System.Action item in _onItemAdd)
        {
            f = item;
            if (f != null) f();
        }
    }

    virtual public void Reset()
    {
        Clear();
        // Emptying preloadedItems makes a later SetupPreloadedItems add nothing.
        preloadedItems = string.Empty;
    }

    virtual public void Clear()
    {
        Item i;
        foreach (Item item in _items)
        {
            i = item;
            Destroy(i.go);
        }
        _collectCounter.Clear();
        _items = new Item[0];
        // Clear also drops every _onItemAdd subscriber, so listeners must register again after
        // Clear or SetupPreloadedItems.
        _onItemAdd = new System.Action[0];
        Rearange();
    }

    virtual public void SetupPreloadedItems()
    {
        Clear();
        if (preloadedItems == string.Empty) return;
        // The string is split on ';' and each part is passed to Add in order. Example: "a;b;a"
        // creates a and b, then raises a's count.
        string[] itms = preloadedItems.Split(";"[0]);
        string id;
        foreach (string item in itms)
        {
            id = item;
            Add(id);
        }
    }

    virtual public int GetCollectedCount(string s)
    {
        // This counts Add calls per raw id string. Del never lowers it, so it is a lifetime pickup
        // total, not current stock.
        return (!_collectCounter.ContainsKey(s)) ? 0 : _collectCounter[s];
    }

    virtual public int GetItemsCount()
    {
        return _items.Length;
    }

    virtual public Item Get(string id)
    {
        Item i;
        foreach (Item item in _items)
        {
            i = item;
            if (id == i.id) return i;
        }
        return null;
    }

    virtual public int GetCount(string id)
    {
        int count = 0;
        Item i;
        foreach (Item item in _items)
        {
            i = item;
            // This counts array entries with a matching id, not the stacked count stored on each
            // entry.
            if (id == i.id) count++;
        }
        return count;
    }

    virtual public void AddTimer(Item i, float timer)
    {
    }

    virtual public Item Add(string id)
    {
        // The lookup uses the id parsed by ItemParam, while _collectCounter below is keyed by the
        // raw string passed in.
        Item i = Get(new ItemParam(id).id);
        Item rt;
        if (i != null)
        {
            if (!_collectCounter.ContainsKey(id)) _collectCounter[id] = 0;
            _collectCounter[id] = _collectCounter[id] + 1;
            // Stacking onto an existing entry creates no new object, so Rearange is not needed on
            // this branch.
            i.count++;
            if (OnAdd != null) OnAdd();
            _OnAdd();
            GameController.instance.UpdateGameState(GameState.itempickup, new Item[] {i});
            rt = i;
        }
        else
        {
            Array items = new Array();
            items = (Array) (System.Array) _items;
            i = new Item(id);
            items.Add(i);
            // The typed array is rebuilt with the new item at the end, which puts it last in the
            // Rearange layout.
            _items = (Item[]) items.ToBuiltin(typeof (Item));

            if (!_collectCounter.ContainsKey(id)) _collectCounter[id] = 0;
            _collectCounter[id] = _collectCounter[id] + 1;

            if (OnAdd != null) OnAdd();
            _OnAdd();
            Rearange();
            GameController.instance.UpdateGameState(GameState.itempickup, new Item[] {i});
            rt = i;
        }
        return rt;
    }

    virtual public void Del(string id)
    {
        ItemParam a = new ItemParam(id);
        // The amount to remove comes from the parsed id string. Example: a stack of 3 with an
        // amount of 1 leaves 2, and an amount of 3 destroys the entry.
        int count = a.count;
        id = a.id;
        Array items = new Array();
        items = (Array) (System.Array) _items;
        Item i;
        foreach (Item item in _items)
        {
            i = item as Item;
            if (id == i.id)
            {
                // Items flagged inf are never reduced, and returning here also skips Rearange.
                if (i.inf)
                    return;
                if (i.count == count)
                {
                    Destroy(item.go);
                    items.Remove(item);
                    // An empty string hides the tooltip, which may have been describing the
                    // removed item.
                    ShowInfo(string.Empty, Vector2.zero);
                }
                else
                    i.count -= count;
                break;
            }
        }
        // Removals go into the Array copy while the loop walks the original _items, so enumeration
        // is not disturbed. The typed array is rebuilt once afterwards.
        _items = (Item[]) items.ToBuiltin(typeof (Item));
        Rearange();
    }

    virtual public void Del(Item item)
    {
        Array items = new Array();
        items = (Array) (System.Array) _items;
        Item i;
        foreach (Item item1 in _items)
        {
            i = item1;
            // Only one unit is removed from the matching entry. The entry is destroyed when its
            // count is exactly 1.
            if (RuntimeServices.EqualityOperator(i, item))
            {
                if (i.count == 1)
                {
                    Destroy(i.go);
                    items.Remove(i);
                    ShowInfo(string.Empty, Vector2.zero);
                }
                else
                    i.count--;
                break;
            }
        }
        _items = (Item[]) items.ToBuiltin(typeof (Item));
        Rearange();
    }

    virtual public void Rearange()
    {
        int r = 0;
        foreach (Item item in _items)
        {
            var i2 = r;
            r = i2 + 1;
            // Items are placed in array order at y = index × 80. Example: three items sit at 0, 80
            // and 160.
            int pos = i2*80;
            Vector3 i1 = item.go.transform.localPosition;
            float pos2;
            i1.y = pos2 = pos;
            Vector3 i;
            item.go.transform.localPosition = i = i1;
        }
    }

    virtual public void ShowInfo(string s, Vector2 pos)
    {
        // The tooltip is the "InfoItem" child of the inventory's parent, and its first child holds
        // the Text. An empty s hides it.
        Transform t = instance.transform.parent.FindChild("InfoItem");
        Text txt = (Text) ((Text) t.GetChild(0).GetComponent(typeof (Text)));
        t.active = s != string.Empty;
        if (t.active)
        {
            txt.text = LanguageManager_js.GetText(s);
            // The tooltip sits 50 units left of pos, at the same height.
            float x = pos.x - 50;
            Vector3 i = t.position;
            float x2;
            i.x = x2 = x;
            Vector3 c1;
            t.position = c1 = i;
            var y = pos.y;
            Vector3 c = t.position;
            float y2;
            c.y = y2 = y;
            Vector3 c2;
            t.position = c2 = c;
            TextGenerationSettings s1 =
                txt.GetGenerationSettings(((RectTransform) ((Component) txt).GetComponent(typeof (RectTransform))).rect
                                                                            .size);
            float h = txt.cachedTextGeneratorForLayout.GetPreferredHeight(txt.text, s1);
            // The box height follows the preferred height of the localized text. Heights of 35 or
            // less gain 6 (30 → 36), and larger ones lose 5 (60 → 55).
            h += h <= 35 ? 6 : -5;
            Vector2 h3 = ((RectTransform) ((Component) t).GetComponent(typeof (RectTransform))).sizeDelta;
            float h2;
            h3.y = h2 = h;
            Vector2 h1;
            ((RectTransform) ((Component) t).GetComponent(typeof (RectTransform))).sizeDelta = h1 = h3;
        }
    }

    virtual public ItemParam GetItemParam(string id)
    {
        return new ItemParam(id);
    }
}
