/*
 * Works as a singleton image effect. It sends the screen positions of some buildings and units
 * into the "_MechLight" slots of a light material and then blits each frame through that material.
 * Start and SetupUnits clear slots 1 to 6. SetupUnits is a coroutine that waits one frame, appends
 * buildings fetched from Tutorial by name and takes the unit list from UnitsController. Show and
 * Hide switch the component, and with it the effect, on and off.
 */
using System;
using System.Linq;
using UnityEngine;

public class textureFX : MonoBehaviour 
{
	[NonSerialized]
	public static textureFX instance;
	
	public Material materialLight;
	
	public Color color = Color.white;
	public float param1 = 0.35f;
	public float param2 = 10;
	public float param4 = 0.11f;
    private BuildingComponent[] buildings;
    private Unit[] units;
	
	private Rect windowRect = new Rect(1024 - 100, 0, 100, 250);
    
	public void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    public void Start()
    {
        // An empty array lets OnRenderImage run before SetupUnits has filled the list.
        buildings = new BuildingComponent[] { };
        for (int idx = 1; idx <= 6; idx++) materialLight.SetVector("_MechLight" + idx, Vector4.zero);
    }

    public void Show()
    {
        this.enabled = true;
    }
    public void Hide()
    {
        this.enabled = false;
    }

    public System.Collections.IEnumerator SetupUnits()
    {
        for (int idx = 1; idx <= 6; idx++) materialLight.SetVector("_MechLight" + idx, Vector4.zero);
        yield return null;
        // Concat appends to the array, so each call to SetupUnits adds the same buildings again.
        buildings = buildings.Concat(new BuildingComponent[] { Tutorial.instance.GetBuilding("l17_goblinparty", 0) }).ToArray();
        buildings = buildings.Concat(Tutorial.instance.GetBuildingAll("l17_goblinwatcher", 0)).ToArray();
        units = UnitsController.instance.AllUnits;
    }

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // idx is the next free slot. An inactive object zeroes that slot without moving on, so the
        // next active object overwrites it, and slots past the last write keep their old values.
        int idx = 1;

        Vector3 pos;
        Vector4 posS;

        foreach (BuildingComponent bc in buildings)
        {
            if (!bc) continue;
            if (!bc.active)
            {
                materialLight.SetVector("_MechLight" + idx, Vector4.zero);
                continue;
            }
            pos = bc.transform.position;
            posS = Camera.main.WorldToViewportPoint(pos);
            // Flips the viewport y, whose origin is at the bottom, so that 0 is at the top. A
            // building at the screen centre is sent as (0.5, 0.5, 0.35, 10) with the default
            // params.
            posS.y = 1 - posS.y;
            posS.z = param1;
            posS.w = param2;
            materialLight.SetVector("_MechLight" + idx, posS);
            idx++;
        }

        // Units are numbered after the buildings in the same slot sequence.
        if (units != null && units.Length > 0)
            foreach (Unit unit in units)
            {
                if (!unit) continue;
                if (!unit.active)
                {
                    materialLight.SetVector("_MechLight" + idx, Vector4.zero);
                    continue;
                }
                pos = unit.transform.position;
                posS = Camera.main.WorldToViewportPoint(pos);
                posS.y = 1 - posS.y;
                posS.z = param1;
                posS.w = param2;
                materialLight.SetVector("_MechLight" + idx, posS);
                idx++;
            }
        materialLight.SetColor("_Color", color);
        Graphics.Blit(source, destination, materialLight);
    }  
}
