/*
 * Runs one level of the game: it resets every subsystem, decides each frame whether the simulation
 * may advance, and turns hovering and clicking on buildings into cursors, panels, messages or
 * units being sent. TryReach decides whether a building can be worked right now and caches the
 * reachable units in workUnits and workUnitsDist. BuildingIn, BuildingClick and UpdateGameState
 * all store its result in reachableType before acting on it. UpdateGameState is the hub for game
 * events: it forwards them to cinema, achievements, tasks, action triggers and the tutorial, then
 * re-checks the hovered building and the unit stack. Action triggers can change building levels
 * and call back into UpdateGameState, so one event can set off others. Background and foreground
 * images are loaded from StreamingAssets at run time, and a road mask can be baked into a
 * background and written back as a JPG.
 */
using UnityEngine;
using System;
using System.IO;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using String = System.String; 
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class GameController : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake, so the last GameController to wake is the one reached through this field by
	/// other code, including ExportBackgroundsWithPath in this class.
	/// </summary>
	[NonSerialized]
	public static GameController instance;
	
	/// <summary>
	/// Optional level-specific handler; ClickUndefined and UpdateGameState call it only when it is
	/// assigned.
	/// </summary>
	public GameManager gameManager;
	
	/// <summary>
	/// Holds the building that was active before the last BuildingOut. LateNull clears it one frame
	/// later, or it is cleared at once when forced, so BuildingIn can tell that the cursor
	/// re-entered the same building.
	/// </summary>
	private BuildingComponent _activeBuilding;
	/// <summary>
	/// True means play is stopped: Reset and TimeLimit set it, StartGame clears it, and gamePaused
	/// reports true while it is set.
	/// </summary>
	private bool _gameEnd;
	/// <summary>
	/// Parallel arrays in which the same index means the same unit. TryReach fills them with the
	/// units that can reach a building with work points and their path distances, and workUnitsSort
	/// reorders and trims both together.
	/// </summary>
	private Unit [] workUnits;
	private int [] workUnitsDist;
	/// <summary>
	/// Backing field for FastGameplay; the setter writes it before reading TimeScale, so the new
	/// value takes effect at once (true gives 3, false gives 1).
	/// </summary>
	private bool _FastGameplay = false;
	public bool FastGameplay{ 
		get{return _FastGameplay;}
		set {
			_FastGameplay = value;
			Time.timeScale = TimeScale;
		}
	}
	
	public float TimeScale{ get {return FastGameplay?3.0f:1.0f;} }
	
	/// <summary>
	/// Building currently under the cursor; BuildingOut nulls it, and UpdateGameState re-runs
	/// TryReach on it after every event.
	/// </summary>
	public BuildingComponent activeBuilding;
	
	public WayPoint WayOut;
	
	public string LevelName;

	private Sprite BackgroundImageSprite;
	private Sprite ForegroundImageSprite;
	
	public GameObject BackgroundImage;
	public GameObject ForegroundImage;

	/// <summary>
	/// Result of the latest TryReach made by BuildingIn, BuildingClick or UpdateGameState;
	/// undefined until the first of those calls.
	/// </summary>
	public ReachableType reachableType = ReachableType.undefined;

    /// <summary>
    /// True from SetupGame until the next Reset.
    /// </summary>
    public bool levelLoaded = false;

    /// <summary>
    /// Set by LoadBackGroundTexture: true when the image came from Backgrounds/bg/, where
    /// SaveTexturePath writes baked backgrounds, and false otherwise. Each load overwrites it, so
    /// after SetBackground it reflects the last lookup (the _water or _sky image), not the main
    /// background.
    /// </summary>
    public bool backgroundpath;

    /// <summary>
    /// While true, Win keeps waiting, and the happy-unit animation no longer counts as a pause in
    /// gamePaused.
    /// </summary>
    public bool delayedWin;

	private MaterialPropertyBlock propBlock;
	
	void Awake() { 
		instance = this;
		propBlock = new MaterialPropertyBlock();
	}
	
	void Start () {
		// Starts the scene from an empty, ended state; a level then needs SetupGame and StartGame
		// before the simulation runs.
		Reset();
	}
	
	public void Reset () {
		
		// Sent before any subsystem is cleared, so listeners such as gameManager, the tutorial and
		// the cinema still see the level being unloaded.
		UpdateGameState(GameState.unload, new object[0]);
		
		EditorController.instance.Reset();
		
		// Keeps gamePaused true, so Update skips buildings, units and timers until StartGame.
		_gameEnd = true;
		
		levelLoaded = false;
		
		iUI.instance.Reset();
		
		Inventory.instance.Reset();
		
		TimerController.instance.Reset();
		
		TasksController.instance.Reset();
		
		BonusController.instance.Reset();
		
		WayPointsController.instance.Clear();
		
		BuildingsController.instance.Clear();
		
		EnvController.instance.Clear();
		
		UnitsController.instance.Clear();
		
		UnitStack.instance.Reset();
		
		Tutorial.instance.Reset();
		
		ScoreController.instance.Reset();
		
		CraftingPanel.instance.Reset();
		
        InfoPanel.inst.Reset();
		
		// Action triggers belong to a single level. An empty array rather than null lets the
		// foreach in CheckActionEvent run without a check.
		Actions = new ActionTrigger[0];
		
		// Dropped resources and items are scene objects that no controller clears, so they are
		// found by type and removed.
		ResDropped [] o = (ResDropped[]) GameObject.FindObjectsOfType(typeof(ResDropped));
		foreach(ResDropped i in o) i.Destroy();
		
		ItemDropped [] t = (ItemDropped[]) GameObject.FindObjectsOfType(typeof(ItemDropped));
		foreach(ItemDropped i in t) GameObject.Destroy(i.gameObject);
		
		// Hides the water layer and removes the background and foreground the same way
		// SetBackground and SetForeground do. The texture is destroyed separately because a
		// texture created at run time is not freed along with its GameObject.
		Transform bgobj = GameObject.Find("/Level/Background").transform;
		
		Transform water = bgobj.FindChild("water");
		water.active = false;
		
		if(BackgroundImage) {
			Destroy(BackgroundImage.renderer.material.mainTexture);
			Destroy(BackgroundImage);
		}
		
		if(ForegroundImage) {
			Destroy(ForegroundImage.renderer.material.mainTexture);
			Destroy(ForegroundImage);
		}
		
		// Deactivates every map layer under /Level/Map; SetBackground later re-enables only the
		// one matching the new background.
		foreach(Transform level in GameObject.Find("/Level/Map").transform) {
			level.gameObject.SetActive(false);
		}
		
		// Releases the textures and objects dropped above.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
	}

	/// <summary>
	/// True when the game has ended, any window is open, units play the happy animation with no
	/// delayed win pending, or a cinema sequence is playing. Tests stop at the first true one. For
	/// example, with gameEnd false, no windows, AnimHappy true and delayedWin true, the third test
	/// gives false and CinemaController decides the result.
	/// </summary>
	public bool gamePaused {
		get {
			bool b;
			if(!(b = gameEnd)) {
	            b = ui_helper.instance.windowStack > 0;
			}
			if(!b) {
				b = UnitsController.instance.AnimHappy;
				if (b) {
					b = !(delayedWin);
				}
			}
			if(!b) {
				b =CinemaController.instance.IsPlaying;
			}
			return (b);
		}
	}
	
	/// <summary>
	/// Makes the same four tests in the same order as gamePaused.
	/// </summary>
	public bool gamePaused2 {
		get {
			bool b;
			if(!(b = gameEnd)) {
	            b = ui_helper.instance.windowStack > 0;
			}
			if(!b) {
				b = UnitsController.instance.AnimHappy;
				if (b) {
					b = !(delayedWin);
				}
			}
			if(!b) {
				b =CinemaController.instance.IsPlaying;
			}
			return (b);
		}
	}
	
	public bool gameEnd {get{return _gameEnd;}}
	
	/// <summary>
	/// Marks the level loaded, orders the hidden tasks and sends the load event; play stays stopped
	/// until StartGame clears _gameEnd.
	/// </summary>
	public void SetupGame () {
		levelLoaded = true;
		
		TasksController.instance.SortHiddenTasks();
		UpdateGameState(GameState.load, new object[0]);
	}
	
	public void StartGame () {
		_gameEnd = false;
	}
	
	public int LevelNum { get{
		int _returnvalue = 0;
		
		
		try {
			// The prefix test ignores case, but the number is parsed from the original string
			// after its first 8 characters. "el8level12" gives 12 and "el7level9" gives -1. In
			// "el8levelx", int.Parse throws, which is caught and also gives -1, and a null
			// LevelName also ends in the catch.
			bool _abool = LevelName.ToUpper().StartsWith("EL8LEVEL");
			if(_abool) _returnvalue = int.Parse(LevelName.Substring(8));
				else {
				int _int = -1;
				return _int;
			}
		
		} catch(Exception) {
			int _int = -1;
			return _int;
		}
		
		
		return _returnvalue;}
	}
	
	public void Update () {
		
		// Cheat keys work only when GameModes allows cheating; F11 toggles them and shows or hides
		// the cheater marker in the UI.
		if(GameModes.instance.Cheater) {
			
			if(Input.GetKeyDown(KeyCode.F11)) {
				GameModes.instance.CheaterOn = !GameModes.instance.CheaterOn;
				iUI.instance.transform.FindChild("root/cheater").active = GameModes.instance.CheaterOn;
			}
			
			// Every else below belongs to the inner KeypadPlus test, so all the keys that follow
			// also need CheaterOn and are skipped in a frame where KeypadPlus went down. Branches
			// are tried in order, so Ctrl+F1 to F3 win over the plain F1 to F3 resource keys.
			if(GameModes.instance.CheaterOn) if(Input.GetKeyDown(KeyCode.KeypadPlus)) FastGameplay = !FastGameplay; else
			if(Input.GetKey(KeyCode.LeftControl)&&Input.GetKeyDown(KeyCode.F1)) {
				// Puts the timer 5 short of the limit and wins at once.
				TimerController.instance.TimeCurrent = TimerController.instance.TimeLimit - 5;
				TimerController.instance.UpdateTimer();
				StartCoroutine(Win());
			} else
			if(Input.GetKey(KeyCode.LeftControl)&&Input.GetKeyDown(KeyCode.F2)) {
				// Star2 is used as a percentage of TimeLimit. With TimeLimit 600 and Star2 50,
				// Ctrl+F2 sets 305 and Ctrl+F3 sets 295, one on each side of that mark.
				TimerController.instance.TimeCurrent = TimerController.instance.TimeLimit/100f*TimerController.instance.Star2+5;
				TimerController.instance.UpdateTimer();
				StartCoroutine(Win());
			} else
			if(Input.GetKey(KeyCode.LeftControl)&&Input.GetKeyDown(KeyCode.F3)) {
				TimerController.instance.TimeCurrent = TimerController.instance.TimeLimit/100f*TimerController.instance.Star2-5;
				TimerController.instance.UpdateTimer();
				StartCoroutine(Win());
			} else if(!Input.GetKey(KeyCode.LeftShift)&&!Input.GetKey (KeyCode.RightShift)) {
				// Without Shift, F1 to F6 add one unit to resource slots 0 to 5; with Shift, the
				// branches below remove one unit, and only from a slot above zero.
				if(Input.GetKeyDown(KeyCode.F1)) iUI.instance.AddResources(new int[]{1,0,0,0,0,0}); else
				if(Input.GetKeyDown(KeyCode.F2)) iUI.instance.AddResources(new int[]{0,1,0,0,0,0}); else
				if(Input.GetKeyDown(KeyCode.F3)) iUI.instance.AddResources(new int[]{0,0,1,0,0,0}); else
				if(Input.GetKeyDown(KeyCode.F4)) iUI.instance.AddResources(new int[]{0,0,0,1,0,0}); else
				if(Input.GetKeyDown(KeyCode.F5)) iUI.instance.AddResources(new int[]{0,0,0,0,1,0}); else
				if(Input.GetKeyDown(KeyCode.F6)) iUI.instance.AddResources(new int[]{0,0,0,0,0,1});
			} else if(Input.GetKeyDown(KeyCode.F1)) {
				if(iUI.instance.Resources[0]>0) iUI.instance.DelResources(new int[]{1,0,0,0,0,0});
			} else if(Input.GetKeyDown(KeyCode.F2)) {
				if(iUI.instance.Resources[1]>0) iUI.instance.DelResources(new int[]{0,1,0,0,0,0});
			} else if(Input.GetKeyDown(KeyCode.F3)) {
				if(iUI.instance.Resources[2]>0) iUI.instance.DelResources(new int[]{0,0,1,0,0,0});
			} else if(Input.GetKeyDown(KeyCode.F4)) {
				if(iUI.instance.Resources[3]>0) iUI.instance.DelResources(new int[]{0,0,0,1,0,0});
			} else if(Input.GetKeyDown(KeyCode.F5)) {
				if(iUI.instance.Resources[4]>0) iUI.instance.DelResources(new int[]{0,0,0,0,1,0});
			} else if(Input.GetKeyDown(KeyCode.F6)) {
				if(iUI.instance.Resources[5]>0) iUI.instance.DelResources(new int[]{0,0,0,0,0,1});
			}
			
		}
		
		// When the editor is allowed, F12 toggles it. While it is active the simulation is skipped
		// for the frame, and only the cinema's unit buildings are updated.
		if(!GameModes.instance.EditorDisabled) {
		if(Input.GetKeyDown(KeyCode.F12)) 
			EditorController.instance.Active = !EditorController.instance.Active;
		
		if(EditorController.instance && EditorController.instance.Active)
		{
			if(CinemaController.instance.IsPlaying)
				CinemaController.instance.UpdateUnitBuildings();
			return;
		}
		}
		
		// While paused, only the cinema update runs. Otherwise Escape opens the in-game menu when
		// the editor exists and is inactive, and buildings, units, timer, achievement timer and
		// bonuses advance in that order.
		if(gamePaused) {
			if(CinemaController.instance.IsPlaying)
				CinemaController.instance.UpdateUnitBuildings();
		} else {
			if(Input.GetKeyDown(KeyCode.Escape)&&typeof(EditorController)!=null
				&&EditorController.instance
				&&! EditorController.instance.Active) windowInGameMenu.instance.Show();
			
			BuildingsController.instance.UpdateBuildings();
			UnitsController.instance.UpdateUnits();
			TimerController.instance.UpdateTimer();
			Achievements.instance.UpdateTimer();
			BonusController.instance.UpdateBonnus();
		}
		
	}
	
	/// <summary>
	/// Returns the array built by the last TryReach; BuildingClick may have trimmed it through
	/// workUnitsSort.
	/// </summary>
	public Unit [] WorkUnits { get { return workUnits; }}
	
	/// <summary>
	/// Returns the first failure found, testing in order: accessibility, waiting, path, blocking,
	/// resources, selected item, ItemNeed, then building.GetReachable. For buildings with work
	/// points it then counts reachable units of the needed type. Otherwise, and only when
	/// GetReachable says reachable, it checks the specific unit type. Every call starts by emptying
	/// workUnits and workUnitsDist.
	/// </summary>
	public ReachableType TryReach (BuildingComponent building) {
		// Compared with building.Blocked below, so that test fails the building when Blocked is
		// true.
		bool fs = true;
		
		workUnits = new Unit[0];
		workUnitsDist = new int[0];
		
		bool isInStack = UnitStack.instance.InStack(building);
		
		if(building.isAccessible==false) return ReachableType.notaccessable; else
		if(building.WaitingFor!=null) return ReachableType.blocked; else
		if(!UnitsController.instance.CanRun(building)) return ReachableType.nopath; else
		if(building.Blocked==fs) return ReachableType.blocked; else
		if(!iUI.instance.IsEnaughResources(building.Cost)) return ReachableType.noresouces; else
		{
			
			// A selection with CostType 1 needs its CostItem in the inventory, and CostType 2
			// needs an item with the selection's own name; any other cost type needs nothing here.
			if(building.selectedItem!=null && building.selectedItem.CostType==1) {
				if(Inventory.instance.Get(building.selectedItem.CostItem)==null)
					return ReachableType.noitem;
			} else
			if(building.selectedItem!=null && building.selectedItem.CostType==2) {
				if(Inventory.instance.Get(building.selectedItem.Name)==null)
					return ReachableType.noitem;
			}
			// ItemNeed is a ';'-separated list; empty entries, such as one after a trailing ';',
			// are skipped, and ItemParam parses each entry into an id and a count. The result is
			// noitem when any entry is missing from the inventory or held in fewer than count
			// units; every entry is checked even after one fails.
			if(building.building.LevelParams[building.Level].ItemNeed!=String.Empty)
			{
				string [] b = building.building.LevelParams[building.Level].ItemNeed.Split(';');
				bool r=true;
				foreach(string i in b) {
					if(i==String.Empty) continue;
					ItemParam param = new ItemParam(i);
					Item it = Inventory.instance.Get(param.id);
					
					if(it==null || it!=null && it.count<param.count)
					r = false;
				}
				if(!r) return ReachableType.noitem;
			}
			
			ReachableType ui = building.GetReachable();
			
			// Buildings with work points need one unit for each point at the same time.
			WorkPoint[] wps = building.building.LevelParams[building.Level].WorkPoints;
			
			// Each unit of the level's unit type for which CanRun gives a distance other than -1
			// is added together with that distance.
			if(wps.Length>0) {
				Unit[] units = UnitsController.instance.GetAllUnits(building.building.LevelParams[building.Level].Unit);
				foreach(Unit i in units) {
					int dist = UnitsController.instance.CanRun(building, i);
					if(dist!=-1) {
						workUnits = (Unit[])RuntimeServices.AddArrays(typeof(Unit), workUnits, new Unit[]{i});
						workUnitsDist = (int[])RuntimeServices.AddArrays(typeof(int), workUnitsDist, new int[]{dist});
					}
				}
				// With too few reachable units both arrays are cleared, and the result says
				// whether units are lacking overall or only free ones. With 3 work points, 4 units
				// and 2 of them reachable, the result is notenoughfreeunits; with 3 work points
				// and only 2 units it is notenoughunits.
				if(workUnits.Length<wps.Length) {
					workUnits = new Unit[0];
					workUnitsDist = new int[0];
					if(units.Length >= wps.Length) return ReachableType.notenoughfreeunits;
					return ReachableType.notenoughunits;
				}
			} else
			if(ui==ReachableType.reachable) {
				UnitType t = building.Unit;
				
				if(t==UnitType.worker) {
					Worker w = UnitsController.instance.CanRunUnit as Worker;
					if(w==null) {
						// When no worker can run, GetStuckUnits chooses the message: equal x and y
						// give noworkersstuck, anything else gives noworkers.
						Vector2 zz = UnitsController.instance.GetStuckUnits(UnitType.worker);
						if(zz.x-zz.y==0) return ReachableType.noworkersstuck;
						return ReachableType.noworkers;
					}
				} else
				if(t==UnitType.aerin) {
					Aerin w = UnitsController.instance.CanRunUnit as Aerin;
					if(w==null) return ReachableType.noaerin;
				} else
				if(t==UnitType.sonya) {
					Sonya w = UnitsController.instance.CanRunUnit as Sonya;
					if(w==null) return ReachableType.nosonya;
				} else
				if(t==UnitType.mortessa) {
					Mortessa w = UnitsController.instance.CanRunUnit as Mortessa;
					if(w==null) return ReachableType.nomortessa;
				} else
				if(t==UnitType.witcher) {
					Witcher w = UnitsController.instance.CanRunUnit as Witcher;
					if(w==null) return ReachableType.nowitcher;
				} else
				if(t==UnitType.griffin) {
					// A griffin place that exists but is still at level 0 fails before the unit is
					// checked; when there is no griffin place at all, this test passes.
					BuildingComponent griffinhouse = BuildingsController.instance.GetBuilding(typeof(GriffinPlace));
					if(griffinhouse && griffinhouse.Level==0) return ReachableType.noplacereadygriffin;
					
					Griffin w = UnitsController.instance.CanRunUnit as Griffin;
					if(w==null) return ReachableType.nogriffin;
				} else
				if(t==UnitType.tillian) {
					BuildingComponent tillianhouse = BuildingsController.instance.GetBuilding(typeof(TillianHouse));
					BuildingComponent main = BuildingsController.instance.GetBuilding(typeof(Main));
					// Uses the unit that can run, or BusyUnit when none can. No tillian house and
					// no main building, or no such unit, gives noplacereadytillian; notillian
					// follows when no unit can run now.
					Unit busy = !UnitsController.instance.CanRunUnit? UnitsController.instance.BusyUnit : UnitsController.instance.CanRunUnit;
					if(!tillianhouse && !main) return ReachableType.noplacereadytillian;
					if(!busy) return ReachableType.noplacereadytillian;
					if(busy && busy.ownbuilding==main) {
					} else if(busy && busy.ownbuilding==tillianhouse && tillianhouse.Level ==0) {
					}
					if(!UnitsController.instance.CanRunUnit) return ReachableType.notillian;
				} else
				if(t==UnitType.golem) {
					// Golems are checked in this order: a golem that can run, a golem place past
					// level 0 when one exists, then IsGolemReadyForWork. Its codes -1 to -4 map to
					// the four golem failures, and any other code lets ui through.
					Golem w = UnitsController.instance.CanRunUnit as Golem;
					if(w==null) return ReachableType.nogolem;
					
					BuildingComponent golemhouse = BuildingsController.instance.GetBuilding(typeof(GolemPlace));
					if(golemhouse && golemhouse.Level==0) return ReachableType.noplacereadygolem;
					int returnvalue = w.IsGolemReadyForWork(building);
					if(returnvalue==-1) return ReachableType.nogolemabilityactive;
					if(returnvalue==-2) return ReachableType.nogolemabilityaccess;
					if(returnvalue==-3) return ReachableType.nogolempicketitem;
					if(returnvalue==-4) return ReachableType.nogolemupgraded;
				} else
				if(t==UnitType.fawn) {
					Fawn w = UnitsController.instance.CanRunUnit as Fawn;
					if(w==null) return ReachableType.nofawn;
					
				}
			}
			
			// Reached only when no test failed, so the result is GetReachable's own value.
			return ui;}
		
	}
	
	/// <summary>
	/// Returns true when a unit was sent or UnitStack.Add returned true. It returns false when the
	/// game is paused, a cloud is showing, the building is not interactible or is on the exclusion
	/// list, or the click only opened a panel.
	/// </summary>
	public bool BuildingClick (BuildingComponent building) {
		bool fs = false;
		
		// A paused click does nothing; while a cloud is active the click only calls ShowCloudNext.
		if(gamePaused) {
			
		} else
		if(iUI.instance.ActiveCloud) iUI.instance.ShowCloudNext(); else
		if(building.building.LevelParams[building.Level].Interactible)
		if(!(building.Level == 1 && building.building.Name.ToUpper().IndexOf("BRIDGE")!=-1) && 
			!(building.Level == 1 && building.building.Name.ToUpper()=="L16_SWAMP") &&
			!(building.Level == 0 && building.building.Name.ToUpper()=="L32_PINE") &&
			!(building.Level == 0 && building.building.Name.ToUpper()=="L12_ROOT") &&
			!(building.Level == 0 && building.building.Name.ToUpper()=="L49_AERIN") &&
			!(building.Level == 0 && building.building.Name.ToUpper()=="CE8_PORTAL") &&
			!(building.Level == 1 && building.building.Name.ToUpper()=="HOURHAND") &&
			!(building.building.Name.ToUpper()=="L43_AVALANCHE") 
			) {
		
		// Reached only for interactible buildings outside the name and level list above
		// (L43_AVALANCHE at any level); BuildingIn keeps a similar but different list.
		building.EventAutoAnim(AutoAnimEventType.buildingClick);
		
		fs = false;
		
		// Re-evaluated on every click, so the decision below uses current resources, items and
		// units rather than the result from hover time.
		reachableType = TryReach(building);
		
		bool isInStack = UnitStack.instance.InStack(building);
		
		CallSound.buildingClick(building);
		
		// A null GiveItems shows the no-more-items UI and skips all the handling below, including
		// hiding the UI panel.
		if(building.building.LevelParams[building.Level].GiveItems==null)
			iUI.instance.ShowNoMoreItems(building);
		else {
			
			// A building that gives items asks for a choice first unless one is selected or the
			// building is already queued in UnitStack; both branches open the same panel.
			if(building.building.LevelParams[building.Level].GiveItems.Length>0
				&& building.selectedItem==null && !isInStack) {
				if(building.buildingPlace==null) UIPanel_items.instance.ShowUI(building); else
					UIPanel_items.instance.ShowUI(building);
				
				return fs;
			}
			
			// A BuildingPlace with no chosen building opens the build menu. When it is queued, a
			// click clears the choice and goes on to the stack toggle below.
			if(building as BuildingPlace) {
				if(building.selectedBuilding==null) {
					UIPanel_buildingPlace.instance.ShowUI(building);
					return false;
				} else
				if(isInStack) building.selectedBuilding = null;
			}
			
			// A building standing on a BuildingPlace reopens the place menu instead of acting,
			// unless it is waiting; queued buildings and clicks with the mouse on a UI panel
			// button skip this.
			if(building.buildingPlace!=null) {
				if(isInStack) {
					// nothing
				} else
				if(!iUI.instance.MouseAtUIPanelButton) {
					if(building.WaitingFor==null) UIPanel_buildingPlace.instance.ShowUI(building);
					return false;
				}
			}
			
			// Exchange buildings need a chosen resource first, unless they are queued.
			if(building.building.LevelParams[building.Level].ExchangeResources.Length>0
				&& building.selectedResource==null && !isInStack) {
				UIPanel_exchange.instance.ShowUI(building);
				return fs;
			}
			
			// Stays false in this method, so the UI panel is hidden after every handled result.
			bool b_addreachtest = false;
			
			// Inaccessible RESGEN, BERRYBUSH and INF_TREE buildings are queued or dequeued here.
			// The chain below still runs and ends in the generic AnimBulk branch for
			// notaccessable.
			if(reachableType==ReachableType.notaccessable) if(
				building.building.Name.ToUpper()=="RESGEN" ||
				building.building.Name.ToUpper()=="BERRYBUSH" ||
				building.building.Name.ToUpper()=="INF_TREE"
			) {
				if(isInStack) UnitStack.instance.Del(building, UnitStack.instance.ver==1); else UnitStack.instance.Add(building, true);
			}
			
			// When only the unit is missing, a click toggles the building in UnitStack. Removing
			// it also clears the selected item and building, so the panels above ask again on the
			// next click.
			if(	reachableType==ReachableType.noworkers ||
				reachableType==ReachableType.noaerin ||
				reachableType==ReachableType.nosonya ||
				reachableType==ReachableType.nogriffin ||
				reachableType==ReachableType.notillian ||
				reachableType==ReachableType.nomortessa ||
				reachableType==ReachableType.nogolem ||
				reachableType==ReachableType.nofawn) {
				
				if(isInStack) {
					UnitStack.instance.Del(building, UnitStack.instance.ver==1);
					building.selectedItem = null;
					building.selectedBuilding = null;
				} else
				fs = UnitStack.instance.Add(building, false);
				
			} else
			if(reachableType==ReachableType.reachable)
			{
				// Resources are taken before any unit starts.
				DelResources(building);
				Unit u = null;
				
				UnitType ut = building.Unit;
				
				if(ut==UnitType.worker) {
					// With work points, TryReach has already collected enough reachable workers;
					// sorting keeps the nearest one for each work point, and each kept worker is
					// sent.
					if(workUnits.Length>0) {
						workUnitsSort(building.building.LevelParams[building.Level].WorkPoints.Length);
						foreach(Unit i in workUnits) {
							u = i;
							u.Run(building, true);
						}
					} else {
						// Each branch casts CanRunUnit to the unit class. TryReach returned a
						// failure when that cast gave null, so this depends on unit state not
						// changing between the two calls.
						Worker w = UnitsController.instance.CanRunUnit as Worker;
						w.Run(building, true);
					}
					fs = true;
				} else
				if(ut==UnitType.aerin) {
					Aerin w = UnitsController.instance.CanRunUnit as Aerin;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.sonya) {
					Sonya w = UnitsController.instance.CanRunUnit as Sonya;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.mortessa) {
					Mortessa w = UnitsController.instance.CanRunUnit as Mortessa;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.griffin) {
					Griffin w = UnitsController.instance.CanRunUnit as Griffin;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.tillian) {
					Tillian w = UnitsController.instance.CanRunUnit as Tillian;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.golem) {
					Golem w = UnitsController.instance.CanRunUnit as Golem;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.fawn) {
					Fawn w = UnitsController.instance.CanRunUnit as Fawn;
					w.Run(building, true);
					fs = true;
				} else
				if(ut==UnitType.witcher) {
					Witcher w = UnitsController.instance.CanRunUnit as Witcher;
					w.Run(building, true);
					fs = true;
				}
			} else if(reachableType==ReachableType.notenoughunits) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.notenoughunits");
			} else if(reachableType==ReachableType.notenoughfreeunits) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.notenoughfreeunits");
			} else if(reachableType==ReachableType.nopath) {
				// With no path, the building is animated, the message and the no-path hint appear,
				// and the click toggles the building in UnitStack.
				StartCoroutine(BuildingsController.instance.AnimBulk(building, false));
				InfoPanel.inst.UpdateInfo("Messages.nopath");
				iUI.instance.ShowNoPath();
				
				if(isInStack) UnitStack.instance.Del(building, UnitStack.instance.ver==1);
				else fs = UnitStack.instance.Add(building, true);
			} else if(reachableType==ReachableType.noworkersstuck) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.noworkersstuck");
			} else if(reachableType==ReachableType.noresouces) {
				if(isInStack) UnitStack.instance.Del(building, UnitStack.instance.ver==1);
				else {
					StartCoroutine(BuildingsController.instance.AnimBulk(building, false));
					// The array from AnimNoResources fills the message and selects the buildings
					// to animate through GetBuildingsByRes, then the building is queued; a click
					// while it is queued removes it instead.
					int [] anr = iUI.instance.AnimNoResources(building.Cost);
					InfoPanel.inst.UpdateInfo("Messages.noresouces", iUI.instance.ReplaceImageInText(iUI.instance.ResourcesToString(anr)));
					foreach(BuildingComponent i in BuildingsController.instance.GetBuildingsByRes(anr)) StartCoroutine(BuildingsController.instance.AnimBulk(i, false));
					fs = UnitStack.instance.Add(building, true);
				}				
			} else if(reachableType==ReachableType.noitem) {
				BuildingsController.instance.AnimBulk(building);
				if(building.selectedItem!=null && building.selectedItem.CostType==1) {
					InfoPanel.inst.UpdateInfo("Messages.noitem", iUI.instance.ReplaceImageInText("!"+building.selectedItem.CostItem));
				} else if(building.selectedItem!=null && building.selectedItem.CostType==2) {
					InfoPanel.inst.UpdateInfo("Messages.noitem", iUI.instance.ReplaceImageInText("!"+building.selectedItem.Name));
				} else
				if(building.building.LevelParams[building.Level].ItemNeed!=String.Empty)
				{
					// s and c end up holding only the last non-empty entry of ItemNeed, and the
					// count prefix appears only above 1. If that entry parses to id rope with
					// count 3, the text is built from "3!rope"; with count 1 it is "!rope".
					string [] b = building.building.LevelParams[building.Level].ItemNeed.Split(';');
					string s = String.Empty;
					int c = 0;
					foreach(string i in b) {
						if(i==String.Empty) continue;
						ItemParam param = new ItemParam(i);
						s = param.id; c = param.count;
						Item it = Inventory.instance.Get(s);
					}
					if(s!=String.Empty) InfoPanel.inst.UpdateInfo("Messages.noitem", iUI.instance.ReplaceImageInText((c>1?c.ToString():String.Empty)+"!"+s));
				}
			} else if(reachableType==ReachableType.noplacereadygriffin) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.noplacereadygriffin");
			} else if(reachableType==ReachableType.noplacereadytillian) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.noplacereadytillian");
			} else if(reachableType==ReachableType.noplacereadygolem) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.noplacereadygolem");
			} else if(reachableType==ReachableType.nogolemabilityactive) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.nogolemabilityactive");
			} else if(reachableType==ReachableType.nogolemabilityaccess) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.nogolemabilityaccess");
			} else if(reachableType==ReachableType.nogolempicketitem) {
				BuildingsController.instance.AnimBulk(building);
				InfoPanel.inst.UpdateInfo("Messages.nogolempicketitem");
			} else if(reachableType==ReachableType.nogolemupgraded) {
				BuildingsController.instance.AnimBulk(building);
				string tt = string.Empty;
				// The message key gets the suffix "1", "2" or "3" on the three levels listed, and
				// no suffix elsewhere.
				if(instance.LevelName=="el7level9") tt = "1";
				else if(instance.LevelName=="el7level16") tt = "2";
				else if(instance.LevelName=="el7level49") tt = "3";
				InfoPanel.inst.UpdateInfo("Messages.nogolemupgraded"+tt);
			} else if(reachableType==ReachableType.undefined) {
				// undefined goes to ClickUndefined, which also lets gameManager react.
				ClickUndefined(building);
			} else BuildingsController.instance.AnimBulk(building);
			if(iUI.instance!=null) {
				if(!b_addreachtest) iUI.instance.HideUIPanel();
			}
		}
		
					
		} else {
		
		fs = false;
		
		}
		
		return fs;
	}
	
	public void InUndefined (BuildingComponent building) {
	}
	
	public void ClickUndefined (BuildingComponent building) {
		BuildingsController.instance.AnimBulk(building);
		if(gameManager) gameManager.ClickUndefined(building);
	}
	
	/// <summary>
	/// Reverses DelResources: the cost goes back to the player and is removed from the savings of
	/// the BuildingPlace involved, which is the building's own place or the building itself when it
	/// is a BuildingPlace.
	/// </summary>
	public void AddResources (BuildingComponent building) {
		iUI.instance.ReAddResources(building.Cost);
		if(building.buildingPlace!=null) building.buildingPlace.DelSaveResources(building.Cost);
		else if(building as BuildingPlace) (building as BuildingPlace).DelSaveResources(building.Cost);
	}
	
	/// <summary>
	/// Charges building.Cost and records the same amount on the BuildingPlace involved, so
	/// AddResources can refund it.
	/// </summary>
	public void DelResources (BuildingComponent building) {
		iUI.instance.DelResources(building.Cost);
		if(building.buildingPlace!=null) building.buildingPlace.AddSaveResources(building.Cost);
		else if(building as BuildingPlace) (building as BuildingPlace).AddSaveResources(building.Cost);
	}
	
	public BuildingComponent PrevActiveBuilding { get { return _activeBuilding; }}
	
	public void BuildingIn (BuildingComponent building) { BuildingIn(building, false); }
	/// <summary>
	/// After the guards, marks the building active and refreshes reachability and the info panel,
	/// unless the same building was re-entered within a frame of leaving. It then highlights the
	/// building and picks the cursor.
	/// </summary>
	public void BuildingIn (BuildingComponent building, bool force) {
		
		if(gamePaused) return;
		
		if(iUI.instance.ActiveCloud) return;
		
		if(building.ShowUI) return;
		
		if(!building.building.LevelParams[building.Level].Interactible) return;
		
		// && binds tighter than ||, so the first clause means level 1, a name containing BRIDGE,
		// and a name other than GolemBridge; L43_AVALANCHE is skipped at any level.
		if(building.Level == 1 && building.building.Name.ToUpper().IndexOf("BRIDGE")!=-1 &&
			building.building.Name != "GolemBridge"||
			building.Level == 0 && building.building.Name.ToUpper()=="L04_BEAR" ||
			building.Level == 1 && building.building.Name.ToUpper()=="L16_SWAMP" ||
			building.Level == 0 && building.building.Name.ToUpper()=="L12_ROOT" ||
			building.Level == 0 && building.building.Name.ToUpper()=="L32_PINE" ||
			building.Level == 1 && building.building.Name.ToUpper()=="L44_TRAP" ||
			building.Level == 0 && building.building.Name.ToUpper()=="L49_AERIN" ||
			building.Level == 0 && building.building.Name.ToUpper()=="CE8_PORTAL" ||
			building.Level == 0 && building.building.Name.ToUpper()=="L38_FAKEBLOCKER" ||
			building.building.Name.ToUpper()=="L43_AVALANCHE" ) return;
		
		// _activeBuilding holds the building from the last BuildingOut until LateNull clears it a
		// frame later. Re-entering that same building without force only restores activeBuilding
		// and keeps the current reachableType and panel.
		if(!force && _activeBuilding==building) activeBuilding = building; else {
			
		activeBuilding = building;
		
		reachableType = TryReach(building);
		
		InfoPanel.inst.Show(activeBuilding);
		
		StartCoroutine(iUI.instance.UpdateSelectBuilding());
		
		}
		
		building.HighLightOn();
		
		building.EventAutoAnim(AutoAnimEventType.buildingIn);
		
		// A Cursor index from 0 to 3 picks arrow, hammer, hand or lense. -1 means no fixed cursor,
		// and only then may the unit-type rules below set one.
		if(building.building.LevelParams[building.Level].Cursor!=-1)
	        cursor.instance.ActiveCursor = new CursorState[]{
	            CursorState.arrow,
	            CursorState.hammer,
	            CursorState.hand,
				CursorState.lense
			}[building.building.LevelParams[building.Level].Cursor];
		
		UnitType t = building.Unit;
		
		if(t==UnitType.worker) {
			// A worker building gets the hammer when its cost differs from a six-slot zero array
			// and it can still level up (LevelMax -1 means no cap), or when it is a BuildingPlace.
			// Otherwise it gets the hand when it is ResGen or its Give array differs from zero.
			if(!RuntimeServices.EqualityOperator(building.Cost, new int[6]) && (building.LevelMax==-1||building.LevelMax>building.Level) || building.building.Name=="BuildingPlace" )
			{
				if(building.building.LevelParams[building.Level].Cursor==-1 )
					cursor.instance.ActiveCursor = CursorState.hammer;
			} else 
			if(building.building.Name=="ResGen"||!RuntimeServices.EqualityOperator(building.Give, new int[6]))
			{
				if(building.building.LevelParams[building.Level].Cursor==-1 )
					cursor.instance.ActiveCursor = CursorState.hand;
			}
		} else
		if(t==UnitType.aerin) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.aerin;
		} else
		if(t==UnitType.sonya) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.sonya;
		} else
		if(t==UnitType.griffin) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.gryphon;
		} else
		if(t==UnitType.tillian) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.tillian;
		} else
		if(t==UnitType.golem) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.golem;
		} else
		if(t==UnitType.mortessa) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.mortessa;
		} else
		if(t==UnitType.fawn) {
			if(building.building.LevelParams[building.Level].Cursor==-1)
				cursor.instance.ActiveCursor = CursorState.fawn;
		}
		
		// The blocked icon shows only for buildings with no path whose UIAnim state is neutral;
		// BuildingOut(building) clears it.
		if(reachableType==ReachableType.nopath &&
			UIAnim.instance.isNeutral(building)
		)
			iUI.instance.IconBlock(building);
	}
	
	/// <summary>
	/// This overload also clears the blocked icon, which the overload with force leaves in place.
	/// </summary>
	public void BuildingOut (BuildingComponent building) { BuildingOut(building, false); iUI.instance.IconBlock(null); }
	public void BuildingOut (BuildingComponent building, bool force) {
		building.HighLightOff();
		// Keeps the leaving building as PrevActiveBuilding: it is cleared at once when forced,
		// otherwise one frame later by LateNull.
		_activeBuilding = activeBuilding;
		activeBuilding = null;
		if(force) _activeBuilding = null; else
		StartCoroutine(LateNull());
		// A building still showing its UI keeps the info panel and the cursor. Otherwise the panel
		// hides, and the cursor returns to the arrow only if this building set it.
		if(building.ShowUI) return; 
		InfoPanel.inst.Hide();
		if(cursor.instance.eventSender==building) cursor.instance.ActiveCursor = CursorState.arrow;
	}
	
	public IEnumerator LateNull() {
		yield return null;
		_activeBuilding = null;
	}
	
	public void DropResources (int[] a, BuildingComponent building) { 
		UIAnim.instance.ResourceFly(a, building, true); }

	

	/// <summary>
	/// Clears the old image, water and map layers and stops there for an empty name. Otherwise it
	/// enables the matching map layer, builds a sprite object under /Level/Background, and adds an
	/// optional water or sky layer under it.
	/// </summary>
	public void SetBackground (string file)
	{
		Transform bgobj = GameObject.Find("/Level/Background").transform;
		
		Transform water = bgobj.FindChild("water");
		water.active = false;
		
		if(BackgroundImage) {
			Destroy(BackgroundImage.renderer.material.mainTexture);
			Destroy(BackgroundImage);
		}
		
		foreach(Transform level in GameObject.Find("/Level/Map").transform) {
			level.gameObject.SetActive(false);
		}
		
		if(file == string.Empty) return;
		
		Transform maplevel = bgobj.parent.FindChild("Map/"+file);
		if(maplevel) maplevel.gameObject.SetActive(true);
		
		LayerMapController.instance.Init(file);
		
		Sprite sprite = LoadBackGroundTexture(file);
		
		SpriteRenderer b = (SpriteRenderer) new GameObject(file).AddComponent(typeof(SpriteRenderer));
		
		float scale = 1;
		
		if(sprite)
		{
			BackgroundImageSprite = sprite;
			
			b.sprite = BackgroundImageSprite;
			
			b.sortingLayerName = "bg_front";
			
			b.transform.SetParent(bgobj);
			b.transform.localPosition = new Vector3(b.transform.localPosition.x, b.transform.localPosition.y, 0);
			
			BackgroundImage = b.gameObject;
			// Sprites are created at 1 pixel per unit, so this scale makes the image 1366 units
			// wide whatever its pixel width: a 2732-pixel image gets 0.5, and a 1366-pixel image
			// stays at 1.
			scale = 1366f/b.renderer.bounds.size.x;
			b.transform.localScale = new Vector3(scale, scale, 1);
			
			// The material receives the main and noise textures here; UpdateTextureSec and
			// UpdateTexturePath add _SecTex and _FilTex later.
			b.renderer.material = Res.instance.MaterialDualMaps;
			
			b.renderer.material.SetTexture("_MainTex", BackgroundImageSprite.texture);
			b.renderer.material.SetTexture("_NoiseTex", Res.instance.noise);
			
			// Road textures are added only when the editor's road option is on and names a second
			// texture. The road path is rendered only when backgroundpath is false, meaning the
			// image did not come from Backgrounds/bg/, where SaveTexturePath stores backgrounds
			// with the road already baked in.
			if(EditorController.instance.TexturePath && EditorController.instance.TexturePathSecondTexture != string.Empty) {
				UpdateTextureSec();
				if(!backgroundpath)
					UpdateTexturePath();
			}
			
		}
		
		
		sprite = LoadBackGroundTexture(file+"_water");
		if(sprite) water.active = true; else
		sprite = LoadBackGroundTexture(file+"_sky");
		if(!sprite) return;
		SpriteRenderer w = (SpriteRenderer) new GameObject(file+"_water").AddComponent(typeof(SpriteRenderer));
		
		w.sprite = sprite;
		w.sortingLayerName = "bg_water";
		
		w.transform.SetParent(BackgroundImage.transform);
		w.transform.localPosition = new Vector3(w.transform.localPosition.x, w.transform.localPosition.y, 0);
		
		w.renderer.material = Res.instance.MaterialMasked;
		
		float scale2 = 1366f/w.renderer.bounds.size.x;
		
		w.transform.localScale = Vector3.one;
		

	}
	
	/// <summary>
	/// Follows the SetBackground pattern: the old image and its texture are destroyed, and an empty
	/// name leaves no foreground. A loaded PNG becomes an unscaled sprite on the clouds sorting
	/// layer at order 1 under /Level/Foreground.
	/// </summary>
	public void SetForeground (string file)
	{
		Transform fgobj = GameObject.Find("/Level/Foreground").transform;
		
		if(ForegroundImage) {
			Destroy(ForegroundImage.renderer.material.mainTexture);
			Destroy(ForegroundImage);
		}
		
		if(file == string.Empty) return;
		
		Sprite sprite = LoadForegroundTexture(file);
		
		if(sprite)
		{
			SpriteRenderer b = (SpriteRenderer) new GameObject(file).AddComponent(typeof(SpriteRenderer));
			
			float scale = 1;
			
			ForegroundImageSprite = sprite;
			
			b.sprite = ForegroundImageSprite;
			
			b.sortingLayerName = "clouds";
			b.sortingOrder = 1;
			
			b.transform.SetParent(fgobj);
			b.transform.localPosition = new Vector3(b.transform.localPosition.x, b.transform.localPosition.y, 0);
			
			ForegroundImage = b.gameObject;
			b.transform.localScale = new Vector3(1,1,1);
			
		}

	}

	/// <summary>
	/// Mirrors the foreground's parent: each flag flips the sign of that axis's scale while keeping
	/// its size, and z is left unchanged.
	/// </summary>
	public void UpdateForeground (bool MirroredH, bool MirroredV) {

		if(ForegroundImage) {
			float scalex = MirroredH == true ? -0.7114583f : 0.7114583f;
			ForegroundImage.transform.parent.localScale = 
				new Vector3(scalex, ForegroundImage.transform.parent.localScale.y, ForegroundImage.transform.parent.localScale.z);
			float scaley = MirroredV == true ? -0.7114583f : 0.7114583f;
			ForegroundImage.transform.parent.localScale = 
				new Vector3(ForegroundImage.transform.parent.localScale.x, scaley, ForegroundImage.transform.parent.localScale.z);
		}

	}
	
	public Sprite LoadForegroundTexture(string file) {
		
		Texture2D tex = null;
		FileStream sourceStream = null;
		BinaryReader sourceReader = null;
		byte[] ret = null;

		if(tex) backgroundpath = true; else {

		try {
			sourceStream = new FileStream (Application.streamingAssetsPath +"/"+ "Foregrounds/" + file + ".png",
				FileMode.Open, FileAccess.Read, FileShare.Read);
			sourceReader = new BinaryReader (sourceStream);
			ret = sourceReader.ReadBytes (10000000);
			sourceReader.Close();
			tex = new Texture2D(1, 1);
			tex.LoadImage(ret);
		}
		catch(Exception) {
			tex = null;
		}
		}

		return tex == null ? null : tex == null ? null : Sprite.Create(
				tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1);

	}
	
	public Sprite LoadBackGroundTexture(string file) {
		
		Transform bgobj = GameObject.Find("/Level/Background").transform;

		
		Texture2D tex = null;
		Texture2D tex2 = null;
		FileStream sourceStream = null;
		BinaryReader sourceReader = null;
		byte[] ret = null;

		backgroundpath = false;

		try {
			sourceStream = new FileStream (Application.streamingAssetsPath +"/"+ "Backgrounds/" + "bg/" + file + ".jpg",
				FileMode.Open, FileAccess.Read, FileShare.Read);
			sourceReader = new BinaryReader (sourceStream);
			ret = sourceReader.ReadBytes (10000000);
			sourceReader.Close();
			tex = new Texture2D(1, 1);
			tex.LoadImage(ret);
		}
		catch(Exception) {
			tex = null;
		}

		if(tex) backgroundpath = true; else {

		try {
			sourceStream = new FileStream (Application.streamingAssetsPath +"/"+ "Backgrounds/" + file + ".jpg",
				FileMode.Open, FileAccess.Read, FileShare.Read);
			sourceReader = new BinaryReader (sourceStream);
			ret = sourceReader.ReadBytes (10000000);
			sourceReader.Close();
			tex = new Texture2D(1, 1);
			tex.LoadImage(ret);
		}
		catch(Exception) {
			tex = null;
		}
		}
		
		try {
			sourceStream = new FileStream (Application.streamingAssetsPath +"/"+ "Backgrounds/" + file + "_"+ ".jpg",
				FileMode.Open, FileAccess.Read, FileShare.Read);
			sourceReader = new BinaryReader (sourceStream);
			ret = sourceReader.ReadBytes (10000000);
			sourceReader.Close();
			tex2 = new Texture2D(1, 1);
			tex2.LoadImage(ret);
		}
		catch(Exception) {
			tex2 = null;
		}
		
		// If the main image is missing, nothing is returned even when the "_" image loads.
		if(tex==null) return null; else
		if(tex!=null && tex2==null) return Sprite.Create(
			tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1
		);
		else {
		// Pixels are paired by index, so the "_" image needs at least as many pixels as the main
		// one. A mask red value of 0.25 gives that pixel an alpha of 0.25.
		Color[] colorBg = tex.GetPixels();
		Color[] colorAlpha = tex2.GetPixels();
		Color[] tempB = new Color[colorBg.Length];
		
		for(int i=0;i<colorBg.Length;i++) tempB[i] = new Color(colorBg[i].r, colorBg[i].g, colorBg[i].b, colorAlpha[i].r);
		
		Texture2D par = new Texture2D(tex.width, tex.height);
		par.SetPixels(tempB);
		par.Apply();
		
		Sprite returnvalue = Sprite.Create(par, new Rect(0, 0, par.width, par.height), new Vector2(0.5f, 0.5f), 1);
		System.GC.Collect();
		return returnvalue;
		}

	}
	
	public Texture2D LoadRoadTexture(string file) {
		
		Texture2D tex = null;
		FileStream sourceStream = null;
		BinaryReader sourceReader = null;
		byte[] ret = null;
		
		try {
			sourceStream = new FileStream (Application.streamingAssetsPath +"/"+ "Path/" + "road/" + file + ".jpg",
				FileMode.Open, FileAccess.Read, FileShare.Read);
			sourceReader = new BinaryReader (sourceStream);
			ret = sourceReader.ReadBytes (10000000);
			sourceReader.Close();
			tex = new Texture2D(1, 1);
			tex.LoadImage(ret);
		}
		catch(Exception) {
			tex = null;
		}
		
		return tex == null ? null : tex;

	}
	
	/// <summary>
	/// Puts the editor's second road texture on the background material as _SecTex with no tiling
	/// and no offset; BackgroundImage must exist.
	/// </summary>
	public void UpdateTextureSec () {
		Texture2D texturesec = LoadRoadTexture(EditorController.instance.TexturePathSecondTexture);
		if(texturesec) {
			BackgroundImage.renderer.material.SetTexture("_SecTex", texturesec);
			BackgroundImage.renderer.material.SetTextureScale ("_SecTex", new Vector2(1, 1));
			BackgroundImage.renderer.material.SetTextureOffset ("_SecTex", new Vector2(0, 0));
		}
	}
	
	/// <summary>
	/// Asks GLPath to draw the current road waypoints at the editor's thickness.
	/// </summary>
	public void UpdateTexturePath() {
		GLPath.instance.RenderGLpath(WayPointsController.instance.GetRoadPath(), EditorController.instance.TexturePathThikness);
	}

	/// <summary>
	/// Swaps the background's _FilTex: the previous one is destroyed at once, the given texture is
	/// blurred by the editor's blur amount, and the blurred result is assigned. Does nothing
	/// without a background image.
	/// </summary>
	public void UpdateTexturePath(Texture2D texture) {
		if(!BackgroundImage) return;
		Texture old = BackgroundImage.renderer.material.GetTexture("_FilTex");
		if(old) DestroyImmediate(old);
		LinearBlur blur = new LinearBlur();
		texture = blur.Blur(texture, EditorController.instance.TexturePathBlur, 1);
		blur = null;
		BackgroundImage.renderer.material.SetTexture("_FilTex", texture);
		BackgroundImage.renderer.material.SetTextureScale ("_FilTex", new Vector2(1, 1));
		BackgroundImage.renderer.material.SetTextureOffset ("_FilTex", new Vector2(0, 0));
	}
	
	/// <summary>
	/// For levels 1 to 60, sets LevelName to seLevelName plus the number, loads the level with
	/// GetTexturePath as the callback, and waits three frames before the next. The log line prints
	/// the name before it changes.
	/// </summary>
	public IEnumerator ExportBackgroundsWithPath () {
		for(int i=1;i<=60;i++) {
			
			Debug.Log("export: "+GameController.instance.LevelName);
			GameController.instance.LevelName = MapController.instance.seLevelName+i;

			XmlController.instance.LevelLoad(GetTexturePath);

			yield return null;
			yield return null;
			yield return null;

		}
		
		print("finish");
	}
	
	public void GetTexturePath() {
		StartCoroutine(_GetTexturePath());
	}

	public IEnumerator _GetTexturePath() {

		// Waits one frame after the level-load callback, then bakes the current _FilTex through
		// SaveTexturePath.
		yield return null;
		print("+");

		Texture texture = BackgroundImage.renderer.material.GetTexture("_FilTex");
		
		StartCoroutine(SaveTexturePath((Texture2D)texture));

	}

	/// <summary>
	/// Runs the same bake without the frame wait.
	/// </summary>
	public void __GetTexturePath() {

		Texture texture = BackgroundImage.renderer.material.GetTexture("_FilTex");
		
		StartCoroutine(SaveTexturePath((Texture2D)texture));

	}
	
	public IEnumerator SaveTexturePath(Texture2D texture) {
		// A level without a road, or whose background is already baked, has no road texture to bake.
		if(!texture) {
			Debug.Log("SaveTexturePath: no road texture in this level");
			yield break;
		}

		// The background, the second road texture and the noise are indexed against the mask after
		// it is resized to 1920x1080, so each needs at least that many pixels.
		Color[] pixelsBg = ((SpriteRenderer)BackgroundImage.GetComponent(typeof(SpriteRenderer))).sprite.texture.GetPixels();
		Color[] pixelsGround = LoadRoadTexture(EditorController.instance.TexturePathSecondTexture).GetPixels();
		
		Color[] pixelsColor = texture.GetPixels();
		Color[] pixelNoise = Res.instance.noise.GetPixels();
		
		Color[] resultingPixels = new Color[pixelsColor.Length];

		// The mask's red channel becomes alpha over white; the result is then resized to 1920x1080
		// and read back.
		for(int i=0; i<pixelsColor.Length; i++) {
			resultingPixels[i] = new Color(1,1,1,pixelsColor[i].r);
		}
		
		Texture2D result = new Texture2D(texture.width, texture.height);
		
		result.SetPixels(resultingPixels);
		result.Apply();
		
		TextureScale.Bilinear (result, 1920, 1080);
		pixelsColor = result.GetPixels();
		
		Color[] resBGPixels = new Color[pixelsBg.Length];
		
		// First pass: each pixel moves from background to ground by the mask alpha, so an alpha of
		// 0.25 keeps three quarters of the background.
		for(int i=0; i<pixelsColor.Length; i++) {
			resBGPixels[i] = Color.Lerp(
				pixelsBg[i], pixelsGround[i],
				pixelsColor[i].a
			);
		}
		
		// Second pass breaks up the road edge. Only where the mask alpha lies strictly between
		// pixClrAMin and pixClrAMax and the noise is below pixClrGrayscale, the pixel blends from
		// ground toward background by the noise value. It is then multiplied by pixClrGamma and
		// takes the background alpha times pixClrAlpha. With the defaults, alpha 0.6 and noise 0.3
		// give lerp(ground, bg, 0.3) * 1.25, while alpha 0.95 or noise 0.7 keep the first-pass
		// pixel.
		for(int i=0; i<pixelNoise.Length; i++) {
			if(pixelsColor[i].a <= pixClrAMin || pixelsColor[i].a >= pixClrAMax || pixelNoise[i].grayscale >= pixClrGrayscale) continue;
			resBGPixels[i] = Color.Lerp(
				pixelsGround[i], pixelsBg[i],
				pixelNoise[i].grayscale
			) * pixClrGamma;
			resBGPixels[i].a = pixelsBg[i].a * pixClrAlpha;
		}
		
		result = new Texture2D(1920, 1080);
		
		result.SetPixels(resBGPixels);
		result.Apply();
		
		// Saved as a JPG in Backgrounds/bg/ under the background object's name, the first place
		// LoadBackGroundTexture looks, so the next load of that level uses the baked image and
		// sets backgroundpath.
		byte[] bytes = result.EncodeToJPG();
		
		FileStream file = File.Open(Application.streamingAssetsPath +
				"/Backgrounds/bg/" + (BackgroundImage).name + ".jpg",
					FileMode.Create );
		
		while (file.Length < 0)
		{ yield return null; }
		
		BinaryWriter binary = new BinaryWriter(file);
		binary.Write(bytes);
		file.Close();
	}

	/// <summary>
	/// Settings for the edge pass in SaveTexturePath; public so they can be changed in the
	/// Inspector.
	/// </summary>
	public float pixClrAMin = 0.4f;
	public float pixClrAMax = 0.9f;
	public float pixClrGrayscale = 0.65f;
	public float pixClrGamma = 1.25f;
	public float pixClrAlpha = 1;
	
	/// <summary>
	/// First an event-specific block runs, taking b from the parameters for building and unit
	/// events. Then, for every event and in this order: task checks for b, action triggers, a fresh
	/// TryReach on the active building, the tutorial check, building icons, the build panel,
	/// gameManager, the unit stack and the info panel.
	/// </summary>
	public void UpdateGameState (GameState gs, params object[] param) {
		
		BuildingComponent b = null;
		
		// Start plays its cinema, highlights the main building and, on el8level34, counts an
		// achievement.
		if(gs==GameState.start) {
			CinemaController.instance.Show(gs.ToString());
			StartCoroutine(BuildingsController.instance.HighlightMain());
			if(LevelName=="el8level34") {
				Achievements.instance.AchievementsInc("ach_RightWay", 1);
			}
		} else
		if(gs==GameState.stop) {
			CinemaController.instance.Show(gs.ToString());
		} else
		if(gs==GameState.buildingdelete) {
			b = param[0] as BuildingComponent;
			
			// While the editor is active, deletes skip achievements and cinema, but b is set, so
			// the shared steps below still run.
			if(EditorController.instance && EditorController.instance.Active) {
				
			} else {
			
			Achievements.instance.BuildingDelete(b);
			
			// The cinema key is "buildingdelete:<name>", with ":<point index>" added when the
			// building has a connected point.
			if(b.ConnectedPoint!=null)
				CinemaController.instance.Show(gs+":"+b.building.Name+":"+b.ConnectedPoint.Index);
			else
				CinemaController.instance.Show(gs+":"+b.building.Name);
			}
		} else
		if(gs==GameState.buildingupgrade) {
			b = param[0] as BuildingComponent;
			Achievements.instance.BuildingUpgrade(b);
		} else
		if(gs==GameState.unitidle || gs==GameState.unitrun || gs==GameState.unitback) {
			
		} else
		if(gs==GameState.unitreached || gs==GameState.unitfinished) {
			// Unit events carry the unit in param[0] and the building in param[1]. The key looks
			// like "unitreached:<unit type>:<name>(2)", plus ":<point index>" when a point is
			// connected; only unitfinished adds to the score.
			b = param[1] as BuildingComponent;
			CinemaController.instance.Show(
				gs+":"+
				UnityScript.Lang.UnityRuntimeServices.GetTypeOf(param[0])+
				":"+b.building.Name+"("+b.Level.ToString()+")"+(b.ConnectedPoint!=null ? ":"+b.ConnectedPoint.Index : "")
			);
			if(gs==GameState.unitfinished)
				ScoreController.instance.Add(b);
		} else
		if(gs==GameState.timelimit) {
			
			bgMusic.inst.play("loser");
			
		} else
		if(gs==GameState.itempickup) {
			
			// itempickup carries the Item in param[0]. Tasks are checked with "PICKUP:<id>", two
			// ids add achievements, and the cinema key is "itempickup:<id>".
			if(TasksController.instance.CheckEvent("PICKUP:"+(param[0] as Item).id)) {
			}
			
			if(TasksController.instance.CheckHiddenEvent("PICKUP:"+(param[0] as Item).id)) {
			}
			
			if((param[0] as Item).id=="presssuit") Achievements.instance.AchievementsInc("ach_SpaceExplorer", 1); else
			if((param[0] as Item).id=="flute") Achievements.instance.AchievementsInc("ach_AlienShepherd", 1);
			
			CinemaController.instance.Show(
				gs + ":" +
				(param[0] as Item).id
			);
		} else
		if(gs==GameState.collectresources) {
			int [] r = param[0] as int[];
			// Achievements receive the resource array only when slot 4 or slot 5 is above zero.
			if(r[4]>0 || r[5]>0) Achievements.instance.IncResources(param[0] as int[]);
		} else
		if(gs==GameState.itemcraftcollect) {
			// itemcraftcollect carries the crafted item's id in param[1].
			if(TasksController.instance.CheckEvent("PICKUP:"+param[1])) {
			}
			if(TasksController.instance.CheckHiddenEvent("PICKUP:"+param[1])) {
			}
		} else
		if(gs==GameState.dialogevent) {
			string dialogid = param[0] as string;
			string eventstr = param[1] as string;
			if(dialogid=="L29_1_2" && eventstr==string.Empty) {
			}
		} else
		if(gs==GameState.taskcomplete) {
		} else
		if(gs==GameState.load) {
		} else
		if(gs==GameState.unload) {
		} else {
			// Only logs; the shared steps below still run for an unknown state.
			Debug.Log("Unknown gamestate");
		}
		
		if(b) {
			TasksController.instance.CheckEvent(b, gs);
			TasksController.instance.CheckHiddenEvent(b, gs);
		}
		
		// Deletes and upgrades first fire matching action triggers, whose events may call back
		// into UpdateGameState, and then let stuck units check whether they can return.
		switch(gs) {
			case GameState.buildingdelete:
				CheckAction(b, gs);
				UnitsController.instance.CheckReturnForStuckUnits();
			break;
			
			case GameState.buildingupgrade:
				CheckAction(b, gs);
				UnitsController.instance.CheckReturnForStuckUnits();
			break;
			
			case GameState.timelimit:
			break;
			
			case GameState.itempickup:
				CheckActionEvent(null, (param[0] as Item).id);
			break;
			
			case GameState.itemcraftcollect:
				CheckActionEvent(null, param[1] as string);
			break;
		}
		
		// Re-checks the hovered building after each event, so its state stays current after
		// resources or units change.
		if(activeBuilding) {
			reachableType = TryReach(activeBuilding);
			StartCoroutine(iUI.instance.UpdateSelectBuilding());
		}

		StartCoroutine(Tutorial.instance.Check(gs, param));
		
		BuildingsController.instance.UpdateIcons();
		
		UIPanel_buildingPlace p = iUI.instance.uiPanel as UIPanel_buildingPlace;
		if(p) p.CheckInactive();
		
		if(gameManager) gameManager.UpdateGameState(LevelName, gs, param);

		// Runs near the end so queued buildings get free units after all the state above is
		// updated.
		UnitStack.instance.RunFreeUnitWork();
		InfoPanel.inst.UpdateInfo();
	}
	
	/// <summary>
	/// Sends the event first, then ends play and shows the lose window; from here gamePaused is
	/// true.
	/// </summary>
	public void TimeLimit () {
		UpdateGameState(GameState.timelimit, new object[0]);
		_gameEnd = true;
		windowLooser.instance.Show();
	}
	
	/// <summary>
	/// Reads and writes _gameEnd directly, so setting it skips everything StartGame and TimeLimit
	/// do around it.
	/// </summary>
	public bool ContinueGame { get{ return _gameEnd; } set{ _gameEnd = value; } }
	
	/// <summary>
	/// Waits for delayedWin to clear and the info window to close, then sends stop, which plays the
	/// stop cinema. It waits for the cinema and the window again before showing the win window, and
	/// it does not set _gameEnd.
	/// </summary>
	public IEnumerator Win () {
		while(delayedWin) yield return null;
		while(windowInfoMorph.instance.windowState != WindowState.closed ) yield return null;
		UpdateGameState(GameState.stop, new object[0]);
		while(CinemaController.instance.IsPlaying) yield return null;
		while(windowInfoMorph.instance.windowState != WindowState.closed ) yield return null;
        windowWinner.instance.Show();
	}


	// Sort work units by distance and keep the closest ones
	public void workUnitsSort (int count) {
		
		// Bubble-sorts both arrays together by distance, repeating until a pass makes no swap, so
		// each unit stays with its distance; then only the first count entries are kept. Distances
		// [7,3,5] with count 2 become [3,5,7], and the units at 3 and 5 remain. When count is at
		// least the length, nothing is removed.
		bool b1 = true;
		while(true) {

			b1 = true;
			
			for(int i=1;i<workUnitsDist.Length;i++) if(workUnitsDist[i] < workUnitsDist[i-1]) {
				int tmp = workUnitsDist[i-1];
				workUnitsDist[i-1] = workUnitsDist[i];
				workUnitsDist[i] = tmp;
				
				Unit tmpu = workUnits[i-1];
				workUnits[i-1] = workUnits[i];
				workUnits[i] = tmpu;
				b1 = false;
			}
			if(b1) {break;}
		}
		
		if(count<workUnits.Length) {
			Unit [] temp = new Unit[0];
			int [] temp1 = new int[0];
			for(int i=0;i<count;i++) {
				temp = (Unit[])RuntimeServices.AddArrays(typeof(Unit), temp, new Unit[]{workUnits[i]});
				temp1 = (int[])RuntimeServices.AddArrays(typeof(int), temp1, new int[]{workUnitsDist[i]});
			}
			
			workUnits = temp;
			workUnitsDist = temp1;
		}
		
	}
	
	
	/// <summary>
	/// Each trigger pairs a condition on a building, a building type or an item with the events to
	/// run; Reset empties the list.
	/// </summary>
	ActionTrigger [] _actions;
	
	public ActionTrigger [] Actions { get { return _actions; } set { _actions = value; } }
	
	/// <summary>
	/// Turns deletes and upgrades into trigger conditions. A delete that leaves no building of its
	/// kind also fires "DELETE:ALL". An upgrade to level 2 fires "LEVEL:2:ALL" when all such
	/// buildings are at level 2 or above, then "LEVEL:2". The result comes from the plain condition
	/// only, because the second call overwrites it.
	/// </summary>
	public bool CheckAction (BuildingComponent b, GameState gs) {
		
		bool _returnvalue = false;
		
		GameState __switch15 = gs;
		if(__switch15 == GameState.buildingdelete) {
			if(BuildingsController.instance.CountOf(b)==0) _returnvalue = CheckActionEvent(b, "DELETE:ALL");
			_returnvalue = CheckActionEvent(b, "DELETE");
		} else if(__switch15 == GameState.buildingupgrade) {
			if(BuildingsController.instance.AllBuildingSameOrAboveLevel(b)) _returnvalue = CheckActionEvent(b, "LEVEL:"+b.Level+":ALL");
			_returnvalue = CheckActionEvent(b, "LEVEL:"+b.Level);
		}
		
		return _returnvalue;}
	
	public bool CheckActionEvent (BuildingComponent b, string condition) {
		bool fs = false;
		
		// Each trigger gets one of three tests. With no building given, a trigger with no building
		// and an item id matches when the id equals the condition. Otherwise an :ALL condition
		// matches by name, using the trigger's building or, when it has none, its buildingType.
		// Otherwise the trigger must name this exact building and condition. Each match runs its
		// events, and the result is true if any matched.
		foreach(ActionTrigger i in Actions) if(!b && !i.b && i.item!=null) {
			if(i.item==condition) {
				fs = true;
				RunEvents(i.events);
			}
		} else if(condition.IndexOf(":ALL")!=-1) {
			if( (!i.b ? i.buildingType : i.b.building.Name) == b.building.Name && i.condition == condition) {
				fs =true;
				RunEvents(i.events);
			}
		} else
		if(i.b==b && i.condition==condition) {
			fs = true;
			RunEvents(i.events);
		}
		
		return fs;
	}
	
	/// <summary>
	/// A numeric event sets the level, "↑" raises it by one, and "↓" lowers it while above 0. "x"
	/// deletes the building, "lock" and "unlock" set Blocked, and other strings do nothing. Level
	/// changes go back through UpdateGameState as upgrades and can fire further triggers. The
	/// return value is always false.
	/// </summary>
	public bool RunEvents (ActionEvent [] events) {
		
		foreach(ActionEvent i in events) { int levelint = default(int);
			if(int.TryParse(i.@event, out levelint)) {
				i.b.Level = levelint;
				// The BuildingComponent[] is passed as the params object[] itself, so param[0] is
				// the building.
				UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]{i.b});
			} else
			switch(i.@event) {
				case "↑":
					i.b.Level ++;
					UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]{i.b});
				break;
				
				case "↓":
					if(i.b.Level>0) {
						i.b.Level --;
						UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]{i.b});
					}
				break;
				
				case "x":
					BuildingsController.instance.Del(i.b, true);
				break;
				
				case "lock":
					i.b.Blocked = true;
				break;
				
				case "unlock":
					i.b.Blocked = false;
				break;
			}
		}
		
		return false;
	}
	
}
