/*
 * Shows bridge planks as the first worker makes progress. UnitStartWork starts one of two
 * coroutines, picked by whether the EL4 skin is active. FastLevelChange sets the same sprites to
 * opaque at level 1 and to transparent otherwise. The firstWorker flag stops later workers from
 * starting a second animation. Only the EL4 branch of FastLevelChange resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class BigBridge : BuildingComponent
{
	/// <summary>
	/// Set by the first worker; only the EL4 branch of FastLevelChange clears it.
	/// </summary>
	private bool firstWorker;

	public BigBridge()
	{
	}

	public override bool UnitStartWork(Unit unit)
	{
		int result;
		// Both branches return true, so every worker is accepted, but only the first one starts an
		// animation.
		if (firstWorker)
			result = 1;
		else
		{
			firstWorker = true;
			if (((Component)transform.FindChild("_skins/EL4")).active)
				StartCoroutine_Auto(AnimShowPlanks(unit));
			else
				StartCoroutine_Auto(AnimBigPlank(unit));
			result = 1;
		}
		return result != 0;
	}

	public virtual IEnumerator AnimBigPlank(Unit unit)
	{
		SpriteRenderer plank = (SpriteRenderer)transform.FindChild("_skins/EL3/Level0/cover").GetComponent(typeof(SpriteRenderer));
		while (unit.WorkProgress < 1)
		{
			Color color = plank.color;
			// During the loop the alpha only reaches a quarter, so progress 0.8 gives 0.2. Full
			// opacity is set after the loop.
			color.a = unit.WorkProgress / 4f;
			plank.color = color;
			yield return null;
		}
		Color finalColor = plank.color;
		finalColor.a = 1f;
		plank.color = finalColor;
	}

	public virtual IEnumerator AnimShowPlanks(Unit unit)
	{
		SpriteRenderer[] planks = new SpriteRenderer[4]
		{
			(SpriteRenderer)transform.FindChild("_skins/EL4/planks/p1").GetComponent(typeof(SpriteRenderer)),
			(SpriteRenderer)transform.FindChild("_skins/EL4/planks/p2").GetComponent(typeof(SpriteRenderer)),
			(SpriteRenderer)transform.FindChild("_skins/EL4/planks/p3").GetComponent(typeof(SpriteRenderer)),
			(SpriteRenderer)transform.FindChild("_skins/EL4/planks/p4").GetComponent(typeof(SpriteRenderer))
		};
		while (unit.WorkProgress < 1)
		{
			// The plank index is the progress times four, rounded down. Progress 0.3 shows p1 and
			// 0.6 shows p3. The loop stops before progress reaches 1, which keeps the index at 3
			// or below, and planks already shown stay opaque.
			Color color = planks[(int)(unit.WorkProgress * 4f)].color;
			color.a = 1f;
			planks[(int)(unit.WorkProgress * 4f)].color = color;
			yield return null;
		}
	}

	public override void FastLevelChange()
	{
		if (((Component)transform.FindChild("_skins/EL4")).active)
		{
			Component[] planks = transform.FindChild("_skins/EL4/planks").GetComponentsInChildren(typeof(SpriteRenderer));
			for (int i = 0; i < planks.Length; i++)
			{
				SpriteRenderer plank = (SpriteRenderer)planks[i];
				Color color = plank.color;
				// Every plank becomes opaque at level 1 and transparent at any other level.
				color.a = Level != 1 ? 0 : 1;
				plank.color = color;
			}
			firstWorker = false;
		}
		else
		{
			SpriteRenderer cover = (SpriteRenderer)transform.FindChild("_skins/EL3/Level0/cover").GetComponent(typeof(SpriteRenderer));
			Color color = cover.color;
			color.a = Level != 1 ? 0 : 1;
			cover.color = color;
		}
	}

	public override IEnumerator FadeAnim(int from)
	{
		// No fade animation: the enumerator is empty, so anything iterating it finishes at once.
		return UnityRuntimeServices.EmptyEnumerator;
	}
}
