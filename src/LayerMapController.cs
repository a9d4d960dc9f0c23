/*
 * Sets up and animates per-level map art that lives under a child named after the level, which
 * root finds from the name Init stored. Init gives a fixed list of level names their starting
 * alphas, active flags, an Animator switch or shader values. The other members play animator
 * states, toggle objects or run one-second alpha fades on that same child. A static instance lets
 * other code reach the last awakened component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class LayerMapController : MonoBehaviour
{
	[NonSerialized]
	public static LayerMapController instance;

	private string layer;

	public void Awake()
	{
		instance = this;
	}

	public void Init(string _layer)
	{
		// layer must be set before any other member is used, because root is looked up from it; a
		// name with no case below only stores the name.
		layer = _layer;
		string text = layer;
		switch (text)
		{
		// Level el8level22 starts transparent and el8level44 starts opaque; el8level22_watergone
		// and el8level44_fieldgone later fade the same img to the opposite value.
		case "el8level22":
		{
			SpriteRenderer img = (SpriteRenderer)this.root.FindChild("img").GetComponent(typeof(SpriteRenderer));
			Color color = img.color;
			color.a = 0f;
			img.color = color;
			break;
		}
		case "el8level44":
		{
			SpriteRenderer img = (SpriteRenderer)this.root.FindChild("img").GetComponent(typeof(SpriteRenderer));
			Color color = img.color;
			color.a = 1f;
			img.color = color;
			break;
		}
		case "el7level11":
			this.root.FindChild("rope").active = false;
			break;
		case "el7level19":
		{
			SpriteRenderer golem = (SpriteRenderer)this.root.FindChild("golem_blurred").GetComponent(typeof(SpriteRenderer));
			Color color = golem.color;
			color.a = 0f;
			golem.color = color;
			break;
		}
		case "el7level26":
			this.root.GetChild(0).active = false;
			break;
		case "el7level30":
			((Animator)this.root.GetChild(0).GetComponent(typeof(Animator))).enabled = false;
			break;
		case "el7level37":
		{
			SpriteRenderer impurity = (SpriteRenderer)this.root.FindChild("l37_tube_impurity").GetComponent(typeof(SpriteRenderer));
			Color color = impurity.color;
			color.a = 1f;
			impurity.color = color;
			SpriteRenderer bubbles = (SpriteRenderer)this.root.FindChild("l37_tube_bubbles").GetComponent(typeof(SpriteRenderer));
			Color color2 = bubbles.color;
			color2.a = 1f;
			bubbles.color = color2;
			break;
		}
		case "el7level39":
			this.root.GetChild(0).FindChild("Sky_Ray6").active = false;
			this.root.GetChild(0).FindChild("Sky_Ray7").active = false;
			this.root.GetChild(0).FindChild("Sky_Ray8").active = false;
			this.root.GetChild(0).FindChild("Sky_Ray9").active = false;
			this.root.GetChild(0).FindChild("Sky_Ray10").active = false;
			break;
		case "el7level45":
		{
			SpriteRenderer canal = (SpriteRenderer)this.root.FindChild("canal").GetComponent(typeof(SpriteRenderer));
			Color color = canal.color;
			color.a = 1f;
			canal.color = color;
			SpriteRenderer stub1 = (SpriteRenderer)this.root.FindChild("stub1").GetComponent(typeof(SpriteRenderer));
			Color color2 = stub1.color;
			color2.a = 1f;
			stub1.color = color2;
			SpriteRenderer stub2 = (SpriteRenderer)this.root.FindChild("stub2").GetComponent(typeof(SpriteRenderer));
			Color color3 = stub2.color;
			color3.a = 1f;
			stub2.color = color3;
			SpriteRenderer ground1 = (SpriteRenderer)this.root.FindChild("ground_1").GetComponent(typeof(SpriteRenderer));
			Color color4 = ground1.color;
			color4.a = 1f;
			ground1.color = color4;
			SpriteRenderer ground2 = (SpriteRenderer)this.root.FindChild("ground_2").GetComponent(typeof(SpriteRenderer));
			Color color5 = ground2.color;
			color5.a = 1f;
			ground2.color = color5;
			SpriteRenderer water = (SpriteRenderer)this.root.FindChild("water").GetComponent(typeof(SpriteRenderer));
			Color color6 = water.color;
			color6.a = 0f;
			water.color = color6;
			SpriteRenderer stone1 = (SpriteRenderer)this.root.FindChild("stone_1").GetComponent(typeof(SpriteRenderer));
			Color color7 = stone1.color;
			color7.a = 0f;
			stone1.color = color7;
			SpriteRenderer stone1Water = (SpriteRenderer)this.root.FindChild("stone_1/stone_1_water").GetComponent(typeof(SpriteRenderer));
			Color color8 = stone1Water.color;
			color8.a = 0f;
			stone1Water.color = color8;
			SpriteRenderer stone2 = (SpriteRenderer)this.root.FindChild("stone_2").GetComponent(typeof(SpriteRenderer));
			Color color9 = stone2.color;
			color9.a = 0f;
			stone2.color = color9;
			break;
		}
		case "el7level48":
		{
			// Fixed starting values are written to shader properties on the first child's
			// material.
			Material material = ((SpriteRenderer)this.root.GetChild(0).GetComponent(typeof(SpriteRenderer))).material;
			material.SetFloat("_Radius1", 0.2f);
			material.SetFloat("_Radius2", 0.2f);
			material.SetFloat("_Radius3", 0.2f);
			material.SetFloat("_Shape1", 2f);
			material.SetFloat("_Shape2", 2f);
			material.SetFloat("_Shape3", 2f);
			break;
		}
		case "el7level50":
		{
			SpriteRenderer line1 = (SpriteRenderer)this.root.FindChild("Map__50_line_dirty _ater1").GetComponent(typeof(SpriteRenderer));
			Color color = line1.color;
			color.a = 1f;
			line1.color = color;
			SpriteRenderer line2 = (SpriteRenderer)this.root.FindChild("Map__50_line_dirty _ater2").GetComponent(typeof(SpriteRenderer));
			Color color2 = line2.color;
			color2.a = 1f;
			line2.color = color2;
			SpriteRenderer dirty = (SpriteRenderer)this.root.FindChild("Map__50_dirty _ater").GetComponent(typeof(SpriteRenderer));
			Color color3 = dirty.color;
			color3.a = 1f;
			dirty.color = color3;
			break;
		}
		}
	}

	/// <summary>
	/// Looked up again on each access by direct child name; it is null until Init stores a name
	/// that matches a child.
	/// </summary>
	public Transform root => transform.FindChild(layer);

	public void l15_bossAnim(int point)
	{
		// Only the listed points start a state: point 19 plays l15_metall_2, and any other point
		// leaves the animation unchanged.
		switch (point)
		{
		case 16:
			PlayAnim("l15_metall_1");
			break;
		case 19:
			PlayAnim("l15_metall_2");
			break;
		case 26:
			PlayAnim("l15_metall_3");
			break;
		case 28:
			PlayAnim("l15_metall_4");
			break;
		}
	}

	public void l35_monsterAnim(int point)
	{
		// Points do not map to states in order: point 5 plays throw_stones_1 and point 2 plays
		// throw_stones_2.
		switch (point)
		{
		case 2:
			PlayAnim("throw_stones_2");
			break;
		case 5:
			PlayAnim("throw_stones_1");
			break;
		case 4:
			PlayAnim("throw_stones_3");
			break;
		case 3:
			PlayAnim("throw_stones_4");
			break;
		}
	}

	public void l45_bossAnim(int point)
	{
		// This mapping is also out of order: point 22 plays flare 1 and point 11 plays flare 3;
		// unlisted points do nothing.
		switch (point)
		{
		case 13:
			PlayAnim("l45_boss_flare_2");
			break;
		case 22:
			PlayAnim("l45_boss_flare_1");
			break;
		case 11:
			PlayAnim("l45_boss_flare_3");
			break;
		case 19:
			PlayAnim("l45_boss_flare_4");
			break;
		}
	}

	public void PlayAnim(string s)
	{
		// A missing root is skipped silently and a missing Animator only logs.
		// GetComponentInChildren also checks root itself and returns the first active Animator it
		// finds.
		if ((bool)root)
		{
			Animator animator = (Animator)root.GetComponentInChildren(typeof(Animator));
			if ((bool)animator)
			{
				animator.Play(s);
			}
			else
			{
				Debug.LogWarning(RuntimeServices.op_Addition("Animator not found : ", s));
			}
		}
	}

	public void SetActive(string s, bool b)
	{
		if ((bool)root)
		{
			// s is a path relative to the level child, so nested names such as
			// stone_1/stone_1_water also resolve.
			Transform transform = this.root.FindChild(s);
			if ((bool)transform)
			{
				transform.active = b;
			}
			else
			{
				Debug.LogWarning(RuntimeServices.op_Addition("object not found : ", s));
			}
		}
	}

	/// <summary>
	/// This coroutine must be started with StartCoroutine. tmr grows by each frame's time, so the
	/// fade takes about one second. Because Lerp clamps, the last frame lands on alpha 1 even when
	/// tmr passes 1.
	/// </summary>
	public IEnumerator el8level22_watergone()
	{
		if ((bool)root)
		{
			SpriteRenderer ground = (SpriteRenderer)root.FindChild("img").GetComponent(typeof(SpriteRenderer));
			float tmr = 0f;
			while (tmr < 1f)
			{
				tmr += Time.deltaTime;
				float alpha = Mathf.Lerp(0f, 1f, tmr);
				Color color = ground.color;
				color.a = alpha;
				ground.color = color;
				yield return null;
			}
			// delayedWin is cleared only after the fade finishes, and only when root was found.
			GameController.instance.delayedWin = false;
		}
	}

	/// <summary>
	/// The same one-second fade in reverse, from alpha 1 to 0, with no change to the win flag.
	/// </summary>
	public IEnumerator el8level44_fieldgone()
	{
		if ((bool)root)
		{
			SpriteRenderer ground = (SpriteRenderer)root.FindChild("img").GetComponent(typeof(SpriteRenderer));
			float tmr = 0f;
			while (tmr < 1f)
			{
				tmr += Time.deltaTime;
				float alpha = Mathf.Lerp(1f, 0f, tmr);
				Color color = ground.color;
				color.a = alpha;
				ground.color = color;
				yield return null;
			}
		}
	}
}
