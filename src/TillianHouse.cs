/*
 * Runs an alchemy building. SetAttribute fills alchemyItems from a saved
 * "item|ingredient|ingredient~" string, and GetAttributes writes it back. Clicking the building
 * builds a panel with one slot per recipe; hovering a slot shows its two ingredients, with a
 * "_dis" sprite for any missing from Inventory. Clicking a slot whose ingredients are both held
 * removes them, runs the five-second Crafting coroutine and drops the recipe from the list.
 * ItemAdd, registered as the Inventory add callback, shows the craft icon when a remaining recipe
 * can be made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class TillianHouse : BuildingComponent
{
	
	[NonSerialized]
	private IconsController icons;

	[NonSerialized]
	private Transform ui;

	[NonSerialized]
	private Transform miniItems;

	/// <summary>
	/// Remaining recipes; set to null once the last is removed, and every reader here checks for
	/// that.
	/// </summary>
	public AlchemyItem[] alchemyItems;

	private bool inventory_updated;

	/// <summary>
	/// -1 means no craft is running; Crafting counts it from 0 to 5 seconds, and GetInfo and the
	/// progress slider read it.
	/// </summary>
	[NonSerialized]
	private float craftTimer;

	[NonSerialized]
	private IconUpgrade Craft;

	/// <summary>
	/// Last hovered slot, used to refresh the ingredient panel when items arrive and to avoid
	/// replaying its show animation.
	/// </summary>
	private GameObject selected;

	public TillianHouse()
	{
		craftTimer = -1;
		alchemyItems = new AlchemyItem[0];
	}

	public override void Start()
	{
		base.Start();
		UpdateLevel = new CompilerGenerated.xn(((TillianHouse) this).updateLevel);
		((TillianHouse) this).TurnOnRightPatricles();
		// Craft is assigned before updateLevel runs, since updateLevel can call ItemAdd, which
		// sets Craft.Show.
		Transform icon = ((GameObject) UnityEngine.Object.Instantiate((UnityEngine.Object) global::Res.instance.prefabIconCraft)).transform;
		((Transform) icon).SetParent(((Component) this).transform);
		((TillianHouse) this).Craft = (IconUpgrade) ((Component) icon).GetComponent(typeof(IconUpgrade));
		((TillianHouse) this).updateLevel();
		Vector3 position = ((Transform) icon).localPosition;
		// Pushes the craft icon to z -50 relative to the building.
		position.z = (float) -50;
		((Transform) icon).localPosition = position;
		// ItemAdd is registered here, and OnDestroy removes it with a new delegate over the same
		// method.
		Inventory.instance.Add_OnAdd(new System.Action(((TillianHouse) this).ItemAdd));
	}

	public virtual IEnumerator CloseUI()
	{
        // While the ingredient panel is showing, its hide animation gets 0.3 seconds before the
        // panel closes; if ui is destroyed meanwhile, the coroutine stops.
        if(((Component)miniItems).active) {
            ((Animator) ((Component) miniItems).GetComponent(typeof(Animator))).Play("hide", -1, 0.0f);
            yield return new WaitForSeconds(0.3f);
            if(!(bool)(UnityEngine.Object) ui) yield break;
            ((Component)ui).active = false;
        }
		
        ((Component)ui).active = false;
		// Restores the icons root hidden by SetupUI and clears the panel registration, so the next
		// BuildingClick rebuilds the panel.
		if((bool)(UnityEngine.Object) icons) ((Component) icons.root).active = true;
		iUI.instance.UIPanelT = (Transform) null;
	}

	public override void OnDestroy()
	{
		Inventory.instance.Del_OnAdd(new System.Action(((TillianHouse) this).ItemAdd));
	}

	public virtual void ItemAdd()
	{
		if(alchemyItems == null) return;
		bool available;
		int index;
		// Looks for the first recipe whose every ingredient is in Inventory; if there is none,
		// Craft.Show is left as it was.
		for(index = 0; index < alchemyItems.Length; index++)
		{
			available = true;
            int i = 0;
			string[] ss = alchemyItems[index].Ingredients;
			for (int l = ss.Length; i < l; i++)
				if (Inventory.instance.Get(ss[i]) == null)
				{
					available = false;
                    break;
                }
			if(available) {
				// At level 0 the method returns as soon as a makeable recipe is found, leaving
				// Craft unchanged and skipping the slot refresh.
				if(((BuildingComponent) this).Level == 0) return;
				Craft.Show = available;
				break;
			}
		}
		// Re-runs uiIn on the hovered slot so ingredient sprites lose their "_dis" look as items
		// arrive.
		if((bool) (UnityEngine.Object) selected && ((Component)ui).active) uiIn(selected);
	}

	public virtual void TurnOnRightPatricles()
	{
		// A scale x of exactly 1 picks particles_tillianHouse0; any other value, e.g. -1, switches
		// to particles_tillianHouse1.
		if(((Transform)transform).localScale.x == 1) {
			((Component)((Transform)transform.FindChild("Level1/Tillian_House_Parent/particles_tillianHouse0"))).gameObject.SetActive(true);
			((Component)((Transform)transform.FindChild("Level1/Tillian_House_Parent/particles_tillianHouse1"))).gameObject.SetActive(false);
		}
		else {
			((Component)((Transform)transform.FindChild("Level1/Tillian_House_Parent/particles_tillianHouse1"))).gameObject.SetActive(true);
			((Component)((Transform)transform.FindChild("Level1/Tillian_House_Parent/particles_tillianHouse0"))).gameObject.SetActive(false);
		}
	}

	public virtual void updateLevel()
	{
		// Reaching level 1 re-checks recipes so the craft icon can appear; every Tillian or Sonya
		// assigned to this building then refreshes its timer.
		if(((BuildingComponent) this).Level == 1) ItemAdd();
        foreach (Unit ut in UnitsController.instance.Units(this))
        {
            if (ut is Tillian)
                ((Tillian)ut).updateTimer();
            else if (ut is Sonya)
                ((Sonya)ut).updateTimer();
        }
    }

	public override void UnitIn(Unit u)
	{
		if((bool) (UnityEngine.Object) icons) icons.In(u);
		// The door sound on entry is skipped once the game has ended, while the exit sounds always
		// play.
		if(!GameController.instance.gameEnd) bgMusic.inst.play("door_close");
	}

	public override void UnitOut(Unit u)
	{
		if((bool) (UnityEngine.Object) icons) icons.Out(u);
		bgMusic.inst.play("door_open");
		bgMusic.inst.playforce("running");
	}

	public override string GetInfoDesc()
	{
		return ((BuildingComponent) this).LevelMax <= 0 ? base.GetInfoDesc() : string.Empty;
	}

	public virtual void itemsChange()
	{
		((TillianHouse) this).SetupUI();
	}

	public virtual void SetupUI()
	{
        clickable handler;
		int num;
		Transform childT;
		int i=0;
        if(alchemyItems == null) return;
		num = alchemyItems.Length;
		// Every child of UI except "mini" is a recipe slot that gets hover and click handlers; the
		// first alchemyItems.Length slots are shown and the rest hidden.
		ui = ((Component)this).transform.FindChild("UI");
		miniItems = ((Transform) ui).FindChild("mini");
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(ui);
		IEnumerator enumerator2;
		while(enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if(!(obj is Transform)) obj = RuntimeServices.Coerce(obj, typeof(Transform));
			childT = (Transform) obj;
			if(((UnityEngine.Object) childT).name == "mini") continue;
			handler = (clickable) ((Component) childT).GetComponent(typeof(clickable));
			UnityRuntimeServices.Update(enumerator, childT);
			handler.OnIn = new CompilerGenerated.xv(((TillianHouse) this).uiIn);
			handler.OnOut = new CompilerGenerated.xv(((TillianHouse) this).uiOut);
			handler.OnClick = new CompilerGenerated.xv(((TillianHouse) this).uiClick);
			if(i < num)
			{
				((Component)childT).active = true;
				UnityRuntimeServices.Update(enumerator, childT);
				((SpriteRenderer) ((Component) childT.FindChild("img")).GetComponent(typeof(SpriteRenderer))).sprite = (Sprite) UnityEngine.Resources.Load(RuntimeServices.op_Addition("Art/Inventory/ui/", alchemyItems[i].Item), typeof(Sprite));
				UnityRuntimeServices.Update(enumerator, childT);
				// Centres the row with 130-unit spacing: for 3 recipes the first offset is
				// 2*130/-2 = -130, giving -130, 0 and 130; for 2 recipes they are -65 and 65.
				int offset = (num - 1) * 130 / -2 + i * 130;
				Vector3 position = childT.localPosition;
				position.x = offset;
				childT.localPosition = position;
				UnityRuntimeServices.Update(enumerator, childT);
				((TillianHouse) this).StartCoroutine_Auto(((TillianHouse) this).AnimShow(childT));
				UnityRuntimeServices.Update(enumerator, childT);
			}
			else {
				((Component)childT).active = false;
				UnityRuntimeServices.Update(enumerator, childT);
			}
			i++;
		}
		// Ingredient slots under mini get only hover handlers, so clicking them does nothing here.
		enumerator2 = UnityRuntimeServices.GetEnumerator(miniItems);
		while(enumerator2.MoveNext())
		{
			object tt = enumerator2.Current;
			if(!(tt is Transform)) tt = RuntimeServices.Coerce(tt, typeof(Transform));
			childT = (Transform) tt;
			handler = (clickable) ((Component) childT).GetComponent(typeof(clickable));
			UnityRuntimeServices.Update(enumerator2, childT);
			handler.OnIn = new CompilerGenerated.xv(((TillianHouse) this).uiIn);
			handler.OnOut = new CompilerGenerated.xv(((TillianHouse) this).uiOut);
		}
		// Hides the icons root while the panel is up.
		if((bool) (UnityEngine.Object) icons) ((Component) icons.root).active = false;
	}

	public virtual IEnumerator AnimShow(Transform t)
	{
		float tmr = 0;
		SpriteRenderer sprite = (SpriteRenderer) t.GetChild(0).GetComponent(typeof(SpriteRenderer));
		Vector3 scale1 = Vector3.one*0.5f;
		Vector3 scale2 = Vector3.one;
		while(tmr < 1)
		{
			// The rate of 6 finishes the grow-in in about a sixth of a second; Lerp clamps, so the
			// last frame lands on full scale and full opacity of the first child's sprite.
			tmr += Time.deltaTime*6;
			t.localScale = Vector3.Lerp(scale1,scale2,tmr);
			Color color = sprite.color;
			color.a = Mathf.Lerp((float)0,(float)1,tmr);
			sprite.color = color;
			yield return null;
		}
	}

	public override bool BuildingClick(GameObject ob)
	{
		base.BuildingClick(ob);
		// With no recipes left, the click only reaches the base class.
		if(alchemyItems != null && alchemyItems.Length != 0)
		{
			// The panel is rebuilt only when another panel is current; it shows only above level 0
			// and starts with the ingredient panel hidden.
			if((UnityEngine.Object) iUI.instance.UIPanelT != (UnityEngine.Object) ui)
			{
				((TillianHouse) this).SetupUI();
				 ((Component) ui).gameObject.SetActive(((BuildingComponent) this).Level > 0);
				 ((Component) miniItems).gameObject.SetActive(false);
			}
			iUI.instance.UIPanelT = ui;
		}
		return false;
	}

	public virtual void uiIn(GameObject go)
	{
		GameController.instance.BuildingIn((BuildingComponent) this, true);
		iUI.instance.UpdateInfo((BuildingComponent) this);
		SpriteRenderer itemRenderer = (SpriteRenderer) ((Component) go.transform.FindChild("img")).GetComponent(typeof(SpriteRenderer));
		// A slot without a sprite leaves selected unchanged.
		if(!(bool) (UnityEngine.Object) itemRenderer.sprite) return;
		string name = ((UnityEngine.Object) itemRenderer.sprite).name;
		// A trailing "_dis" part is cut off, so "x_dis" and "x" both give the info key
		// "UI.Item_x".
		InfoPanel.inst.UpdateInfo(RuntimeServices.op_Addition("UI.Item_", name.IndexOf("_dis") != -1 ? name.Substring(0, name.IndexOf("_dis")) : name));
		// Only recipe slots, whose parent is ui, move the ingredient panel under themselves and
		// refill it; hovering an ingredient slot just updates the info.
		if((UnityEngine.Object) go.transform.parent == (UnityEngine.Object) ui)
		{
			Vector3 position = miniItems.localPosition;
			position.x = go.transform.localPosition.x;
			miniItems.localPosition = position;
			SpriteRenderer spriteRenderer;
			SpriteRenderer spriteRenderer2;
			if(alchemyItems != null){
				for (int d = 0; d < alchemyItems.Length; d++) if(((UnityEngine.Object) itemRenderer.sprite).name == alchemyItems[d].Item)
				{
					spriteRenderer = (SpriteRenderer) ((Component)miniItems.GetChild(0).FindChild("img")).GetComponent(typeof(SpriteRenderer));
					// Only the first two ingredients are shown, and each gets the "_dis" sprite
					// variant when Inventory has no such item.
					spriteRenderer.sprite = (Sprite) UnityEngine.Resources.Load(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Art/Inventory/ui/", alchemyItems[d].Ingredients[0]), Inventory.instance.Get(alchemyItems[d].Ingredients[0]) == null ? "_dis" : string.Empty), typeof(Sprite));
					spriteRenderer2 = (SpriteRenderer) ((Component) miniItems.GetChild(1).FindChild("img")).GetComponent(typeof(SpriteRenderer));
					spriteRenderer2.sprite = (Sprite) UnityEngine.Resources.Load(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Art/Inventory/ui/", alchemyItems[d].Ingredients[1]), Inventory.instance.Get(alchemyItems[d].Ingredients[1]) == null ? "_dis" : string.Empty), typeof(Sprite));
				}
			}
			((Component) miniItems).gameObject.SetActive(true);
			// The show animation restarts only when a different slot is hovered.
			if((UnityEngine.Object) selected != (UnityEngine.Object) go) ((Animator) ((Component) miniItems).GetComponent(typeof(Animator))).Play("show", -1, 0.0f);
		}
		selected = go;
	}

	public virtual void uiOut(GameObject go)
	{
		iUI.instance.UpdateInfo((BuildingComponent) this);
		GameController.instance.BuildingOut((BuildingComponent) this, true);
	}

	public virtual void uiClick(GameObject go)
	{
		if(alchemyItems == null) return;
		for(int index = 0; index < alchemyItems.Length; index++)
		{
			// The clicked slot's sprite name is matched against each recipe's item name.
			Sprite sprite = (Sprite) ((SpriteRenderer) ((Component) go.transform.FindChild("img")).GetComponent(typeof(SpriteRenderer))).sprite;
			if(!(bool) (UnityEngine.Object) sprite) {
                continue;
            }
			if(((UnityEngine.Object) sprite).name == alchemyItems[index].Item)
			{
				Item first = Inventory.instance.Get(alchemyItems[index].Ingredients[0]);
				Item second = Inventory.instance.Get(alchemyItems[index].Ingredients[1]);
				// Both ingredients must be held. They are deleted before crafting starts, then
				// ItemAdd re-checks the rest of Inventory, and the recipe is removed from the
				// list.
				if(first != null && second != null)
				{
					Inventory.instance.Del(first);
					Inventory.instance.Del(second);
					((BuildingComponent) this).StartCoroutine_Auto(((TillianHouse) this).Crafting(alchemyItems[index].Item));
					((TillianHouse) this).ItemAdd();
					((TillianHouse) this).StartCoroutine_Auto(((TillianHouse) this).CloseUI());
					((TillianHouse) this).DelAlchemyItem(alchemyItems[index]);
					break;
				}
			}
		}
	}

	public virtual IEnumerator Crafting(string item)
	{
		Transform childT;
		int la;
		Component[] lb;
		int lc;
		childT = ((Component)this).transform.FindChild("fx");
		((Animator) ((Component) childT).GetComponent(typeof(Animator))).SetTrigger("fx");
		craftTimer = 0;
		InfoProgressHook = new CompilerGenerated.xp(this.updateProgress);
		while(craftTimer < 5)
		{
			craftTimer += Time.deltaTime;
			yield return null;
		}
		bgMusic.inst.play("renew");
		la = 0;
		// All particle systems under fx play at the end; then the hook and timer are reset,
		// UIAnim.ItemFly receives the item name and this building, and the craft icon is hidden.
		lb = ((Component) childT).GetComponentsInChildren(typeof(ParticleSystem));
		lc = lb.Length;
		for(; la < lc; la++) ((ParticleSystem) lb[la]).Play();
		InfoProgressHook = (CompilerGenerated.xp) null;
		craftTimer = -1;
		UIAnim.instance.ItemFly(item, (BuildingComponent) this);
		Craft.Show = false;
	}

	public override string[] GetInfo()
	{
		string[] info = base.GetInfo();
		// While crafting, an empty second info line is replaced with the "TillianHouse.Crafting"
		// text.
		if(info[1] == string.Empty && ((double) craftTimer) != -1) info[1] = LanguageManager_js.GetText("TillianHouse.Crafting");
		return info;
	}

	public virtual void DelAlchemyItem(AlchemyItem item)
	{
		UnityScript.Lang.Array list = (UnityScript.Lang.Array) alchemyItems;
		list.Remove(item);
		alchemyItems = (AlchemyItem[]) list.ToBuiltin(typeof(AlchemyItem));
		// An emptied list becomes null, so BuildingClick, ItemAdd, uiClick and SetupUI do nothing
		// and GetAttributes writes an empty string.
		if(alchemyItems.Length == 0) alchemyItems = null;
	}

	public virtual void updateProgress(Slider slider)
	{
		((TillianHouse) this).StartCoroutine_Auto(((TillianHouse) this).updateProgressAnim(slider));
	}

	public override IEnumerator updateProgressAnim(Slider slider)
	{
		while(true)
		{
			((Slider) slider).value = (float) craftTimer / (float) 5;
			yield return null;
			// Stops once the slider is hidden or another building is active; the value is set at
			// least once.
			if(!((Component) slider).active || (UnityEngine.Object) GameController.instance.activeBuilding != (UnityEngine.Object) this)
			{
				break;
			}
		}
	}

	public override bool SetAttribute(string k, string v)
	{
		bool handled = true;
        string[] ss;
		// Returns false for any key but "alchemyitems".
		if(!(k == "alchemyitems")) handled = false;
		else {
			// E.g. "a|b|c~d|e|f~" yields recipe a from b and c and recipe d from e and f; the
			// empty piece after the last '~' is skipped, and recipes are appended to any already
			// present. A piece with fewer than three parts throws.
			ss = v.Split('~');
			string[] parts;
			int j = 0;
			string[] ss2 = ss;
			for (int l = ss2.Length; j < l; j++)
			{
				if (ss2[j] == string.Empty)
				{
					continue;
				}
				parts = ss2[j].Split('|');
				// Each recipe calls itemsChange, which rebuilds the panel, when its item name
				// changes.
				alchemyItems = (AlchemyItem[]) RuntimeServices.AddArrays(typeof(AlchemyItem), (System.Array) alchemyItems, (System.Array) new AlchemyItem[] {
					new AlchemyItem(parts[0], new string[] {
									parts[1],
									parts[2]
								}, new CompilerGenerated.xn(((TillianHouse) this).itemsChange))
				});
			}
		}
		return handled;
	}

	public override Dictionary<string, string> GetAttributes()
	{
		string value = string.Empty;
		Dictionary<string,string> attributes;
        int i = 0;
		AlchemyItem[] ai = alchemyItems;
		if (ai != null)
			for (int l = ai.Length; i < l; i++)
				value = RuntimeServices.op_Addition(value, ai[i].Item + "|" + ai[i].Ingredients[0] + "|" + ai[i].Ingredients[1] + "~");
		attributes = new Dictionary<string, string>();
		attributes["alchemyitems"] = value;
		return attributes;
	}
}
