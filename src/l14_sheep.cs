/*
 * A unit with speed 100 whose states play animator clips, or swap child models in the case of
 * SoldierNaked. For the building named l58_oldgremlin, Start sets the material cutoff to 0 and
 * makes the sprite fully transparent.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class l14_sheep : UnitComponent
{
	public l14_sheep()
	{
	}

	public override void Start()
	{
		base.Start();
		speed = 100;
		UnitStates = new string[] {"Idle", "Run", "Use", "Sneez", "SoldierSleep", "SoldierNaked", "Away"};

		if(this.building.Name == "l58_oldgremlin")
		{
			SkinnedMeshRenderer MR = (SkinnedMeshRenderer)GetComponentInChildren(typeof(SkinnedMeshRenderer));
			MeshRenderer MF = (MeshRenderer)GetComponentInChildren(typeof(MeshRenderer));
			SpriteRenderer SR = (SpriteRenderer)GetComponentInChildren(typeof(SpriteRenderer));
			MR.material.SetFloat("_Cutoff", 0);
			// The mesh renderer is optional and skipped when absent. The skinned mesh and sprite
			// renderers must exist.
			if(MF)
				MF.material.SetFloat("_Cutoff", 0);
			Color c = SR.color;
			// Only alpha changes to 0. The RGB values are kept.
			SR.color = c = new Color(c.r, c.g, c.b, 0);
		}
	}

	public override string CurrentState
	{
		set
		{
			if((this.unitState == value))
				return;
            Animator animator = (Animator)GetComponentInChildren(typeof(Animator));
            unitState = value;
            // Sneez and Away have no branch, so they are recorded without changing the clip.
            // SoldierSleep plays the Naked clip.
            if ((this.unitState == "Idle"))
                animator.Play("Idle");
            else if ((this.unitState == "Run"))
                animator.Play("Walk");
            else if ((this.unitState == "Use"))
                animator.Play("Use");
            else if ((this.unitState == "SoldierSleep"))
                animator.Play("Naked");
            else if ((this.unitState == "SoldierNaked")) {
                // Hides MarinePelvis and soldier and shows prince_naked under the animator's
                // object. No clip is played, so the current animation continues.
                animator.transform.FindChild("MarinePelvis").active=false;
                animator.transform.FindChild("soldier").active=false;
                animator.transform.FindChild("prince_naked").active=true;
            
            }
		}
	}
}
