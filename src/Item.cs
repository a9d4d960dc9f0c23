/*
 * Parses item spec strings, builds inventory icons and animates dropped items into the inventory.
 * ItemParam splits a spec such as "id:3", "id:!3" or "id:inf" into an id, a count and flags, and
 * both Item and ItemDropped get theirs from Inventory.instance.GetItemParam. Item instantiates an
 * icon under the inventory, wires hover callbacks that show its command text, and keeps a counter
 * label in step with count. ItemDropped scatters its sprite with a bounce and idles until hovered
 * or for five seconds, then flies to the inventory, to a MultyItem or to a crafting slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class ItemParam {
	private string _fullid;
	private string _id;
	private int _count;
	private bool _multy;
	private bool _inf;
	/// <summary>
	/// Worked cases: "wood:!3" gives x=4, the character after the colon is '!', so multy is true
	/// and "3" parses to count 3. "wood:inf" sets inf, and "inf" fails to parse, so count is 1.
	/// "wood" has no colon (x=-1), so id is the whole string and count is 1.
	/// </summary>
	public ItemParam (string s) {
		int x = s.IndexOf(":");
		// A leading colon leaves every field at its default: null id, count 0.
		if (x == 0) {Debug.Log("wrong item name");}
		else {
			int c;
			_fullid = s;
			_count = 1;

			_inf = s.EndsWith(":inf");
			


			
			_id = x > 0 ? s.Substring(0,x) : s;
			c = 1;
			// Requires at least one character after the colon; "wood:" keeps count 1.
			if (x > 0 && x < s.Length-1) {
				if (s.Substring(x+1,1) == "!") {_multy = true;}
				string cs = s.Substring ((x+1) + (_multy ? 1 : 0));
				if (!int.TryParse(cs, out c)) c = 1;
			}
			_count = c;
		}
	}
	public virtual string fullid {get {return _fullid;}}
	public virtual string id {get {return _id;}}
	public virtual bool inf {get {return _inf;}}
	public virtual int count {get {return _count;}}
	public virtual bool multy {get {return _multy;}}
}


[System.Serializable]
public class Item {
	private string _id;
	private GameObject _go;
	private clickable _c;
	private int _count;
	private Text _counter;
	private bool  _inf;
	public Item (string id) {
		ItemParam p = Inventory.instance.GetItemParam(id);
		_id = p.id;

		_inf = p.inf;

		_go = Object.Instantiate(Res.instance.inventoryIcon) as GameObject;
		_go.transform.SetParent(Inventory.instance.transform);
		// Each new icon sits 100 units above the last, based on the current item count.
		_go.transform.localPosition = new Vector3(0,Inventory.instance.GetItemsCount()*100,0);
		_go.transform.localScale = Vector3.one*0.8f;

		string s = string.Empty;
		// This command string is also the hover text: the text property reads and writes it, so
		// setting text changes the click command too.
		s = "UI.Item_" + _id;
		_c = _go.GetComponent("clickable") as clickable;
		_c.command = s;
		_c.OnIn = go => ItemIn();
		_c.OnOut = go => ItemOut();

		_counter = _go.transform.FindChild("counter/txt").GetComponent("Text") as Text;
		// Assigned through the property so the counter label and badge update at once.
		count = p.count;

		Sprite img = Resources.Load("Art/Inventory/" + _id, typeof(Sprite)) as Sprite;
		// With no sprite at that resource path, the prefab's image is kept.
		if (img) (_go.transform.FindChild("img").GetComponent("Image") as Image).sprite = img;
	}
	public virtual void ItemIn() {
		Inventory.instance.ShowInfo(text, _go.transform.position);
	}
	public virtual void ItemOut() {
		Inventory.instance.ShowInfo(string.Empty, Vector2.zero);
	}
	public virtual string id {get {return _id;}}
	public virtual GameObject go {get {return _go;}}
	public virtual string text {get {return _c.command;} set {_c.command = value;}}
	public virtual int count {
		get {
			return _count;
		}
		set {
			_count = value;
			_counter.text = _count.ToString();
			// The counter's parent badge shows only for counts above 1.
			_counter.transform.parent.active = _count > 1;
		}
	}
	public virtual bool inf {get {return _inf;}}
}





[System.Serializable]
public class ItemDropped : MonoBehaviour {
	
	/// <summary>
	/// Set by MouseIn when child 0 is hovered; it ends both waiting loops in Animate early.
	/// </summary>
	bool mouseover;
	ItemParam item;
	/// <summary>
	/// When set, Animate ends in FlyAwayCrafted instead of FlyAway.
	/// </summary>
	Transform crafted;
	/// <summary>
	/// When set, FlyAway skips Inventory.Add, flies to multy.T and calls Collect there.
	/// </summary>
	MultyItem multy;
	
	/// <summary>
	/// SetItem must have run before the fly stage, which reads item.
	/// </summary>
	public virtual void Start () {
		StartCoroutine(Animate());
		var c = transform.GetChild(0).GetComponent("clickable") as clickable;
		c.OnIn = go => MouseIn();
	}
	public virtual void SetItem(string i) {
		item = Inventory.instance.GetItemParam(i);
		SpriteRenderer img = transform.GetChild(0).GetComponent("SpriteRenderer") as SpriteRenderer;
		img.sprite = Resources.Load("Art/Inventory/" + item.id,typeof(Sprite)) as Sprite;
	}
	public virtual IEnumerator Animate() {
		bgMusic.inst.playforce("drop_resource", 4);
		Transform t = transform.GetChild(0);
		t.localPosition = new Vector3(t.localPosition.x,t.localPosition.y,-100);

		float a = (120 + UnityEngine.Random.value * 120) * Mathf.PI / 180.0f; // рассчитать начальный угол следования вершины
		float r = 25 + UnityEngine.Random.value * 10.0f; // рассчитать длину проекции вершины на плоскость Ох

		float tmr = 0;
		float amp = 0;
		while (tmr < 1 && mouseover == false) {
			tmr += Time.deltaTime;
			
			// Over one second x and y go from 0 to sin(a)*r and cos(a)*r; for a=180° that lands at
			// (0, -r).
			t.localPosition = new Vector3(Mathf.Lerp(0,Mathf.Sin(a)*r,tmr),t.localPosition.y,t.localPosition.z);
			t.localPosition = new Vector3(t.localPosition.x,Mathf.Lerp(0,Mathf.Cos(a)*r,tmr),t.localPosition.z);

			// |sin(3πt)| makes three hops whose height shrinks from 30 to 0; at tmr=1/6 the lift
			// is 25.
			amp = Mathf.Abs(Mathf.Sin(tmr*3*Mathf.PI))*Mathf.Lerp(30,0,tmr);
			t.localPosition = new Vector3(t.localPosition.x,t.localPosition.y + amp,t.localPosition.z);
			

			yield return null;
		}
		// Snaps to a whole unit plus 0.5, e.g. 12.7 becomes 13.5.
		t.localPosition = new Vector3(Mathf.RoundToInt(t.localPosition.x)+0.5f,t.localPosition.y,t.localPosition.z);
		t.localPosition = new Vector3(t.localPosition.x,Mathf.RoundToInt(t.localPosition.y)+0.5f,t.localPosition.z);
		
		tmr = 0;
		while (tmr < 5 && mouseover == false) {
			tmr += Time.deltaTime;
			yield return null;
		}
		
		if (!crafted) StartCoroutine(FlyAway());
		else StartCoroutine(FlyAwayCrafted());
	}
	public virtual void MouseIn () {
		mouseover = true;
	}
	public virtual IEnumerator FlyAway () {
		ParticleSystem ps = transform.FindChild("img/fx").GetComponent("ParticleSystem") as ParticleSystem;
		ps.Play();
		bool addDoublicate = false;
		// Checked before Add, because after Add the id is always present; a new icon stays hidden
		// until the item arrives. A combo part goes to its card instead, marked there on landing.
		if (Inventory.instance.Get(item.id) != null) {addDoublicate = true;}
		Item i = multy != null ? null : Inventory.instance.Add(item.fullid);
		if (!addDoublicate && i != null) i.go.SetActive(false);
		float tmr = 0;
		Transform t = transform.GetChild(0);
		Vector3 from = t.position;
		Vector3 to = i != null ? i.go.transform.position : multy.T.position;
		to.z++;
		while (tmr < 1) {
			// Doubling deltaTime makes the flight last about half a second.
			tmr += Time.deltaTime*2;
			t.position = Vector3.Slerp(from,to,tmr);
			yield return null;
		}
		// The sprite is made transparent rather than removed, and the object is destroyed one
		// second later.
		Color c = (transform.FindChild("img").GetComponent("SpriteRenderer") as SpriteRenderer).color;
		c.a = 0;
		(transform.FindChild("img").GetComponent("SpriteRenderer") as SpriteRenderer).color = c;
		ps.Stop();
		
		// Shows the icon that was hidden when the item was new.
		if (i != null && i.go) i.go.SetActive(true);
		if (multy != null) multy.Collect(item.id);
		if (gameObject) Object.Destroy(gameObject,1);
	}
	public virtual void SetCrafted (Transform value) {
		crafted = value;
	}
	public virtual Transform ItemOwned {get {return crafted;}}
	public virtual void SetMulty (MultyItem value) {
		multy = value;
	}
	public virtual IEnumerator FlyAwayCrafted () {
		ParticleSystem ps = transform.FindChild("img/fx").GetComponent("ParticleSystem") as ParticleSystem;
		ps.Play();
		float tmr = 0;
		Transform t = transform.GetChild(0);
		Vector3 from = t.position;
		
		craftingItem rootOb = crafted.gameObject.GetComponentInParent(typeof(craftingItem)) as craftingItem;
		// Opens the owning crafting panel through its ribbon button if it is closed.
		if (!rootOb.panelOpen) rootOb.PanelSwitch(rootOb.transform.FindChild("Container/ribbon/button").gameObject);

		Vector3 to = crafted.position;
		to.z --;
		while (tmr < 1) {
			tmr += Time.deltaTime*2;
			// The target is read again each frame, so the flight follows the slot if it moves.
			to = crafted.position;			
			t.position = Vector3.Lerp(from,to,tmr);
			yield return null;
		}
		Color c = (transform.FindChild("img").GetComponent("SpriteRenderer") as SpriteRenderer).color;
		c.a = 0;
		(transform.FindChild("img").GetComponent("SpriteRenderer") as SpriteRenderer).color = c;
		ps.Stop();
		////////// COLLECT ///////////
		GameController.instance.UpdateGameState(GameState.itemcraftcollect, new object[] {crafted, item.id});
		crafted.FindChild("on").active = true;
		((crafted as Transform).GetComponent("Image") as Image).material = null;
		(crafted.gameObject.GetComponentInParent(typeof(CraftingPanel)) as CraftingPanel).Collect(rootOb.transform);
		AnimBulk(crafted);

		// After one second, closes the panel again if it is still open and the slot still exists.
		if (rootOb.panelOpen) {
			yield return new WaitForSeconds(1);
			if (crafted && rootOb.panelOpen) rootOb.PanelSwitch(rootOb.transform.FindChild("Container/ribbon/button").gameObject);
		}

		if (gameObject) Object.Destroy(gameObject,1);
	}

	public virtual void AnimBulk (Transform t) {
		StartCoroutine(_AnimBulk(t)); 
	}
	public virtual IEnumerator _AnimBulk (Transform t) {
		float tmr = 0;
		//////////// BULK /////////////
		while (tmr < 1) {
			tmr += Time.deltaTime*2;
			// A sine pulse: x and y scale peak at 1.1 at tmr=0.5 and return to 1.
			float scale = Mathf.Sin(tmr*Mathf.PI)*0.1f;
			t.localScale = Vector3.one + new Vector3(scale,scale,1);
			yield return null;
		}
		t.localScale = Vector3.one;
	}
		
}
