/*
 * Singleton panel that holds the active CraftingItem cards; instance is set in Awake.
 * Collect(string) lights ingredient slots as items are gathered. Collect(Transform) and Craft use
 * CheckAll to test whether every slot of a card is lit. Craft then spawns the finished item as a
 * dropped item at the card, removes the card from the array and destroys its object. ShowInfo
 * places and sizes a tooltip for a card or a slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class CraftingPanel : MonoBehaviour {
	[System.NonSerialized]
	public static CraftingPanel instance;
	public CraftingItem[] CraftingItems=new CraftingItem[0];
	public Material GrayScaleMaterial;
	private bool panelOpen=false;
	public virtual void Awake(){
		instance=this;
	}
	public virtual void Start () {}
	public virtual void Reset () {
		CraftingItems=new CraftingItem[0];
		// Destroy takes effect at the end of the frame, so childCount stays stable while this loop
		// runs.
		for (int i=0; i<transform.childCount; i++){
			Destroy(transform.GetChild(i).gameObject);
		}
	}
	/// <summary>
	/// Every card that uses the ingredient gets one slot lit, namely its first matching uncollected
	/// slot.
	/// </summary>
	public virtual void Collect(string item){
		foreach (CraftingItem ui in CraftingItems){
		int index=0;
		foreach (string ut in ui.Items){
			if (item==ut && !ui.Collected[index]){
				(ui.ItemT(index).FindChild("on")).active=true;
				ui.ItemT(index).GetComponent<Image>().material=null;
				break;
			}
			index++;
		}
		}
	}
	/// <summary>
	/// Returns the first uncollected matching slot, scanning cards in array order, or null if there
	/// is none.
	/// </summary>
	public virtual Transform isCraftingItem(string item){
		foreach (CraftingItem ui in CraftingItems){
		int index=0;
		foreach (string ut in ui.Items){
			if (item==ut && !ui.Collected[index]){
				return ui.ItemT(index);
			}
			index++;
		}
		}
		return null;
	}
	public virtual Transform GetBaseItem(Transform t){
		foreach (CraftingItem ui in CraftingItems) if (t==ui.T) return t.FindChild("frame/fullItemImage");
		return null;
	}
	public virtual void ShowInfo(Transform t){
		Transform ii = Inventory.instance.transform.parent.FindChild("InfoItemCrafted");
		Text ie = ii.GetChild(0).GetComponent<Text>();
		// Passing null hides the tooltip and skips the rest.
		ii.active=t!=null;
		if (ii.active){
		string name=null;
		// The name comes from the card whose transform is t, otherwise from the ingredient slot
		// that is t; the last match wins.
		foreach (CraftingItem ui in CraftingItems) 
			if (t==ui.T) name=ui.Name;else{
			int index=0;
			foreach (string ut in ui.Items){
				if (ui.ItemT(index)==t) name=ut;
				index++;
			}
		}
		// Cards are direct children of CraftingPanel, so the parent's name tells a card from an
		// ingredient slot. Only cards get the "UI.Craft" prefix, and only slots whose "on" child
		// is off get the not-found line.
		string s = t.parent.name=="CraftingPanel"?LanguageManager_js.GetText("UI.Craft"):"";
		ie.text=s+LanguageManager_js.GetText("UI.Item_"+new ItemParam(name).id);
		if (t.parent.name!="CraftingPanel" && (t.transform.FindChild("on")).active==false){
			string txt=ie.text+"\r\n("+LanguageManager_js.GetText("UI.Craft_notfound")+")";
			ie.text=txt;
		}
		
		Vector3 pos=ii.position;pos.x=t.position.x-40;ii.position=pos;
		pos=ii.position;pos.y=t.position.y-(t.parent.name=="CraftingPanel"?10:25);ii.position=pos;
		//Update Size
		TextGenerationSettings cgs = ie.GetGenerationSettings(ie.GetComponent<RectTransform>().rect.size);
		float size = ie.cachedTextGeneratorForLayout.GetPreferredHeight(ie.text, cgs);
        // A preferred height up to 35 gets 6 px of padding and a taller one is trimmed by 5: 30
        // becomes 36, and 60 becomes 55.
        float s2=size + (size <= 35 ? 6 : -5);
        Vector2 text_size=ii.GetComponent<RectTransform>().sizeDelta;
        text_size.y=s2;
        ii.GetComponent<RectTransform>().sizeDelta=text_size;
        }
	}
	public virtual bool Collect(Transform t){
		if (CheckAll(t)!=null){
			(t.FindChild("frame/fx")).GetComponent<ParticleSystem>().Play();
			(t.FindChild("frame/fullItemImage")).GetComponent<Image>().material=null;
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Returns the card for t only when every one of its Collected flags is true; otherwise it
	/// returns null.
	/// </summary>
	public virtual CraftingItem CheckAll(Transform t){
		bool cont=true;
		CraftingItem ret=null;
		foreach (CraftingItem ui in CraftingItems)
			if (t==ui.T){
				foreach (bool ut in ui.Collected)
				if (!ut)cont=false;
				if (cont) ret=ui;
			}
		return ret;
	}
	public virtual void Craft(Transform t){
		CraftingItem ci=CheckAll(t);
		if (ci!=null){
			Transform ob=((GameObject)Instantiate(Res.instance.prefabItemDropped)).transform;
			
			Vector3 pos=t.position;
			// Converts from main-camera world space to screen space and then to UI-camera world
			// space, so the dropped item appears over the card.
			pos=Camera.main.WorldToScreenPoint(pos);
			pos=iUI.instance.camUI.camera.ScreenToWorldPoint(pos);
			
			ob.position=pos;
			(ob.GetComponent(typeof(ItemDropped)) as ItemDropped).SetItem(ci.Name);
			ShowInfo(null);
			// Arrays have a fixed size, so the crafted card is removed by rebuilding the array
			// through a list.
			List<CraftingItem> arr=new List<CraftingItem>(CraftingItems);
			arr.Remove(ci);
			CraftingItems=arr.ToArray();
			Destroy(t.gameObject);
		}else{
		// When the card is not complete, an error sound plays and iUI's AnimBulk runs on the
		// result image.
		bgMusic.inst.playforce("block_error");
		StartCoroutine(iUI.instance.AnimBulk(t.FindChild("frame/fullItemImage"),0.2f,5f));
		}
	}
	public virtual int GetItemsCount(Transform t){
		foreach (CraftingItem ui in CraftingItems) if (t==ui.T) return ui.Items.Length;
		return 0;
	}
	public virtual void Ok(){}
	public virtual void Show(string item){
		// Every exception thrown by _Show is caught and discarded.
		try{
		_Show(item);
		}catch(Exception){}
	}
	public virtual void _Show(string item){
	}
}
