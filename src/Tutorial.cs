/*
 * Drives a step-by-step in-game tutorial for specific levels, chosen by the level name. Game
 * events reach Check, which picks the next hint for the current level and remembers progress in
 * per-level flags and in DelStack. Each hint goes through the Show coroutine, which fills the
 * tutorial window, places arrows and waits for a click, a timer or ownbreak. It then hands off to
 * DestroyArrow, which tears down the hint and calls the next step. While a hint is up, Blocked and
 * UIPanel_BP_Click let other code limit which buildings or UI button the player can use.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Tutorial : MonoBehaviour
{
	public delegate void OnComplete();

	public delegate bool OnCheck();

	/// <summary>
	/// Set in Awake, so only the most recently awakened Tutorial is reachable through it.
	/// </summary>
	[NonSerialized]
	public static Tutorial instance;

	public bool dontShowAgain;

	private Transform root;

	private BuildingComponent[] _blocked = new BuildingComponent[0];

	private GameObject[] _arrows = new GameObject[0];

	/// <summary>
	/// Setting this ends the waiting loop of the running Show coroutine on its next frame;
	/// DestroyArrow resets it to false.
	/// </summary>
	private bool ownbreak;

	private int UnitBack;

	private bool BonusReady;

	/// <summary>
	/// Buildings captured per level at GameState.start, and compared against the building in later
	/// delete and upgrade events. An entry is set to null after its hint has been shown, so the
	/// same event cannot trigger it again.
	/// </summary>
	private BuildingComponent[] DelStack;

	/// <summary>
	/// Used only on el8level6, as two flags: index 0 set by L06_2, index 1 set by L06_3 and cleared
	/// by L06_3_off.
	/// </summary>
	private bool[] boolArray;

	private bool boolTrigger;

	private int[] intArray;

	private int intTrigger;

	private bool itempickup;

	private bool L02_LabPond;

	private bool L01_ResGen;

	private bool L01_BigRock;

	private int itemcraft;

	private bool upgardeshown;

	private BuildingComponent L04_woodblock;

	private bool L06_itempickup;

	private bool bpshown;

	private bool L01_ResDropped;

	public GameObject UIButton;

	private bool UIButtonClicked;

	private bool _blockAll;

	private string _currentText;

	private float _showTimer;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		root = iUI.instance.root.FindChild("Tutorial/root");
		// Needs root, so it must run after the lookup above.
		Reset();
	}

	public virtual void Reset()
	{
		_blocked = new BuildingComponent[0];
		UnitBack = 0;
		BonusReady = false;
		DelStack = new BuildingComponent[0];
		L02_LabPond = false;
		L01_ResGen = false;
		L01_BigRock = false;
		upgardeshown = false;
		itemcraft = 0;
		L04_woodblock = null;
		itempickup = false;
		L06_itempickup = false;
		bpshown = false;
		// True everywhere except el8level4, so L04_2 can show its hint once, and only on that
		// level.
		L01_ResDropped = (GameController.instance.LevelName != "el8level4");
		// Ends any hint still waiting in Show, so the restarted tutorial does not inherit it.
		if (isShown)
		{
			ownbreak = true;
		}
		boolArray = new bool[0];
		boolTrigger = false;
		intArray = new int[0];
		intTrigger = 0;
		_currentText = string.Empty;
		_showTimer = 0f;
	}

	public virtual bool isShown
	{
		get
		{
			return root.active;
		}
	}

	public virtual string CurrentText()
	{
		return _currentText;
	}

	public virtual void SetShowTimer(float t)
	{
		_showTimer = t;
	}

	/// <summary>
	/// Returns true if another building should not be used right now. Everything is blocked while
	/// _blockAll is set or a UIButton is pending. Otherwise all buildings are blocked while any
	/// hint has targets or arrows, except the ones listed in _blocked. With no hint up, nothing is
	/// blocked.
	/// </summary>
	public virtual bool Blocked(BuildingComponent b)
	{
		bool result;
		if (_blockAll)
		{
			result = true;
		}
		else if (UIButton)
		{
			result = true;
		}
		else
		{
			bool a = _blocked.Length > 0;
			if (!a)
			{
				a = (_arrows.Length > 0);
			}
			result = a;
			int i = 0;
			int length = _blocked.Length;
			while (i < length)
			{
				BuildingComponent buildingComponent = _blocked[i];
				if (buildingComponent == b)
				{
					result = false;
					break;
				}
				i++;
			}
		}
		return result;
	}

	/// <summary>
	/// Entry point for game events; it waits until any cinematic has finished before reacting. On
	/// start it captures the buildings each level's hints will need, and later events are matched
	/// against them by reference.
	/// </summary>
	public virtual IEnumerator Check(GameState gs, object[] param)
	{
		if (dontShowAgain)
		{
			yield break;
		}
		while (CinemaController.instance.IsPlaying)
		{
			yield return null;
		}
		BuildingComponent building = null;
		string level = GameController.instance.LevelName;
		switch (gs)
		{
		case GameState.start:
			if (level == "el8level1")
			{
				DelStack = new BuildingComponent[]
				{
					GetBuilding("FOOD", 1),
					GetBuilding("woodblock", 0),
					GetBuilding("ResGen", 0)
				};
				L01_1();
			}
			else if (level == "el8level2")
			{
				DelStack = new BuildingComponent[]
				{
					GetBuilding("waterTower", 0),
					GetBuilding("berrybush", 0)
				};
				L02_1();
			}
			else if (level == "el8level3")
			{
				DelStack = new BuildingComponent[]
				{
					GetBuilding("Pit", 0),
					GetBuilding("ResGen", 0),
					GetBuilding("inf_tree", 0)
				};
			}
			else if (level == "el8level4")
			{
				L04_1();
			}
			else if (level == "el8level5")
			{
				L05_1();
			}
			else if (level == "el8level6")
			{
				((IconUpgrade)GetBuilding("Mine", 0).GetComponentInChildren(typeof(IconUpgrade))).actionChangeState = L06_2;
				((IconUpgrade)GetBuilding("Farm", 0).GetComponentInChildren(typeof(IconUpgrade))).actionChangeState = L06_2;
				((IconUpgrade)GetBuilding("Laboratory", 0).GetComponentInChildren(typeof(IconUpgrade))).actionChangeState = L06_2;
				((IconUpgrade)GetBuilding("Well", 0).GetComponentInChildren(typeof(IconUpgrade))).actionChangeState = L06_2;
				DelStack = new BuildingComponent[]
				{
					GetBuilding("Mine", 0),
					GetBuilding("Farm", 0),
					GetBuilding("Laboratory", 0),
					GetBuilding("Well", 0)
				};
				boolArray = new bool[2];
			}
			else if (level == "el8level10")
			{
				L10_1();
			}
			break;
		case GameState.stop:
			break;
		case GameState.buildingdelete:
			building = param[0] as BuildingComponent;
			if (level == "el8level1")
			{
				if (building == DelStack[0])
				{
					L01_2();
				}
				else if (building == DelStack[1])
				{
					StartCoroutine(L01_4());
				}
			}
			else if (level == "el8level3")
			{
				if (building == DelStack[0])
				{
					L03_1();
				}
			}
			else
			{
				break;
			}
			// Delete events on el8level1 and el8level3 also run the upgrade checks below, so the
			// same building can advance both chains.
			goto case GameState.buildingupgrade;
		case GameState.buildingupgrade:
			building = param[0] as BuildingComponent;
			if (level == "el8level1")
			{
				if (building == DelStack[2])
				{
					StartCoroutine(L01_5());
				}
			}
			else if (level == "el8level2")
			{
				if (building == DelStack[0])
				{
					StartCoroutine(L02_2());
				}
			}
			else if (level == "el8level5")
			{
				if (building.building.Name == "BuildingPlace" && !bpshown)
				{
					L05_2();
				}
			}
			else if (level == "el8level6" && building.building.Name == "Laboratory" && building.Level == 1)
			{
				StartCoroutine(L06_4());
			}
			break;
		case GameState.unitidle:
		case GameState.unitrun:
		case GameState.unitback:
		case GameState.unitreached:
		case GameState.unitfinished:
		case GameState.timelimit:
		case GameState.collectresources:
		case GameState.dialogevent:
		case GameState.taskcomplete:
		case GameState.load:
		case GameState.unload:
			break;
		case GameState.itempickup:
			if (level == "el8level2" && !itempickup)
			{
				itempickup = true;
				L02_5();
			}
			break;
		case GameState.itemcraftcollect:
			if (level == "el8level2")
			{
				// Only the third collection triggers L02_4; the fourth and later do not, because
				// the test is for exactly 3.
				itemcraft++;
				if (itemcraft == 3)
				{
					L02_4();
				}
			}
			break;
		default:
			Debug.Log("Unknown gamestate: " + gs);
			break;
		}
	}

	public virtual BuildingComponent GetBuilding(string name, int pos)
	{
		return BuildingsController.instance.GetBuilding(name, pos);
	}

	/// <summary>
	/// Linear scan that appends each match by building a new, longer array, and returns an empty
	/// array when none match.
	/// </summary>
	public virtual BuildingComponent[] GetBuildingAll(string name)
	{
		BuildingComponent[] array = new BuildingComponent[0];
		BuildingComponent[] buildings = BuildingsController.instance.Buildings;
		int i = 0;
		int length = buildings.Length;
		while (i < length)
		{
			BuildingComponent buildingComponent = buildings[i];
			if (buildingComponent.building.Name == name)
			{
				array = (BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), array, new BuildingComponent[] { buildingComponent });
			}
			i++;
		}
		return array;
	}

	public virtual BuildingComponent[] GetBuildingAll(string name, int level)
	{
		BuildingComponent[] array = new BuildingComponent[0];
		BuildingComponent[] buildings = BuildingsController.instance.Buildings;
		int i = 0;
		int length = buildings.Length;
		while (i < length)
		{
			BuildingComponent buildingComponent = buildings[i];
			if (buildingComponent.building.Name == name && buildingComponent.Level == level)
			{
				array = (BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), array, new BuildingComponent[] { buildingComponent });
			}
			i++;
		}
		return array;
	}

	public virtual GameObject NewArrow(Vector2 pos)
	{
		// Arrows placed above y = 310 are flipped vertically. For example, the point (0, 350) used
		// by L01_2 gets a y scale of -1, while (0, 200) keeps 1.
		int num = pos.y <= 310 ? 1 : -1;
		Transform transform = ((GameObject)UnityEngine.Object.Instantiate(Res.instance.tutorialArrow)).transform;
		transform.SetParent(iUI.instance.root);
		transform.localPosition = pos;
		Vector3 localScale = transform.localScale;
		localScale.y = num;
		transform.localScale = localScale;
		// Takes InfoPanel's sibling index, which sets the arrow's draw order relative to that
		// panel.
		transform.SetSiblingIndex(InfoPanel.inst.transform.GetSiblingIndex());
		return transform.gameObject;
	}

	public virtual void Show(string text, OnComplete next)
	{
		StartCoroutine(Show(text, new BuildingComponent[0], new Vector3[] { Vector3.zero }, next, null));
	}

	public virtual void Show(string text, Vector3[] pos, OnComplete next)
	{
		StartCoroutine(Show(text, new BuildingComponent[0], pos, next, null));
	}

	public virtual void Show(string text, Vector2 pos, OnComplete next)
	{
		StartCoroutine(Show(text, new BuildingComponent[0], new Vector3[] { new Vector3(pos.x, pos.y, 0f) }, next, null));
	}

	public virtual void Show(string text, BuildingComponent b, OnComplete next)
	{
		StartCoroutine(Show(text, new BuildingComponent[] { b }, new Vector3[] { Vector3.zero }, next, null));
	}

	public virtual void Show(string text, GameObject go, OnComplete next)
	{
		// Points at the object's world position, while the other overloads pass local UI
		// positions; NewArrow assigns either as a local position.
		StartCoroutine(Show(text, new BuildingComponent[0], new Vector3[] { go.transform.position }, next, null));
		// The button is recorded after the coroutine has run to its first yield, and stays pending
		// until it is clicked or Close runs.
		UIButton = dontShowAgain ? null : go;
	}

	public virtual void Show(string text, BuildingComponent[] bb, OnComplete next)
	{
		StartCoroutine(Show(text, bb, new Vector3[] { Vector3.zero }, next, null));
	}

	public virtual void Show(string text, BuildingComponent b, OnComplete next, OnComplete f)
	{
		StartCoroutine(Show(text, new BuildingComponent[] { b }, new Vector3[] { Vector3.zero }, next, f));
	}

	public virtual void Show(string text, BuildingComponent[] bb, OnComplete next, OnComplete f)
	{
		StartCoroutine(Show(text, bb, new Vector3[] { Vector3.zero }, next, f));
	}

	public virtual void Show(string text, Transform t, OnComplete next, OnComplete f)
	{
		StartCoroutine(Show(text, new BuildingComponent[0], new Vector3[] { t.transform.position }, next, f));
	}

	/// <summary>
	/// Core of every hint. Arrows come from the positions in p unless p is empty or starts with
	/// Vector3.zero; in that case they come from each building's InfoPos. Any target in the lower
	/// left flips the window to the other side. The hint then waits for a left-button release that
	/// is not over UI and not during pause. It also ends early when a target building disappears or
	/// reports unitReached, when _showTimer runs out, or when ownbreak is set. f, if given, runs
	/// once per frame while it waits.
	/// </summary>
	public virtual IEnumerator Show(string text, BuildingComponent[] bb, Vector3[] p, OnComplete next, OnComplete f)
	{
		if (dontShowAgain)
		{
			yield break;
		}
		_showTimer = 0f;
		_blocked = bb;
		root.active = true;
		((Text)root.FindChild("window/text").GetComponent(typeof(Text))).text = LanguageManager_js.GetText("Tutorial." + text);
		GameObject[] arrows = new GameObject[0];
		int orientation = 1;
		if (p.Length > 0 && p[0] != Vector3.zero)
		{
			for (int i = 0; i < p.Length; i++)
			{
				arrows = (GameObject[])RuntimeServices.AddArrays(typeof(GameObject), arrows, new GameObject[] { NewArrow(p[i]) });
				if (p[i].x < 0 && p[i].y < -150)
				{
					// Positions use a y cutoff of -150 and buildings use -60; either turns
					// orientation to -1.
					orientation = -1;
				}
			}
		}
		else if (bb.Length > 0)
		{
			for (int i = 0; i < bb.Length; i++)
			{
				if (!bb[i])
				{
					Debug.Log("объект на который должен был указать туториал уже отсутствует");
				}
				else
				{
					arrows = (GameObject[])RuntimeServices.AddArrays(typeof(GameObject), arrows, new GameObject[] { NewArrow(bb[i].InfoPos) });
					if (bb[i].InfoPos.x < 0 && bb[i].InfoPos.y < -60)
					{
						orientation = -1;
					}
				}
			}
		}
		_arrows = arrows;
		SetOrientation(orientation);
		// Skipping one frame keeps the button release that may have started this hint from ending
		// it at once.
		yield return null;
		float elapsed = 0f;
		while ((!Input.GetMouseButtonUp(0) || iUI.instance.CursorOverUI || GameController.instance.gamePaused) && !ownbreak)
		{
			if (bb.Length > 0)
			{
				for (int i = 0; i < bb.Length; i++)
				{
					// The 0.1 second grace means a building that already has unitReached set does
					// not end the hint in its first frame.
					if (!bb[i] || (bb[i].unitReached && elapsed > 0.1f))
					{
						ownbreak = true;
					}
				}
			}
			if (f != null)
			{
				f();
			}
			elapsed += Time.deltaTime;
			// A timer of 0 means no timeout. L01_2, for example, sets 4 seconds right after Show,
			// and the coroutine reads _showTimer on every pass.
			if (_showTimer != 0f && elapsed >= _showTimer)
			{
				ownbreak = true;
			}
			yield return null;
		}
		// Passes no buildings, so DestroyArrow skips its click-wait loop and cleans up at once.
		StartCoroutine(DestroyArrow(arrows, new BuildingComponent[0], next));
	}

	/// <summary>
	/// When bb is not empty, waits until a click lands on one of those buildings that Blocked
	/// allows, or the game ends, or ownbreak is set. It then destroys the arrows, closes the window
	/// and calls next, unless the game has ended.
	/// </summary>
	public virtual IEnumerator DestroyArrow(GameObject[] arrows, BuildingComponent[] bb, OnComplete next)
	{
		if (bb.Length > 0)
		{
			while (true)
			{
				GameObject click = clickManager.instance.ClickAt;
				bool find = false;
				if (click)
				{
					BuildingComponent clickBuilding = (BuildingComponent)click.GetComponentInParent(typeof(BuildingComponent));
					foreach (BuildingComponent b in bb)
					{
						if (b == clickBuilding && !Blocked(b))
						{
							find = true;
							break;
						}
					}
				}
				yield return null;
				if (find || GameController.instance.gameEnd || ownbreak)
				{
					break;
				}
			}
		}
		ownbreak = false;
		foreach (GameObject g in arrows)
		{
			Destroy(g);
		}
		Close();
		if (GameController.instance.gameEnd)
		{
			yield break;
		}
		if (next != null)
		{
			next();
		}
	}

	/// <summary>
	/// Returns whether a click on ob may go through: always when no button is pending, otherwise
	/// only for the pending button. A matching click clears the pending button and empties _arrows,
	/// although the arrow objects themselves stay until the hint closes.
	/// </summary>
	public virtual bool UIPanel_BP_Click(GameObject ob)
	{
		UIButtonClicked = (UIButton == ob);
		if (UIButtonClicked)
		{
			UIButton = null;
			_arrows = new GameObject[0];
		}
		bool result;
		if (!UIButton)
		{
			result = true;
		}
		else
		{
			result = UIButtonClicked;
		}
		return result;
	}

	/// <summary>
	/// i = 1 puts the panel at x = -510. i = -1 moves it to x = 510 and mirrors it, and the text
	/// and click children get the same x scale, so their net scale stays positive and they read
	/// normally.
	/// </summary>
	public virtual void SetOrientation(int i)
	{
		int num = (i == 1) ? -510 : 510;
		Vector3 localPosition = ((RectTransform)root.parent.GetComponent(typeof(RectTransform))).localPosition;
		localPosition.x = num;
		((RectTransform)root.parent.GetComponent(typeof(RectTransform))).localPosition = localPosition;
		Vector3 localScale = root.parent.localScale;
		localScale.x = i;
		root.parent.localScale = localScale;
		Vector3 localScale2 = root.FindChild("window/text").localScale;
		localScale2.x = i;
		root.FindChild("window/text").localScale = localScale2;
		Vector3 localScale3 = root.FindChild("window/click").localScale;
		localScale3.x = i;
		root.FindChild("window/click").localScale = localScale3;
	}

	public virtual void Close()
	{
		_blocked = new BuildingComponent[0];
		_arrows = new GameObject[0];
		UIButton = null;
		root.active = false;
	}

	public virtual void DontShowAgain()
	{
		windowAreYouTutorial.instance.Show();
	}

	/// <summary>
	/// Stops the current hint through ownbreak, and every later Show or Check returns at once.
	/// </summary>
	public virtual void DontShowAgainAgree()
	{
		dontShowAgain = true;
		ownbreak = true;
		Close();
		StartCoroutine(_UnblockAll());
	}

	public virtual void BlockAll()
	{
		_blockAll = true;
	}

	public virtual void UnblockAll()
	{
		_blockAll = false;
	}

	/// <summary>
	/// Clears _blockAll only two frames later, so it stays set through the current frame and the
	/// next one.
	/// </summary>
	public virtual IEnumerator _UnblockAll()
	{
		yield return null;
		yield return null;
		_blockAll = false;
	}

	public virtual void L01_1()
	{
		Show("L01_1", new BuildingComponent[]
		{
			GetBuilding("FOOD", 0),
			GetBuilding("FOOD", 1)
		}, null);
	}

	public virtual void L01_2()
	{
		Show("L01_2", new Vector2(0f, 350f), new OnComplete(L01_3));
		SetShowTimer(4f);
	}

	public virtual void L01_3()
	{
		if (!DelStack[1])
		{
			return;
		}
		// Uses the four-argument overload with a per-frame callback that does nothing.
		Show("L01_3", DelStack[1], null, new OnComplete(() => { }));
	}

	public virtual IEnumerator L01_4()
	{
		while (isShown)
		{
			yield return null;
		}
		Show("L01_4", DelStack[2], null);
	}

	public virtual IEnumerator L01_5()
	{
		while (isShown)
		{
			yield return null;
		}
		// Points at the bridge together with every woodblock.
		Show("L01_5", (BuildingComponent[])RuntimeServices.AddArrays(typeof(BuildingComponent), new BuildingComponent[] { GetBuilding("l1_bridge", 0) }, GetBuildingAll("woodblock")), null);
		// Nulling the slot makes the next upgrade of that building no longer match in Check.
		DelStack[2] = null;
	}

	public virtual void L02_1()
	{
		Show("L02_1", DelStack[0], null);
	}

	public virtual IEnumerator L02_2()
	{
		// Together with the nulling below, the hint is shown only once.
		if (DelStack[0] == null)
		{
			yield break;
		}
		while (isShown)
		{
			yield return null;
		}
		Show("L02_2", new BuildingComponent[]
		{
			GetBuilding("l2_redflower", 0),
			GetBuilding("l2_greenflower", 0),
			GetBuilding("l2_blueflower", 0)
		}, new OnComplete(L02_3));
		DelStack[0] = null;
	}

	public virtual void L02_3()
	{
		StartCoroutine(L02_3_());
	}

	public virtual IEnumerator L02_3_()
	{
		// BonusReady is shared with L06_3_, so the bonuses hint is shown at most once until Reset.
		if (dontShowAgain || BonusReady)
		{
			yield break;
		}
		BonusReady = true;
		while (isShown)
		{
			yield return null;
		}
		Show("L02_3", (Vector2)transform.FindChild("root/bonuses").position, null);
	}

	public virtual void L02_4()
	{
		Show("L02_4", (Vector2)CraftingPanel.instance.transform.GetChild(0).position, null);
	}

	public virtual void L02_5()
	{
		Show("L02_5", (Vector2)transform.FindChild("root/upperPanel/panel/tasksBar/tasks").position, new OnComplete(L02_6));
	}

	public virtual void L02_6()
	{
		Show("L02_6", (Vector2)(Inventory.instance.transform.position + new Vector3(0f, 20f, 0f)), new OnComplete(L02_7));
	}

	public virtual void L02_7()
	{
		Show("L02_7", GetBuilding("l2_easel", 0), null);
	}

	public virtual void L03_1()
	{
		Show("L03_1", new BuildingComponent[]
		{
			DelStack[1],
			DelStack[2]
		}, null);
	}

	public virtual void L04_1()
	{
		Show("L04_1", new BuildingComponent[]
		{
			GetBuilding("Mine", 0),
			GetBuilding("Well", 0)
		}, new OnComplete(L04_3));
	}

	public virtual void L04_2(Transform t, OnCheck f)
	{
		if (!L01_ResDropped)
		{
			L01_ResDropped = true;
			// Each frame the callback keeps a single arrow on t as it moves, and ends the hint
			// once f returns true.
			Show("L04_2", t, null, new OnComplete(() =>
			{
				if (_arrows.Length == 1)
				{
					_arrows[0].transform.position = t.position;
				}
				if (f())
				{
					ownbreak = true;
				}
			}));
		}
	}

	public virtual void L04_3()
	{
		Show("L04_3", GetBuilding("GolemPlace", 0), null);
	}

	public virtual void L05_1()
	{
		Show("L05_1", GetBuilding("BuildingPlace", 0), null);
	}

	public virtual void L05_2()
	{
		bpshown = true;
		Show("L05_2", GetBuilding("BuildingPlace", 0), new OnComplete(L05_3));
	}

	public virtual void L05_3()
	{
		Show("L05_3", GetBuilding("l5_workshop", 0), null);
	}

	public virtual void L06_1()
	{
		Show("L06_1", GetBuildingAll("l6_puddle"), null);
	}

	/// <summary>
	/// upgardeshown stops both L06_2 and L06_3 once the upgrade hint has been queued. Comparing
	/// boolArray with {true, true} through the Boo runtime decides whether L06_3 should start. The
	/// upgrade hint itself is queued only when the building can be upgraded.
	/// </summary>
	public virtual void L06_2(BuildingComponent b, bool upgradable)
	{
		if (upgardeshown)
		{
			return;
		}
		boolArray[0] = true;
		if (RuntimeServices.op_Equality(boolArray, new bool[]
		{
			true,
			true
		}))
		{
			L06_3();
		}
		if (!upgradable)
		{
			return;
		}
		upgardeshown = true;
		StartCoroutine(L06_2_(b));
	}

	private IEnumerator L06_2_(BuildingComponent b)
	{
		while (isShown)
		{
			yield return null;
		}
		Show("L06_2", b, null);
	}

	public virtual void L06_3_off()
	{
		// The length check keeps this from failing on levels where boolArray was left empty by
		// Reset.
		if (boolArray.Length == 2)
		{
			boolArray[1] = false;
		}
	}

	public virtual void L06_3()
	{
		if (upgardeshown)
		{
			return;
		}
		boolArray[1] = true;
		if (RuntimeServices.op_Equality(boolArray, new bool[]
		{
			true,
			true
		}))
		{
			StartCoroutine(L06_3_());
		}
	}

	public virtual IEnumerator L06_3_()
	{
		if (dontShowAgain || BonusReady)
		{
			yield break;
		}
		// The bonus hint needs at least one of the four captured el8level6 buildings to be above
		// level 0.
		bool upgraded = DelStack[0].Level > 0;
		if (!upgraded)
		{
			upgraded = DelStack[1].Level > 0;
		}
		if (!upgraded)
		{
			upgraded = DelStack[2].Level > 0;
		}
		if (!upgraded)
		{
			upgraded = DelStack[3].Level > 0;
		}
		if (!upgraded)
		{
			yield break;
		}
		BonusReady = true;
		while (isShown)
		{
			yield return null;
		}
		Show("L06_3", (Vector2)transform.FindChild("root/bonuses").position, null);
	}

	public virtual IEnumerator L06_4()
	{
		while (isShown)
		{
			yield return null;
		}
		Show("L06_4", GetBuilding("Laboratory", 0), null);
	}

	public virtual void L10_1()
	{
		Show("L10_1", GetBuilding("WorkerHouse", 0), null);
	}
}
