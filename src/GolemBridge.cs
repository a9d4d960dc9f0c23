/*
 * A bridge tied to the first golem unit. Clicking it at a level above zero toggles its UI panel.
 * The return button makes the golem wait and drops the bridge to level 0. Routine raises
 * _uibtnclick for one frame, so the building click that follows a UI button press is ignored.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class GolemBridge : BuildingComponent {
	
	bool _uibtnclick;
	Golem _golem;

	public override void Start () {
		base.Start();
	}

	public virtual Golem golem {
		get {
			// Takes the first golem from the controller and caches it; the result is null if that
			// unit is not a Golem.
			if ( !_golem ) _golem = UnitsController.instance.GetAllUnits(UnitType.golem)[0] as Golem;
			return _golem;	
		}
	}
	
	public override void UIButtonClick ( GameObject btn ) {
		// A button counts as disabled while its "inact" child is active.
		if ( btn.transform.FindChild("inact").active ) return;
		if ( btn.name=="btn_return" ) {
			StartCoroutine(golem.Wait());
			Level=0;
		}
		ShowUI = false;
		StartCoroutine(Routine());
	}

	public override bool BuildingClick ( GameObject ob ) {
		if ( _uibtnclick ) {
		} else if ( Level==0 || WaitingFor || UnitStack.instance.InStack(this) ) base.BuildingClick(ob);
		else if ( ShowUI ) iUI.instance.HideUIPanel();
		else ShowUI = true;
		return false;
	}
	
	public override string GetInfoDesc () {
		if ( overUIbtn ) {
			string s = ((GameObject)overUIbtn).name;
			if ( s=="btn_return" ) return "GolemBridge.return";
		}
		return base.GetInfoDesc();
	}
	
	public override void HighLightOn () {
		base.HighLightOn();
		// The golem is highlighted too only once the bridge is above level 0.
		if ( Level==0 ) return;
		iUI.instance.HighLightOn(golem.gameObject);		
	}

	public override void HighLightOff () {
		base.HighLightOff();
		if ( Level==0 ) return;
		iUI.instance.HighLightOff(golem.gameObject);		
	}
	
	internal IEnumerator Routine () {
		_uibtnclick=true;
		yield return null;
		_uibtnclick=false;
	}
	
}
