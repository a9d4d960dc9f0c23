/*
 * Tracks achievement progress and shows an unlock popup. Game events (building upgrades and
 * deletions, level completion, hidden-object checks, resource gains and an idle timer) each call
 * AchievementsInc with a name from the table. AchievementsInc passes the amount to the first
 * matching element that is not yet reached. Reset builds those elements only when
 * GameModes.instance.CE is set, so outside that mode every increment finds nothing. Awake must run
 * before other code reads the static instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Achievements : MonoBehaviour
{
	[NonSerialized]
	public static Achievements instance;

	/// <summary>
	/// Reset creates one element per entry, in this order. AchievementUnlock takes the text key
	/// from each name after its first four characters.
	/// </summary>
	private static readonly string[] AchievementNames = new string[]
	{
		"ach_Beginner",
		"ach_Winner1",
		"ach_Winner2",
		"ach_Winner3",
		"ach_Winner4",
		"ach_Winner5",
		"ach_Winner6",
		"ach_Equator",
		"ach_CrazyFan",
		"ach_Victory",
		"ach_ExcellentPupil",
		"ach_Lumberjack",
		"ach_Farmer",
		"ach_Miner",
		"ach_Waterbearer",
		"ach_Mage",
		"ach_Merchant",
		"ach_Savvy",
		"ach_Repairer",
		"ach_Improver",
		"ach_Hero",
		"ach_Manager",
		"ach_Collector1",
		"ach_Collector2",
		"ach_Collector3",
		"ach_SpaceSurvivor",
		"ach_SpaceExplorer",
		"ach_LightningLord",
		"ach_UnseenEar",
		"ach_Veterinary",
		"ach_AntiFisher",
		"ach_WoodKeeper",
		"ach_AlienShepherd",
		"ach_UpAndDown",
		"ach_RightWay",
		"ach_StuffedPie",
		"ach_SpySlayer",
		"ach_Negotiator"
	};

	/// <summary>
	/// Consecutive level indices completed in a row. Five or more grants ach_CrazyFan.
	/// </summary>
	public int[] fanat = new int[0];

	public bool manager;

	/// <summary>
	/// Seconds counted by UpdateTimer. The value -1 means the timer has stopped for good.
	/// </summary>
	public float achieveTmr;

	public bool AchievementsBlock;

	[SerializeThis]
	private AchievementElement[] AchievementElements;

	private Transform back;

	private Transform info;

	private tk2dSprite HL;

	private Transform btnMenu;

	public virtual void AchievementUnlock(string s, int level)
	{
		// The block flag is read from the static instance rather than this object.
		if (!instance.AchievementsBlock && GameModes.instance.CE)
		{
			if (!GameModes.instance.Survey)
			{
				Transform root = iUI.instance.root;
				bgMusic.inst.play("achievement");
				((Text)root.FindChild("achievement/panel/Desc").GetComponent(typeof(Text))).text = LanguageManager_js.GetText("Achievements." + s.Substring(4));
				Image image = (Image)root.FindChild("achievement/panel/img").GetComponent(typeof(Image));
				image.sprite = windowAchivments.instance.GetIcon(s);
				image.SetNativeSize();
				((Animator)root.FindChild("achievement/panel").GetComponent(typeof(Animator))).Play("show");
				ScoreController.instance.HasChanges = true;
			}
		}
	}

	public virtual void BuildingUpgrade(BuildingComponent b)
	{
		// Unity's bool conversion also treats destroyed components as missing.
		if (!b)
		{
			Debug.LogWarning((object)"прилетел НУЛ в ачивки");
		}
		else
		{
			// At level 1 the listed buildings count toward ach_Repairer. At any other level a
			// different list counts toward ach_Improver.
			if (b.Level == 1)
			{
				string name = b.building.Name;
				if (name == "Farm" || name == "Mine" || name == "Well" || name == "Sawmill" || name == "WorkerHouse" || name == "GriffinPlace" || name == "TillianHouse" || name == "BuildingPlace")
				{
					AchievementsInc("ach_Repairer", 1);
				}
			}
			else
			{
				string name2 = b.building.Name;
				if (name2 == "Farm" || name2 == "Mine" || name2 == "Well" || name2 == "Sawmill" || name2 == "Main" || name2 == "House" || name2 == "Laboratory")
				{
					AchievementsInc("ach_Improver", 1);
				}
			}
			// This is an else-if chain, so each call grants at most one of these object-specific
			// achievements, matched by object name and exact level.
			if (b.Level == 2 && ((UnityEngine.Object)b).name == "l11_device")
			{
				AchievementsInc("ach_SpaceSurvivor", 1);
			}
			else if (b.Level == 1 && ((UnityEngine.Object)b).name == "l15_boss")
			{
				AchievementsInc("ach_LightningLord", 1);
			}
			else if (b.Level == 1 && ((UnityEngine.Object)b).name == "l17_goblinparty")
			{
				AchievementsInc("ach_UnseenEar", 1);
			}
			else if (b.Level == 2 && ((UnityEngine.Object)b).name == "l24_scout")
			{
				AchievementsInc("ach_Veterinary", 1);
			}
			else if (b.Level == 2 && ((UnityEngine.Object)b).name == "l25_fishpile")
			{
				AchievementsInc("ach_AntiFisher", 1);
			}
			else if (b.Level == 2 && ((UnityEngine.Object)b).name == "l26_miniboss")
			{
				AchievementsInc("ach_WoodKeeper", 1);
			}
			else if (b.Level == 2 && ((UnityEngine.Object)b).name == "l32_elevator")
			{
				AchievementsInc("ach_UpAndDown", 1);
			}
			else if (b.Level == 3 && ((UnityEngine.Object)b).name == "l38_boss")
			{
				AchievementsInc("ach_StuffedPie", 1);
			}
			else if (b.Level == 1 && ((UnityEngine.Object)b).name == "l47_drone")
			{
				AchievementsInc("ach_SpySlayer", 1);
			}
			else if (b.Level == 3 && ((UnityEngine.Object)b).name == "l49_roundtable")
			{
				AchievementsInc("ach_Negotiator", 1);
			}
		}
	}

	public virtual void BuildingDelete(BuildingComponent b)
	{
		if (b.Unit == UnitType.griffin)
		{
			AchievementsInc("ach_Hero", 1);
		}
	}

	public virtual void CheckWalkthroughAchievements()
	{
		MapController instance = MapController.instance;
		bool winner1 = true;
		bool winner2 = true;
		bool winner3 = true;
		bool winner4 = true;
		bool winner5 = true;
		bool winner6 = true;
		bool allUnlocked = true;
		bool allPerfect = true;
		bool halfUnlocked = true;
		int i;
		// Locations are grouped by tens, so index 0–9 feeds Winner1 and 10–19 feeds Winner2.
		// Indices from 60 on affect only the overall flags.
		for (i = 0; i < instance.Locations.Length; i++)
		{
			if (instance.Locations[i].locked)
			{
				allUnlocked = false;
				// With 40 locations, a locked index 20 passes 20 <= 20 and clears halfUnlocked. A
				// locked index 21 does not.
				if (i <= instance.Locations.Length / 2)
				{
					halfUnlocked = false;
				}
				if (i < 10)
				{
					winner1 = false;
				}
				else if (i < 20)
				{
					winner2 = false;
				}
				else if (i < 30)
				{
					winner3 = false;
				}
				else if (i < 40)
				{
					winner4 = false;
				}
				else if (i < 50)
				{
					winner5 = false;
				}
				else if (i < 60)
				{
					winner6 = false;
				}
			}
			else if (instance.Locations[i].stars != 3)
			{
				allPerfect = false;
				if (i < 10)
				{
					winner1 = false;
				}
				else if (i < 20)
				{
					winner2 = false;
				}
				else if (i < 30)
				{
					winner3 = false;
				}
				else if (i < 40)
				{
					winner4 = false;
				}
				else if (i < 50)
				{
					winner5 = false;
				}
				else if (i < 60)
				{
					winner6 = false;
				}
			}
		}
		if (winner1)
		{
			AchievementsInc("ach_Winner1", 1);
		}
		if (winner2)
		{
			AchievementsInc("ach_Winner2", 1);
		}
		if (winner3)
		{
			AchievementsInc("ach_Winner3", 1);
		}
		if (winner4)
		{
			AchievementsInc("ach_Winner4", 1);
		}
		if (winner5)
		{
			AchievementsInc("ach_Winner5", 1);
		}
		if (winner6)
		{
			AchievementsInc("ach_Winner6", 1);
		}
		if (allUnlocked)
		{
			AchievementsInc("ach_Victory", 1);
		}
		if (allPerfect)
		{
			AchievementsInc("ach_ExcellentPupil", 1);
		}
		if (halfUnlocked)
		{
			AchievementsInc("ach_Equator", 1);
		}
		int levelIndexByName = CEController.instance.GetLevelIndexByName(GameController.instance.LevelName);
		// Level index 0 clears the streak. A level exactly one above the last entry extends it.
		// Anything else restarts the streak at this level. For example, 3,4,5,6,7 reaches length
		// 5, while replaying 7 after 7 restarts at [7].
		if (levelIndexByName == 0)
		{
			fanat = new int[0];
		}
		else if (fanat.Length == 0)
		{
			fanat = new int[1]
			{
				levelIndexByName
			};
		}
		else if (levelIndexByName - fanat[fanat.Length - 1] == 1)
		{
			fanat = (int[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(int), (Array)fanat, (Array)new int[1]
			{
				levelIndexByName
			});
		}
		else
		{
			fanat = new int[1]
			{
				levelIndexByName
			};
		}
		if (fanat.Length >= 5)
		{
			AchievementsInc("ach_CrazyFan", 1);
		}
	}

	public virtual void CheckHiddenObjects()
	{
		int i = default(int);
		int count = 0;
		for (i = 0; i < CEController.instance.CollectObjects.Length; i++)
		{
			if (CEController.instance.CollectObjects[i])
			{
				count++;
			}
			// The count can reach the length only on the last index, and only if every entry is
			// set, so each collector fires at most once per call. An empty array grants nothing.
			if (count >= CEController.instance.CollectObjects.Length)
			{
				AchievementsInc("ach_Collector1", 1);
			}
		}
		count = 0;
		for (i = 0; i < CEController.instance.MorphObjects.Length; i++)
		{
			if (CEController.instance.MorphObjects[i])
			{
				count++;
			}
			if (count >= CEController.instance.MorphObjects.Length)
			{
				AchievementsInc("ach_Collector2", 1);
			}
		}
		count = 0;
		for (i = 0; i < CEController.instance.CollectThird.Length; i++)
		{
			if (CEController.instance.CollectThird[i])
			{
				count++;
			}
			if (count >= CEController.instance.CollectThird.Length)
			{
				AchievementsInc("ach_Collector3", 1);
			}
		}
	}

	/// <summary>
	/// inc needs at least six entries. Each index feeds one resource achievement in this fixed
	/// order.
	/// </summary>
	public virtual void IncResources(int[] inc)
	{
		AchievementsInc("ach_Lumberjack", inc[0]);
		AchievementsInc("ach_Farmer", inc[1]);
		AchievementsInc("ach_Miner", inc[2]);
		AchievementsInc("ach_Waterbearer", inc[3]);
		AchievementsInc("ach_Mage", inc[4]);
		AchievementsInc("ach_Merchant", inc[5]);
	}

	public virtual void AchievementClick()
	{
		// Once ach_Manager is granted, clicks no longer restart the timer.
		if (!manager)
		{
			achieveTmr = 0f;
		}
	}

	public virtual void UpdateTimer()
	{
		// The timer starts at 0 and keeps accumulating unless AchievementClick resets it. After
		// more than 15 seconds it stops at -1 and grants ach_Manager once.
		if (achieveTmr != -1f)
		{
			achieveTmr += Time.deltaTime;
			if (achieveTmr > 15f)
			{
				achieveTmr = -1f;
				manager = true;
				AchievementsInc("ach_Manager", 1);
			}
		}
	}

	public virtual void Awake()
	{
		instance = this;
		back = ((Component)this).transform.FindChild("back");
		info = ((Component)this).transform.FindChild("back/info");
		btnMenu = ((Component)this).transform.FindChild("back/btnMenu");
	}

	public virtual void Start()
	{
		// Runs Reset as a coroutine so that it can wait a frame before window setup.
		StartCoroutine_Auto(Reset());
	}

	public virtual IEnumerator Reset()
	{
		// Cleared first, so that outside CE mode no element exists to increment.
		AchievementElements = new AchievementElement[0];
		if (GameModes.instance.CE)
		{
			AchievementElement[] elements = new AchievementElement[AchievementNames.Length];
			for (int i = 0; i < AchievementNames.Length; i++)
			{
				elements[i] = new AchievementElement(AchievementNames[i]);
			}
			AchievementElements = elements;
			// Waits one frame before windowAchivments sets itself up from the new elements.
			yield return null;
			windowAchivments.instance.Setup();
		}
	}

	/// <summary>
	/// Returns the result of Inc for the first unreached element with this name. Returns false when
	/// the name is unknown or already reached.
	/// </summary>
	public virtual bool AchievementsInc(string n, int value)
	{
		AchievementElement[] achievementElements = AchievementElements;
		foreach (AchievementElement element in achievementElements)
		{
			if (element.name == n && !element.reached)
			{
				return element.Inc(value);
			}
		}
		return false;
	}

	public virtual AchievementElement[] GetAchievmentElements()
	{
		return AchievementElements;
	}

	/// <summary>
	/// Returns -1 for t1 elements and reachedlimit for t2 elements. A matching element of another
	/// type keeps the search going, and no match yields 0.
	/// </summary>
	public virtual int GetAchievementElementLevel(string n)
	{
		AchievementElement[] achievementElements = AchievementElements;
		foreach (AchievementElement element in achievementElements)
		{
			if (element.name == n)
			{
				if (element.type == AchievementType.t1)
				{
					return -1;
				}
				if (element.type == AchievementType.t2)
				{
					return element.reachedlimit;
				}
			}
		}
		return 0;
	}

	public virtual void Win(AchievementElement a)
	{
		// A reachedlimit of 0 is passed to AchievementUnlock as level 1.
		AchievementUnlock(a.name, (a.reachedlimit != 0) ? a.reachedlimit : 1);
	}
}
