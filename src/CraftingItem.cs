/*
 * Builds one craftable item as a UI card under the crafting panel. The card shows the result
 * sprite and one slot per ingredient. Slot partN belongs to _items[N-1], and its "on" child marks
 * that ingredient as collected. Uncollected slots and the result image use the panel's grayscale
 * material. CraftingPanel reads and changes collection state through ItemT and Collected.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CraftingItem{
	private string _name;
	private string[] _items;
	private bool _picked=false;
	private Transform _t;
	public CraftingItem(string name,string[] items){
		_name=name;
		_items=items;
		_picked=false;
		_t=null;
		// The constructor does all scene setup, so Res.instance and CraftingPanel.instance must
		// already exist.
		Transform ob=((GameObject)Object.Instantiate(Res.instance.craftingItem)).transform;
		ob.SetParent(CraftingPanel.instance.transform);
		ob.localPosition=new Vector3(0,0,-1);
		_t=ob;
		// The result sprite is loaded by the ItemParam id of the name, while ingredient sprites
		// below are loaded by the raw ingredient string.
		Sprite sp =Resources.Load("Art/Inventory/"+new ItemParam(_name).id,typeof(Sprite)) as Sprite;
		(ob.FindChild("frame/fullItemImage").GetComponent(typeof(Image)) as Image).sprite=sp;
		(ob.FindChild("frame/fullItemImage").GetComponent(typeof(Image)) as Image).material=CraftingPanel.instance.GrayScaleMaterial;
		((ob.FindChild("frame/fx").GetComponent(typeof(ParticleSystem)) as ParticleSystem).GetComponent("Renderer") as Renderer).sortingLayerName="ui";
		((ob.FindChild("frame/fx/stars").GetComponent(typeof(ParticleSystem)) as ParticleSystem).GetComponent("Renderer") as Renderer).sortingLayerName="ui";
		
		int cr=1;
		foreach (string ui in _items){
			sp =Resources.Load("Art/Inventory/"+ui,typeof(Sprite)) as Sprite;
			(ob.FindChild("Container/ribbon/items/part"+cr).GetComponent(typeof(Image)) as Image).sprite=sp;
			(ob.FindChild("Container/ribbon/items/part"+cr).GetComponent(typeof(Image)) as Image).material=CraftingPanel.instance.GrayScaleMaterial;
			(ob.FindChild("Container/ribbon/items/part"+cr)).gameObject.SetActive(true);
			cr++;
		}
	}
	public virtual Transform ItemT(string name){
		int i=1;
		// Returns the first slot whose ingredient matches, so duplicate ingredients always resolve
		// to the lower-numbered slot.
		foreach (string ui in _items) {if (name==ui) return _t.FindChild("Container/ribbon/items/part"+i);i++;}
		return null;
	}
	public virtual Transform ItemT(int index){
		// The index is 0-based and slot names are 1-based: index 0 gives part1.
		return _t.FindChild("Container/ribbon/items/part"+(index+1));
	}
	public virtual bool[] Collected{
		get{
		 bool[] arr = new bool [_items.Length];
		 int i=0;
		 // C# evaluates arr[i] before ++i, so arr[0] reads part1, arr[1] reads part2, and so on.
		 foreach (string ui in _items) arr[i]=_t.FindChild("Container/ribbon/items/part"+(++i)+"/on").active;		
		 return arr;
		}
		set{
		bool[] v=value;
		int i=0;
		bool all=true;
		// The assigned array must be at least as long as _items. Collected slots lose the
		// grayscale material and uncollected ones get it back.
		foreach (string ui in _items) {if (!v[i]) all=false; (_t.FindChild("Container/ribbon/items/part"+(i+1)+"/on")).active=v[i];
			if (v[i]) (_t.FindChild("Container/ribbon/items/part"+(i+1))).GetComponent<Image>().material=null;
			else (_t.FindChild("Container/ribbon/items/part"+(i+1))).GetComponent<Image>().material=CraftingPanel.instance.GrayScaleMaterial;
			i++;
			}		 
		}
	}
	public virtual string[] Items{get{return _items;} set{_items=value;}}
	public virtual string Name{get{return _name;} set{_name=value;}}
	
	public virtual bool Picked{get{return _picked;} set{_picked=value;}}
	public virtual Transform T{get{return  _t;} set{_t=value;}}
	/// <summary>
	/// Reloads only the sprites; it leaves materials and "on" states as they are.
	/// </summary>
	public virtual void setAllImages(){
		Sprite sp =Resources.Load("Art/Inventory/"+new ItemParam(_name).id,typeof(Sprite)) as Sprite;
		(_t.FindChild("frame/fullItemImage").GetComponent(typeof(Image)) as Image).sprite=sp;
		int cr=1;
		foreach (string ui in _items){
			sp =Resources.Load("Art/Inventory/"+ui,typeof(Sprite)) as Sprite;
			(_t.FindChild("Container/ribbon/items/part"+cr).GetComponent(typeof(Image)) as Image).sprite=sp;
			cr++;
		}
	}
	public virtual void flyItem(){
		if ((_t.GetComponent(typeof(craftingItem)) as craftingItem).panelOpen){
			
		}
	}
}
