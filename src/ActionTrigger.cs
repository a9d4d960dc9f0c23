/*
 * Keeps serializable data that ties a trigger on a building to a list of events. The event list is
 * a fixed array that Add and Del swap for a rebuilt copy.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActionTrigger {
	public BuildingComponent b;
	public string buildingType;
	public string item;
	public string condition;
	public ActionEvent[] events;

	public ActionTrigger(BuildingComponent b) {
		this.b = b;
		// !b uses Unity's object truth test, so a null or destroyed component gives an empty
		// building type.
		this.buildingType = !b ? string.Empty : b.building.Name;
		// item becomes "?" only when no building is given; otherwise it starts null.
		this.item = !b ? "?" : null;
		this.condition = "~";
		this.events = new ActionEvent[0];
	}

	public virtual void Add(ActionEvent e) {
		List<ActionEvent> added = new List<ActionEvent>(events);
		added.Add(e);
		// events is replaced by a new array one longer; Del likewise drops only the first matching
		// event.
		events = added.ToArray();
	}
	
	public virtual void Del(ActionEvent e) {
		List<ActionEvent> list = new List<ActionEvent>(events);
		list.Remove(e);
		events = list.ToArray();
	}
}

[System.Serializable]
public class ActionEvent {
	public BuildingComponent b;
	public string @event;

	public ActionEvent(BuildingComponent b) {
		this.b = b;
		this.@event = "~";
	}
}
