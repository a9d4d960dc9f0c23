/*
 * Builds a playable level from an XML file in the streaming assets Levels folder, pushing each
 * section into the game's singleton controllers. LevelLoad resets the game, loads the document,
 * then reads settings, resources, bonuses, waypoints, buildings, cinematics, crafting and
 * multi-items, actions and tasks, in that order. The order matters: buildings look up waypoints by
 * index, and action triggers look up buildings, so each section must already exist when a later
 * one refers to it. After environment, editor, UI, music and game setup, it invokes the caller's
 * callback. AppendToArray supplies the grow-by-one arrays used throughout.
 */
using UnityEngine;
using System;
using System.Xml;

using System.Collections.Generic;

public partial class XmlController : MonoBehaviour
{
	/// <summary>
	/// Reads the level named by GameController.instance.LevelName and calls onLoad only if loading
	/// reaches the end; the early returns skip the callback.
	/// </summary>
	public virtual void LevelLoad (Action onLoad)
	{
		// An empty level name returns before Reset, so the current game state is left untouched.
		if (GameController.instance.LevelName == string.Empty)
			return;
		
		// Reset runs before the file is read, so a file that fails to parse leaves a reset but
		// unpopulated game.
		GameController.instance.Reset ();
		
		// Load data
		var xmlDocument = new XmlDocument ();
		// For a level named "Forest" this resolves to streamingAssetsPath + "/Levels/Forest.xml".
		string xmlFileName = Application.streamingAssetsPath + "/Levels/" + GameController.instance.LevelName + ".xml";
		try {
			// Only XmlException is caught; the handler logs it and abandons the load.
			xmlDocument.Load (xmlFileName);
		} catch (XmlException e) {
			Debug.LogWarning (e);
			return;
		}
		
		// /level
		var level = xmlDocument.SelectSingleNode ("level");
		
		// /level/settings
		var settings = level.SelectSingleNode ("settings").Attributes;
		
		// The "back" attribute is required; its value is kept in a local so the same background
		// can be applied again after the buildings are placed.
		string background = settings.GetNamedItem ("back").Value;
		GameController.instance.SetBackground (background);
		
		// override limit for medium/hard difficulty (limitMedium and limitHard tags will be ontained from Editor)
		if (settings.GetNamedItem ("limitMedium") != null) {
			// The time-limit and star attributes are optional; when absent, the TimerController
			// keeps whatever values it already had.
			TimerController.instance.TimeLimit_Medium = int.Parse (settings.GetNamedItem ("limitMedium").Value);
		}
		if (settings.GetNamedItem ("limitHard") != null) {
			TimerController.instance.TimeLimit_Hard = int.Parse (settings.GetNamedItem ("limitHard").Value);
		}
		
		if (settings.GetNamedItem ("star1") != null) {
			TimerController.instance.Star1 = int.Parse (settings.GetNamedItem ("star1").Value);
		}
		if (settings.GetNamedItem ("star2") != null) {
			TimerController.instance.Star2 = int.Parse (settings.GetNamedItem ("star2").Value);
		}
		
		// override limit for bonuses
		if (settings.GetNamedItem ("limitBonus") != null) {
			// Optional, like the timer settings above; int.Parse accepts only plain integer text
			// here.
			BonusController.instance.BonusTimeLimit = int.Parse (settings.GetNamedItem ("limitBonus").Value);
		}
		
		// path roads
		//     road = "ground3h:thinkness:blur" to set roadhorizontal=ground3h thinkness=thinkness blur=blur for waypoint roads 
		if (settings.GetNamedItem ("road") != null) {
			// A value such as "ground3h:4:2" splits into three parts: texture name "ground3h",
			// thickness 4 and blur 2.
			var roadparams = settings.GetNamedItem ("road").Value.Split (":" [0]);
			// A road value with any other part count is ignored and leaves TexturePath as it was,
			// unlike a missing attribute, which sets it to false.
			if (roadparams.Length == 3) {
				EditorController.instance.TexturePath = true; // use waypoiint texture for ground2 texture
				EditorController.instance.TexturePathSecondTexture = roadparams [0];
				EditorController.instance.TexturePathThikness = int.Parse (roadparams [1]);
				EditorController.instance.TexturePathBlur = int.Parse (roadparams [2]);
			}
		} else {
			// this is helpful for Event Editor to reset EditorController.instane.TexturePath to disabled in a default way
			EditorController.instance.TexturePath = false;
		}

		// items that are not visible n level panel, but required for quests
		if (settings.GetNamedItem ("items") != null) {
			// The raw attribute string is stored first and SetupPreloadedItems is called right
			// after it.
			Inventory.instance.preloadedItems = settings.GetNamedItem ("items").Value;
			Inventory.instance.SetupPreloadedItems ();
		}
		
		// /level/resources
		iUI.instance.ResourcesLevel = FromString (level.SelectSingleNode ("resources").Attributes.GetNamedItem ("level").Value);
		// Both resources attributes are required and are converted by FromString; the current
		// Resources value then starts equal to the level value.
		iUI.instance.ResourcesLimit = FromString (level.SelectSingleNode ("resources").Attributes.GetNamedItem ("limit").Value);
		
		// default - equal to level
		iUI.instance.Resources = iUI.instance.ResourcesLevel;
		
		// /level/bonuses
		var bonuses = level.SelectSingleNode ("bonuses");
		// The panel is hidden up front and shown again only once a bonus is added, so a level with
		// no bonuses ends with it hidden.
		BonusController.instance.HideBonusPanel ();
		// The test is on "task" child nodes, while the loop below iterates "bonus" nodes.
		if (bonuses != null && bonuses.SelectNodes ("task") != null) {
			var bonusNodeList = bonuses.SelectNodes ("bonus");
			
			foreach (XmlNode bonusNode in bonusNodeList) {
				// A type string not matched below stays BonusType.undefined and is still added to
				// the controller.
				BonusType bonusType = BonusType.undefined;
				string type = bonusNode.Attributes.GetNamedItem ("type").Value;
				if (type == "buildings_x2") {
					bonusType = BonusType.buildings_x2;
				} else if (type == "freeze_time") {
					bonusType = BonusType.freeze_time;
				} else if (type == "haste") {
					bonusType = BonusType.haste;
				} else if (type == "more_from_workers") {
					bonusType = BonusType.more_from_workers;
				} else if (type == "more_workers") {
					bonusType = BonusType.more_workers;
				} else if (type == "speedup_x4") {
					bonusType = BonusType.speedup_x4;
				}
				
				// show bonus panel (if not shown)
				BonusController.instance.ShowBonusPanel ();
				
				// Each bonus requires a "pos" attribute, parsed as an integer slot position.
				var bonus = BonusController.instance.Add (bonusType);
				bonus.Pos = int.Parse (bonusNode.Attributes.GetNamedItem ("pos").Value);
			}
		}
		
		// /level/points/point
		//路线
		XmlNodeList pointNodeList = level.SelectSingleNode ("points").SelectNodes ("point");
		// The "points" node itself is required; only its list of point children is tested.
		if (pointNodeList != null) {
			
			// Connections are gathered by point index during the first pass and resolved in a
			// second pass, so a point can name another that appears later in the file.
			var connectedPoints = new Dictionary<int, int[]> ();
			
			// waypoints
			WayPoint tmpPoint = null;
			string connectedtmp;
			int[] connected = new int[]{ };
			
			foreach (XmlNode pointNode in pointNodeList) {
				// A waypoint is created for every point node before its attributes are read, so
				// each attribute fills in an already registered object.
				tmpPoint = WayPointsController.instance.Add ();
				
				foreach (XmlAttribute attr in pointNode.Attributes) {
					string attrName = attr.Name;
					
					if (attrName == "index") {
						// The index here is the key that buildings, connections, the exit and
						// cinematic events use to find this point again.
						tmpPoint.Index = int.Parse (attr.Value);
						
					} else if (attrName == "radius") {
						tmpPoint.pathRadius = int.Parse (attr.Value);
						
					} else if (attrName == "dx") {
						tmpPoint.pathDx = int.Parse (attr.Value);
						
					} else if (attrName == "dy") {
						tmpPoint.pathDy = int.Parse (attr.Value);
						
					} else if (attrName == "break") {
						// Only the presence of "break" matters; its value is ignored.
						tmpPoint.pathBreak = true;
						
					} else if (attrName == "x") {
						// x and y arrive as separate attributes, so each updates one coordinate
						// and keeps the other from the current position.
						tmpPoint.Pos = new Vector2 (int.Parse (attr.Value), tmpPoint.Pos.y);
						
					} else if (attrName == "y") {
						tmpPoint.Pos = new Vector2 (tmpPoint.Pos.x, int.Parse (attr.Value));
						
					} else if (attrName == "order") {
						tmpPoint.Order = int.Parse (attr.Value);
					
					} else if (attrName == "exit") {
						// The exit marker also ignores its value; if several points carry it, the
						// last one read becomes WayOut.
						GameController.instance.WayOut = tmpPoint;
					
					} else if (attrName == "connected") {
						
						// Список точек, соединенных с данной.
						connectedtmp = attr.Value;
						connected = new int[0];
						// For "3,7" the array grows from empty to [3] and then [3, 7].
						foreach (string pointIndex in connectedtmp.Split ("," [0])) {
							connected = AppendToArray (connected, int.Parse (pointIndex));
						}
						// The key is the Index at this moment, so "index" must appear before
						// "connected" in the element; a repeated index makes Dictionary.Add throw.
						connectedPoints.Add (tmpPoint.Index, connected);
						
					} else {
						// Unrecognised attributes are logged and skipped, so the point still
						// loads.
						Debug.LogWarning (string.Format ("{0} - {1}:{2}", "Unknown waypoint param : ", attr.Name, attr.Value));
					}
				}
			}

			foreach (int key in connectedPoints.Keys) {
				// The second pass resolves each stored index into a WayPoint and appends it to the
				// point's ConnectedWayPoints, one element at a time.
				tmpPoint = WayPointsController.instance.GetByIndex (key);
				foreach (int connectedInt in connectedPoints[key]) {
					tmpPoint.ConnectedWayPoints = AppendToArray (tmpPoint.ConnectedWayPoints, WayPointsController.instance.GetByIndex (connectedInt));
				}
			}
		}
		
		// set background
		GameController.instance.SetBackground (background);

		// Событие
		int levelIndexOnLoad = CEController.instance.GetLevelIndexByName (GameController.instance.LevelName);
		// The "buildings" node is required and is read after waypoints, because the "point"
		// attribute resolves through WayPointsController.
		XmlNodeList buildings = level.SelectSingleNode ("buildings").SelectNodes ("building");

		foreach (XmlNode n in buildings) {
			// A per-building local, so a ManipulatorComponent is added at most once per building
			// even if its trigger attribute were handled repeatedly.
			ManipulatorComponent com = null;

			string buildingName = n.Attributes.GetNamedItem ("name").Value;
			XmlNode configAttribute = n.Attributes.GetNamedItem ("config");
			BuildingComponent buildingComponent = null; 
			if (configAttribute != null) {
				// With a config attribute the building is created from both name and config;
				// otherwise from the name alone.
				buildingComponent = BuildingsController.instance.Add (buildingName, configAttribute.Value);
				// From here on the config value replaces the name, so the special-case checks
				// below compare against it.
				buildingName = configAttribute.Value; // BuildingController contains buildings
			} else {
				buildingComponent = BuildingsController.instance.Add (buildingName);
			}
			// Special case - не заполняется вручную - всегда создается новый экземпляр здания при запуске игры
			
			// disable CEMorph and GoldCoins if necessary
			if (buildingComponent == null) {
				// reported and skipped below
			} else if (buildingName == "CEMorph" || buildingName == "CEGolem" || buildingName == "CEBook") {
				// The building is deactivated when CE mode is off, or, for a level index above 0,
				// when its flag at index-1 is set, e.g. level index 3 checks element 2 of
				// MorphObjects, CollectObjects or CollectThird. The levelIndexOnLoad > 0 test
				// keeps index-1 from going negative.
				if (!GameModes.instance.CE || (levelIndexOnLoad > 0 && (
					   (buildingName == "CEMorph" && CEController.instance.MorphObjects [levelIndexOnLoad - 1])
					   || (buildingName == "CEGolem" && CEController.instance.CollectObjects [levelIndexOnLoad - 1])
					|| (buildingName == "CEBook" && CEController.instance.CollectThird [levelIndexOnLoad - 1]))))
					buildingComponent.gameObject.SetActive (false);
			} else if (buildingName == "Gold") {
				// For Gold, the "point" attribute is read here as the index passed to
				// IsGoldPicked, and is also applied as ConnectedPoint in the attribute loop below.
				int goldIndex = int.Parse (n.Attributes.GetNamedItem ("point").Value);
				if (CEController.instance.IsGoldPicked (goldIndex)) {
					buildingComponent.gameObject.SetActive (false);
				}
			}
			
			// This check comes after the special cases above, which leave a missing building untouched.
			if (buildingComponent == null) {
				// The building is skipped entirely, and none of its attributes are read.
				Debug.Log ("Возможно здание \"" + buildingName + "\" уже отсутствует в редакторе. Пересохраните уровень.");
				continue;
			}
			
			// Attributes are applied in document order, so a value that depends on another
			// attribute needs that attribute to come first.
			foreach (XmlAttribute attr in n.Attributes) {
				string attrName = attr.Name;
				
				// name and config were consumed when the building was created, so they are matched
				// here only to keep them out of the unknown-attribute path.
				if (attrName == "name") {
				} else if (attrName == "config") {
				} else if (attrName == "level") {
					buildingComponent.Level = int.Parse (attr.Value);
					
				} else if (attrName == "levelmax") {
					buildingComponent.LevelMax = int.Parse (attr.Value);
					
				} else if (attrName == "order") {
					// disabled because Editor deletes anyway
					
				} else if (attrName == "point") {
					// Resolves through the waypoints registered above; the building gets whatever
					// GetByIndex returns for that index.
					buildingComponent.ConnectedPoint = WayPointsController.instance.GetByIndex (int.Parse (attr.Value));
					
				} else if (attrName == "x") {
					// As with waypoints, x and y each replace one coordinate of the current
					// position.
					buildingComponent.Pos = new Vector2 (int.Parse (attr.Value), buildingComponent.Pos.y);
					
				} else if (attrName == "y") {
					buildingComponent.Pos = new Vector2 (buildingComponent.Pos.x, int.Parse (attr.Value));
					
				} else if (attrName == "distance") {
					buildingComponent.Distance = int.Parse (attr.Value);
					
				} else if (attrName == "skin") {
					buildingComponent.Skin = int.Parse (attr.Value);
					
				} else if (attrName == "angle") {
					buildingComponent.Angle = int.Parse (attr.Value);
				} else if (attrName == "angle3D") {
					buildingComponent.Angle3D = int.Parse (attr.Value);
					
				} else if (attrName == "invert") {
					// The text comparison is exact: "True" sets the flag, while "true", "1" or
					// anything else clears it.
					buildingComponent.Invert = (attr.Value == "True");
					
				} else if (attrName == "altresgenanim") {
					buildingComponent.building.AlternativeResGenAnim = (attr.Value == "True");
					
				} else if (attrName == "lock") {
					buildingComponent.Blocked = (attr.Value == "True");
					
				} else if (attrName == "message" || attrName == "messagetypecoins") {
					// Each value is split on ';' and parts 1 and 2 are parsed as floats for the
					// message position; part 0 is not used here.
					if (attrName == "message") {
						var messagesNeed = ItemNeedFromString (attr.Value);
						if (messagesNeed != null) {
							foreach (int key in messagesNeed.Keys) {
								string message = messagesNeed [key];
								string[] messageParameters = message.Split (";" [0]);
								float x = float.Parse (messageParameters [1]);
								float y = float.Parse (messageParameters [2]);
								// The dictionary key indexes LevelParams, so each key must be a
								// valid level slot for this building.
								buildingComponent.building.LevelParams [key].Message = true;
								buildingComponent.building.LevelParams [key].MessagePos = new Vector2 (x, y);
							}
						}
					}
					
					// This block runs for both attribute names; a value is compared with "True" to
					// set MessageTypeCoins.
					var messagetypecoins = ItemNeedFromString (attr.Value);
					
					if (messagetypecoins != null) {
						foreach (int key in messagetypecoins.Keys) {
							buildingComponent.building.LevelParams [key].MessageTypeCoins = (messagetypecoins [key] == "True");
						}
					}
					
				} else if (attrName == "goto") {
					var gotoN = ItemNeedFromString (attr.Value);
					
					if (gotoN != null) {
						
						foreach (int key in gotoN.Keys) {
							// A trailing "!" marks a forced jump: "5!" gives Goto 5 with
							// GotoForced true, and "5" gives Goto 5 with GotoForced false.
							if (gotoN [key].IndexOf ("!") == -1) {
								buildingComponent.building.LevelParams [key].GotoForced = false;
								buildingComponent.building.LevelParams [key].Goto = int.Parse (gotoN [key]);
							} else {
								buildingComponent.building.LevelParams [key].GotoForced = true;
								// Removes only the final character, so the '!' must be the last
								// character of the value.
								buildingComponent.building.LevelParams [key].Goto = int.Parse (gotoN [key].Substring (0, gotoN [key].Length - 1));
							}
						}
					}
					
				} else if (attrName == "itemneed") {
					var itemNeed = ItemNeedFromString (attr.Value);
					
					if (itemNeed != null) {
						foreach (int key in itemNeed.Keys) {
							// The string is stored unparsed, as the trailing note describes.
							buildingComponent.building.LevelParams [key].ItemNeed = itemNeed [key]; // itemNeed[key] = amount(string) + item(string)
						}
					}
					
				} else if (attrName == "items") {
					// The items, workpoints, clouds, exchange, drop and secret-item attributes all
					// work the same way: a parser turns the value into a per-level dictionary, and
					// each entry is copied into LevelParams[key].
					var giveItems = GiveItemFromString (attr.Value);
					
					if (giveItems != null) {
						foreach (int key in giveItems.Keys) {
							buildingComponent.building.LevelParams [key].GiveItems = giveItems [key];
						}
					}
					
				} else if (attrName == "workpoints") {
					var workPoints = WorkPointFromString (attr.Value);
					
					if (workPoints != null) {
						foreach (int key in workPoints.Keys) {
							buildingComponent.building.LevelParams [key].WorkPoints = workPoints [key];
						}
					}
					
				} else if (attrName == "clouds") {
					var clouds = CloudFromString (attr.Value);
					
					if (clouds != null) {
						foreach (int key in clouds.Keys) {
							buildingComponent.building.LevelParams [key].cloud = clouds [key];
						}
					}
					
				} else if (attrName == "exchangeresources") {
					var all = ExchangeResourcesFromString (attr.Value);
					
					if (all != null) {
						foreach (int key in all.Keys) {
							buildingComponent.building.LevelParams [key].ExchangeResources = all [key];
						}
					}
					
				} else if (attrName == "drop") {
					var res = ResourcesFromString (attr.Value);
					
					if (res != null) {
						foreach (int key in res.Keys) {
							buildingComponent.building.LevelParams [key].Drop = res [key];
						}
					}
					
				} else if (attrName == "secretitem") {
					var giveItems = GiveSecretItemFromString (attr.Value);
					
					if (giveItems != null) {
						foreach (int key in giveItems.Keys) {
							buildingComponent.building.LevelParams [key].GiveSecretItems = giveItems [key];
						}
					}
					
				} else if (attrName == "autodecreaselevel") {
					var auto = ItemNeedFromString (attr.Value);
					
					if (auto != null) {
						foreach (int key in auto.Keys) {
							buildingComponent.building.LevelParams [key].AutoDecreaseLevel = true; // save to levelparam
							// The presence of a key switches the feature on, and its value must
							// parse as an integer time.
							buildingComponent.building.LevelParams [key].AutoDecreaseLevelTime = int.Parse (auto [key]); // save to levelparam
						}
					}
					
				} else if (attrName == "mpcommands") {
					var mp = ManipulatorFromString (attr.Value);
					
					if (mp != null) {
						foreach (int key in mp.Keys) {
							buildingComponent.building.LevelParams [key].ManipulatedPoints = mp [key];
						}
					}
					
				} else if (attrName == "mpcommandstmr") {
					var tmr = ItemNeedFromString (attr.Value);
					
					if (tmr != null) {
						foreach (int key in tmr.Keys) {
							// Timer values are parsed as floats, so fractional seconds are
							// accepted.
							buildingComponent.building.LevelParams [key].ManipulatedTimer = float.Parse (tmr [key]);
						}
					}
					
					// UnityEngine.Object's bool conversion makes this true while com is still
					// null, so only the first timer attribute adds the component.
					if (!com) {
						com = (ManipulatorComponent)buildingComponent.gameObject.AddComponent<ManipulatorComponent> ();
					}
					
				} else if (attrName == "hideout") {
					
					var hideout = HideOutFromString (attr.Value);
					
					if (hideout != null) {
						foreach (int key in hideout.Keys) {
							buildingComponent.building.LevelParams [key].HideOut = true;
							
							// Units hide
							foreach (int val in hideout[key]) {
								// Each listed unit index marks that slot of HideUnits, with
								// HideOut set for the level as a whole.
								buildingComponent.building.LevelParams [key].HideUnits [val] = true;
							}
						}
						
					}
				} else if (attrName == "doNotRunAfterWork") {
					var doNotRunAfterWork = ItemNeedFromString (attr.Value);
					
					if (doNotRunAfterWork != null) {

						foreach (int key in doNotRunAfterWork.Keys) {
							buildingComponent.building.LevelParams [key].DoNotReturnAfterWork = (doNotRunAfterWork [key] == "True");
						}
					}
				} else if (attrName == "movingUnit") {
					// Only the exact value "1" adds MovingUnit; any other value leaves the
					// building static.
					if (attr.Value == "1") {
						buildingComponent.gameObject.AddComponent<MovingUnit> ();
					}
				} else {
					// unprocessed attributes (Building)
					bool moveAttribute = attr.Name.StartsWith ("mc-");
					if (!moveAttribute) {
						// Any other attribute is offered to the building's own SetAttribute, and a
						// false return is logged as unknown.
						if (!buildingComponent.SetAttribute (attr.Name, attr.Value)) {
							Debug.LogWarning ("Unknown building param : " + buildingComponent.building.Name + " - " + attr.Name + ":" + attr.Value);
						}
						
					} else {
						// movinbuilding
						MovingUnit munit = (MovingUnit)buildingComponent.GetComponent<MovingUnit> ();
						// When the building has no MovingUnit, for example because "movingUnit"
						// has not yet been read, mc- attributes are dropped without a warning.
						if (munit != null && !munit.SetAttribute (attr.Name.Substring (3), attr.Value)) {
							Debug.LogWarning ("Unknown movebuilding param : " + buildingComponent.building.Name + " - " + attr.Name + ":" + attr.Value);
						}
					}
				}
			}
			
			// LateInit runs only after every attribute has been applied, so it sees the final
			// level, position and per-level parameters.
			buildingComponent.LateInit ();
			buildingComponent.EventAutoAnim (AutoAnimEventType.updateLevel); // <<--- this resets autoanimated level fully
		}

		// /level/cinemations
		CinemaController.instance.Clear ();
		// Cinematics are optional; the controller is cleared first, so a level without them ends
		// up with none.
		if (level.SelectSingleNode ("cinemations") != null) {
			foreach (XmlNode c in level.SelectSingleNode("cinemations").SelectNodes("cinemation")) {
				// Each cinemation requires a name and an integer length; its events are appended
				// in document order.
				Cinemation cm = CinemaController.instance.AddCinema (c.Attributes.GetNamedItem ("name").Value, int.Parse (c.Attributes.GetNamedItem ("length").Value));
				foreach (XmlNode e in c.SelectNodes ("event")) {
				
					// The event type is resolved from the type string by the CinemaEvent
					// constructor, and the branches below read only the attributes that type uses.
					CinemaEvent ev = new CinemaEvent (e.Attributes.GetNamedItem ("type").Value);
				
					cinemaTypes t = ev.type;
					if (t == cinemaTypes.cameraMove) {
					
						ev.start = int.Parse (e.Attributes.GetNamedItem ("start").Value);
						ev.length = int.Parse (e.Attributes.GetNamedItem ("length").Value);
					
						string coords = null;
						string[] v2 = null;
					
						// camStartPos (Vector2)
						coords = e.Attributes.GetNamedItem ("startP").Value;
						v2 = coords.Split ("," [0]);
						// "startP" and "endP" hold "x,y" pairs, e.g. "10,20" gives Vector2(10,
						// 20); float.Parse follows the current culture's decimal separator.
						ev.camStartPos = new Vector2 (float.Parse (v2 [0]), float.Parse (v2 [1]));
					
						// camEndPos (Vector2)
						coords = e.Attributes.GetNamedItem ("endP").Value;
						v2 = coords.Split ("," [0]);
						ev.camEndPos = new Vector2 (float.Parse (v2 [0]), float.Parse (v2 [1]));
					
						// camScale
						coords = e.Attributes.GetNamedItem ("scale").Value;
						v2 = coords.Split ("," [0]);
						// "scale" packs both ends, so "1,2.5" zooms from 1 to 2.5.
						ev.camStartScale = float.Parse (v2 [0]);
						ev.camEndScale = float.Parse (v2 [1]);
					
					} else if (t == cinemaTypes.dialogue) {
					
						ev.start = int.Parse (e.Attributes.GetNamedItem ("start").Value);
					
						// dialogue text
						ev.dialogueText = e.Attributes.GetNamedItem ("text").Value;
					
						// autoswitch
						ev.dialogueAutoSwitch = (e.Attributes.GetNamedItem ("autoSwitch").Value == "1");
					
					} else if (t == cinemaTypes.unitMove) {
					
						ev.start = int.Parse (e.Attributes.GetNamedItem ("start").Value);
						ev.unitType = e.Attributes.GetNamedItem ("unitType").Value;
					
						string animType = e.Attributes.GetNamedItem ("animType").Value;
						/*
						1. Отображение картинки в точке
						2. Повернуть участок карты (международная заставка)
						3. Анимация в текущем положении*/
						if (animType == "stay") {
							// stay needs only a start waypoint, go needs start and end waypoints,
							// anim needs an animation number, and rotate needs a from and to
							// angle.
							ev.unitAnimType = unitAnimTypes.stay;
							ev.unitStartWP = int.Parse (e.Attributes.GetNamedItem ("startWP").Value);
						} else if (animType == "go") {
							ev.unitAnimType = unitAnimTypes.go;
							ev.unitStartWP = int.Parse (e.Attributes.GetNamedItem ("startWP").Value);
							ev.unitEndWP = int.Parse (e.Attributes.GetNamedItem ("endWP").Value);
						} else if (animType == "anim") {
							ev.unitAnimType = unitAnimTypes.anim;
							ev.unitAnimation = int.Parse (e.Attributes.GetNamedItem ("animation").Value);
						} else if (animType == "rotate") {
							ev.unitAnimType = unitAnimTypes.rotate;
							ev.unitRotateFrom = int.Parse (e.Attributes.GetNamedItem ("rotateFrom").Value);
							ev.unitRotateTo = int.Parse (e.Attributes.GetNamedItem ("rotateTo").Value);
						}
						
						// The two grey-scale settings are optional and keep the event's defaults
						// when absent.
						XmlNode attribute_gptype = e.Attributes.GetNamedItem ("gptype"); // grey scale algorithm
						if (attribute_gptype != null) {
							ev.gptype = int.Parse (attribute_gptype.Value);
						}

						XmlNode attribute_gpback = e.Attributes.GetNamedItem ("gpback"); // grey scale for background sprites
						if (attribute_gpback != null) {
							ev.gpback = int.Parse (attribute_gpback.Value);
						}
						
					} else if (t == cinemaTypes.fade) {
					}
				
					// A fade event, or an unrecognised unitMove animType, is still added with only
					// the fields set in the constructor.
					cm.cinema.Add (ev);
				}
			}
		}
		
		// /level/crafting/craftingitem
		if (level.SelectSingleNode ("crafting") != null) {
			// For each crafting item, the part names and collected flags are built in parallel, so
			// index i of each array refers to the same part.
			foreach (XmlNode c in level.SelectSingleNode("crafting").SelectNodes("craftingitem")) {
				string name = c.Attributes.GetNamedItem ("name").Value;
				
				string[] items = new string[]{};
				bool[] itemsCollected = new bool[]{};
				int n = 0;
				
				foreach (XmlNode e in c.SelectNodes ("itempart")) {
					items = AppendToArray (items, e.Attributes.GetNamedItem ("name").Value);
					// A missing "collected" attribute counts as not collected, and only the exact
					// text "True" counts as collected.
					itemsCollected = AppendToArray (itemsCollected, e.Attributes.GetNamedItem ("collected") != null ? e.Attributes.GetNamedItem ("collected").Value == "True" : false);
					n++;
				}
				// The new item is appended and then read back from the last slot of the array.
				CraftingPanel.instance.CraftingItems = AppendToArray (CraftingPanel.instance.CraftingItems, new CraftingItem (name, items));
				CraftingItem item = CraftingPanel.instance.CraftingItems [CraftingPanel.instance.CraftingItems.Length - 1];
				
				n = 0;
				foreach (var variable in item.Items) {
					// The same collected array is assigned once per part; the result is that array
					// no matter how many parts there are.
					item.Collected = itemsCollected;
					n++;
				}
			}
		}
		
		// /level/multyitems/item
		if (level.SelectSingleNode ("multyitems") != null) {
			foreach (XmlNode c in level.SelectSingleNode("multyitems").SelectNodes("multyitem")) {
				string name = c.Attributes.GetNamedItem ("name").Value;
				string[] items = new string[]{};
			
				foreach (XmlNode e in c.SelectNodes ("itempart")) {
					items = AppendToArray (items, e.Attributes.GetNamedItem ("name").Value);
				}
				// Multi-items are the same structure without collected flags, appended to
				// MultyItemPanel.
				MultyItemPanel.instance.MultyItems = AppendToArray (MultyItemPanel.instance.MultyItems, new MultyItem (name, items));
			}
		}
		
		// /level/actions/
		if (level.SelectSingleNode ("actions") != null) {
			// Triggers are collected locally and replace GameController.instance.Actions in one
			// assignment, only when an actions node exists.
			ActionTrigger[] actions = new ActionTrigger[]{};
		
			foreach (XmlNode n in level.SelectSingleNode("actions").SelectNodes("trigger")) {
				ActionTrigger t = null;
			
				if (n.Attributes.GetNamedItem ("building") != null) {
					// A building reference has the form "Name#2": the name and the numeric index
					// are passed to GetBuildingByIndex.
					var b = n.Attributes.GetNamedItem ("building").Value.Split ("#" [0]);
					t = new ActionTrigger (BuildingsController.instance.GetBuildingByIndex (b [0], int.Parse (b [1])));
					t.condition = n.Attributes.GetNamedItem ("condition").Value;
				
				} else if (n.Attributes.GetNamedItem ("item") != null) {
					// Item triggers have no building; the trigger fires on the named item instead.
					t = new ActionTrigger (null);
					t.item = n.Attributes.GetNamedItem ("item").Value;
				}
			
				ActionEvent[] events = new ActionEvent[]{};
				foreach (XmlNode e in n.SelectNodes("event")) {
					// Every event must name a building in the same "Name#index" form, so this
					// section has to follow building creation.
					var b = e.Attributes.GetNamedItem ("building").Value.Split ("#" [0]);
				
					var ev = new ActionEvent (BuildingsController.instance.GetBuildingByIndex (b [0], int.Parse (b [1])));
					ev.@event = e.Attributes.GetNamedItem ("event").Value;
					events = AppendToArray (events, ev);
				
				}
				// Events are attached to the trigger before it is appended, so each stored trigger
				// is complete.
				t.events = events;
				actions = AppendToArray (actions, t);
			}
			GameController.instance.Actions = actions;
		}
		
		// /level/tasks/task
		var tasks = level.SelectSingleNode ("tasks");
		if (tasks != null && tasks.SelectNodes ("task") != null) {
			//string building, string condition, string taskname, int counter
			var taskNodeList = tasks.SelectNodes ("task");
			
			foreach (XmlNode taskNode in taskNodeList) {
				// Building, condition and text are required; counter defaults to 0, and the two
				// hidden fields default to empty strings.
				TasksController.instance.Add (
					taskNode.Attributes.GetNamedItem ("building").Value,
					taskNode.Attributes.GetNamedItem ("condition").Value,
					taskNode.Attributes.GetNamedItem ("text").Value,
					taskNode.Attributes.GetNamedItem ("counter") == null ? 0 : int.Parse (taskNode.Attributes.GetNamedItem ("counter").Value),
					taskNode.Attributes.GetNamedItem ("hiddenbuilding") == null ? string.Empty : taskNode.Attributes.GetNamedItem ("hiddenbuilding").Value,
					taskNode.Attributes.GetNamedItem ("hiddencondition") == null ? string.Empty : taskNode.Attributes.GetNamedItem ("hiddencondition").Value
				);
			}
		}
		
		// environment - here because level params is inited on LateInit of building
		this.EnvironmentLoad (string.Empty);
		
		// When the editor is active, its OnEnable is run again so it picks up the freshly loaded
		// level.
		if (EditorController.instance.Active) {
			EditorController.instance.OnEnable ();
		}

		// fin
		iUI.instance.SetupUITimer (); // resets timers (on level reset to enable timers again) after all
		
		// The music setup runs as a coroutine on this component, so it continues over later frames
		// after LevelLoad returns.
		StartCoroutine (CallSound.instance.SetupLevelMusic ());
		GameController.instance.SetupGame ();
		
		// The callback runs last, after SetupGame, so callers see a fully initialised level.
		if (onLoad != null)
			onLoad ();
	}

	/// <summary>
	/// Returns a new array one element longer with item in the last slot; null is treated as empty,
	/// e.g. null gives [item] and a 2-element array gives 3 elements. The input array is left
	/// unchanged.
	/// </summary>
	private static T[] AppendToArray<T> (T[] array, T item)
	{
		int length = array == null ? 0 : array.Length;
		var result = new T[length + 1];
		if (array != null)
			Array.Copy (array, result, length);
		result [length] = item;
		return result;
	}
}
