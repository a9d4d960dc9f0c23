/*
 * Manages player profiles and shared sound and display settings, and stores both in users.xml
 * under the application-data folder. On Start, LoadXml reads the file, restores the config values
 * and the users, and picks the active user by its 1-based index. If that index matches no user it
 * falls back to the first one, and if there are no users it asks for a new one. CreateList
 * rebuilds the profile window's toggles from List, and switching a toggle sets SelectedUser, which
 * SetSelectedAsActive or Delete then acts on. AddNew, Delete and SetSelectedAsActive each end with
 * SaveXml, which rewrites the whole file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class Players : MonoBehaviour
{
	[System.NonSerialized]
	public static Players instance;
	/// <summary>
	/// The profile picked in the list window; it can differ from ActiveUser until
	/// SetSelectedAsActive copies it across.
	/// </summary>
	private UserInfoClass _selectedUser;

	/// <summary>
	/// Profiles in file order; a profile's position plus one is the value stored in the active
	/// attribute.
	/// </summary>
	private List<UserInfoClass> List = new List<UserInfoClass>();
	[DoNotSerialize] public UserInfoClass ActiveUser;
	
	[DoNotSerialize] public Color usercolor1 ;
	[DoNotSerialize] public Color usercolor2;
	public GameObject UserInfo;
	public int UserCount;
	/// <summary>
	/// Set by Add when the menu's first child is inactive, so the new-player window is not shown
	/// yet; Add clears it when it does show the window.
	/// </summary>
	public bool lateAdd;
	public void Awake()
	{
		instance = this;
	}

	public void Start()
	{
		StartCoroutine(LoadXml());
	}

	/// <summary>
	/// Windows-style separator used to build the settings folder path.
	/// </summary>
	public string slash { get { return @"\"; } }

	/// <summary>
	/// Runs as a coroutine so the WWW branch can yield; the other branches finish in one step.
	/// After any branch it applies full screen, copies ActiveUser into SelectedUser, updates the
	/// menu name and loads user settings.
	/// </summary>
	public IEnumerator LoadXml()
	{
		string appdata = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
		appdata += slash+LevelSerializer.companyName+slash+LevelSerializer.productName+slash;
		appdata.Replace("/", @"\");
		XmlDocument xml= new XmlDocument();
		xml.XmlResolver = null;
		string filePath = Path.Combine(appdata, "users.xml");
		string upd = String.Empty;
		
		// Paths containing a URL scheme are fetched with WWW instead of read from disk; this
		// branch loads the document but reads no users or settings from it.
		if (filePath.Contains("://"))
		{
			WWW www = new WWW(filePath);
			yield return www;
			xml.LoadXml(www.text);
		}
		else if (File.Exists(filePath))
		{
			try
			{
				xml.Load(filePath);
				XmlNode _users = xml.SelectSingleNode("UserList");

				// The active attribute is required: if it is missing, reading Value throws and the
				// catch block asks for a new profile. A stored -1 matches no user.
				short act = XmlConvert.ToInt16(_users.Attributes.GetNamedItem("active").Value);
				if(_users.Attributes.GetNamedItem("vS")!=null)config.volSnd = XmlConvert.ToInt16(_users.Attributes.GetNamedItem("vS").Value);
				if(_users.Attributes.GetNamedItem("vM")!=null)config.volMuz = XmlConvert.ToInt16(_users.Attributes.GetNamedItem("vM").Value);
				if(_users.Attributes.GetNamedItem("vV")!=null)config.volVoi = XmlConvert.ToInt16(_users.Attributes.GetNamedItem("vV").Value);
				// Flags are stored as "1" for true; any other text reads as false.
				if(_users.Attributes.GetNamedItem("CustomCursor")!=null) config.CustomCursor = _users.Attributes.GetNamedItem("CustomCursor").Value=="1"?true:false;
				if(_users.Attributes.GetNamedItem("FullScreen")!=null) config.FullScreen = _users.Attributes.GetNamedItem("FullScreen").Value=="1"?true:false;
				if(_users.Attributes.GetNamedItem("showIntro")!=null) config.showIntro = _users.Attributes.GetNamedItem("showIntro").Value=="1"?true:false;
			
				ActiveUser = null;
				int counter =1;
				foreach (XmlNode _userInfo in _users.SelectNodes("user" ))
				{
					var filename = _userInfo.Attributes.GetNamedItem("filename").Value;
					UserInfoClass user = new UserInfoClass(_userInfo.InnerText, filename);

					List.Add(user);

					// With act = 2 and three user nodes, the second node becomes ActiveUser.
					if(act == counter)ActiveUser = user;
					counter++;
				}
				// If no node matched the index but at least one user was read (counter above 1),
				// the first profile is used; an empty list asks for a new one.
				if (ActiveUser!=null) CreateList();
				else if(counter>1)
				{
					ActiveUser = List[0];
					CreateList();
				}else
				{
					UserCount = 0;
					Add();
				}
			}
			catch (Exception)
			{
				StartCoroutine(UserSettings.instance.ShowNotification());
				UserCount = 0;
				Add();
			}
		}
		else
		{
			UserCount = 0;
			Add();
		}

		windowOptions.instance.fullScreen(config.FullScreen);
		SelectedUser = ActiveUser;
		SetMainMenuUserName();
		UserSettings.instance.Load();
	}


	//--------------------------------------

	public void SaveXml() 
	{
		string appdata = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
		appdata += slash+LevelSerializer.companyName+slash+LevelSerializer.productName+slash;
		appdata.Replace("/", @"\");
		string filePath = Path.Combine(appdata, "users.xml");

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", String.Empty));
		XmlNode rootNode = xmlDoc.CreateElement("UserList");
		xmlDoc.AppendChild(rootNode);
		XmlAttribute attrA = xmlDoc.CreateAttribute("active");
		// Stays -1 when ActiveUser is not in List.
		attrA.Value = "-1";

		XmlAttribute attr = xmlDoc.CreateAttribute("vM");
		attr.Value = config.volMuz.ToString();
		XmlAttribute attr1 = xmlDoc.CreateAttribute("vS");
		attr1.Value = config.volSnd.ToString();
		XmlAttribute attr2 = xmlDoc.CreateAttribute("vV");
		attr2.Value = config.volVoi.ToString();
		XmlAttribute attr4 = xmlDoc.CreateAttribute("CustomCursor");
		attr4.Value = config.CustomCursor == false?"0":"1";
		XmlAttribute attr5 = xmlDoc.CreateAttribute("FullScreen");
		attr5.Value = config.FullScreen == false?"0":"1";
		XmlAttribute attr6 = xmlDoc.CreateAttribute("showIntro");
		attr6.Value = config.showIntro == false?"0":"1";
		int counter = 1;
		foreach(UserInfoClass user in List)
		{
			XmlNode node = xmlDoc.CreateElement("user");
			node.InnerText = user.name;

			XmlAttribute attrB = xmlDoc.CreateAttribute("filename");
			attrB.Value = user.filename;
			node.Attributes.Append(attrB);
			
			rootNode.AppendChild(node);
			
			// Reference comparison, so counter gives the 1-based position LoadXml expects.
			if(ActiveUser == user)
				attrA.Value = counter.ToString();
			counter++;
		}

		rootNode.Attributes.Append(attrA);
		rootNode.Attributes.Append(attr1);
		rootNode.Attributes.Append(attr);
		rootNode.Attributes.Append(attr2);
		rootNode.Attributes.Append(attr4);
		rootNode.Attributes.Append(attr5);
		rootNode.Attributes.Append(attr6);
		// Creates the settings folder on the first save.
		if(!File.Exists(filePath))
			Directory.GetParent(filePath).Create();
		xmlDoc.Save(filePath);
	}
	
	//--------------------------------------
	
	public UserInfoClass SelectedUser
	{
		get 
		{
			return this._selectedUser;
		}
		set 
		{
			this._selectedUser = value;
		}
	}

	public void CreateList()
	{
		// Old toggles are destroyed and new ones are made for every profile, so each user's ob
		// points at its current item. ActiveUser must not be null here, because each item is
		// compared with ActiveUser.ob.
		Transform list = windowProfiles.instance.transform.FindChild("window/content/up/List");
		ToggleGroup group = (ToggleGroup)list.GetComponent(typeof(ToggleGroup));
		foreach (Transform child in list.transform)
		{
			Destroy(child.gameObject);
		}

		int count = 0;
		foreach (UserInfoClass user in List)
		{
			GameObject item = (GameObject)Instantiate(UserInfo);
			Toggle toggle = (Toggle)item.GetComponent(typeof(Toggle));
			toggle.group = group;
			user.ob = item;
			item.transform.SetParent(list);
			// Items sit 40 units apart, starting at -70; the third profile (count 2) goes to y =
			// -150.
			item.transform.localPosition = new Vector3(0, -70 - count * 40, 0);
			item.transform.localScale = new Vector3(1, 1, 1);
			Text label = (Text)item.transform.FindChild("Label").GetComponent(typeof(Text));
			label.text = user.name;
			toggle.isOn = ActiveUser.ob == user.ob;
			// Only a toggle turning on calls OnChange; the group switching the previous toggle off
			// is ignored.
			toggle.onValueChanged.AddListener(isSelected =>
			{
				if (isSelected) OnChange(group);
			});
			// Only the active profile's item refreshes the record display.
			if (ActiveUser.ob == user.ob) ScoreController.instance.SetCurrentRecord();
			count++;
		}
		UserCount = count;
	}

	/// <summary>
	/// Takes the first toggle in the group that is on and makes the profile that owns its object
	/// the SelectedUser; at least one toggle must be on.
	/// </summary>
	public void OnChange(ToggleGroup group)
	{
		Toggle selected = null;
		foreach (Toggle toggle in group.ActiveToggles())
		{
			if (toggle.isOn)
			{
				selected = toggle;
				break;
			}
		}

		foreach (UserInfoClass user in List)
		{
			if (user.ob == selected.gameObject)
				SelectedUser = user;
		}
	}

	/// <summary>
	/// Shows the new-player window only when the menu's first child is active; otherwise it only
	/// sets lateAdd.
	/// </summary>
	public void Add()
	{
		if (!MenuController.instance.transform.GetChild(0).gameObject.activeSelf)
			lateAdd = true;
		else
		{
			lateAdd = false;
			windowNewPlayer.instance.Show();
		}
	}

	/// <summary>
	/// SetActive finds the profile by name, so the new profile becomes both active and selected
	/// before the list is rebuilt and the file is saved.
	/// </summary>
	public void AddNew(string name)
	{
		UserCount++;
		UserInfoClass user = new UserInfoClass(name);
		List.Add(user);
		SetActive(name);
		SaveXml();
	}

	public void SetCheater(bool on)
	{
		config.cheater = on;
		config.cheatmode = on;
	}

	/// <summary>
	/// Deletes SelectedUser's save file and entry, then makes the first remaining profile active
	/// and selected. With fewer than two profiles it only logs a message, so the last profile is
	/// never removed.
	/// </summary>
	public void Delete()
	{
		if (UserCount < 2)
			print("Нельзя удалить последнего");
		else
		{
			string appdata = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData );
			appdata += slash+LevelSerializer.companyName+slash+LevelSerializer.productName+slash;
			appdata.Replace("/", @"\");
			string filePath = Path.Combine(appdata, SelectedUser.filename);
			if (File.Exists(filePath))
				File.Delete(filePath);
			List.Remove(SelectedUser);
			ActiveUser = List[0];
			SelectedUser = ActiveUser;
			CreateList();
			SaveXml();
		}
	}

	/// <summary>
	/// Case-insensitive name check; it also shows the notification when a duplicate is found.
	/// </summary>
	public bool AlreadyExist(string s)
	{
		foreach (UserInfoClass user in List)
		{
			if (user.name.ToUpper() == s.ToUpper())
			{
				iUI.instance.ShowNotification("UI.AlreadyExist");
				return true;
			}
		}
		return false;
	}

	public void SetSelectedAsActive()
	{
		ActiveUser = SelectedUser;
		CreateList();
		SaveXml();
	}

	public void SetMainMenuUserName()
	{
		MenuController.instance.SetUserName(ActiveUser == null ? String.Empty : ActiveUser.name);
	}

	/// <summary>
	/// Exact, case-sensitive match; with no match the active user stays the same, but the list is
	/// still rebuilt.
	/// </summary>
	public void SetActive(string s)
	{
		foreach (UserInfoClass user in List)
		{
			if (user.name == s)
			{
				SelectedUser = user;
				ActiveUser = user;
				break;
			}
		}
		CreateList();
	}
}

/// <summary>
/// A profile: its display name, the name of its save file in the settings folder, and the list item
/// currently showing it.
/// </summary>
[System.Serializable]
public class UserInfoClass 
{
	public string name;
	public string filename;
	public GameObject ob;
	
	/// <summary>
	/// New profiles get a generated save-file name.
	/// </summary>
	public UserInfoClass (string userName)
	{
	    name = userName;
		filename ="savegame_" + guid();
	}
	
	public UserInfoClass (string userName, string fileName)
	{
		name = userName;
		filename =fileName;
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so each group is a five-digit
	/// number from 10000 to 99998.
	/// </summary>
	string s4()
	{
		return Mathf.Floor(UnityEngine.Random.Range(10000,99999)).ToString();
	}
	/// <summary>
	/// Joins groups of 10, 5, 5, 5 and 15 digits with hyphens.
	/// </summary>
	string guid()
	{
		return  s4() + s4() + "-" +
				s4() + "-" +
				s4() + "-" +
				s4() + "-" +
				s4() + s4() + s4();
	}
}
