/*
 * Spawns short-lived visual feedback over buildings: flying resource and item drops, rising
 * "+amount" popups, upgrade bulges, hint toggles and a per-building message marker. Building
 * positions go to screen space through the main camera, then into the UI camera's world space, so
 * drops appear over the right building. Resource popups stack upward by counting the live popups
 * for the same building in stackposition. Each coroutine adds its building to that list at the
 * start and removes it after two seconds. Dropped resource objects come from a pool that grows on
 * demand.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityScript.Lang;
using TMPro;

[System.Serializable]
public class UIAnim : MonoBehaviour {

	/// <summary>
	/// Stores the last awakened component as the shared instance, which the other code uses to
	/// reach these helpers.
	/// </summary>
	public   new void Awake () {instance=this;}

	[System.NonSerialized]
	public static UIAnim instance;

	/// <summary>
	/// Overload that passes drop false; sound stays on.
	/// </summary>
	public virtual void ResourceFly(int[] a,BuildingComponent building){ResourceFly(a,building,false);}

	public virtual void  ResourceFly (int[] a,BuildingComponent building,bool drop) {
		int max=0;
		int index=a[0];
		// Starts one coroutine per resource type index with a positive amount and skips zero or
		// negative entries. For example, {0,3,5} starts type 1 with 3 and type 2 with 5.
		for (var i=0;i<a.Length;i++) if (a[i]>0) StartCoroutine(ResourceFly(i,a[i],building,drop,true));
	}

	public virtual void ResourceFlySilent(int[] a,BuildingComponent building,bool drop) {
		int max=0;
		int index=a[0];
		// Same loop as ResourceFly, but every coroutine gets sound false.
		for (var i=0;i<a.Length;i++) if (a[i]>0) StartCoroutine(ResourceFly(i,a[i],building,drop,false));

	}

	
	public virtual void ItemFly (string item, BuildingComponent building) {
		// Returns early when the building is missing or destroyed.
		if (!building) return;
		Transform rd= ((GameObject)Instantiate(Res.instance.prefabItemDropped)).transform;
		Vector2 pos=building.PosBuilding;
		pos=Camera.mainCamera.WorldToScreenPoint(pos);
		pos=iUI.instance.camUI.camera.ScreenToWorldPoint(pos);
		rd.position =pos;
		// Keeps the converted x and y but sets z to 5 less than the building's z.
		var p=building.transform.position.z-5; var v=rd.position; v.z=p; rd.position=v;
		var crafted=CraftingPanel.instance.isCraftingItem(item);
		((ItemDropped)rd.GetComponent(typeof(ItemDropped))).SetItem(item);
		// A crafted item is marked as crafted; any other item is told whether the multi-item panel
		// recognises it.
		if (crafted) ((ItemDropped)rd.GetComponent(typeof(ItemDropped))).SetCrafted(crafted);
		else ((ItemDropped)rd.GetComponent(typeof(ItemDropped))).SetMulty(MultyItemPanel.instance.isMultyItem(item));
	}

	public virtual IEnumerator ResourceFly (int resType,int amount,BuildingComponent building,bool drop,bool sound) {
		if (!building) yield break;
		//drop items
		if (drop) for (var i=0;i<amount;i++) {
			Transform rd= InstantiateRes().transform;
			Vector2 pos=building.PosBuilding;
			pos=Camera.mainCamera.WorldToScreenPoint(pos);
			pos=iUI.instance.camUI.camera.ScreenToWorldPoint(pos);
			rd.position =pos;
			var p=building.transform.position.z-5; var v=rd.position; v.z=p; rd.position=v;
			((ResDropped)rd.GetComponent(typeof(ResDropped))).Init(resType,sound,(i>0) ? Random.value*0.4f : 0); 
		}
		//popup text on ui
		GameObject rui=(GameObject)Instantiate(Res.instance.prefabResourceInc);
		rui.transform.parent=building.transform;
		// Each live popup for the same building raises this one by 30: with two already showing,
		// it sits 60 above InfoPos.
		rui.transform.position=building.InfoPos+ (Vector2)new Vector3(0,Count(building)*30,0);
		float  zOffset=-100; var vec=rui.transform.localPosition; vec.z=zOffset; rui.transform.localPosition=vec;
		// The building is registered after the height is computed, so Count excludes this popup.
		// It is removed after the wait so that later popups move back down.
		stackposition.Add(building);
		TextMeshPro txt=(TextMeshPro)rui.transform.FindChild("root/num").GetComponent(typeof(TextMeshPro));
		txt.text="+"+amount;
		// The text's first child holds a second copy of the number and gets the same string.
		txt=(TextMeshPro)txt.transform.GetChild(0).GetComponent(typeof(TextMeshPro));
		txt.text="+"+amount;
		SpriteRenderer img=(SpriteRenderer)rui.transform.FindChild("root/img").GetComponent(typeof(SpriteRenderer));
		img.sprite=Res.instance.res[resType];
		img.transform.localScale=new Vector3(0.5f,0.5f,1);
		yield return new WaitForSeconds(2);
		// The popup may already be gone with its parent building; the list removal below still
		// runs.
		if (rui) Destroy(rui.gameObject);
		stackposition.Remove(building);
	}
	
	public virtual IEnumerator GoldFly (int amount, BuildingComponent building) {
		if (!building) yield break;
		GameObject rui=(GameObject)Instantiate(Res.instance.prefabGold);
		rui.transform.parent=building.transform;
		rui.transform.position=building.InfoPos+ (Vector2)new Vector3(0,50,0);
		Text txt=(Text)rui.GetComponent(typeof(Text));
		txt.text="+"+amount;
		float tmr=0;
		while (tmr<2 && rui) {tmr+=Time.deltaTime; var y=rui.transform.localPosition.y+Time.deltaTime*20; 
			var v=rui.transform.localPosition; v.y=y; rui.transform.localPosition=v;
		yield return null;}
		
		if (rui) Destroy (rui.gameObject);
	}


	public virtual int Count (BuildingComponent b) {
		int count=0;
		// Matches by reference, so a building appears once for each of its live popups.
		foreach (BuildingComponent i in stackposition) if (i == b) count++;
		return count;
	}

	public virtual void AnimUpgrade (BuildingComponent b) {
		// Buildings named RESGEN, in any letter case, get no upgrade animation.
		switch(b.building.Name.ToUpper()){case "RESGEN": return; }
		StartCoroutine(iUI.instance.AnimBulk(b.transform,0.2f,5));

	}

	public virtual bool isNeutral(BuildingComponent b)  {
		// Names are matched case-sensitively. Listed names return false, and every other name
		// returns true.
		switch (b.building.Name) {case "Arch":case "Barn":case "BuildingPlace":case "crowd":case "Farm":case "GhostArtist":case "GhostDog":case "glass":case "GriffinPlace":case 
			"hayStack":case "HealerHouse":case "Jin":case "Kotelok":case "l04_hut":case "L04_river_bett":case "L04BigRock":case "L05_oldman":case "L06_field":case "L06_kotel":case 
			"L07_cage":case "L07_gate":case "L08_Altar":case "L08_BrokenTower":case "L08_seal":case "L09_tornBush":case "L10_dam":case "L12_placeForAerin":case "metalBridge":case "Mine":
			case "PitWithBone":case "PitWithTrainToy":case "Sawmill":case "Smithy":case "Swamp":case "Tillian":case "TillianHouse":case "watertower":case "Well":case "worker_house":case "WorkerHouse": return false;} 
		return true;
	}

	public virtual void HintShow (Transform t) {
		// Expects a child named "hint"; the cursor-over-UI flag stays set until HintHide clears
		// it.
		Transform ui=t.FindChild("hint");
		ui.gameObject.SetActive(true);
		iUI.instance.CursorOverUI=true;
	}
	public virtual void HintHide (Transform t) {
		Transform ui=t.FindChild("hint");
		ui.gameObject.SetActive(false);
		iUI.instance.CursorOverUI=false;
	}
	 GameObject[] pool_Resources= new GameObject[0];
	public virtual GameObject pool_Resources_GetFree () {
		// Returns the first inactive pooled object, or null when all are in use or the pool is
		// empty.
		foreach (GameObject i in pool_Resources) if (!i.active) return i; return null;
	}  
	public virtual GameObject InstantiateRes () {
		GameObject a=pool_Resources_GetFree ();
		if (a) {a.SetActive(true); return a;
		} else{	a=(GameObject)Instantiate(Res.instance.prefabResourceDropped);
			// A new object grows the array by one and stays pooled for reuse once inactive.
			System.Array.Resize(ref pool_Resources, pool_Resources.Length+1); pool_Resources[pool_Resources.Length-1]=a;
			return a;
		}
	}

	public virtual void MessageAdd (BuildingComponent building) {
		if (!building) return;
		// The "!Message" child name marks an existing marker, so repeated calls add no second one.
		if (building.transform.FindChild("!Message")) return;
		GameObject m = Instantiate(Res.instance.Message) as GameObject;
		m.transform.parent=building.transform;
		// A zero MessagePos for the current level means the marker sits at the building's origin.
		if (building.building.LevelParams[building.Level].MessagePos!=Vector2.zero) m.transform.localPosition=Vector2.zero+building.building.LevelParams[building.Level].MessagePos; else m.transform.localPosition=Vector2.zero;
		var p=-10; var v=m.transform.localPosition; v.z=p; m.transform.localPosition=v;
		m.name="!Message";
		MessageUpdate(building);
	}

	public virtual void MessageUpdate (BuildingComponent building) {
		if (!building) return;
		if (!building.transform.FindChild("!Message")) return;
		Transform m = building.transform.FindChild("!Message") as Transform;
		// Children 0 and 1 are alternative icons: child 1 shows for coin messages and child 0
		// otherwise.
		if (building.building.LevelParams[building.Level].MessageTypeCoins)	{
			m.transform.GetChild(0).active=false;
			m.transform.GetChild(1).active=true;
		} else{
			m.transform.GetChild(0).active=true;
			m.transform.GetChild(1).active=false;		
		}
	}

	public virtual void MessageDel (BuildingComponent building) {
		if (!building) return;
		// Clears the current level's message offset and flag, then destroys the marker if one
		// exists.
		building.building.LevelParams[building.Level].MessagePos=Vector2.zero;
		building.building.LevelParams[building.Level].Message=false;
		Transform m = building.transform.FindChild("!Message") as Transform;
		if (m) Destroy(m.gameObject);
	}

	/// <summary>
	/// Holds one entry per live resource popup, namely its building, and Count reads it.
	/// </summary>
	private Array stackposition=new Array(); 

	public virtual void Main () {
	}
}
