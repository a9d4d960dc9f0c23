using UnityEngine;



using System;

/// <summary>
/// Building with no behaviour of its own beyond BuildingComponent.
/// </summary>
[Serializable]
public class l32_elevator : BuildingComponent
{
	private Animator animator;
	
	// Use this for initialization
	public override void Start ()
	{		
		base.Start ();
	}
}
