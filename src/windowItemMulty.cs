using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The window of the items collected from several buildings ("PICKUP" tasks).
/// </summary>
[Serializable]
public class windowItemMulty : MonoBehaviour
{
	[NonSerialized]
	public static windowItemMulty instance;

	public virtual void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The names of the level's buildings that give the item named in a "PICKUP" task's
	/// condition, at any of their levels.
	/// </summary>
	public virtual string[] GetBuildings(string condition)
	{
		string id = new ItemParam(condition).id;
		List<string> names = new List<string>();
		foreach (BuildingComponent b in BuildingsController.instance.Buildings)
			foreach (LevelParam lp in b.building.LevelParams)
				if (lp.GiveItems != null)
					foreach (GiveItem gi in lp.GiveItems)
						if (new ItemParam(gi.Name).id == id && !names.Contains(b.building.Name)) names.Add(b.building.Name);
		return names.ToArray();
	}
}
