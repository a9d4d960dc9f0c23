/*
 * Runs level-specific scripting for a family of levels by reacting to game state notifications.
 * UpdateGameState checks the current level name and the building involved in each load, start,
 * building upgrade or delete, item pickup and unit run event, then animates objects, moves units
 * or starts coroutines. Levels that need a scripted ending set GameController's delayedWin on
 * start, and a matching coroutine clears it once its scene has played out. ManipulatorExec routes
 * manipulator actions by building name to animation coroutines. Some of those coroutines change a
 * target's level and raise buildingupgrade again. For one level, Update counts down a timer that
 * fires a recurring boss event, which uses the buildings and units that PrepareL38BossAnim
 * gathered at start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class EL8Manager : GameManager
{
	/// <summary>
	/// Holds the Sonya unit while she is under scripted control on el8level9. SonyaBecomeActive
	/// sets it, and it is cleared on start and when l9_button reaches level 1. The l9_button
	/// upgrade branch runs only while it is non-null.
	/// </summary>
	public Sonya         l9_unit_button;
	
	/// <summary>
	/// Snapshot of all units taken by PrepareL38BossAnim. The boss event freezes and releases units
	/// from this array.
	/// </summary>
	private Unit[]             units;
	/// <summary>
	/// Seconds left until the next boss event. Update decrements it only while it is positive, so
	/// after it crosses zero nothing more happens until Resetl38BossTimer sets it back to 30.
	/// </summary>
	private float              l38BossTimer;
	private bool               l38StopUnit;
	/// <summary>
	/// Buildings that the boss event makes non-interactive for its duration. Entries may be null
	/// when a building is absent, and the loops skip those entries.
	/// </summary>
	private BuildingComponent[] Stack;
	
	
	
	public override ReachableType GetReachable(BuildingComponent b)
	{
		return base.GetReachable(b);
	}
	
	public override void ClickUndefined(BuildingComponent building)
	{
	}
	
	/// <summary>
	/// Empties both cached arrays, so the boss event's loops do nothing until PrepareL38BossAnim
	/// fills them again.
	/// </summary>
	public virtual void Reset()
	{
		units = new Unit[0];
		Stack = new BuildingComponent[0];
	}
	
	/// <summary>
	/// For buildingupgrade and buildingdelete, param[0] is the building. For unitrun, param[0] is
	/// the unit and param[1] its destination. For itempickup, param[0] is the Item.
	/// </summary>
	public override void UpdateGameState(string level, GameState gs, object[] param)
	{
        string cmd  = string.Empty;
        string prev = string.Empty;
	    BuildingComponent b = null;
        switch (gs)
        {
            case GameState.unload:
                textureFX.instance.Hide();
                break;
			case GameState.load:
				// On el8level6 the puddles start hidden: their animators are stopped and their
				// sprites made transparent. DelayScale later re-enables each animator and plays
				// "show" when the fountain reaches that puddle.
				if (GameController.instance.LevelName == "el8level6")
				{
					BuildingComponent[] puddles = BuildingsController.instance.GetBuildings("l6_puddle", 0);
					for (var i = 0; i < puddles.Length; i++)
					{
						(puddles[i].GetComponentInChildren(typeof(Animator)) as Animator).enabled = false;
						// An alpha of zero makes the puddle sprite fully transparent.
						int   shift = 0;
						Color cl    = (puddles[i].GetComponentInChildren(typeof(SpriteRenderer)) as SpriteRenderer).color;
						cl.a        = shift;
						(puddles[i].GetComponentInChildren(typeof(SpriteRenderer)) as SpriteRenderer).color = cl;
					}
				}
				else if (GameController.instance.LevelName == "el8level17")
				{
					StartCoroutine(textureFX.instance.SetupUnits());
					textureFX.instance.Show();
					// in this level fawn will play Marine role
					Fawn fawn = UnitsController.instance.GetAllUnits(UnitType.fawn)[0] as Fawn;
					if (fawn != null)
						(fawn.transform.FindChild("ModelHolder/faun/MarinePelvis") as Transform).gameObject.SetActive(true);
				}
				else if (GameController.instance.LevelName == "el8level43")
				{
					// Sonya DAMAGED
					Sonya sonya = UnitsController.instance.GetAllUnits(UnitType.sonya)[0] as Sonya;
					// Sonya stays Damaged until the l43_placeholder building is deleted, which the
					// buildingdelete case handles.
					sonya.CurrentState = Sonya.State.Damaged;
				}
				break;
			case GameState.start:
				// Only the first matching branch runs. Levels that set delayedWin rely on a
				// coroutine below to clear it: level3 on L03SonyaPaint, level9 on Delay, level11
				// on L11DeviceWin, level15 on L15Boss, level18 on L18EliminationWin and level19 on
				// L19TrapEvent. The el8level35 and el8level38 tests compare the level argument
				// rather than LevelName.
				if (GameController.instance.LevelName == "el8level3")
					GameController.instance.delayedWin = true;
				else if (GameController.instance.LevelName == "el8level11")
					GameController.instance.delayedWin = true;
				else if (GameController.instance.LevelName == "el8level15")
					GameController.instance.delayedWin = true;
				else if (GameController.instance.LevelName == "el8level19")
					GameController.instance.delayedWin = true;
				else if (GameController.instance.LevelName == "el8level18")
					GameController.instance.delayedWin = true;
				else if (GameController.instance.LevelName == "el8level22")
					GameController.instance.delayedWin = true;
				else if (level == "el8level35")
				{
				}
				else if (level == "el8level38")
					PrepareL38BossAnim();
				else if (GameController.instance.LevelName == "el8level6")
					StartCoroutine(L06PuddlesEvent());
                else if (GameController.instance.LevelName == "el8level9")
                {
                    // Clears any unit left over from an earlier run, so the l9_button upgrade
                    // branch stays inert until SonyaBecomeActive captures Sonya again.
                    l9_unit_button = null;
					GameController.instance.delayedWin = true;
                }
				else if (GameController.instance.LevelName == "el8level8")
				{
					// change parent for gear icon
					Transform tt = BuildingsController.instance.GetBuilding("l8_mechanism1", 0).transform;
					// Moves icon_gears out of the Level0 child and makes it a direct child of the
					// mechanism's root transform.
					tt.FindChild("Level0/icon_gears").SetParent(tt);
				}
				break;
			case GameState.buildingdelete:
				b = param[0] as BuildingComponent;
				
				// Deleting the placeholder returns the Sonya that the load case marked Damaged to
				// Idle.
				if (GameController.instance.LevelName == "el8level43" && b.building.Name == "l43_placeholder")
				{
					// Sonya IDLE
					Sonya sonya = UnitsController.instance.GetAllUnits(UnitType.sonya)[0] as Sonya;
					sonya.CurrentState = Sonya.State.Idle;
				}
				break;
			
			case GameState.buildingupgrade:
				b = param[0] as BuildingComponent;

				// When the bowl reaches level 2 on el8level4, the first golem walks away; the
				// other upgrade handling is skipped.
				if (GameController.instance.LevelName == "el8level4" && b.Level == 2 && b.building.Name == "l4_bowl")
				{
					Golem golem = UnitsController.instance.GetAllUnits(UnitType.golem)[0] as Golem;
					StartCoroutine(L04GolemMoving(b, golem));
				} else {
					// On el8level8, l8_mechanism2 or l8_mechanism3 reaching level 1 has all of its
					// child animators disabled. The break then leaves the switch, so none of the
					// later branches are tested.
					if (GameController.instance.LevelName == "el8level8")
					if (b.building.Name == "l8_mechanism2" || b.building.Name == "l8_mechanism3")
					if (b.Level == 1) {
						for (var i = 0; i < (b as Component).GetComponentsInChildren(typeof(Animator)).Length; i++)
							(b.GetComponentsInChildren(typeof(Animator))[i] as Animator).enabled = false;
						
						break;
					}

					if (GameController.instance.LevelName == "el8level3" && b.building.Name == "l3_bait" && b.Level == 2)
					{
						Sonya lSonya;
	
						lSonya = UnitsController.instance.GetAllUnits(UnitType.sonya)[0] as Sonya;
	
	                    BuildingComponent easel = BuildingsController.instance.GetBuilding("l3_easel", 0);
	                    // Sonya starts running to the easel at once. L03SonyaPaint waits for that
	                    // walk to finish before painting.
	                    lSonya.Run(easel.ConnectedPoint);
	                    
						StartCoroutine(L03SonyaPaint(lSonya, easel));
	               }
				   else if (l9_unit_button != null && b.Level == 1 && b.building.Name == "l9_button")
				   {
					   // This branch has no level-name test. It depends on l9_unit_button, which
					   // SonyaBecomeActive sets only on el8level9, and it hands control back
					   // before the fawn walks over.
					   l9_unit_button.CurrentState = Sonya.State.Idle;
					  
				       l9_unit_button = null;

					   Unit fawn = UnitsController.instance.GetAllUnits(UnitType.fawn)[0];
				       StartCoroutine(Delay(b, fawn));
					}
					else if (GameController.instance.LevelName == "el8level15" && b.building.Name == "l15_boss")
					{
						Animator o_anim = b.GetComponentInChildren(typeof(Animator)) as Animator;
						StartCoroutine(L15Boss(o_anim));
					}
					else if (GameController.instance.LevelName == "el8level11" && b.building.Name == "l11_device" && b.Level == 2)
					{
						StartCoroutine(L11DeviceWin());
					}
					else if (GameController.instance.LevelName == "el8level18" && b.building.Name == "l18_device" && b.Level == 3)
						StartCoroutine(L18EliminationWin());
					else if (GameController.instance.LevelName == "el8level19" && b.building.Name == "l19_trap" && b.Level == 2)
						StartCoroutine(L19TrapEvent(b));
					else if (GameController.instance.LevelName == "el8level22" && b.building.Name == "l22_canal")
					{
						// Every l22_canal must be at level 2. Otherwise the return leaves
						// UpdateGameState without starting anything, so only the last canal to
						// reach level 2 triggers the water effect. For example, with canals at
						// levels 2, 2 and 1, nothing happens until the third one is upgraded.
						var buildings = Tutorial.instance.GetBuildingAll("l22_canal");
						foreach (var building in buildings) {
							if (building.Level != 2) {
								return;
							}
						}
						StartCoroutine(LayerMapController.instance.el8level22_watergone());
					}
					else if (GameController.instance.LevelName == "el8level24" && b.building.Name == "l24_scout" && b.Level == 2)
					{
						((b.transform.FindChild("ModelHolder/resident/Object002") as Transform).gameObject as GameObject).SetActive(true);
					} 
					else if (GameController.instance.LevelName == "el8level28" && b.building.Name == "l28_stonepile" && b.Level == 2)
						// Collider off
						(b.transform.FindChild("_colliders") as Transform).gameObject.SetActive(false);

					else if (GameController.instance.LevelName.IndexOf("el8level34") == 0)
					{
						// IndexOf == 0 is a prefix test, so any level name that starts with
						// "el8level34" takes this branch.
						if (b.building.Name == "l34_joist" && b.Level == 1)
						{
							var box = BuildingsController.instance.GetBuilding("l34_switch", 0);
							if (box != null)
							{
								var boxLight = (box.transform.FindChild("l34_switch/joist/l34_switch") as Transform).GetComponent(typeof(SpriteRenderer)) as SpriteRenderer; 
								StartCoroutine(FadeIn(boxLight));
							}
						} 
						else if (b.building.Name == "l34_switch")
						{
							// Switch level 1 plays wagonAnim1 and level 3 plays wagonAnim2 on the
							// first l35_wagon; other levels change nothing.
							if (b.Level == 1)
								(BuildingsController.instance.GetBuilding("l35_wagon", 0).GetComponentInChildren(typeof(Animator)) as Animator).Play("wagonAnim1");
							else if (b.Level == 3)
								(BuildingsController.instance.GetBuilding("l35_wagon", 0).GetComponentInChildren(typeof(Animator)) as Animator).Play("wagonAnim2");
						}
					}
					else if (GameController.instance.LevelName == "el8level42" && b.Level == 4 && b.building.Name == "l42_portal")
					{
						// Sonya FELL
						var sonya = UnitsController.instance.GetAllUnits(UnitType.sonya)[0] as Sonya;
						sonya.CurrentState = Sonya.State.Fell;
					}
					else if (GameController.instance.LevelName == "el8level44" && b.building.Name == "l44_generator")
					{
						StartCoroutine(LayerMapController.instance.el8level44_fieldgone());
					}
					else if (GameController.instance.LevelName == "el8level48")
					{
						if (b.building.Name == "l48_bigdevice")
						{
							(((Component)b.transform.FindChild("anim1")).GetComponent(typeof(Animator)) as Animator).enabled = false;
							(((Component)b.transform.FindChild("anim2/anim2")).GetComponent(typeof(Animator)) as Animator).enabled = false;
						}
						else if (b.building.Name == "l48_device")
						{
						}
					}
				}
				
                break;
            case GameState.unitreached:
                b = param[1] as BuildingComponent;
                break;
            case GameState.itempickup:
                // This check runs on every level: picking up the "flute" item puts the first fawn
                // into the Pipe state.
                if ((param[0] as Item).id == "flute")
                {
                    Fawn fluteFawn = UnitsController.instance.GetAllUnits(UnitType.fawn)[0] as Fawn;
                    fluteFawn.CurrentState = Fawn.State.Pipe;
                }
                break;
            case GameState.dialogevent:
				    cmd  = (string)param[0];
				    prev = (string)param[1];
                break;
			case GameState.unitrun:
				// param[1] must be present and be l9_button. SonyaBecomeActive then decides
				// whether the running unit is Sonya.
				if (GameController.instance.LevelName == "el8level9" && RuntimeServices.ToBool(param[1]) && (param[1] as BuildingComponent).building.Name == "l9_button")
			       StartCoroutine(SonyaBecomeActive(param));
				break;
        }
	}
	
	/// <summary>
	/// Actions by l35_monster are tested separately from the l15_boss / l45_boss chain, which uses
	/// else-if.
	/// </summary>
	public override void ManipulatorExec(BuildingComponent mc, BuildingComponent b)
	{
		Animator o_anim = null;
		if (mc.building.Name == "l6_fountain"){
			o_anim = mc.GetComponentInChildren(typeof(Animator)) as Animator;
			// The target's waypoint index picks the spray animation. For example, a puddle at
			// point 18 plays "s1". Any other index plays nothing, but DelayScale still runs for
			// that puddle.
			int index = b.ConnectedPoint.Index;
			if (index == 5) o_anim.Play("s3");
			else if (index == 18) o_anim.Play("s1");
			else if (index == 10) o_anim.Play("s5");
			else if (index == 16) o_anim.Play("s2");
			else if (index == 8) o_anim.Play("s4");
			// 0.45 s later, the puddle's own animator is enabled and plays "show".
			StartCoroutine(DelayScale(b));
		}
		
        if (mc.building.Name == "l35_monster")
            StartCoroutine(l35_monsterAnim(mc, b));
        if (mc.building.Name == "l15_boss")
            StartCoroutine(l15_bossAnim(mc, b));
        else if (mc.building.Name == "l45_boss")
            StartCoroutine(l45_bossAnim(mc, b));
	}

	/// <summary>
	/// Turns the boss model toward the target and plays Throw. After 1.3 s it runs the layer effect
	/// at the target's point, and 0.2 s later it lowers the target by one level and raises
	/// buildingupgrade with the target as param[0]. The rotation is restored after another 0.5 s.
	/// Nothing happens if the boss has no Animator.
	/// </summary>
	public virtual IEnumerator l15_bossAnim(BuildingComponent mc, BuildingComponent b)
	{
		Animator anim   = mc.GetComponentInChildren(typeof(Animator)) as Animator;
		if (anim != null)
		{
			(mc.transform.FindChild("ModelHolder") as Transform).LookAt(b.transform);
			anim.Play("Throw");
			
            yield return new WaitForSeconds(1.3f);
	
			LayerMapController.instance.l15_bossAnim(b.ConnectedPoint.Index);
			yield return new WaitForSeconds(0.2f);
			
			b.Level -= 1;
			
			GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[] { b });
			
			yield return new WaitForSeconds(0.5f);
			(mc.transform.FindChild("ModelHolder") as Transform).localEulerAngles = new Vector3(-10, 239, 0);
		}
	}

	/// <summary>
	/// There is no Animator check here: the layer effect starts at once, and after 1 s the target
	/// drops one level and buildingupgrade is raised for it.
	/// </summary>
	public virtual IEnumerator l45_bossAnim(BuildingComponent mc, BuildingComponent b)
	{
			LayerMapController.instance.l45_bossAnim(b.ConnectedPoint.Index);
			yield return new WaitForSeconds(1);
			
			b.Level -= 1;
			
			GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[] { b });
	}
	
	/// <summary>
	/// Fires the throw trigger, waits 2 s for the layer effect, then after 0.5 s raises the target
	/// one level and raises buildingupgrade for it.
	/// </summary>
	public virtual IEnumerator l35_monsterAnim(BuildingComponent mc, BuildingComponent b)
	{
		Animator anim   = mc.GetComponentInChildren(typeof(Animator)) as Animator;
		if (anim != null) {
			anim.SetTrigger("throw");
			yield return new WaitForSeconds(2);
			LayerMapController.instance.l35_monsterAnim(b.ConnectedPoint.Index);
			yield return new WaitForSeconds(0.5f);
			b.Level += 1;
			GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[] { b });
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Missing buildings produce null entries, which the boss event skips. The unit list is
	/// captured here, so units added later are not frozen.
	/// </summary>
	public virtual void PrepareL38BossAnim()
	{
		Stack = new BuildingComponent[] { 
		Tutorial.instance.GetBuilding("l38_boss",		   0),
		Tutorial.instance.GetBuilding("l38_workshop",	   0),
		Tutorial.instance.GetBuilding("foodbush",		   0),	Tutorial.instance.GetBuilding("market",		       0),
		Tutorial.instance.GetBuilding("l38_trader",		   0),	Tutorial.instance.GetBuilding("Mine",			   0),
		Tutorial.instance.GetBuilding("l38_smithy",		   0),	Tutorial.instance.GetBuilding("Pit",			   0),
		Tutorial.instance.GetBuilding("Pit",			   1),	Tutorial.instance.GetBuilding("Pit",			   2),
		Tutorial.instance.GetBuilding("Pit",			   3),	Tutorial.instance.GetBuilding("BigRock",		   0),
		Tutorial.instance.GetBuilding("blockerfire",	   0),	Tutorial.instance.GetBuilding("CrystBlock",		   1),
		Tutorial.instance.GetBuilding("woodblock",		   0),	Tutorial.instance.GetBuilding("FOOD",			   0),
		Tutorial.instance.GetBuilding("resWater",		   0),	Tutorial.instance.GetBuilding("Coin",			   0),
		Tutorial.instance.GetBuilding("House",			   0),	Tutorial.instance.GetBuilding("Laboratory",		   0)
		};
		
		Resetl38BossTimer();
		units = UnitsController.instance.AllUnits;
	}
	
	public virtual void Resetl38BossTimer()
	{
		l38BossTimer = 30;
	}
	
	/// <summary>
	/// This event is scheduled again only by the Resetl38BossTimer call at its end. If the boss is
	/// at level 2, or fails the level-below-4 or active-parent test after 2 s, the timer stays
	/// expired and no further event follows.
	/// </summary>
	public virtual IEnumerator l38_bossAnim()
	{
		// Compared against each unit's Freeze when releasing units.
		bool shift = true;
	
		BuildingComponent l38_boss = Tutorial.instance.GetBuilding("l38_boss", 0);
		if (l38_boss.Level == 2)
			yield break;
		ParticleSystem particles = (LayerMapController.instance.transform.FindChild("el8level38/el8loc38") as Transform).GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		particles.Play();
		yield return new WaitForSeconds(2);
		if (l38_boss && l38_boss.Level < 4 && (particles.transform.parent as Transform).gameObject.activeInHierarchy)
		{	
			// The Interactible flag is cleared on the LevelParams entry for each building's
			// current level.
			foreach (var item in Stack)
				if (item)
					item.building.LevelParams[item.Level].Interactible = false;
			
			foreach (var unit in units)
				if (unit.Pos.x < 125)
					unit.Freeze = true;
			
			yield return new WaitForSeconds(5);
			
			particles.Stop();

			foreach (var item in Stack)
                if (item)
					item.building.LevelParams[item.Level].Interactible = true;

			// Every cached unit with Freeze set is released, not only those frozen above.
			foreach (var unit in units)
				if (unit.Freeze == shift)
					unit.Freeze = false;
					
			Resetl38BossTimer();
		}
	}

    public virtual void Update()
    {
		// The name comparison ignores case. For example, with 0.01 s left and a frame of 0.016 s,
		// the timer drops to -0.006, starts one boss event and then stays idle.
		if (GameController.instance.LevelName.ToUpper() == "EL8LEVEL38")
			if (l38BossTimer > 0)
			{
				l38BossTimer -= Time.deltaTime;
				if (l38BossTimer <= 0)
					StartCoroutine(l38_bossAnim());
			}
    }

    /// <summary>
    /// Waits until the game is unpaused, then fires the fountain at each puddle 0.5 s apart. For
    /// example, four puddles take about 2 s. Afterwards it shows the level's tutorial unless that
    /// was turned off.
    /// </summary>
    private IEnumerator L06PuddlesEvent()
    {
		while (GameController.instance.gamePaused) yield return null;
		BuildingComponent[] l6_puddles   = BuildingsController.instance.GetBuildings("l6_puddle", 0);
		BuildingComponent   l6_fountain  = BuildingsController.instance.GetBuilding("l6_fountain", 0);
		
        for (int i = 0; i < l6_puddles.Length; i++)
		{
			ManipulatorExec(l6_fountain, l6_puddles[i]);
			yield return new WaitForSeconds(0.5f);
		}

		if (Tutorial.instance.dontShowAgain) {
			yield break;
		}

		Tutorial.instance.L06_1();
    }

	/// <summary>
	/// Clears delayedWin 5 s after the device reaches level 2, letting the win proceed.
	/// </summary>
	private IEnumerator L11DeviceWin()
	{
		yield return new WaitForSeconds(5);
		GameController.instance.delayedWin = false;
	}

    /// <summary>
    /// Same as L11DeviceWin, but with a 6 s delay.
    /// </summary>
    private IEnumerator L18EliminationWin()
    {
        yield return new WaitForSeconds(6);
        GameController.instance.delayedWin = false;
    }

	private IEnumerator L04GolemMoving(BuildingComponent mc, Golem golem)
	{
		yield return null;
		yield return null; // wait while 'loading' state is set
		(golem as Unit).Run(mc.ConnectedPoint, WayPointsController.instance.GetByIndex(33));
		print("run1");
		golem.CurrentState = Golem.State.Run;
		while (golem.walkState == Unit.WalkState.walk)
			yield return null;
		print("run2");
		golem.CurrentState = Golem.State.Idle;
	}

	private IEnumerator L03SonyaPaint(Sonya sonya, BuildingComponent easel)
	{
		yield return new WaitForSeconds(2);
		// Sonya's position is stepped here every frame until she arrives.
		while (sonya.walkState == Unit.WalkState.walk)
		{
			sonya.UpdatePosition();
           	yield return null;
		}
		
		sonya.CurrentState = Sonya.State.Talk;
		
		float tmr = 0;
		SpriteRenderer spr = (easel.transform.FindChild("picture") as Transform).GetComponent(typeof(SpriteRenderer)) as SpriteRenderer;
		// Fades the picture in over about one second. At tmr = 0.5 the alpha is 0.5, and Lerp
		// clamps the final frame, where tmr is past 1, to 1.
		while (tmr < 1)
		{
			tmr += Time.deltaTime;
			Color color = spr.color;
			color.a = Mathf.Lerp(0, 1, tmr);
			spr.color = color;
			yield return null;
		}
		sonya.CurrentState = Sonya.State.Idle;
		
		GameController.instance.delayedWin = false;
	}

	/// <summary>
	/// Half a second after the button is pressed, the fawn runs to the button's waypoint. Its
	/// position is stepped each frame until it arrives, then it goes Idle and delayedWin is
	/// cleared.
	/// </summary>
	private IEnumerator Delay(BuildingComponent ib, Unit fawn)
	{
		yield return new WaitForSeconds(0.5f);
		fawn.Run(ib.ConnectedPoint);
		while (fawn.walkState == Unit.WalkState.walk)
		{
			fawn.UpdatePosition();
			yield return null;
		}
		(fawn as Fawn).CurrentState = Fawn.State.Idle;
		GameController.instance.delayedWin = false;
	}

	private IEnumerator L15Boss(Animator anim)
	{
		yield return new WaitForSeconds(0.5f);
		// Plays Destroy if an Animator was found, and clears delayedWin 1 s after the upgrade
		// either way.
		if (anim != null)
			anim.Play("Destroy");
		yield return new WaitForSeconds(0.5f);
		GameController.instance.delayedWin = false;
	}

	private IEnumerator L19TrapEvent(BuildingComponent b)
	{
		// Every gremlin is sent to waypoint 16. After 6 s the trap's Level2 bars appear, and 2 s
		// later delayedWin is cleared.
		BuildingComponent[] l19_gremlins = Tutorial.instance.GetBuildingAll("gremlin"); 
		for (int i = 0; i < l19_gremlins.Length; i++)
		{
			(l19_gremlins[i].GetComponent(typeof(UnitComponent)) as UnitComponent).
				Run(WayPointsController.instance.GetByIndex(16));
		}
		yield return new WaitForSeconds(6);
		(b.transform.FindChild("Level2/bars") as Transform).gameObject.SetActive(true); 
		yield return new WaitForSeconds(2);
		GameController.instance.delayedWin = false;
	}

	/// <summary>
	/// Raises the sprite's alpha from 0 to 1 over about one second, one step per frame.
	/// </summary>
	private IEnumerator FadeIn(SpriteRenderer spr)
	{
		float tmr = 0;
		while (tmr < 1)
		{
			tmr += Time.deltaTime;
			Color color = spr.color;
			color.a = Mathf.Lerp(0, 1, tmr);
			spr.color = color;
			yield return null;
		}
	}

	private IEnumerator SonyaBecomeActive(object[] param)
	{
		// Waits one frame before checking the units.
		yield return null;
		Unit[] l9_sonya = UnitsController.instance.GetAllUnits(UnitType.sonya);
		
		// Acts only when there is exactly one Sonya and she is the unit that started running. She
		// is then stored and marked OutControl until l9_button reaches level 1.
		if (l9_sonya.Length == 1 && RuntimeServices.EqualityOperator(param[0], l9_sonya[0]))
		{
			l9_unit_button = l9_sonya[0] as Sonya;
            l9_unit_button.OutControl = true;
		}	
	}

	private IEnumerator DelayScale(BuildingComponent b)
	{
		yield return new WaitForSeconds(0.45f);
		Animator anim = b.GetComponentInChildren(typeof(Animator)) as Animator;
        // Turns back on the animator that the el8level6 load step disabled before playing "show".
        if (!anim.enabled)
			anim.enabled = true;
		anim.Play("show");
	}
}
