/*
 * A second collectable kind that works like CEBook but is recorded in CEController.CollectThird.
 * It hides once its level's flag is set and picks one of six child visuals by level group. An
 * unpaused click goes through CEController.ThirdClick to Delete, which marks the flag, opens the
 * third-collectables panel for the level group, animates the object out and removes it.
 */
using System;
using Boo.Lang;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
public class CEThird : BuildingComponent
{
	private int	CESkin;

	public CEThird() : base(){ CESkin = -1; }

	public override void Awake()
	{
		base.Awake();
		UpdateVis();
		// Levels 1–10 map to skin 0, up to levels 51–60 at skin 5. Level 15 gives (15-1)/10 = 1,
		// which is child "2".
		if (CESkin == -1) SetSkin((index == -1) ? 0 : (index-1) / 10);
	}

	public virtual void UpdateVis() { active = Visible(); }

	public override void BuildingIn(GameObject ob) { }
	public override void BuildingOut(GameObject ob) { }
	public override bool BuildingClick(GameObject ob)
	{
		if (GameController.instance.gamePaused) return false;
		CEController.instance.ThirdClick(this);
		return false;
	}
	
	public virtual bool Visible()
	{
		return  (EditorController.instance && EditorController.instance.Active)
				|| ((index == -1) ||
				 !CEController.instance.CollectThird[index-1]);
	}

	public virtual int index { get { return GameController.instance.LevelNum; } }

	public virtual void Delete()
	{
		if (index > 0) CEController.instance.CollectThird[index-1] = true;
		// The panel gets index/10, so level 15 opens group 1.
		iUI.instance.ShowCeItemsPanel(iUI.CeItemsPanelType.collectablesthird, index / 10);
		StartCoroutine(BuildingsController.instance.AnimBulk(this, false));
		BuildingsController.instance.Del(this, true);
		Achievements.instance.CheckHiddenObjects();
	}
    
	public virtual void SetSkin(int i)
	{
		CESkin = i;
		Transform[] all = {
		    transform.FindChild("1"),
			transform.FindChild("2"),
			transform.FindChild("3"),
			transform.FindChild("4"),
			transform.FindChild("5"),
			transform.FindChild("6")
		};
		foreach (Transform o in all) o.active = false;
		// i has to be 0–5. It comes from Awake or from the "ceskin" attribute.
		all[i].active = true;
	}



    public override bool SetAttribute(string k, string v)
	{
		bool result = true;
		// The value is parsed with Int32.Parse, so non-numeric text throws. Any other key returns
		// false and changes nothing.
		if (k == "ceskin") SetSkin(Int32.Parse(v));
		else result = false;
		return result;
	}

	public override System.Collections.Generic.Dictionary<string, string> GetAttributes()
	{
		System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
		result["ceskin"] = CESkin.ToString();
		return result;
	}
}
