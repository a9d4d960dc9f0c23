/*
 * Holds prefabs, sprites, materials, sound-effect objects and a noise texture assigned in the
 * Inspector. Awake publishes the component through the static instance field, so other scripts
 * reach these shared assets through one lookup instead of their own references. Nothing here loads
 * or changes the assets; they are only as complete as the scene setup makes them.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Ionic.Zip;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[System.Serializable]
public class Res : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so scripts that read it earlier see null; if several Res objects exist, the
	/// last one to wake is kept.
	/// </summary>
	[System.NonSerialized]
	public static Res instance;
	public Sprite[] res;
	public GameObject prefabStackNow_new;
	public GameObject prefabStackNext_new;

	public GameObject prefabStackNow;
	public GameObject prefabStackNext;
	public GameObject prefabStackHint;
	public GameObject prefabProgressPanel;
	public GameObject prefabUnitIcon;
	public GameObject prefabUnitIconNew;
	public GameObject prefabBonus;
	public GameObject inventoryIcon;
	
	public GameObject prefabTask;
	public GameObject prefabTaskIcon;
	
	public Sprite spritebuildingSelectR;
	public Sprite spritebuildingSelectG;
	public Sprite spritebuildingSelectB;
	public Sprite spritebuildingSelectY;
	
	
	public GameObject prefabItemDropped;
	public GameObject prefabResourceDropped;
	public GameObject prefabResourceInc;
	public GameObject tutorialArrow;
	public GameObject prefabCloud;
	public GameObject prefabIconRepair;
	public GameObject prefabIconUpgrade;
	public GameObject prefabIconCraft;

	public GameObject prefabPath;

	/// <summary>
	/// Sound effects are held as GameObject references, not as audio clips.
	/// </summary>
	public GameObject SFX_DestroyMonster;
	public GameObject SFX_ActionTillian;
	public GameObject SFX_ActionAerin;
	public GameObject SFX_ActionMortessa;
	
	
	public GameObject SFX_TaskCompleete;
	public GameObject SFX_TaskStrokeOut;
	
	public GameObject SFX_PickupResource;
	public GameObject SFX_Repair;

	public GameObject SFX_WorkWood;
	public GameObject SFX_WorkStone;

	/// <summary>
	/// Shared material assets; any script that changes one through this reference changes it for
	/// every user of that material.
	/// </summary>
	public Material MaterialMasked;
	public Material MaterialMaskedAdd;
	public Material MaterialDualMaps;

	public GameObject craftingItem;
	public GameObject multyItem;
	public GameObject userScore;
	public GameObject prefabGold;
	public GameObject Message;
	public GameObject prefabCeItemsPanel;

	public GameObject ach_t1;
	public GameObject ach_t2;

	public GameObject prefabIconBlock;
	
	public Texture2D noise;
	
	public void Awake()
	{
		instance = this;
	}

	public void Main()
	{
	}



}
