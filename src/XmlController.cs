/*
 * Saves and loads per-building level settings as XML files under the streaming assets Configs
 * folder, named after the building. SaveBuildingConfig writes a config root holding one building
 * element and a levels list of level elements whose fields are attributes. LoadBuildingConfig
 * reads the same layout back into a new Building, and ReloadBuildingConfig copies a loaded
 * config's level values onto an existing Building. Integer arrays such as cost, give and drop
 * travel as comma-joined text through the static ToString and FromString pair. Awake publishes the
 * component through the static instance field.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Xml;
using Boo.Lang.Runtime;

[Serializable()]
public partial class XmlController : MonoBehaviour {
	[NonSerialized()]
	public static XmlController instance;

	public XmlController() {
	}

	/// <summary>
	/// Packs the given array and string into a new XMLParamAdv and touches no other state.
	/// </summary>
	public virtual XmlController.XMLParamAdv XMLPARAMADV(cinemaTypes[] t, string p) {
		XmlController.XMLParamAdv result = new XmlController.XMLParamAdv();
		result.type = t;
		result.param = p;
		return result;
	}

	public virtual void Awake() {
		// Each Awake overwrites the shared reference, so the component that woke last is the one
		// other code reaches through instance.
		XmlController.instance = this;
	}

	public virtual void SaveBuildingConfig(Building b) {
		// An empty path skips the category and image attributes.
		this.SaveBuildingConfig(b, new string[0]);
	}

	public virtual void SaveBuildingConfig(Building b, string[] path) {
		// The file name is built the same way LoadBuildingConfig builds it, so a saved building
		// can be loaded back by passing its Name.
		string filePath = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Application.streamingAssetsPath, "/Configs/"), b.Name), ".xml");
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty));
		XmlNode configNode = xmlDocument.CreateElement("config");
		xmlDocument.AppendChild(configNode);
		XmlNode buildingNode = xmlDocument.CreateElement("building");
		XmlAttribute nameAttribute = xmlDocument.CreateAttribute("name");
		nameAttribute.Value = b.Name;
		// When path differs from an empty array, both path[0] and path[1] are read, so such a path
		// needs at least two entries.
		if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(path, new object[0])) {
			XmlAttribute categoryAttribute = xmlDocument.CreateAttribute("category");
			categoryAttribute.Value = path[0];
			buildingNode.Attributes.Append(categoryAttribute);
			XmlAttribute imageAttribute = xmlDocument.CreateAttribute("image");
			imageAttribute.Value = path[1];
			buildingNode.Attributes.Append(imageAttribute);
		}
		// The name attribute is appended after category and image; the loader looks attributes up
		// by name, so their order does not matter.
		buildingNode.Attributes.Append(nameAttribute);
		configNode.AppendChild(buildingNode);
		XmlNode levelsNode = xmlDocument.CreateElement("levels");
		int i = 0;
		LevelParam[] levelParams = b.LevelParams;
		int length = levelParams.Length;
		for (; i < length; i++) {
			XmlNode levelNode = xmlDocument.CreateElement("level");
			XmlAttribute accessibleAttribute = xmlDocument.CreateAttribute("accessible");
			// bool.ToString writes "True" or "False", and the loader treats only the exact text
			// "True" as true.
			accessibleAttribute.Value = levelParams[i].Accessible.ToString();
			levelNode.Attributes.Append(accessibleAttribute);
			XmlAttribute interactibleAttribute = xmlDocument.CreateAttribute("interactible");
			interactibleAttribute.Value = levelParams[i].Interactible.ToString();
			levelNode.Attributes.Append(interactibleAttribute);
			XmlAttribute walkthroughAttribute = xmlDocument.CreateAttribute("walkthrough");
			walkthroughAttribute.Value = levelParams[i].Walkthrough.ToString();
			levelNode.Attributes.Append(walkthroughAttribute);
			// A Cursor of -1 writes no cursor attribute, and on load a missing cursor attribute
			// leaves Cursor at the LevelParam default.
			if (levelParams[i].Cursor != -1) {
				XmlAttribute cursorAttribute = xmlDocument.CreateAttribute("cursor");
				cursorAttribute.Value = levelParams[i].Cursor.ToString();
				levelNode.Attributes.Append(cursorAttribute);
			}
			// Only accessible levels carry the detailed attributes; an inaccessible level has
			// three or four attributes, which keeps it under the loader's more-than-three check.
			if (levelParams[i].Accessible) {
				XmlAttribute deleteAttribute = xmlDocument.CreateAttribute("delete");
				deleteAttribute.Value = levelParams[i].Delete.ToString();
				levelNode.Attributes.Append(deleteAttribute);
				XmlAttribute timeAttribute = xmlDocument.CreateAttribute("time");
				timeAttribute.Value = levelParams[i].Time.ToString();
				levelNode.Attributes.Append(timeAttribute);
				XmlAttribute unitAttribute = xmlDocument.CreateAttribute("unit");
				unitAttribute.Value = levelParams[i].Unit.ToString();
				levelNode.Attributes.Append(unitAttribute);
				XmlAttribute animAttribute = xmlDocument.CreateAttribute("anim");
				animAttribute.Value = levelParams[i].UnitAnim;
				levelNode.Attributes.Append(animAttribute);
				XmlAttribute costAttribute = xmlDocument.CreateAttribute("cost");
				// A cost array made only of zeros is written as an empty string, which FromString
				// reads back as six zeros.
				costAttribute.Value = XmlController.ToString(levelParams[i].Cost);
				levelNode.Attributes.Append(costAttribute);
				XmlAttribute giveAttribute = xmlDocument.CreateAttribute("give");
				giveAttribute.Value = XmlController.ToString(levelParams[i].Give);
				levelNode.Attributes.Append(giveAttribute);
				XmlAttribute dropAttribute = xmlDocument.CreateAttribute("drop");
				dropAttribute.Value = XmlController.ToString(levelParams[i].Drop);
				levelNode.Attributes.Append(dropAttribute);
				if (levelParams[i].Item != string.Empty) {
					XmlAttribute itemAttribute = xmlDocument.CreateAttribute("item");
					itemAttribute.Value = levelParams[i].Item;
					levelNode.Attributes.Append(itemAttribute);
				}
				if (levelParams[i].ItemNeed != string.Empty) {
					XmlAttribute itemNeedAttribute = xmlDocument.CreateAttribute("itemNeed");
					itemNeedAttribute.Value = levelParams[i].ItemNeed;
					levelNode.Attributes.Append(itemNeedAttribute);
				}
			}
			levelsNode.AppendChild(levelNode);
		}
		configNode.AppendChild(levelsNode);
		xmlDocument.Save(filePath);
	}

	/// <summary>
	/// Uses a comma as the separator, matching the single-argument FromString.
	/// </summary>
	public static string ToString(int[] a) {
		return XmlController.ToString(a, ","[0]);
	}

	/// <summary>
	/// A separator goes before every value except the first, so {3,0,5} becomes "3,0,5". If every
	/// value is zero, including an empty array, the result is the empty string, so {0,0} gives "".
	/// </summary>
	public static string ToString(int[] a, char c) {
		string result = string.Empty;
		bool allZero = true;
		int i = 0;
		int[] values = a;
		int length = values.Length;
		for (; i < length; i++) {
			if (values[i] != 0) allZero = false;
			result = Boo.Lang.Runtime.RuntimeServices.op_Addition(result, Boo.Lang.Runtime.RuntimeServices.op_Addition(!(result == string.Empty) ? (object)c : string.Empty, values[i].ToString()));
		}
		return (!(!allZero) ? string.Empty : result);
	}

	public static int[] FromString(string s) {
		return XmlController.FromString(s, ","[0]);
	}

	/// <summary>
	/// Splits on c, skips empty pieces and parses the others in order. A result with exactly four
	/// values is padded to six with zeros, so "1,2,3,4" gives {1,2,3,4,0,0}. An empty s yields six
	/// zeros instead of an empty array.
	/// </summary>
	public static int[] FromString(string s, char c) {
		int[] result = new int[0];
		int i = 0;
		string[] parts = s.Split(new char[] { c });
		int length = parts.Length;
		for (; i < length; i++) {
			if (parts[i] == string.Empty) {
				continue;
			}
			result = (int[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(int), result, new int[] { UnityBuiltins.parseInt(parts[i]) });
		}
		if (result.Length == 4) result = (int[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(int), result, new int[2]);
		return ((!(s == string.Empty)) ? result : new int[6]);
	}

	/// <summary>
	/// Returns the enum value whose position in the Enum.GetNames list matches s, with an exact,
	/// case-sensitive comparison; a name that is not found gives -1 cast to UnitType.
	/// </summary>
	public virtual UnitType FromUnitType(string s) {
		int index = 0;
		int i = 0;
		string[] names = Enum.GetNames(typeof(UnitType));
		int length = names.Length;
		for (; i < length; i++) {
			if (names[i] == s) return (UnitType)index;
			index++;
		}
		return (UnitType)(-1);
	}

	/// <summary>
	/// Expects text starting with "RGBA(" and ending in one closing character, such as
	/// "RGBA(1,0,0,1)", which is trimmed to "1,0,0,1" before splitting. Any other prefix, or a
	/// piece count other than four, returns white.
	/// </summary>
	public virtual Color parseColor(string s) {
		Color white = Color.white;
		if (s.Substring(0, 5) == "RGBA(") {
			s = s.Substring(5, s.Length - 6);
			string[] parts = s.Split(new char[] { "," [0]});
			if (parts.Length == 4) {
				white.r = UnityBuiltins.parseFloat(parts[0]);
				white.g = UnityBuiltins.parseFloat(parts[1]);
				white.b = UnityBuiltins.parseFloat(parts[2]);
				white.a = UnityBuiltins.parseFloat(parts[3]);
			}
		}
		return white;
	}

	/// <summary>
	/// Changes b in place and returns it. b comes back untouched when it is null, when the config
	/// cannot be loaded, or when the level counts differ, in which case a warning with both counts
	/// is logged. Accessible, Walkthrough and Cursor are copied for every level, and the remaining
	/// fields only for levels the config marks accessible, so other levels keep their values.
	/// </summary>
	public virtual Building ReloadBuildingConfig(string configname, Building b) {
		if (b == null) return b;
		Building config = this.LoadBuildingConfig(configname);
		if (config == null) return b;
		if (b.LevelParams.Length != config.LevelParams.Length) {
			Debug.LogWarning(string.Format("Разное количество уровней объекта. Оригинал={0}, конфиг={1}", (object)b.LevelParams.Length, (object)config.LevelParams.Length));
			return b;
		}
		for (int i = 0; i < b.LevelParams.Length; i++) {
			b.LevelParams[i].Accessible = config.LevelParams[i].Accessible;
			b.LevelParams[i].Walkthrough = config.LevelParams[i].Walkthrough;
			b.LevelParams[i].Cursor = config.LevelParams[i].Cursor;
			if (config.LevelParams[i].Accessible) {
				b.LevelParams[i].Delete = config.LevelParams[i].Delete;
				b.LevelParams[i].Time = config.LevelParams[i].Time;
				b.LevelParams[i].Unit = config.LevelParams[i].Unit;
				b.LevelParams[i].UnitAnim = config.LevelParams[i].UnitAnim;
				b.LevelParams[i].Cost = config.LevelParams[i].Cost;
				b.LevelParams[i].Give = config.LevelParams[i].Give;
				b.LevelParams[i].Drop = config.LevelParams[i].Drop;
				b.LevelParams[i].Item = config.LevelParams[i].Item;
				b.LevelParams[i].ItemNeedHard = config.LevelParams[i].ItemNeedHard;
				b.LevelParams[i].ItemNeed = config.LevelParams[i].ItemNeed;
			}
		}
		return b;
	}

	/// <summary>
	/// An XmlException or IOException while reading the file is logged as a warning and gives null,
	/// which ReloadBuildingConfig takes as nothing to apply.
	/// </summary>
	public virtual Building LoadBuildingConfig(string configname) {
		XmlDocument xmlDocument = new XmlDocument();
		string filePath = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Application.streamingAssetsPath, "/Configs/"), configname), ".xml");
		try {
			xmlDocument.Load(filePath);
		} catch (XmlException ex) {
			Debug.LogWarning(ex);
			return null;
		} catch (System.IO.IOException ex) {
			Debug.LogWarning(ex);
			return null;
		}
		XmlNode configNode = xmlDocument.SelectSingleNode("config");
		Building building = new Building(configNode.SelectSingleNode("building").Attributes.GetNamedItem("name").Value);
		XmlNode categoryItem = configNode.SelectSingleNode("building").Attributes.GetNamedItem("category");
		XmlNode imageItem = configNode.SelectSingleNode("building").Attributes.GetNamedItem("image");
		if (categoryItem != null) building.category = categoryItem.Value;
		if (imageItem != null) building.imagepath = imageItem.Value;
		LevelParam[] levels = new LevelParam[0];
		XmlNodeList levelNodes = configNode.SelectSingleNode("levels").SelectNodes("level");
		foreach (XmlNode levelNode in levelNodes) {
			LevelParam levelParam = new LevelParam();
			levelParam.Accessible = levelNode.Attributes.GetNamedItem("accessible").Value == "True";
			// A missing interactible attribute defaults to true; a missing walkthrough or cursor
			// leaves the LevelParam default.
			if (levelNode.Attributes.GetNamedItem("interactible") != null) {
				levelParam.Interactible = levelNode.Attributes.GetNamedItem("interactible").Value == "True";
			} else levelParam.Interactible = true;
			if (levelNode.Attributes.GetNamedItem("walkthrough") != null) {
				levelParam.Walkthrough = levelNode.Attributes.GetNamedItem("walkthrough").Value == "True";
			}
			if (levelNode.Attributes.GetNamedItem("cursor") != null) levelParam.Cursor = UnityBuiltins.parseInt(levelNode.Attributes.GetNamedItem("cursor").Value);
			// Past this check, delete, time, unit, anim, cost and give must be present, while
			// drop, item and itemNeed are optional.
			if (levelParam.Accessible && levelNode.Attributes.Count > 3) {
				levelParam.Delete = levelNode.Attributes.GetNamedItem("delete").Value == "True";
				levelParam.Time = UnityBuiltins.parseInt(levelNode.Attributes.GetNamedItem("time").Value);
				levelParam.Unit = this.FromUnitType(levelNode.Attributes.GetNamedItem("unit").Value);
				levelParam.UnitAnim = levelNode.Attributes.GetNamedItem("anim").Value;
				levelParam.Cost = XmlController.FromString(levelNode.Attributes.GetNamedItem("cost").Value);
				levelParam.Give = XmlController.FromString(levelNode.Attributes.GetNamedItem("give").Value);
				if (levelNode.Attributes.GetNamedItem("drop") != null) {
					levelParam.Drop = XmlController.FromString(levelNode.Attributes.GetNamedItem("drop").Value);
				}
				XmlNode itemItem = levelNode.Attributes.GetNamedItem("item");
				if (itemItem != null) levelParam.Item = itemItem.Value;
				XmlNode itemNeedItem = levelNode.Attributes.GetNamedItem("itemNeed");
				if (itemNeedItem != null) {
					// The itemNeed text is stored in both ItemNeedHard and ItemNeed.
					levelParam.ItemNeedHard = itemNeedItem.Value;
					levelParam.ItemNeed = levelParam.ItemNeedHard;
				}
			}
			// Each level is appended to a new array, so LevelParams keeps the order of the level
			// elements in the file.
			levels = (LevelParam[])Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(LevelParam), levels, new LevelParam[] { levelParam });
		}
		building.LevelParams = levels;
		return building;
	}
}
