/*
 * Builds each listed level from its XML file in streaming assets, then either captures the level's
 * road texture or saves a screenshot of the layout. For each set it resets the game state, reads
 * the settings, and creates waypoints in two passes: first the points, then the links between
 * them. Unless only the path is wanted, it then adds buildings and crafting recipes. Waypoints
 * must exist before buildings, because a building's "point" attribute looks up a waypoint by
 * index. The crafting panel is moved above the map once and restored after the loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public partial class XmlController : MonoBehaviour
{
	/// <summary>
	/// Coroutine. When showPath is true, buildings and recipes are skipped and the road texture is
	/// captured instead of a screenshot; when loadEnvironment is true, EnvironmentLoad runs with an
	/// empty name before the capture.
	/// </summary>
	public IEnumerator MakeLayouts(bool showPath, bool loadEnvironment)
	{
		int levelCount = MapController.instance.seLevelCount + MapController.instance.ceLevelCount;
		// Shared across all sets, so the crafting panel's layer and Canvas are set up at most once
		// and undone once after the loop.
		bool needCrafting = false;
		// Both editor flags are cleared before any level is built and are not restored here.
		EditorController.instance.ShowGizmoPath = false;
		EditorController.instance.EditWayPoints = false;
		// Each entry is a set number that MapController turns into a level name; only set 19 is
		// processed.
		int[] levelSets = {19};
		foreach(int setCounter in levelSets)
		{
			// Game state is reset at the start of each set, before the new level name is assigned.
			GameController.instance.Reset();
			GameController.instance.LevelName = MapController.instance.LevelName(setCounter);
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities referenced by the
			// file.
			xmlDocument.XmlResolver = null;
			XmlAttribute xmlAttribute = null;
			// For example, a level named "forest" loads from streamingAssetsPath +
			// "/Levels/forest.xml".
			string filePath = Application.streamingAssetsPath + "/Levels/" + GameController.instance.LevelName + ".xml";
			// Only XmlException is caught; it ends the whole coroutine, so the remaining sets and
			// the crafting-panel restore after the loop do not run.
			try{
				xmlDocument.Load(filePath);
			}
			catch(XmlException err)
			{Debug.LogWarning((object)err);yield break;}

			XmlNode level = xmlDocument.SelectSingleNode("level");
			XmlAttributeCollection values = level.SelectSingleNode("settings").Attributes; //коллекция значений параметров location
			string back = values.GetNamedItem("back").Value;
			if(values.GetNamedItem("road") != null)
			{
				// The road value has the form "texture:thickness:blur", e.g. "sand:12:3" gives
				// texture "sand", thickness 12 and blur 3; any other number of parts leaves
				// TexturePath unchanged.
				string[] _path = values.GetNamedItem("road").Value.Split(":"[0]);
				if(_path.Length == 3)
				{
					EditorController.instance.TexturePath = true;
					EditorController.instance.TexturePathSecondTexture = _path[0];
					EditorController.instance.TexturePathThikness = Convert.ToInt32(_path[1]);
					EditorController.instance.TexturePathBlur = Convert.ToInt32(_path[2]);
				}
			}
			else
				EditorController.instance.TexturePath = false;

			XmlNodeList waypoints = level.SelectSingleNode("points").SelectNodes("point");
			if (waypoints != null)
			{
				// Maps a waypoint's Index to its neighbours' indexes. Links are resolved only
				// after every point exists, since a point may name one that appears later in the
				// file.
				Dictionary<int, int[]> wayPointsConnected = new Dictionary<int, int[]>();
				WayPoint wayPoint = null;
				int _connectedIndex = 0;
				int[] _connected = new int[0];
				foreach (XmlNode waypoint in waypoints)
				{
					// A new waypoint is added for every <point>, even one whose attributes are all
					// unknown.
					wayPoint = WayPointsController.instance.Add();
					foreach (XmlAttribute wayPointAttribute in waypoint.Attributes)
					{
						string paramName = wayPointAttribute.Name;
						if (paramName == "index")
						{
							wayPoint.Index = Convert.ToInt32(wayPointAttribute.Value);
						}
						else if (paramName == "radius")
							wayPoint.pathRadius = Convert.ToInt32(wayPointAttribute.Value);
						else if (paramName == "dx")
							wayPoint.pathDx = Convert.ToInt32(wayPointAttribute.Value);
						else if (paramName == "dy")
							wayPoint.pathDy = Convert.ToInt32(wayPointAttribute.Value);
						else if (paramName == "break")
							wayPoint.pathBreak = true;
						else if (paramName == "x")
						{
							int _x = Convert.ToInt32(wayPointAttribute.Value);
							// Pos is a Vector2 struct, so it is copied, changed and assigned back;
							// setting x alone keeps the y already stored.
							Vector2 _Pos = wayPoint.Pos;
							_Pos.x = (float)_x;
							wayPoint.Pos = _Pos;
						}
						else if (paramName == "y")
						{
							int _y = Convert.ToInt32(wayPointAttribute.Value);
							Vector2 _Pos = wayPoint.Pos;
							_Pos.y = (float)_y;
							wayPoint.Pos = _Pos;
						}
						else if (paramName == "order")
							wayPoint.Order = Convert.ToInt32(wayPointAttribute.Value);
						else if (paramName == "exit")
						{
							// Any "exit" attribute, whatever its value, marks this point as the
							// way out; if several points have one, the last wins.
							GameController.instance.WayOut = wayPoint;
						}
						else if (paramName == "connected")
						{
							// For example "3,7,12" becomes [3, 7, 12].
							var neighbours = wayPointAttribute.Value.Split(","[0]);
							_connected = new int[0];
							for(int countNeigbour = 0; countNeigbour < neighbours.Length; countNeigbour++)
							{
								System.Array.Resize(ref _connected, _connected.Length + 1);
								_connected[_connected.Length - 1] = Convert.ToInt32(neighbours[countNeigbour]);
							}
							// Keyed on the Index held at this moment, so "index" must come before
							// "connected" in the element; a repeated index makes Dictionary.Add
							// throw.
							wayPointsConnected.Add(wayPoint.Index, _connected);
						}
						else
							Debug.LogWarning(string.Format("{0} - {1}:{2}", "Unknown waypoint param : ", wayPointAttribute.Name, wayPointAttribute.Value));
					}
				}

				foreach (int index in wayPointsConnected.Keys)
				{
					// Neighbours are appended to whatever ConnectedWayPoints the point already
					// holds.
					wayPoint = WayPointsController.instance.GetByIndex(index);
					int[] connectedIndexes = wayPointsConnected[index];
					for (int countConnected = 0; countConnected < connectedIndexes.Length; countConnected++)
					{
						// Array.Resize makes a new array, so it is re-read and written back on
						// every step.
						WayPoint[] connectedWayPoints = wayPoint.ConnectedWayPoints;
						System.Array.Resize(ref connectedWayPoints, connectedWayPoints.Length + 1);
						connectedWayPoints[connectedWayPoints.Length - 1] = WayPointsController.instance.GetByIndex(connectedIndexes[countConnected]);
						wayPoint.ConnectedWayPoints = connectedWayPoints;
					}
				}
			}

			GameController.instance.SetBackground(back);
			if (!showPath)
			{

				//загружаем строения
				int levelIndex = CEController.instance.GetLevelIndexByName(GameController.instance.LevelName);
				XmlNodeList buildingList = level.SelectSingleNode("buildings").SelectNodes("building");
				foreach (XmlNode buildingNode in buildingList)
				{
					string buildingName = buildingNode.Attributes.GetNamedItem("name").Value;
					BuildingComponent building = null;
					var xconfig = buildingNode.Attributes.GetNamedItem("config");
					// With a config, both values go to Add, and the config replaces the name in
					// the log message below.
					if(xconfig != null)
					{
						building = BuildingsController.instance.Add(buildingName, xconfig.Value);
						buildingName = xconfig.Value;
					}
					else
						building = BuildingsController.instance.Add(buildingName);
					
					// A building that Add cannot create is logged and skipped; none of its
					// attributes are applied.
					if(building == null)
					{
						Debug.Log(string.Format("Возможно здание \"{0}\" уже отсутствует в редакторе. Пересохраните уровень.", buildingName));
						continue;
					}

					foreach (XmlAttribute attribute in buildingNode.Attributes) //получаем аттрибуты количества строений на уровнях
					{
						string paramName = attribute.Name;

						// name and config were used above, and order is ignored.
						if (paramName == "name" || paramName == "config")
							continue;
						else if (paramName == "level")
							building.Level = Convert.ToInt32(attribute.Value);
						else if (paramName == "levelmax")
							building.LevelMax = Convert.ToInt32(attribute.Value);
						else if (paramName == "order")
							continue;
						else if (paramName == "point")
							building.ConnectedPoint = WayPointsController.instance.GetByIndex(Convert.ToInt32(attribute.Value));
						//additional attributes
						else if (paramName == "x")
						{
							int _x = Convert.ToInt32(attribute.Value);
							Vector2 _Pos = building.Pos;
							_Pos.x = (float)_x;
							building.Pos = _Pos;
						}
						else if (paramName == "y")
						{
							int _y = Convert.ToInt32(attribute.Value);
							Vector2 _Pos = building.Pos;
							_Pos.y = (float)_y;
							building.Pos = _Pos;
						}
						else if (paramName == "distance")
							building.Distance = Convert.ToInt32(attribute.Value);
						else if (paramName == "skin")
							building.Skin = Convert.ToInt32(attribute.Value);
						else if (paramName == "angle")
							building.Angle = Convert.ToInt32(attribute.Value);
						else if (paramName == "angle3D")
							building.Angle3D = (float)Convert.ToInt32(attribute.Value);
						else if (paramName == "invert")
							building.Invert = attribute.Value == "True" ? true : false;
						else if (paramName == "altresgenanim")
							building.building.AlternativeResGenAnim = attribute.Value == "True" ? true : false;
						else if (paramName == "lock")
							building.Blocked = attribute.Value == "True" ? true : false;
						else if(paramName == "message")
						{
							// Each per-level value is split on ';'; its second and third parts
							// become the message position, so "0;15;-40" gives (15, -40).
							// Convert.ToSingle follows the current culture.
							var mes = ItemNeedFromString(attribute.Value);
							if(mes != null)
							{
								foreach(int lv in mes.Keys)
								{
									string posxy = mes[lv];
									var xy = posxy.Split(";"[0]);
									float x = Convert.ToSingle(xy[1]);
									float y = Convert.ToSingle(xy[2]);
									building.building.LevelParams[lv].Message = true;
									building.building.LevelParams[lv].MessagePos = new Vector2(x, y);
								}
							}
						}
						else if(paramName == "messagetypecoins")
						{
							var mes = ItemNeedFromString(attribute.Value);
							if(mes != null)
							{
								foreach(int lv in mes.Keys)
								{
									// Only the exact text "True" turns coin messages on for that
									// level.
									building.building.LevelParams[lv].MessageTypeCoins = mes[lv] == "True" ? true : false;
								}
							}
						}
						else if(!building.SetAttribute(attribute.Name, attribute.Value))
						{
							Debug.LogWarning(string.Format("Unknown building param : {0} - {1}:{2}", building.building.Name, attribute.Name, attribute.Value));
						}
					}

					// Runs after every attribute has been applied.
					building.LateInit();
				}

				//создание рецептов
				if(level.SelectSingleNode("crafting") != null)
				{
					// Recipes are appended to the panel's existing list, which this method never
					// clears, so items from earlier sets stay.
					foreach(XmlNode xcraftingitem in level.SelectSingleNode("crafting").SelectNodes("craftingitem"))
					{
						string itemname = xcraftingitem.Attributes.GetNamedItem("name").Value;
						string[] parts = new string[0];
						foreach(XmlNode xitempart in xcraftingitem.SelectNodes("itempart"))
						{
							System.Array.Resize(ref parts, parts.Length + 1);
							parts[parts.Length - 1] = xitempart.Attributes.GetNamedItem("name").Value;
						}
						CraftingItem[] craftingItems = CraftingPanel.instance.CraftingItems;
						System.Array.Resize(ref craftingItems, craftingItems.Length + 1);
						craftingItems[craftingItems.Length - 1] = new CraftingItem(itemname, parts);
						CraftingPanel.instance.CraftingItems = craftingItems;
					}

					//костылим рецепты, понижаем их над картой
					if(!needCrafting)
					{
						// The panel is put on the Default layer and given its own Canvas on the
						// "clouds" sorting layer at order 2, done only for the first level that
						// has recipes.
						needCrafting = true;
						CraftingPanel.instance.gameObject.layer = LayerMask.NameToLayer("Default");
						Canvas c = (Canvas)CraftingPanel.instance.gameObject.AddComponent("Canvas");
						c.overrideSorting = true;
						c.sortingLayerName = "clouds";
						c.sortingOrder = 2;
					}
				}
			}
			if(loadEnvironment)
				EnvironmentLoad(string.Empty);
			// Waits three seconds, then until the frame has rendered, before capturing.
			yield return new WaitForSeconds(3);
			yield return new WaitForEndOfFrame();
			if(showPath)
				GameController.instance.__GetTexturePath();
			else
			{
				string _levelPath = Application.streamingAssetsPath + "/Layouts/";
				string levelPath = _levelPath + LevelSerializer.productName + "/";
				// CreateDirectory does nothing if the folder already exists.
				System.IO.Directory.CreateDirectory(levelPath);
				lines.instance.TakeScreenshot(levelPath + "/" + GameController.instance.LevelName + ".jpg");
			}
			// A one-second pause before the next set begins.
			yield return new WaitForSeconds(1);
		}
		// Undoes the panel change only if some level added recipes: the Canvas is removed and the
		// layer set back to UI.
		if(needCrafting)
		{
			needCrafting = false;
			Destroy(CraftingPanel.instance.gameObject.GetComponent("Canvas"));
			CraftingPanel.instance.gameObject.layer = LayerMask.NameToLayer("UI");
		}
	}
}
