/*
 * Writes the level currently loaded in the running game out to an XML file named after the level,
 * in the Levels folder under streaming assets. The data is read from each controller's static
 * instance. One XmlDocument is built with a level root. The settings, resources, bonuses, tasks,
 * points and buildings sections are always written. The cinemations, crafting, multyitems and
 * actions sections are written only when they have entries. Most elements are built by filling a
 * dictionary of attribute names and values and then copying it onto the element, so an optional
 * value is left out by never adding its key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public partial class XmlController : MonoBehaviour {
	public virtual void LevelSave() {
		// With no level name there is no file name to build, so nothing is written.
		if (GameController.instance.LevelName == string.Empty)
			return;
		// For a level named Forest the path ends in /Levels/Forest.xml.
		var path = Application.streamingAssetsPath + "/Levels/" + GameController.instance.LevelName + ".xml";

		var i = 0;
		var doc = new XmlDocument();

		// The empty third argument leaves the standalone declaration out.
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty));

		// attr and prms are reused by every section below; prms is replaced with a fresh
		// dictionary before each element so keys do not carry over.
		XmlAttribute attr = null;
		Dictionary<string, string> prms = null;

		var root = doc.CreateElement("level");
		doc.AppendChild(root);

		//настройки уровня
		var settings = doc.CreateElement("settings");
		prms = new Dictionary<string, string>();
		// Only the background's name is stored, or an empty string when no background image is
		// set.
		prms["back"] = (GameController.instance.BackgroundImage)
			? GameController.instance.BackgroundImage.name
			: string.Empty;
		prms["limitMedium"] = TimerController.instance.TimeLimit_Medium.ToString();
		prms["limitHard"] = TimerController.instance.TimeLimit_Hard.ToString();
		prms["star1"] = TimerController.instance.Star1.ToString();
		prms["star2"] = TimerController.instance.Star2.ToString();
		prms["limitBonus"] = BonusController.instance.BonusTimeLimit.ToString();
		// The items attribute is written only when preloaded items are present.
		if (Inventory.instance.preloadedItems != string.Empty)
			prms["items"] = Inventory.instance.preloadedItems;
		// Road texture settings are packed into one attribute as three colon-separated parts:
		// second texture, thickness, then blur.
		if (EditorController.instance.TexturePath)
			prms["road"] = EditorController.instance.TexturePathSecondTexture + ":" +
					EditorController.instance.TexturePathThikness + ":" +
					EditorController.instance.TexturePathBlur;

		foreach (var Param in prms) {
			attr = doc.CreateAttribute(Param.Key);
			attr.Value = Param.Value;
			settings.Attributes.Append(attr);
		}
		root.AppendChild(settings);
		//ресурсы
		var resources = doc.CreateElement("resources");
		var rlevel = doc.CreateAttribute("level");
		// These values go through the class's one-argument ToString helper rather than the value's
		// own ToString.
		rlevel.Value = ToString(iUI.instance.ResourcesLevel);
		var limit = doc.CreateAttribute("limit");
		limit.Value = ToString(iUI.instance.ResourcesLimit);
		resources.Attributes.Append(rlevel);
		resources.Attributes.Append(limit);
		root.AppendChild(resources);
		//бонусы
		var bonuses = doc.CreateElement("bonuses");
		// Each bonus becomes one bonus element with its type and position as attributes.
		for (i = 0; i < BonusController.instance.Bonuses.Length; i++) {
			var b = doc.CreateElement("bonus");
			prms = new Dictionary<string, string>();
			prms["type"] = BonusController.instance.Bonuses[i].Type.ToString();
			prms["pos"] = BonusController.instance.Bonuses[i].Pos.ToString();
			foreach (var Param in prms) {
				attr = doc.CreateAttribute(Param.Key);
				attr.Value = Param.Value;
				b.Attributes.Append(attr);
			}
			bonuses.AppendChild(b);
		}
		root.AppendChild(bonuses);
		//задания
		Task t = null;
		var tasksNode = doc.CreateElement("tasks");
		for (i = 0; i < TasksController.instance.GetTasksCount(); i++) {
			t = TasksController.instance.GetTask(i);
			// Empty task slots are skipped, so the saved task list can be shorter than
			// GetTasksCount.
			if (t == null)
				continue;
			var task = doc.CreateElement("task");
			prms = new Dictionary<string, string>();
			prms["building"] = t.building;
			prms["condition"] = t.condition;
			prms["text"] = t.text;
			// A counter of zero or less is left out.
			if (t.counter > 0)
				prms["counter"] = t.counter.ToString();

			foreach (var Param in prms) {
				attr = doc.CreateAttribute(Param.Key);
				attr.Value = Param.Value;
				task.Attributes.Append(attr);
			}
			// The hidden keys are added to the same prms and the whole dictionary is copied again.
			// XmlAttributeCollection.Append removes any attribute with the same name before
			// adding, so building, condition, text and counter are moved rather than duplicated.
			if (t.hiddenTaskBuilding != null) {
				prms["hiddenbuilding"] = t.hiddenTaskBuilding;
				prms["hiddencondition"] = t.hiddenTaskCondition;
				foreach (var Param in prms) {
					attr = doc.CreateAttribute(Param.Key);
					attr.Value = Param.Value;
					task.Attributes.Append(attr);
				}
			}
			tasksNode.AppendChild(task);
		}
		root.AppendChild(tasksNode);

		//точки
		var points = doc.CreateElement("points");
		// Each way point becomes a point element. Optional attributes such as radius, break, dx
		// and dy are written only when they differ from zero or false.
		foreach (var p in WayPointsController.instance.WayPoints) {
			var node = doc.CreateElement("point");
			prms = new Dictionary<string, string>();
			prms["x"] = p.Pos.x.ToString();
			prms["y"] = p.Pos.y.ToString();
			prms["order"] = p.Order.ToString();
			prms["index"] = p.Index.ToString();
			if (p.pathRadius > 0)
				prms["radius"] = p.pathRadius.ToString();
			if (p.pathBreak)
				prms["break"] = "1";
			if (p.pathDx != 0)
				prms["dx"] = p.pathDx.ToString();
			if (p.pathDy != 0)
				prms["dy"] = p.pathDy.ToString();
			// Only the point that is the game's way out gets exit="1".
			if (GameController.instance.WayOut == p)
				prms["exit"] = "1";
			//connectedWayPoints
			var s = string.Empty;
			// This joins the indices of linked points with commas. For links to points 3 and 7, s
			// goes from "" to "3" and then to "3,7". A point with no links gets no connected
			// attribute.
			foreach (var p2 in p.ConnectedWayPoints)
				s += ((s != string.Empty) ? "," : string.Empty) + p2.Index;
			if (s != string.Empty)
				prms["connected"] = s;
			foreach (var Param in prms) {
				attr = doc.CreateAttribute(Param.Key);
				attr.Value = Param.Value;
				node.Attributes.Append(attr);
			}
			points.AppendChild(node);
		}
		root.AppendChild(points);
		//здания
		var bList = doc.CreateElement("buildings");
		foreach (var bc in BuildingsController.instance.Buildings) {
			// Inactive buildings are skipped, except the three named here, which are saved even
			// while inactive.
			if (!bc.gameObject.activeSelf && bc.building.Name != "CEMorph" && bc.building.Name != "CEGolem" && bc.building.Name != "CEBook")
				continue;
			var bnode = doc.CreateElement("building");
			var j = 0;
			prms = new Dictionary<string, string>();
			// A building with a config is saved under its realname together with that config.
			// Otherwise the building type's Name is used.
			prms["name"] = (string.IsNullOrEmpty(bc.config)) ? bc.building.Name : bc.realname;
			if (!string.IsNullOrEmpty(bc.config))
				prms["config"] = bc.config;
			prms["level"] = bc.Level.ToString();
			if (bc.LevelMax >= 0)
				prms["levelmax"] = bc.LevelMax.ToString();
			// A building attached to a way point stores that point's index in place of x and y
			// coordinates.
			if (bc.ConnectedPoint != null)
				prms["point"] = bc.ConnectedPoint.Index.ToString();
			else {
				prms["x"] = bc.Pos.x.ToString();
				prms["y"] = bc.Pos.y.ToString();
			}
			prms["distance"] = bc.Distance.ToString();
			prms["angle"] = bc.Angle.ToString();
			if (bc.Skin > 0)
				prms["skin"] = bc.Skin.ToString();
			if (bc.Angle3D > 0)
				prms["angle3D"] = bc.Angle3D.ToString();
			prms["invert"] = bc.Invert.ToString();
			if (bc.building.AlternativeResGenAnim)
				prms["altresgenanim"] = bc.building.AlternativeResGenAnim.ToString();
			if (bc.Blocked)
				prms["lock"] = bc.Blocked.ToString();
			//ПАРАМЕТРЫ
			//сообщения
			Dictionary<int, string> nList = new Dictionary<int, string>();
			// Each per-level attribute below is built the same way. A dictionary keyed by level
			// index 0 to Levels-1 collects only the levels that have a value, and it is passed to
			// a string helper only if at least one level qualifies. Here each entry is the
			// message, its x and its y joined by semicolons, for example "msg;2;3".
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].Message)
					nList[j] = bc.building.LevelParams[j].Message.ToString() + ";" +
								bc.building.LevelParams[j].MessagePos.x + ";" +
								bc.building.LevelParams[j].MessagePos.y;
			if (nList.Count > 0)
				prms["message"] = string.Format("{0}", ItemNeedToString(nList));
			//переход
			nList = new Dictionary<int, string>();
			// Levels whose Goto is -1 are left out. A forced goto to level 4 is stored as "4!",
			// and an unforced one as "4".
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].Goto != -1)
					nList[j] = bc.building.LevelParams[j].Goto + ((!bc.building.LevelParams[j].GotoForced) ? string.Empty : "!");
			if (nList.Count > 0)
				prms["goto"] = string.Format("{0}", ItemNeedToString(nList));
			//messagetypecoins
			nList = new Dictionary<int, string>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].MessageTypeCoins)
					nList[j] = bc.building.LevelParams[j].MessageTypeCoins.ToString();
			if (nList.Count > 0)
				prms["messagetypecoins"] = string.Format("{0}", ItemNeedToString(nList));
			//itemneed
			nList = new Dictionary<int, string>();
			// A level is recorded only when its normal item need differs from its hard one.
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].ItemNeed != bc.building.LevelParams[j].ItemNeedHard)
					nList[j] = (bc.building.LevelParams[j].ItemNeed != string.Empty)
						? bc.building.LevelParams[j].ItemNeed
						: string.Empty;
			if (nList.Count > 0)
				prms["itemneed"] = string.Format("{0}", ItemNeedToString(nList));

			//items
			Dictionary<int, GiveItem[]> gItemList = new Dictionary<int, GiveItem[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].GiveItems != null && bc.building.LevelParams[j].GiveItems.Length > 0)
					gItemList[j] = bc.building.LevelParams[j].GiveItems;
			if (gItemList.Count > 0)
				prms["items"] = string.Format("{0}", GiveItemToString(gItemList));

			//workpoints
			var workPointList = new Dictionary<int, WorkPoint[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].WorkPoints.Length > 0)
					workPointList[j] = bc.building.LevelParams[j].WorkPoints;
			if (workPointList.Count > 0)
				prms["workpoints"] = string.Format("{0}", WorkPointToString(workPointList));
			//clouds
			var cloudList = new Dictionary<int, Cloud>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].cloud != null)
					cloudList[j] = bc.building.LevelParams[j].cloud;
			if (cloudList.Count > 0)
				prms["clouds"] = string.Format("{0}", CloudToString(cloudList));

			//drops
			Dictionary<int, int[]> resList = new Dictionary<int, int[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (!(bc.building.LevelParams[j].Drop != null && bc.building.LevelParams[j].Drop.SequenceEqual(new int[6])))
					resList[j] = bc.building.LevelParams[j].Drop;
			if (resList.Count > 0)
				prms["drop"] = string.Format("{0}", ResourcesToString(resList));

			//exchange resources
			var exchangeList = new Dictionary<int, ExchangeResource[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].ExchangeResources.Length > 0)
					exchangeList[j] = bc.building.LevelParams[j].ExchangeResources;
			if (exchangeList.Count > 0)
				prms["exchangeresources"] = string.Format("{0}", ExchangeResourcesToString(exchangeList));

			//secret items
			Dictionary<int, GiveSecretItem[]> gSecretItemList = new Dictionary<int, GiveSecretItem[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].GiveSecretItems.Length > 0)
					gSecretItemList[j] = bc.building.LevelParams[j].GiveSecretItems;
			if (gSecretItemList.Count > 0)
				prms["secretitem"] = string.Format("{0}", GiveSecretItemToString(gSecretItemList));

			//autodecrease level
			Dictionary<int, string> autoDecreaseLevelList = new Dictionary<int, string>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].AutoDecreaseLevel)
					autoDecreaseLevelList[j] = bc.building.LevelParams[j].AutoDecreaseLevelTime.ToString();
			if (autoDecreaseLevelList.Count > 0)
				prms["autodecreaselevel"] = string.Format("{0}", ItemNeedToString(autoDecreaseLevelList));

			//mpCommands
			var componetManipulatorComponent = bc.GetComponent(typeof(ManipulatorComponent)) as ManipulatorComponent;
			// Manipulator commands are saved only for buildings carrying a ManipulatorComponent.
			if (componetManipulatorComponent) {
				Dictionary<int, ManipulatedPoint[]> mpCommands = new Dictionary<int, ManipulatedPoint[]>();
				for (j = 0; j < bc.building.Levels; j++)
					if (bc.building.LevelParams[j].ManipulatedPoints.Length > 0)
						mpCommands[j] = bc.building.LevelParams[j].ManipulatedPoints;
				if (mpCommands.Count > 0) {
					prms["mpcommands"] = string.Format("{0}", ManipulatorToString(mpCommands));
					//mpCommandsTmr
					Dictionary<int, string> tmrCommands = new Dictionary<int, string>();
					// The timer list uses the same level filter as mpCommands, so every stored
					// command set has a matching timer entry.
					for (j = 0; j < bc.building.Levels; j++)
						if (bc.building.LevelParams[j].ManipulatedPoints.Length > 0)
							tmrCommands[j] = bc.building.LevelParams[j].ManipulatedTimer.ToString();
					if (tmrCommands.Count > 0)
						prms["mpcommandstmr"] = string.Format("{0}", ItemNeedToString(tmrCommands));
				}
			}

			//hideout
			Dictionary<int, int[]> hUList = new Dictionary<int, int[]>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].HideOut) {
					var ev1 = new int[] {};
					var hu = bc.building.LevelParams[j].HideUnits;
					foreach (int i1 in hu.Keys)
						if (hu[i1]) {
							// The array grows by one element for each selected key.
							ev1 = (int[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(int), ev1, new int[] {i1});
						}
					hUList[j] = ev1;
				}
			if (hUList.Count > 0)
				prms["hideout"] = string.Format("{0}", HideOutToString(hUList));

			//doNotRunAfterWork
			Dictionary<int, string> dnraw = new Dictionary<int, string>();
			for (j = 0; j < bc.building.Levels; j++)
				if (bc.building.LevelParams[j].DoNotReturnAfterWork)
					dnraw[j] = bc.building.LevelParams[j].DoNotReturnAfterWork.ToString();
			if (dnraw.Count > 0)
				prms["doNotRunAfterWork"] = string.Format("{0}", ItemNeedToString(dnraw));

			//add all attributes
			foreach (var Param in prms) {
				attr = doc.CreateAttribute(Param.Key);
				attr.Value = Param.Value;
				bnode.Attributes.Append(attr);
			}
			// Attributes the building supplies itself are added after prms. A supplied name that
			// matches one already set replaces it, because Append removes the existing attribute.
			var attributes = bc.GetAttributes();
			if (attributes != null)
				foreach (var Param in attributes) {
					attr = doc.CreateAttribute(Param.Key);
					attr.Value = Param.Value;
					bnode.Attributes.Append(attr);
				}
			//movingunit
			var uComp = bc.GetComponent(typeof(MovingUnit)) as MovingUnit;
			// A moving unit is marked with movingUnit="1". Its own attributes get the "mc-" prefix
			// so they cannot overwrite the building's attributes.
			if (uComp) {
				attr = doc.CreateAttribute("movingUnit");
				attr.Value = "1";
				bnode.Attributes.Append(attr);
				attributes = uComp.GetAttributes();
				if (attributes != null)
					foreach (var Param in attributes) {
						attr = doc.CreateAttribute("mc-" + Param.Key);
						attr.Value = Param.Value;
						bnode.Attributes.Append(attr);
					}
			}
			bList.AppendChild(bnode);
		}
		root.AppendChild(bList);

		//cinemations
		if(CinemaController.instance.cinemations.Length > 0) {
			var cins = doc.CreateElement("cinemations");
			root.AppendChild(cins);
			for (i = 0; i < CinemaController.instance.cinemations.Length; i++) {
				var cin = doc.CreateElement("cinemation");
				var name = doc.CreateAttribute("name");
				var length = doc.CreateAttribute("length");
				name.Value = CinemaController.instance.cinemations[i].name;
				length.Value = CinemaController.instance.cinemations[i].timeLength.ToString();
				cin.Attributes.Append(name);
				cin.Attributes.Append(length);
				foreach (CinemaEvent cinev in CinemaController.instance.cinemations[i].cinema) {
					var node = doc.CreateElement("event");
					var cmd = new Dictionary<string, XMLParamAdv>();
					// Each candidate attribute carries the list of event types it applies to. The
					// loop below writes only those whose list contains this event's type. A
					// dialogue event gets type, start, text and autoSwitch. A fade event gets only
					// type. A cameraMove event also gets length, startP, endP and scale.
					cmd["type"] = XMLPARAMADV(new[] { cinemaTypes.cameraMove, cinemaTypes.unitMove, cinemaTypes.dialogue, cinemaTypes.fade }, cinev.type.ToString());
					cmd["start"]   = XMLPARAMADV(new[] { cinemaTypes.cameraMove, cinemaTypes.unitMove, cinemaTypes.dialogue }, cinev.start.ToString());
					cmd["length"] = XMLPARAMADV(new[] { cinemaTypes.cameraMove }, cinev.length.ToString());
					cmd["text"] = XMLPARAMADV(new[] { cinemaTypes.dialogue }, cinev.dialogueText);
					cmd["autoSwitch"] = XMLPARAMADV(new[] { cinemaTypes.dialogue }, (cinev.dialogueAutoSwitch)?"1":"0");
					cmd["startP"] = XMLPARAMADV(new[] { cinemaTypes.cameraMove }, cinev.camStartPos.x.ToString() + "," + cinev.camStartPos.y.ToString());
					cmd["endP"] = XMLPARAMADV(new[] { cinemaTypes.cameraMove }, cinev.camEndPos.x.ToString() + "," + cinev.camEndPos.y.ToString());
					cmd["scale"] = XMLPARAMADV(new[] { cinemaTypes.cameraMove }, cinev.camStartScale.ToString() + "," + cinev.camEndScale.ToString());
					// Unit-specific attributes are added only for unitMove events. Which waypoint,
					// animation or rotation keys are written depends on the animation type.
					if (cinev.type == cinemaTypes.unitMove) {
						cmd["unitType"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitType);
						cmd["animType"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitAnimType.ToString());

						if (cinev.unitAnimType == unitAnimTypes.stay) {
							cmd["startWP"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitStartWP.ToString());
						} else if (cinev.unitAnimType == unitAnimTypes.go) {
							cmd["startWP"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitStartWP.ToString());
							cmd["endWP"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitEndWP.ToString());
						} else if (cinev.unitAnimType == unitAnimTypes.anim) {
							cmd["animation"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitAnimation.ToString());
						} else if (cinev.unitAnimType == unitAnimTypes.rotate) {
							cmd["rotateFrom"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitRotateFrom.ToString());
							cmd["rotateTo"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.unitRotateTo.ToString());
						}
						// A value of -1 means no gptype or gpback is set, so the attribute is left
						// out.
						if (cinev.gptype != -1) {
							cmd["gptype"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.gptype.ToString());
						}
						if (cinev.gpback != -1) {
							cmd["gpback"] = XMLPARAMADV(new[] { cinemaTypes.unitMove }, cinev.gpback.ToString());
						}
					}
					foreach (KeyValuePair<string, XMLParamAdv> Param in cmd) {
						if (axiTools.Contains(Param.Value.type, cinev.type)) {
							attr = doc.CreateAttribute(Param.Key);
							attr.Value = Param.Value.param;
							node.Attributes.Append(attr);
						}
					}
					cin.AppendChild(node);
				}
				cins.AppendChild(cin);
			}
		}

		//crafting
		if(CraftingPanel.instance.CraftingItems.Length > 0) {
			var crafting = doc.CreateElement("crafting");
			root.AppendChild(crafting);
			foreach(CraftingItem item in CraftingPanel.instance.CraftingItems) {
				var craftingitem = doc.CreateElement("craftingitem");
				attr = doc.CreateAttribute("name");
				attr.Value = item.Name;
				craftingitem.Attributes.Append(attr);
				// Collected is read by the same index j as Items, so it needs at least as many
				// entries as there are item parts.
				var boolCollected = item.Collected;
				var j = 0;
				foreach (var itemPart in item.Items) {
					var itempart = doc.CreateElement("itempart");
					attr = doc.CreateAttribute("name");
					var collected = doc.CreateAttribute("collected");
					attr.Value = itemPart;
					collected.Value = boolCollected[j].ToString();
					itempart.Attributes.Append(attr);
					itempart.Attributes.Append(collected);
					craftingitem.AppendChild(itempart);
					j++;
				}
				crafting.AppendChild(craftingitem);
			}
		}

		//multyitem
		if(MultyItemPanel.instance && MultyItemPanel.instance.MultyItems.Length > 0) {
			var multyitems = doc.CreateElement("multyitems");
			root.AppendChild(multyitems);
			foreach(MultyItem item in MultyItemPanel.instance.MultyItems) {
				var multyitem = doc.CreateElement("multyitem");
				attr = doc.CreateAttribute("name");
				attr.Value = item.Name;
				multyitem.Attributes.Append(attr);
				foreach (string itemPart in item.Items) {
					var itempart = doc.CreateElement("itempart");
					attr = doc.CreateAttribute("name");
					attr.Value = itemPart;
					itempart.Attributes.Append(attr);
					multyitem.AppendChild(itempart);
				}
				multyitems.AppendChild(multyitem);
			}
		}

		//actions
		var ac = GameController.instance.Actions;
		if(ac != null && ac.Length > 0) {
			var actions = doc.CreateElement("actions");
			root.AppendChild(actions);
			foreach(ActionTrigger ac2 in ac) {
				var trigger = doc.CreateElement("trigger");
				actions.AppendChild(trigger);
				// A trigger is either item-based or building-based. When no item is set, it stores
				// the building and its condition instead.
				if (ac2.item != null) {
					var item = doc.CreateAttribute("item");
					item.Value = ac2.item;
					trigger.Attributes.Append(item);
				} else {
					var building = doc.CreateAttribute("building");
					var condition = doc.CreateAttribute("condition");
					// Buildings are referenced as type name, '#', and the index from
					// GetBuildingIndex2, for example "Mill#2", rather than by position.
					building.Value = ac2.b.building.Name+"#"+BuildingsController.instance.GetBuildingIndex2(ac2.b);
					condition.Value = ac2.condition;
					trigger.Attributes.Append(building);
					trigger.Attributes.Append(condition);
				}
				var events = ac2.events;
				// Each event of a trigger becomes a child event element naming its target building
				// and the event string.
				foreach(ActionEvent ev in events) {
					var ev1 = doc.CreateElement("event");
					var building = doc.CreateAttribute("building");
					var e = doc.CreateAttribute("event");
					building.Value = ev.b.building.Name+"#"+BuildingsController.instance.GetBuildingIndex2(ev.b);
					e.Value = ev.@event;
					ev1.Attributes.Append(building);
					ev1.Attributes.Append(e);
					trigger.AppendChild(ev1);
				}
			}
		}

		// XmlDocument.Save creates the file, or overwrites any existing file at the path, and any
		// IO exception it raises propagates to the caller.
		doc.Save(path);
	}
}
