/*
 * Holds Inspector-assigned editor assets, a temporary waypoint object and category icon textures,
 * and exposes them through a static instance set in Awake.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ResEditor : MonoBehaviour 
{
	[System.NonSerialized]
	public static ResEditor instance;
	
	public GameObject tempWP;

	public Texture 	categoryIcons_background, 
					categoryIcons_resources,
					categoryIcons_waypoints,
					categoryIcons_buildings,
					categoryIcons_environments,
					categoryIcons_timer,
					categoryIcons_tasks;
	
	public void Awake()
	{
		instance = this;
	}
	
	public void Main()
	{
	}



}
