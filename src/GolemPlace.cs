/*
 * Runs the building where the golem is made and set up. It spawns the golem as its gameplay unit
 * and keeps the golem's position and facing in step with its own. Level 0 needs a "figurine" and
 * level 2 needs the item named in the level parameters. UnitReached consumes that item, and
 * UnitStopWork either grows the golem or drops back to level 1. An ability change plays the old
 * ability's end animation, waits one second, then lets AbilitySwitch apply the new animations;
 * anim_switching blocks clicks meanwhile. Abilities are saved as names joined by "*".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI = UnityEngine.UI;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class GolemPlace : UnitComponent
{
	private IconsController icons;
	private Unit _gpunit;
	private Golem golem;
	/// <summary>
	/// True from an ability press until AbilitySwitch.Invoke finishes; BuildingClick ignores clicks
	/// while it is set.
	/// </summary>
	private bool anim_switching;
	public GolemPlace()
	{
	}

	public override void Start()
	{
		base.Start();
		OwnEditor = editor;
		speed = 250;
		UnitStates = new String[]
		              {
		                "Idle",
		                "Run",
		                "Talk",
		                "Happy",
		                "Pickup"
		              };
		// Reading gpunit here creates the golem on first access.
		GameplayUnit = gpunit;
		// updateLevel is hooked to level changes only when starting at level 0, but it runs once
		// either way so the golem's visibility matches the level.
		bool flag1 = Level == 0;
		if (flag1)
		{
			UpdateLevel = updateLevel;
		}
		updateLevel();
	}

	public override void LateInit()
	{
		base.LateInit();
	}

	public virtual void SetPosition()
	{
		gpunit.Pos = new Vector2((float)ob3D.position.x, (float)ob3D.position.y);
	}

	public override Vector2 Pos
	{
		set
		{
			// Moving the building moves the golem with it.
			base.Pos = value;
			SetPosition();
		}
	}

	public override float Angle3D
	{
		set
		{
			base.Angle3D = value;
			float a = value;
			// Gives the golem's model the same yaw as the building.
			Vector3 b = gpunit.Model.localEulerAngles;
			float c;
			b.y = c = a;
			Vector3 d;
			gpunit.Model.localEulerAngles = d = b;
		}
	}

	public virtual Unit gpunit
	{
		get
		{
			// First access asks the units controller to set one golem for this place and keeps the
			// first returned. The golem field is refreshed from the cached unit on every read.
			bool flag1 = !(bool) _gpunit;
			if (flag1)
			{
				_gpunit = UnitsController.instance.SetUnits(UnitType.golem, this, 1)[0];
			}
			bool flag2 = (bool) _gpunit;
			if (flag2)
			{
				golem = (object) _gpunit as Golem;
			}
			return _gpunit;
		}
	}

	public override string CurrentState
	{
		set
		{
			// Setting the current state again is skipped so its animation is not restarted.
			bool flag1 = unitState == value;
			if (flag1)
			{
				return;
			}
			else
			{
				Animator a = unitAnimator();
				unitState = value;
				if (a != null)
				{
					a.Play(unitState);
				}
				return;
			}
		}
	}

	public virtual Animator unitAnimator()
	{
		// Returns null unless the golem is in Wait, so state changes are only played on an idle
		// golem.
		return golem.CurrentState != Golem.State.Wait
			? null
			: (Animator)golem.GetComponentInChildren(typeof(Animator));
	}

	public override void OnWayPointConnect()
	{
		// When the waypoint link changes, the golem is put on the connected point and
		// repositioned.
		gpunit.CurrentPosition = ConnectedPoint;
		SetPosition();
	}

	public override string GetInfoDescValue(string val)
	{
		bool flag1 = val == "%item";
		return flag1 ? "!figurine" : base.GetInfoDescValue(val);
	}

	public override string GetInfoDesc()
	{
		string ret1;
		bool flag1 = (bool) overUIbtn;
		if (flag1)
		{
			string key = overUIbtn.name;
			if (key == "Kill")
			{
				ret1 = "GolemPlace.Kill";
				return ret1;
			}
			if (key == "Pickup")
			{
				ret1 = "GolemPlace.Pickup";
				return ret1;
			}
			if (key == "BigBlocker")
			{
				ret1 = "GolemPlace.BigBlocker";
				return ret1;
			}
			if (key == "Bridge")
			{
				ret1 = "GolemPlace.Bridge";
				return ret1;
			}
			if (key == "Monster")
			{
				ret1 = "GolemPlace.Monster";
				return ret1;
			}
		}
		// Without a hovered ability button, level 1 gives no text, level 2 the item text, and any
		// other level the build text.
		ret1 = Level != 1
			? (Level != 2 ? "GolemPlace.Build" : "GolemPlace.Item")
			: string.Empty;
		return ret1;
	}

	public override bool BuildingClick(GameObject ob)
	{
		bool flag1 = anim_switching;
		if (flag1)
		{
		}
		else
		{
			// Clicks act only on level 0 or 2, while waiting, or while queued; any other click
			// does nothing.
			bool flag2 = Level == 0 || Level == 2 || (bool) WaitingFor ||
			             UnitStack.instance.InStack(this);
			if (flag2)
			{
				ReachableType tr = GameController.instance.TryReach(this);
				// The base click goes ahead unless the needed thing is missing. At level 0 that
				// shows as notready, at level 2 as noitem.
				bool flag3 = Level == 0 && tr != ReachableType.notready ||
				             Level == 2 && tr != ReachableType.noitem;
				if (flag3)
				{
					base.BuildingClick(ob);
				}
				else
				{
					BuildingComponent b = null;
					bool flag5 = Level == 0;
					if (flag5)
					{
					}
					else
					{
						bool flag6 = Level == 2;
						if (flag6)
						{
							// When the level 2 item is missing on one of three named levels, a
							// specific tutorial building is looked up. AnimBulk runs on it only if
							// it was found.
							Item i = Inventory.instance.Get(building.LevelParams[Level].ItemNeed);
							bool flag7 = i == null;
							if (flag7)
							{
								bool flag8 = GameController.instance.LevelName ==
								             "el7level9";
								if (flag8)
								{
									b = Tutorial.instance.GetBuilding("l9_wolfhead",
										0);
								}
								else
								{
									bool flag9 =
										GameController.instance.LevelName == "el7level16";
									if (flag9)
									{
										b = Tutorial.instance.GetBuilding("l16_smithy",
											0);
									}
									else
									{
										bool flag10 =
											GameController.instance.LevelName == "el7level49";
										if (flag10)
										{
											b = Tutorial.instance.GetBuilding("l49_smithy",
												0);
										}
									}
								}
								bool flag11 = (bool) b;
								if (flag11)
								{
									BuildingsController.instance.AnimBulk(b);
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	public override void BuildingIn(GameObject ob)
	{
		// Units enter only while the golem is in Wait.
		bool flag1 = golem.CurrentState == Golem.State.Wait;
		if (flag1)
		{
			base.BuildingIn(ob);
		}
	}

	public virtual void SetupUIButtons()
	{
		Transform[] a = new Transform[0];
		Dictionary<int, Vector2[]> b = new Dictionary<int, Vector2[]>();
		// Button positions keyed by how many buttons are visible, from one to five, with the outer
		// buttons raised. For example, three buttons sit at (-50,15), (0,0) and (50,15).
		b[1] = new Vector2[]
		{
			new Vector2((float) 0, (float) 0f)
		};
		b[2] = new Vector2[]
		{
			new Vector2((float) -25, (float) 0f),
			new Vector2((float) 25, (float) 0f)
		};
		b[3] = new Vector2[]
		{
			new Vector2((float) -50, (float) 15f),
			new Vector2((float) 0, (float) 0f),
			new Vector2((float) 50, (float) 15f)
		};
		b[4] = new Vector2[]
		{
			new Vector2((float) -60, (float) 40f),
			new Vector2((float) -25, (float) 0f),
			new Vector2((float) 25, (float) 0f),
			new Vector2((float) 60, (float) 40f)
		};
		b[5] = new Vector2[]
		{
			new Vector2((float) -60, (float) 65f),
			new Vector2((float) -50, (float) 15f),
			new Vector2((float) 0, (float) 0f),
			new Vector2((float) 50, (float) 15f),
			new Vector2((float) 60, (float) 65f)
		};
		Golem.Ability c;
		int d;
		int f = 0;
		Component[] g =
			OwnUI.GetComponentsInChildren(typeof(UI.Button), true);
		int h;
		for (h = g.Length;
			f < h;
			f++)
		{
			// Each button's name must parse as a Golem.Ability. A button is shown only if the
			// golem has that ability, and its "act" child marks the current ability.
			c = (Golem.Ability) Enum.Parse(typeof(Golem.Ability),
				((UI.Button)g[f]).name);
			((UI.Button)g[f]).gameObject.SetActive(
				Radical.IndexOf(golem.Abilities, c) != -1);
			bool flag1 = ((UI.Button)g[f]).gameObject.activeSelf;
			if (flag1)
			{
				a = (Transform[]) RuntimeServices.AddArrays(typeof(Transform), a,
					new Transform[] { ((UI.Button)g[f]).transform });
				((UI.Button)g[f]).transform.FindChild("act").active = c == golem.CurrentAbility;
			}
		}
		d = 0;
		int i = 0;
		Transform[] k = a;
		for (int m = k.Length; i < m; i++)
		{
			// Visible buttons take the positions for their count in child order. With none visible
			// the loop does nothing.
			k[i].localPosition = (Vector3)b[a.Length][d];
			k[i].localScale = Vector3.one;
			d++;
		}
	}

	public override void UIButtonClick(GameObject btn)
	{
		// The chosen ability is held in an object so AbilitySwitch can read it when the delayed
		// callback runs.
		SelectedAbility selected = new SelectedAbility();
		bool flag1 = btn.transform.FindChild("inact").active;
		if (flag1)
		{
			return;
		}
		selected.ability = (Golem.Ability) Enum.Parse(typeof(Golem.Ability),
			btn.name);
		// The coroutine runs up to its first yield right away, so it reads the old CurrentAbility
		// before the next line replaces it.
		StartCoroutine_Auto(FinishPreviousAnimation(new AbilitySwitch(this,
				selected).Invoke));
		golem.CurrentAbility = selected.ability;
		ShowUI = false;
	}

	public virtual IEnumerator FinishPreviousAnimation(Action f)
	{
		anim_switching = true;
		Golem.Ability a = golem.CurrentAbility;
		// Kill and Bridge have no end animation but still wait the full second.
		if (a == Golem.Ability.Kill)
		{
		}
		else if (a == Golem.Ability.Pickup)
		{
			golem.animator.Play("take_end");
		}
		else if (a == Golem.Ability.BigBlocker)
		{
			golem.animator.Play("strong_end");
		}
		else if (a == Golem.Ability.Bridge)
		{
		}
		else if (a == Golem.Ability.Monster)
		{
			golem.animator.Play("fist_end");
		}
		yield return new WaitForSeconds((float) 1);
		f();
	}

	public virtual void editor()
	{
		Color a;
		a = default(Color);
		String b = default;
		Golem.Ability c;
		c = default(Golem.Ability);
		// The first row toggles each ability on or off, tinted green when owned. The second row
		// lists owned abilities only and picks the active one, tinted green when active.
		GUILayout.Box("Доступные абилки");
		GUILayout.BeginHorizontal();
		String[] e = Enum.GetNames(typeof(Golem.Ability));
		bool f;
		IEnumerator g = e.GetEnumerator();
		while (g.MoveNext())
		{
			object i = g.Current;
			if (!(i is String))
				i = RuntimeServices.Coerce(i, typeof(String));
			b = (String)i;
			c = (Golem.Ability) Enum.Parse(typeof(Golem.Ability), b);
			// The background colour is saved and restored around each button so the tint does not
			// spill onto later ones.
			a = GUI.backgroundColor;
			f = Radical.IndexOf(golem.Abilities, c) != -1;
			if (f)
				GUI.backgroundColor = Color.green;
			if (GUILayout.Button(b))
				if (f)
				{
					golem.DelAbility(c);
				}
				else
				{
					golem.AddAbility(c);
				}

			GUI.backgroundColor = a;
		}

		GUILayout.EndHorizontal();
		GUILayout.Box("Активная абилка");
		GUILayout.BeginHorizontal();
		IEnumerator h = e.GetEnumerator();
		while (h.MoveNext())
		{
			object k = h.Current;
			if (!(k is String))
				k = RuntimeServices.Coerce(k, typeof(String));
			b = (String)k;
			c = (Golem.Ability) Enum.Parse(typeof(Golem.Ability), b);
			if (Radical.IndexOf(golem.Abilities, c) == -1)
			{
			}
			else
			{
				a = GUI.backgroundColor;
				if (golem.CurrentAbility == c)
					GUI.backgroundColor = Color.green;
				if (GUILayout.Button(b))
					golem.CurrentAbility = c;
				GUI.backgroundColor = a;
			}
		}

		GUILayout.EndHorizontal();
	}


	public override bool SetAttribute(String k, String v)
	{
		bool result = true;
		String key = k;
		// "access" holds ability names split on "*", so "Pickup*Bridge" gives [Pickup, Bridge]. An
		// empty value clears all abilities, and an unknown name makes Enum.Parse throw.
		if (key == "access")
		{
			Golem.Ability[] abilities = new Golem.Ability[0];
			Golem.Ability ability;
			ability = default(Golem.Ability);
			bool flag1 = v != string.Empty;
			if (flag1)
			{
				int index = 0;
				String[] parts =
					((String)v).Split(new Char[1] { "*"[0] });
				int count;
				for (count = parts.Length;
					index < count;
					index++)
				{
					ability = (Golem.Ability) Enum.Parse(typeof(Golem.Ability),
						parts[index]);
					abilities =
						(Golem.Ability[])RuntimeServices.AddArrays(
							typeof(Golem.Ability), abilities,
							(new Golem.Ability[]
								{ ability }));
				}
			}

			golem.SetAbilities(abilities);
		}
		else
		{
			// "active" sets the current ability by name; any other key is reported as unhandled by
			// returning false.
			bool flag2 = key == "active";
			if (flag2)
			{
				golem.CurrentAbility =
					(Golem.Ability) Enum.Parse(typeof(Golem.Ability), v);
			}
			else
			{
				result = false;
			}
		}

		return result;
	}

	public override Dictionary<String, String> GetAttributes()
	{
		String a = string.Empty;
		{
			int index = 0;
			Golem.Ability[] abilities = golem.Abilities;
			int count;
			// Builds the same "*"-joined form that SetAttribute reads, adding the separator only
			// before the second and later names.
			for (count = abilities.Length;
				index < count;
				index++)
				a = (String) RuntimeServices.op_Addition(
					(String)RuntimeServices.op_Addition(a,
						!(a == string.Empty) ? "*" : string.Empty),
					Enum.GetName(typeof(Golem.Ability), abilities[index]));
		}
		Dictionary<String, String> result =
			new Dictionary<String, String>();
		result["access"] = a;
		result["active"] =
			Enum.GetName(typeof(Golem.Ability), golem.CurrentAbility);
		return result;
	}

	public override void HighLightOn()
	{
		base.HighLightOn();
		// The highlight spreads to the golem when it exists.
		bool flag1 = (bool) golem;
		if (flag1)
		{
			iUI.instance.HighLightOn((golem).gameObject);
		}
	}

	public override void HighLightOff()
	{
		base.HighLightOff();
		bool flag1 = (bool) golem;
		if (flag1)
		{
			iUI.instance.HighLightOff((golem).gameObject);
		}
	}

	public override ReachableType GetReachable()
	{
		Item a;
		ReachableType ret_1;
		ReachableType ret_2;
		// Level 0 needs a figurine in the inventory and level 2 needs that level's item. Any other
		// level returns the default ReachableType.
		bool flag1 = Level == 0;
		if (flag1)
		{
			a = Inventory.instance.Get("figurine");
			ret_1 = a == null ? ReachableType.notready : ReachableType.reachable;
			return ret_1;
		}
		else
		{
			bool flag2 = Level == 2;
			if (flag2)
			{
				Item b = Inventory.instance.Get(building.LevelParams[Level].ItemNeed);
				bool flag3 = b == null;
				ret_2 = flag3 ? ReachableType.noitem : ReachableType.reachable;
			}
			else
			{
				ret_2 = default(ReachableType);
			}
			return ret_2;
		}
	}

	public override void UnitReached(Unit unit)
	{
		base.UnitReached(unit);
		// Arrival consumes exactly what GetReachable checked for.
		bool flag1 = Level == 0;
		if (flag1)
		{
			Inventory.instance.Del("figurine");
		}
		else
		{
			bool flag2 = Level == 2;
			if (flag2)
			{
				Inventory.instance.Del(building.LevelParams[Level].ItemNeed);
			}
		}
	}

	public override void UnitStopWork(Unit unit)
	{
		bool flag1 = Level == 0;
		if (flag1)
		{
			StartCoroutine_Auto(GrowGolem());
		}
		// Level is read again after the base call, so any level change made there decides the
		// second branch.
		base.UnitStopWork(unit);
		bool flag2 = Level == 2;
		if (flag2)
		{
			// Finishing level 2 work drops back to level 1, shows the particles and sets the large
			// size.
			Level = 1;
			StartCoroutine_Auto(ShowAppearance());
			golem.animator.Play("Fear");
			SetGolemSize(1);
		}
	}

	public virtual void updateLevel()
	{
		// The golem is shown only from level 1 up.
		golem.active = Level > 0;
	}

	public virtual void SetGolemSize(int i)
	{
		// Size 0 scales the model to 70; any other value scales it to 130.
		bool flag1 = i == 0;
		if (flag1)
		{
			golem.transform.FindChild("ModelHolder/golem").localScale = Vector3.one * (float) 70;
		}
		else
		{
			golem.transform.FindChild("ModelHolder/golem").localScale = Vector3.one * (float) 130;
		}
	}

	internal IEnumerator GrowGolem()
	{
		Transform t = golem.transform
			.FindChild("ModelHolder/golem");
		((ParticleSystem)golem.transform.FindChild("appearance_golem")
				.GetComponent(typeof(ParticleSystem))).active = true;
		golem.animator.Play("Idle_sit");
		// Scales the model from 0 toward 100 over about one second of frame time, then plays Fear.
		// The last frame can pass 100 by one frame's worth.
		float tmr = 0;
		while (tmr < 1)
		{
			tmr += UnityEngine.Time.deltaTime;
			t.localScale = Vector3.one * (float) 100 * (float) tmr;
			yield return null;
		}

		golem.animator.Play("Fear");
	}

	internal IEnumerator ShowAppearance()
	{
		yield return new WaitForSeconds((float) 0.4f);
		((ParticleSystem)golem.transform.FindChild("appearance_golem")
				.GetComponent(typeof(ParticleSystem))).active = true;
	}

	[Serializable]
	internal class SelectedAbility
	{
		internal Golem.Ability ability;
		public SelectedAbility()
		{
		}
	}

	[Serializable]
	internal class AbilitySwitch
	{
		internal GolemPlace owner;
		internal GolemPlace.SelectedAbility selected;
		public AbilitySwitch(GolemPlace a, GolemPlace.SelectedAbility b)
		{
			owner = a;
			selected = b;
		}

		public void Invoke()
		{
			Golem.Ability a = selected.ability;
			if (a == Golem.Ability.Kill)
			{
				owner.golem.Idle = "Idle";
				owner.golem.Walk = "Walk";
			}
			else
			{
				if (a == Golem.Ability.Pickup)
				{
					owner.golem.animator.Play("take_start");
					owner.golem.Idle = "Idle_take";
					owner.golem.Walk = "Walk_take";
				}
				else
				{
					if (a == Golem.Ability.BigBlocker)
					{
						owner.golem.animator.Play("strong_start");
						owner.golem.Idle = "Idle_strong";
						owner.golem.Walk = "Walk_strong";
					}
					else
					{
						if (a == Golem.Ability.Bridge)
						{
							owner.golem.Idle = "Idle";
							owner.golem.Walk = "Walk";
						}
						else
						{
							if (a == Golem.Ability.Monster)
							{
								owner.golem.animator.Play("fist_start");
								owner.golem.Idle = "Idle_fist";
								owner.golem.Walk = "Walk_fist";
							}
						}
					}
				}
			}
			// Cleared on every path, which lets BuildingClick work again.
			owner.anim_switching = false;
		}
	}
}
