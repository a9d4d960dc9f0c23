/*
 * Rebuilds every level in turn from its XML file under StreamingAssets and saves an image of each,
 * and converts per-level item and work point data between dictionaries and compact strings.
 * AllLevelLoadFast runs as a coroutine. For each level it resets the game, reads settings and
 * waypoints, then buildings and crafting unless bgOnly is set, optionally loads the environment,
 * waits, and captures the result. The crafting panel gets a Canvas the first time crafting data is
 * met, and it is removed once the loop ends. The string helpers read and write comma-separated
 * entries whose colon-separated fields start with a level number, and the parsers return null when
 * parsing fails.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

public partial class XmlController : MonoBehaviour {

	/// <summary>
	/// Coroutine that rebuilds each listed level from its XML, then captures a layout screenshot
	/// (or a road texture when bgOnly is set), for each of the levelCount levels.
	/// </summary>
	public virtual IEnumerator AllLevelLoadFast(bool bgOnly, bool env){

		bool run = true;
		// Levels are numbered from 1, so with counts of 3 and 2 the loop loads levels 1 to 5.
		int levelCount = MapController.instance.seLevelCount + MapController.instance.ceLevelCount;
		bool canvasWasAdded = false;

		// These editor flags are switched off once for the whole run and are not restored when it
		// ends.
		EditorController.instance.ShowGizmoPath = false;
		EditorController.instance.EditWayPoints = false;

		foreach (int level in Enumerable.Range(1, levelCount)) {

			// Reset runs before LevelName is set and before any waypoint or building is added for
			// this level.
			GameController.instance.Reset();

			GameController.instance.LevelName = MapController.instance.LevelName(level);
			
			XmlDocument xml = new XmlDocument();
			XmlAttribute xmlattr = null;
			String filePath = Application.streamingAssetsPath + "/Levels/" + GameController.instance.LevelName + ".xml";
			
			try{
				xml.Load(filePath);
			}catch(XmlException exception){
				Debug.LogWarning(exception);
				// A malformed file ends the whole coroutine: the levels after it are not loaded,
				// and the canvas removal after the loop does not run.
				yield break;
			}
			
			XmlNode root = xml.SelectSingleNode("level");
			
			XmlAttributeCollection settings = root.SelectSingleNode("settings").Attributes;
			String back = settings.GetNamedItem("back").Value;
			
			if(settings.GetNamedItem("road") != null){
				// A road value such as "stone:4:2" gives second texture "stone", thickness 4 and
				// blur 2. A value with any other number of parts leaves TexturePath as it was.
				string[] roadParam = settings.GetNamedItem("road").Value.Split(new char[]{":"[0]});
				if(roadParam.Length == 3){
					EditorController.instance.TexturePath = true;
					EditorController.instance.TexturePathSecondTexture = roadParam[0];
					EditorController.instance.TexturePathThikness = int.Parse(roadParam[1]);
					EditorController.instance.TexturePathBlur = int.Parse(roadParam[2]);
				}
			}
			else EditorController.instance.TexturePath = false;
			
			// points
			XmlNodeList points = root.SelectSingleNode("points").SelectNodes("point");
			
			if(points != null){
				// Maps a waypoint's Index to the indices it connects to. Connections are resolved
				// only after all points exist, so a point can name one that appears later in the
				// file.
				Dictionary<int, int[]> dict = new Dictionary<int, int[]>();
				WayPoint wp = null;
				int pos = 0;
				int[] connected = new int[0];
				foreach (XmlNode wp_node in points) {


					wp = WayPointsController.instance.Add();
					foreach (XmlAttribute attribute in wp_node.Attributes) {
						xmlattr = attribute;
						String tagName = xmlattr.Name;
						if(tagName == "index"){
							wp.Index = int.Parse(xmlattr.Value);
						}
						else if(tagName == "radius"){
							wp.pathRadius = int.Parse(xmlattr.Value);
						} else if(tagName == "dx"){
							wp.pathDx = int.Parse(xmlattr.Value);
						} else if(tagName == "dy"){
							wp.pathDy = int.Parse(xmlattr.Value);
						} else if(tagName == "break"){
							wp.pathBreak = true;
						}
						else if(tagName == "x"){
							// x and y arrive as separate attributes, so each keeps the other
							// component already set.
							wp.Pos = new Vector2(int.Parse(xmlattr.Value), wp.Pos.y);
						}
						else if(tagName == "y"){
							wp.Pos = new Vector2(wp.Pos.x, int.Parse(xmlattr.Value));
						}
						else if(tagName == "order"){
							wp.Order = int.Parse(xmlattr.Value);
						}
						else if(tagName == "exit"){
							// The attribute's presence marks the exit point; its value is not
							// read.
							GameController.instance.WayOut = wp;
						}
						else if(tagName == "connected"){
							// "3,5" becomes [3, 5]. dict.Add keys on wp.Index as set so far, so
							// index must come before connected within the element.
							string[] point_connected = xmlattr.Value.Split(new char[]{","[0]});
							connected = new int[]{};
							foreach (string connectedIndex in point_connected) {
								String i = connectedIndex;
								connected = connected.Concat(new int[]{int.Parse(i)}).ToArray();
							}
							dict.Add(wp.Index, connected);

						}
						else{
							Debug.LogWarning("Unknown waypoint param :  - " + xmlattr.Name + ":" + xmlattr.Value);
						}
					}

					
					
				}
				
				foreach (int key in dict.Keys) {
					
					// Second pass: each stored index is looked up and appended to that point's
					// ConnectedWayPoints.
					wp = WayPointsController.instance.GetByIndex(key);
					foreach (int connectedIndex in dict[key]) {
						int p = connectedIndex;
						wp.ConnectedWayPoints = wp.ConnectedWayPoints.Concat(new WayPoint[]{WayPointsController.instance.GetByIndex(p)}).ToArray();
					}
				}
			}
			
			GameController.instance.SetBackground(back);
			
			if(!bgOnly){
				
				int index = CEController.instance.GetLevelIndexByName(GameController.instance.LevelName);
								
				XmlNodeList buildings = root.SelectSingleNode("buildings").SelectNodes("building");
				
				
				foreach (XmlNode building_node in buildings) {
					
					String buildingName = building_node.Attributes.GetNamedItem("name").Value;	
					
					BuildingComponent b = null;
					
					// With a config attribute, the building is added by name plus config, and the
					// config value replaces buildingName for the log message below.
					XmlNode config = building_node.Attributes.GetNamedItem("config");
					
					
					
					if(config != null){
						b = BuildingsController.instance.Add(buildingName, config.Value);
						buildingName = config.Value;
					}
					else b = BuildingsController.instance.Add(buildingName);
					// A building that cannot be added is logged and skipped with no attributes
					// applied.
					if(b == null){
						Debug.Log("Возможно здание \"" + buildingName + "\" уже отсутствует в редакторе. Пересохраните уровень.");
						continue;
					}
					
					
					foreach (XmlAttribute attribute in building_node.Attributes) {
						xmlattr = attribute;
						
						String tagName = xmlattr.Name;
						
						// name and config were already used above, and order is ignored.
						if(tagName == "name" || tagName == "config")
						{
							

						}
						else if(tagName == "level")
						{
							b.Level = int.Parse(xmlattr.Value);
						}else if(tagName == "levelmax")
						{
							b.LevelMax = int.Parse(xmlattr.Value);
						} 
						else if(tagName == "order"){
							
						}
						else if(tagName == "point"){
							b.ConnectedPoint = WayPointsController.instance.GetByIndex(int.Parse(xmlattr.Value));
						}
						else if(tagName == "x"){
							b.Pos = new Vector2(int.Parse(xmlattr.Value), b.Pos.y);
						}
						else if(tagName == "y"){
							b.Pos = new Vector2(b.Pos.x, int.Parse(xmlattr.Value));
						}
						else if(tagName == "distance"){
							b.Distance = int.Parse(xmlattr.Value);
						}
						else if(tagName == "skin"){
							b.Skin = int.Parse(xmlattr.Value);
						}
						else if(tagName == "angle"){
							b.Angle = int.Parse(xmlattr.Value);
						}
						else if(tagName == "angle3D"){
							
							b.Angle3D = int.Parse(xmlattr.Value);
						}
						else if(tagName == "invert"){
							// Only the exact text "True" gives true, so "true" gives false; the
							// same holds for altresgenanim and lock.
							b.Invert = (xmlattr.Value == "True")?true:false;
						}
						else if(tagName == "altresgenanim"){
							b.building.AlternativeResGenAnim = (xmlattr.Value == "True")?true:false;
						}
						else if(tagName == "lock"){
							b.Blocked = (xmlattr.Value == "True")?true:false;
						}
						else if(tagName == "message"){
							
							
							
							// The value is turned into a level-to-string map. Each string is split
							// on ';', and parts 1 and 2 are the message x and y, so "a;12.5;40"
							// gives (12.5, 40). Part 0 is not read.
							Dictionary<int, string> message = ItemNeedFromString(xmlattr.Value);
							
							if(message != null ){
								
								foreach (int key in message.Keys) {
									String tempStr = message[key];
									
									String[] s = tempStr.Split(new char[]{";"[0]});
									float x = float.Parse(s[1]);
									float y = float.Parse(s[2]);
									b.building.LevelParams[key].Message = true;
									b.building.LevelParams[key].MessagePos = new Vector2(x, y);
									
									
									
									
									
								}
								
							}
							
							
							
						}else if(tagName == "messagetypecoins"){
							
							Dictionary<int, string> messagetypecoins = ItemNeedFromString(xmlattr.Value);
							
							
							if(messagetypecoins != null ){
								
								foreach (int key in messagetypecoins.Keys) {
									b.building.LevelParams[key].MessageTypeCoins = (messagetypecoins[key] == "True") ? true : false;
								}
								
							}
						}
						else{
							// Any other attribute goes to SetAttribute, and a false return is
							// logged as unknown.
							if(!b.SetAttribute(xmlattr.Name, xmlattr.Value)){
								Debug.LogWarning("Unknown building param : " + b.building.Name + " - " + xmlattr.Name + ":" + xmlattr.Value);
							}
						}
					}
					
					// LateInit runs only after every attribute of this building has been applied.
					b.LateInit();
				}
				// crafting
				if(root.SelectSingleNode("crafting") != null){
					// Each craftingitem becomes a CraftingItem named by its name attribute, with
					// its itempart names as children, appended to the panel's list.
					foreach (XmlNode crafitem in root.SelectSingleNode("crafting").SelectNodes("craftingitem")) {
						String craftParent = crafitem.Attributes.GetNamedItem("name").Value;
						String[] craftChildrens = new string[]{};
						foreach (XmlNode itempart in crafitem.SelectNodes("itempart")) {
							craftChildrens = craftChildrens.Concat(new string[]{itempart.Attributes.GetNamedItem("name").Value}).ToArray();
						}
						CraftingPanel.instance.CraftingItems = CraftingPanel.instance.CraftingItems.Concat(new CraftingItem[]{new CraftingItem(craftParent, craftChildrens)}).ToArray();
					}
					
					// The Canvas is added at most once per run, even if several levels have
					// crafting data. It sorts on layer "clouds" with order 2 while the panel is
					// moved to the Default layer.
					if(!canvasWasAdded){
						canvasWasAdded = true;
						CraftingPanel.instance.gameObject.layer = LayerMask.NameToLayer("Default");
						Canvas canvas = CraftingPanel.instance.gameObject.AddComponent("Canvas") as Canvas;
						canvas.overrideSorting = true;
						canvas.sortingLayerName = "clouds";
						canvas.sortingOrder = 2;
					}
				}
			}
			// run is always true, so this is the same as testing env.
			if(env == run){
				EnvironmentLoad(string.Empty);
			}
			// The 3 second wait comes first, then the end of the frame, so the capture happens
			// after rendering has finished.
			yield return new WaitForSeconds(3.000000f);

			yield return new WaitForEndOfFrame();
			if(bgOnly){
				GameController.instance.__GetTexturePath();
			}else{
				string path = Application.streamingAssetsPath + "/Layouts/" + LevelSerializer.productName + "/";
				// CreateDirectory does nothing if the folder already exists.
				Directory.CreateDirectory (path);
				lines.instance.TakeScreenshot(path + "/" + GameController.instance.LevelName + ".jpg");
			}
			// Pauses a second before the next level's Reset.
			yield return new WaitForSeconds(1.000000f);
			
		}
		
		if(canvasWasAdded)
		{
			canvasWasAdded = false;
			Destroy((Canvas) CraftingPanel.instance.gameObject.GetComponent("Canvas"));
			CraftingPanel.instance.gameObject.layer = LayerMask.NameToLayer("UI");
		}
		
		yield break;
	}

	
	/// <summary>
	/// Parses entries such as "2:wood:1:0:0:0:0:0". Eight parts hold a level, then either six ints
	/// and a name, or a name and six ints. Three parts hold a level, a name and a string, or zero
	/// costs when the third part is empty. An empty input fails int.Parse and returns null.
	/// </summary>
	public virtual Dictionary<int, GiveItem[]> GiveItemFromString(string s){

		Dictionary<int, GiveItem[]> dict = new Dictionary<int, GiveItem[]>();

		try {
			
			string[] s1 = s.Split(new char[] { "," [0] });
			
			
			foreach (string s_level in s1) {
				
				string[] s2 = s_level.Split(new char[] { ":" [0] });
				
				// The level key is created before the part count is checked, so one level can
				// collect several items.
				if(!dict.ContainsKey(int.Parse(s2[0])))
					dict[int.Parse(s2[0])] = new GiveItem[]{};
				
				if(s2.Length == 8){
					try {
						// The parse result is discarded: it only tests whether part 1 is numeric,
						// and the catch picks the name-first layout when it is not.
						int.Parse(s2[1]);
						
						dict[int.Parse(s2[0])] = dict[int.Parse(s2[0])].Concat(new GiveItem[]{new GiveItem(
							new int[] { int.Parse(s2[1]), int.Parse(s2[2]), int.Parse(s2[3]), int.Parse(s2[4]), int.Parse(s2[5]), int.Parse(s2[6])  }, 
							s2[7]
						)}).ToArray();
					} catch (Exception) {
						dict[int.Parse(s2[0])] = dict[int.Parse(s2[0])].Concat(new GiveItem[]{new GiveItem(
							s2[1], 
							new int[] { int.Parse(s2[2]), int.Parse(s2[3]), int.Parse(s2[4]), int.Parse(s2[5]), int.Parse(s2[6]), int.Parse(s2[7])  } 
						)}).ToArray();
					}
					
				}else if(s2.Length == 3){
					if (s2 [2] == string.Empty) {
						dict [int.Parse (s2 [0])] = dict [int.Parse (s2 [0])].Concat (new GiveItem[]{new GiveItem(
							s2 [1], 
							new int[6]
						)
						}).ToArray();
					} else {
						dict [int.Parse (s2 [0])] = dict [int.Parse (s2 [0])].Concat (new GiveItem[]{new GiveItem(
							s2 [1], 
							s2 [2]
						)
						}).ToArray();
					}


				}else{
					// Any other part count logs and rejects the whole string, not just this entry.
					Debug.Log("Неверное количество параметров предметов здания: " + s2.Length);
					return null;
				}
				
				
			}
			
		} catch (Exception) {
			
			return null;
		}
		
		return dict;
	}
	
	/// <summary>
	/// Energy entries are written as level, name, then costs; Item entries as level, name, then the
	/// cost item; Crystal entries put costs before the name. Items with any other CostType, and
	/// levels with empty arrays, write nothing.
	/// </summary>
	public virtual string GiveItemToString(Dictionary<int, GiveItem[]> dict){
		
		String s = string.Empty;
		
		foreach (int key in dict.Keys) {
			
			GiveItem[] itemArr = dict[key];
			
			
			foreach (GiveItem gi in itemArr) {

				if(gi.CostType == CostTypeEnum.Energy){
					GiveItem i = gi;
					
					// The first entry has no leading comma. A name such as "gem:inf" is written as
					// "gem#inf" so its colon is not taken as a field separator.
					s += (s != string.Empty ? "," + key + ":" : key + ":") + (!i.Name.EndsWith(":inf") ? i.Name : i.Name.Substring(0, i.Name.Length-4) + "#inf");
					
					s += ":" + ToString(i.Cost, ":" [0]);
				}else if(gi.CostType == CostTypeEnum.Item){
					GiveItem i = gi;
					
					s += (s != string.Empty ? "," + key + ":" : key + ":") + (!i.Name.EndsWith(":inf") ? i.Name : i.Name.Substring(0, i.Name.Length-4) + "#inf");
					
					s += ":" + i.CostItem;
					
				}else if(gi.CostType == CostTypeEnum.Crystal){
					GiveItem i = gi;
					
					s += (s != string.Empty ? "," + key + ":" : key + ":") + ToString(i.Cost, ":" [0]);
					
					s += ":" + (!i.Name.EndsWith(":inf") ? i.Name : i.Name.Substring(0, i.Name.Length-4) + "#inf");
				}
				
				
				
			}
			
			
			
		}
		
		return s;
	}	
	
	/// <summary>
	/// Every entry must be "level:x:y:angle", for example "1:10.5:3:90", which gives level 1,
	/// position (10.5, 3) and angle 90. A wrong part count logs and returns null, and any parse
	/// failure also returns null.
	/// </summary>
	public virtual Dictionary<int, WorkPoint[]> WorkPointFromString(string s){
		
		Dictionary<int, WorkPoint[]> dict = new Dictionary<int, WorkPoint[]>();
		
		try {
			
			string[] s1 = s.Split(new char[] { "," [0] });
			
			
			foreach (string s_level in s1) {
				
				string[] s2 = s_level.Split(new char[] { ":" [0] });
				
				if(s2.Length != 4){
					Debug.Log("Неверное количество параметров точек подхода к зданию: " + s2.Length);
					return null;
				}
				
				if(!dict.ContainsKey(int.Parse(s2[0]))) dict[int.Parse(s2[0])] = new WorkPoint[] {};
				dict[int.Parse(s2[0])] = dict[int.Parse(s2[0])].Concat(new WorkPoint[] { new WorkPoint(
					new Vector2(  float.Parse(s2[1]),  float.Parse(s2[2])  ),
					int.Parse(s2[3])
				) }).ToArray();
				
			}
			
		} catch (Exception) {
			return null;
		}
		
		return dict;
	}
	
	public virtual string WorkPointToString(Dictionary<int, WorkPoint[]> dict){
		
		String s = string.Empty;
		
		foreach (int key in dict.Keys) {
			
			WorkPoint[] itemArr = dict[key];
			
			foreach (WorkPoint wp in itemArr) {
				// Writes the same level:x:y:angle order that WorkPointFromString reads, with
				// commas between entries.
				s += (s != string.Empty ? "," + key + ":" : key + ":") + wp.pos.x + ":" + wp.pos.y + ":" + wp.angle;
			}
			
			
		}
		
		return s;
	}
}
