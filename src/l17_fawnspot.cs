/*
 * Clicking this building freezes every l17_goblinwatcher's MovingUnit, and any unit stopping work
 * here releases them.
 */
using UnityEngine;

[System.Serializable]
public class l17_fawnspot : BuildingComponent {
	private BuildingComponent[] l17_goblinwatchers;
	public override void Start () {
		l17_goblinwatchers = Tutorial.instance.GetBuildingAll("l17_goblinwatcher");
	}
	public override bool BuildingClick(GameObject ob) {
		if (base.BuildingClick (ob)) {
			if (l17_goblinwatchers != null) {
				foreach (BuildingComponent b in l17_goblinwatchers) {
					((MovingUnit)b.transform.GetComponent(typeof(MovingUnit))).Freeze = true;
				}
			}
		}
		// Returns false whether or not the base click succeeded.
		return false;
	}
	public override void UnitStopWork(Unit unit) {
		base.UnitStopWork (unit);
		if (l17_goblinwatchers != null) {
			foreach (BuildingComponent b in l17_goblinwatchers) {
				((MovingUnit)b.transform.GetComponent(typeof(MovingUnit))).Freeze = false;
			}
		}
	}
}
