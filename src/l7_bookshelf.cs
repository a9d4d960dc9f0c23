/*
 * A bookshelf whose UI holds one button and a text panel that open and close through animations.
 * Init uses the count of existing bookshelves to choose both the direction and the info text key.
 * Anim disables the button for half a second while the animations play. The animating flag makes
 * button clicks during that time do nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class l7_bookshelf : BuildingComponent {

	Transform text;
	Transform[] icons;	
	Vector3 direction;
	bool animating;

	public override void Init () {
		Vector3[] ds = new Vector3[]{new Vector3(.5f,0,15), new Vector3(.5f,0,15), new Vector3(1,.5f,-15)};
		int i = BuildingsController.instance.GetBuildings("l7_bookshelf", 0).Length;
		// ds is read at i-1, so a count of 1 to 3 is required. The third bookshelf gets a
		// different vector.
		direction = ds[i-1];
		// Renamed before base.Init, so that the "UI/btn" and "UI/text" lookups below find the
		// child.
		transform.FindChild("UI1").name = "UI";
		base.Init();
		OnOwnCloseUI=OwnCloseUI;
		icons = new Transform[]{transform.FindChild("UI/btn")};
		text = transform.FindChild("UI/text");
		((Text)text.FindChild("back/txt").GetComponent(typeof(Text))).text=LanguageManager_js.GetText("l7_bookshelf.info"+i);
	}
	
	public override bool BuildingClick ( GameObject ob ) {
		if ( Level == 0 ) base.BuildingClick(ob);	
		else {
			ShowUI = true;
			// Clears the controller's OwnUI, then sets the local z of this building's own UI to 0.
			BuildingsController.instance.OwnUI = null;
			int _height= 0;
				Vector3 vector = OwnUI.localPosition;
				vector.z = _height;
				OwnUI.localPosition = vector;
		}
		return false;
	}
	
	public override void UnitStopWork ( Unit unit ) {
		base.UnitStopWork(unit);
		ShowUI = true;
		StartCoroutine(Anim(true));
		BuildingsController.instance.OwnUI = null;
		int _height= 0;
			Vector3 vector = OwnUI.localPosition;
			vector.z = _height;
			OwnUI.localPosition = vector;
	}
	
	public override void UIButtonClick ( GameObject btn ) {
		if ( animating ) return;
		// Passes the button's current enabled state. An enabled button starts Anim(true), which
		// opens the text.
		StartCoroutine(Anim(((Button)icons[0].GetComponent(typeof(Button))).enabled));
	}
	
	public override string[] GetInfo () {
		// Once built, the info is a single empty string.
		if ( Level != 0 ) return new string[]{string.Empty};
		return base.GetInfo();
	}
	
	public override void OnDestroy () {
		// Destroys only the building's own UI object and does not call the base method.
		if ( OwnUI ) Destroy(OwnUI.gameObject);
	}
	
	public virtual IEnumerator Anim ( bool show ) {
		animating = true;
		Animator anim = (Animator)icons[0].GetComponent(typeof(Animator));
		Button btn = (Button)icons[0].GetComponent(typeof(Button));
		anim.enabled = true;
		btn.enabled = false;
		anim.Play(!show?"open":"close");
		((Animator)text.GetComponent(typeof(Animator))).Play(!show?"close":"open");
		yield return new WaitForSeconds(.5f);
		// After show the button stays disabled with its animator on; after hide the reverse holds.
		btn.enabled = !show;
		anim.enabled = show;
		animating = false;
	}
	
	public virtual void OwnCloseUI () {
		// Closing the UI plays the hide animation.
		StartCoroutine(Anim(false));
	}
	
}
