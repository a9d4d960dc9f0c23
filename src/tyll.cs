/*
 * Adds nothing to BuildingComponent; all behaviour comes from the base class.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


[Serializable]
public class tyll : BuildingComponent
{

}
