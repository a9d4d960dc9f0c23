/*
 * Syncs the files under Application.streamingAssetsPath with a folder inside a Dropbox team folder
 * through the Dropbox HTTP API, and draws an IMGUI panel for browsing and transferring them. Start
 * calls SetupDropbox, which loads a saved token from PlayerPrefs; TokenTest checks the token by
 * finding exactly one team folder, and SaveDropboxConfig then either lists folders to choose from
 * or calls SyncFolders. SyncFolders hashes the local files, lists the cloud folder recursively,
 * merges both lists in CompareFiles and then long-polls for changes, which starts a new sync.
 * DropboxStatus picks which branch windowDropbox draws, and filesupdating records the transfers in
 * progress (1 download, 2 upload, 4 delete), which the row markers and WaitForChanges read.
 */
using UnityEngine;
using System.Net;
using System.Text;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Security.Cryptography;

[System.Serializable]
public partial class Dropbox : MonoBehaviour
{
	/// <summary>
	/// Singleton reference assigned in Awake, so the most recently awakened instance wins.
	/// </summary>
	[System.NonSerialized]public static Dropbox instance;
	/// <summary>
	/// Starts as disconnected; the usual path is disconnected, then getaccesstoken or connecting,
	/// then folderselecting, then connected.
	/// </summary>
	DropboxStatusType DropboxStatus = DropboxStatusType.disconnected;

	/// <summary>
	/// Usually the access token, but in the getaccesstoken state the text field writes the pasted
	/// authorization code here, and GetDropboxAccessToken sends it as the code.
	/// </summary>
	string DropboxToken;
	/// <summary>
	/// Cloud path prefix of the synced folder, e.g. "/Team/Game"; local paths map to cloud paths by
	/// swapping the streamingAssets root for this prefix.
	/// </summary>
	string DropboxGameFolder;

	Rect windowRect = new Rect(0,0,320,200);

	string autorizationLink = "https://www.dropbox.com/oauth2/authorize?client_id=YOUR_APP_KEY&response_type=code&state=abcdef";

	string folder;

	/// <summary>
	/// Last recursive listing of the game folder; its cursor is what WaitForChanges long-polls on.
	/// </summary>
	foldersType filescloud;

	/// <summary>
	/// GetFolderLocal fills this and CompareFiles extends it, then assigns the same array to
	/// fileslocal.
	/// </summary>
	localFileType[] fileslocal_tmp = new localFileType[0];
	/// <summary>
	/// Merged local and cloud view that UpdateFileState edits; state 0 is in sync, 1 differs, 2 is
	/// cloud only, 3 is local only.
	/// </summary>
	localFileType[] fileslocal = new localFileType[0];
	/// <summary>
	/// The rows windowDropbox draws for the folder being browsed.
	/// </summary>
	localFileType[] filescurrent = new localFileType[0];

	/// <summary>
	/// Each entry carries its updating code; an entry is added when a transfer starts and removed
	/// by path when it ends.
	/// </summary>
	localFileType[] filesupdating = new localFileType[0];

	/// <summary>
	/// Path under the game folder being browsed: "" at the root, "/a/b" after opening a and then b.
	/// </summary>
	string foldercurrent;

	/// <summary>
	/// Listing used only to offer folder buttons while selecting the game folder.
	/// </summary>
	foldersType folders;
	sharedfoldersType sharedfolders;
	sharedfolderType teamfolder;

	bool waitingChanges;

	Vector2 dropboxScrollPos;

	/// <summary>
	/// Root of the last failed listing; GetGameFolders skips any root that starts with it, and a
	/// successful listing clears it.
	/// </summary>
	string localfolderonly = string.Empty;

	/// <summary>
	/// Created lazily from GUI.skin in windowDropbox, since the skin is only available during a GUI
	/// pass.
	/// </summary>
	GUIStyle boxinfo_r;
	GUIStyle boxinfo_g;
	GUIStyle boxinfo_y;
	GUIStyle boxleft;
	GUIStyle buttonleft;

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// In survey mode no setup runs, so the status keeps its initial disconnected value.
		if (GameModes.instance.Survey)
			return;
		SetupDropbox ();
	}

	public userType user;
	public userType[] owners;

	/// <summary>
	/// Fills every pixel with one colour; InitStyles uses 2x2 textures at alpha 0.25 as tinted box
	/// backgrounds.
	/// </summary>
	public Texture2D MakeTex(int width, int height, Color col) {
		Color[] pix = new Color[width * height];
		for(int i = 0; i < pix.Length; ++i ) {
			pix[i] = col;
		}
		Texture2D result = new Texture2D(width, height);
		result.SetPixels(pix);
		result.Apply();
		return result;
	}


	public void Auth()
	{
		Application.OpenURL (autorizationLink);
	}

	/// <summary>
	/// Fetches the signed-in account into user, which windowDropbox compares with each file's owner
	/// to colour it; the callback gets false on any request error.
	/// </summary>
	public IEnumerator GetUserAccount (System.Action<bool> func)
	{
		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", string.Empty);

		var postData = Encoding.ASCII.GetBytes ("{\"actions\": []}");
		WWW www = new WWW ("https://api.dropboxapi.com/2/users/get_current_account", postData, postHeader);

		yield return www;
		if (www.error != null) {
			print (www.error);
			func (false);
		} else {
			user = JsonMapper.ToObject<userType> (www.text);
			func (true);
		}

	}

	/// <summary>
	/// Builds the JSON id array by quoting each id and adding commas only after the first, e.g.
	/// {"a","b"} gives "a","b"; an empty input sends an empty array. The reply replaces owners.
	/// </summary>
	public IEnumerator GetUsersAccount (string[] users, System.Action<bool> func)
	{
		string userlist = string.Empty;
		for (int i = 0; i < users.Length; i++)
			userlist += (userlist == string.Empty ? "" : ",") + "\"" + users [i] + "\"";

		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", "application/json");
		var postData = Encoding.ASCII.GetBytes ("{\"account_ids\": [" + userlist + "]}");
		WWW www = new WWW ("https://api.dropboxapi.com/2/users/get_account_batch", postData, postHeader);

		yield return www;
		if (www.error != null) {
			print (www.error);
			func (false);
		} else {
			owners = JsonMapper.ToObject<userType[]> (www.text);
			func (true);
		}
	}

	/// <summary>
	/// Linear scan where the last matching account wins; with no match it returns a new empty
	/// userType, as for local files whose modified_by is "own".
	/// </summary>
	public userType GetOwner (localFileType f)
	{
		var result = new userType ();
		foreach (userType ui in owners) {
			if (f.modified_by == ui.account_id)
				result = ui;
		}

		return result;
	}

	/// <summary>
	/// A non-zero code stamps the file and appends it to filesupdating; zero removes the first
	/// entry whose pathlocal matches exactly. The list is refreshed either way so row markers
	/// update.
	/// </summary>
	public void UpdateFile (localFileType file, int updating)
	{
		if (updating != 0) {
			file.updating = updating;
			filesupdating = filesupdating.Concat (new localFileType[]{ file }).ToArray ();
		} else {
			var tLst2 = new ArrayList (filesupdating);
			// Iterates the ArrayList while removing from it; the break right after Remove stops
			// the enumerator before it can notice the change.
			foreach (localFileType fileu in tLst2) {
				if (fileu.pathlocal == file.pathlocal) {
					tLst2.Remove (fileu);
					break;
				}
			}
			filesupdating = (localFileType[])tLst2.ToArray (typeof(localFileType));
		}

		GetFilesCurrent ();
	}

	/// <summary>
	/// Matches paths ignoring case and acts on the first match only: 0 marks it in sync, -1 drops
	/// it from fileslocal, and any other value changes nothing.
	/// </summary>
	public void UpdateFileState (localFileType file, int state)
	{
		for (int i = 0; i < fileslocal.Length; i++) {
			localFileType filel = fileslocal [i];
			if (filel.pathlocal.ToLower () == file.pathlocal.ToLower ()) {
				if (state == 0) {
					fileslocal [i].state = 0;
					break;
				} else if (state == -1) {
					var tLst2 = new ArrayList (fileslocal);
					tLst2.Remove (filel);
					fileslocal = (localFileType[])tLst2.ToArray (typeof(localFileType));
					break;
				}
			}
		}
	}

	/// <summary>
	/// Marks the file as downloading, requests it with the cloud path passed as JSON in the
	/// Dropbox-API-Arg header, and on success writes the bytes over pathlocal, creating missing
	/// directories. The marker is cleared after the callback runs, whatever the result.
	/// </summary>
	public IEnumerator Download (localFileType file, System.Action<bool> func)
	{
		UpdateFile (file, 1);
		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		// Non-ASCII characters are escaped so the header value stays ASCII.
		postHeader.Add ("Dropbox-API-Arg", "{\"path\": \"" + EncodeNonAsciiCharacters (file.pathcloud) + "\"}");
		postHeader.Add ("Content-Type", string.Empty);
		WWW www = new WWW ("https://content.dropboxapi.com/2/files/download", null, postHeader);

		yield return www;
		if (www.error != (string)null)
			func (false);
		else {
		// save to local
			string path = System.IO.Path.GetDirectoryName(file.pathlocal);

			if (!System.IO.Directory.Exists (path))
				System.IO.Directory.CreateDirectory (path);

			FileStream f = System.IO.File.Create (file.pathlocal);
			f.Write (www.bytes, 0, www.bytes.Length);
			f.Close ();
			func (true);

		}
		UpdateFile (file, 0);
	}

	/// <summary>
	/// Uploads the whole file read into memory, overwriting the cloud copy without renaming.
	/// </summary>
	public IEnumerator Upload (localFileType file, System.Action<bool> func)
	{
		UpdateFile (file, 2);
		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Dropbox-API-Arg", "{\"path\": \"" + EncodeNonAsciiCharacters (file.pathcloud) + "\",\"mode\": \"overwrite\",\"autorename\": false,\"mute\": false}");
		postHeader.Add ("Content-Type", "application/octet-stream");
		byte[] postData = File.ReadAllBytes (file.pathlocal);
		WWW www = new WWW ("https://content.dropboxapi.com/2/files/upload", postData, postHeader);

		yield return www;
		if (www.error != (string)null)
		{
			// On a rate-limit status it waits Retry-After seconds, clears the marker and starts a
			// fresh Upload; yield break keeps this run from calling the callback or clearing the
			// marker again.
			if (www.responseHeaders.ContainsKey("STATUS") && www.responseHeaders["STATUS"].IndexOf("HTTP/1.1 429 too_many_write_operations/")==0){
				int sec = int.Parse (www.responseHeaders ["RETRY-AFTER"]);
				yield return new WaitForSeconds (sec);
				UpdateFile (file, 0);
				StartCoroutine (Upload (file, func));
				yield break;
			} else {
				func (false);
			}
		}
		else
		{
			func (true);
		}
		UpdateFile (file, 0);
	}

	/// <summary>
	/// Deletes locally first, either a file or a directory; Directory.Delete without the recursive
	/// flag only removes empty directories. Then it deletes the cloud path.
	/// </summary>
	public IEnumerator Delete (localFileType file, System.Action<bool> func)
	{
		UpdateFile (file, 4);
		string path = file.pathlocal;
		bool localdelete = false;
		if (System.IO.File.Exists (path))
		{
			System.IO.File.Delete (path);
			localdelete = true;
		}
		else if (System.IO.Directory.Exists (path))
		{
			System.IO.Directory.Delete (path);
			localdelete = true;
		}

		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", "application/json");
		var postData = Encoding.ASCII.GetBytes ("{\"path\": \"" + EncodeNonAsciiCharacters (file.pathcloud) + "\"}");
		WWW www = new WWW ("https://api.dropboxapi.com/2/files/delete_v2", postData, postHeader);

		yield return www;
		if (www.error != (string)null)
		{
			// The rate-limit status text checked here differs from the one Upload checks; a
			// retried Delete finds the local copy already gone, so its localdelete is false.
			if (www.responseHeaders.ContainsKey("STATUS") && www.responseHeaders["STATUS"].IndexOf("HTTP/1.1 429 Too Many Requests")==0){
				int sec = int.Parse (www.responseHeaders ["RETRY-AFTER"]);
				yield return new WaitForSeconds (sec);
				UpdateFile (file, 0);
				StartCoroutine (Delete (file, func));
				yield break;
			} else {
				// Other errors report whether the local delete happened, so an entry that existed
				// only locally still counts as deleted.
				func (localdelete);
			}
		}
		else
		{
			func (true);
		}
		UpdateFile (file, 0);
	}

	public void InitStyles()
	{
		boxinfo_r = new GUIStyle (GUI.skin.box);
		boxinfo_r.normal.background = MakeTex (2, 2, new Color (1f, 0f, 0f, 0.25f));

		boxinfo_g = new GUIStyle (GUI.skin.box);
		boxinfo_g.normal.background = MakeTex (2, 2, new Color (0f, 1f, 0f, 0.25f));

		boxinfo_y = new GUIStyle (GUI.skin.box);
		boxinfo_y.normal.background = MakeTex (2, 2, new Color (1f, 1f, 0f, 0.25f));

		boxleft = new GUIStyle (GUI.skin.box);
		boxleft.alignment = TextAnchor.MiddleLeft;

		buttonleft = new GUIStyle (GUI.skin.button);
		buttonleft.alignment = TextAnchor.MiddleLeft;

	}

	/// <summary>
	/// Drawn on each GUI pass; left ctrl unlocks upload and delete buttons and left shift changes
	/// upload to the ↺ variant.
	/// </summary>
	public void windowDropbox ()
	{
		bool controlKeyLeft = Input.GetKey ("left ctrl");
		bool shiftKeyLeft = Input.GetKey ("left shift");

		if (boxinfo_r == null)
			InitStyles ();


		// Width and height in pixels of the small marker and action cells in each row.
		const int btw = 26;
		const int bth = 24;

		Color savedBackgroundColor;

		switch (DropboxStatus) {
		case DropboxStatusType.disconnected:
			GUILayout.BeginHorizontal ();
			// Opens the authorization page; the user then pastes the returned code into the text
			// field of the next state.
			if (GUILayout.Button ("Get token")) {
				Auth ();
				DropboxStatus = DropboxStatusType.getaccesstoken;
			}
			if (GUILayout.Button ("paste token")) {
				// Treats the clipboard text as an access token directly, skipping the code
				// exchange.
				StartCoroutine (TokenTest (ClipboardHelper.clipBoard));
				DropboxStatus = DropboxStatusType.connecting;
			}
			GUILayout.EndHorizontal ();

			break;
		case DropboxStatusType.getaccesstoken:

			DropboxToken = GUILayout.TextField (DropboxToken);
			if (GUILayout.Button ("ok")) {
				StartCoroutine (GetDropboxAccessToken ());
				DropboxStatus = DropboxStatusType.connecting;
			}

			if (GUILayout.Button ("cancel")) {
				DropboxStatus = DropboxStatusType.disconnected;
			}

			break;
		case DropboxStatusType.connecting:
			GUILayout.Box ("Dropbox connecting");

			break;
		case DropboxStatusType.folderselecting:

			GUILayout.Box ("Select game folder");
			// Choosing a folder sets the status to connected before SyncFolders, since SyncFolders
			// returns immediately unless connected.
			if (folders.entries != null) {
				foreach (folderType fo in folders.entries) {
					if (GUILayout.Button (fo.name)) {
						// Replacing entries does not disturb this foreach, which keeps enumerating
						// the array it started with.
						folders.entries = new folderType[0];
						DropboxGameFolder = fo.path_display;
						DropboxStatus = DropboxStatusType.connected;
						SyncFolders ();
						PlayerPrefs.SetString ("dropboxgamefolder", DropboxGameFolder);
						DropboxStatus = DropboxStatusType.connected;
					}
				}
			}

			break;
		case DropboxStatusType.connected:
			GUILayout.Box ("Dropbox connected");

			GUILayout.BeginHorizontal ();
			GUILayout.Box ("game folder");
			try {
				// Shows the last segment with its slash, e.g. "/Team/Game" gives "/Game"; if the
				// folder is null the catch resets it to empty.
				GUILayout.Box (DropboxGameFolder.Substring (DropboxGameFolder.LastIndexOf ("/")));
			} catch (Exception) {
				DropboxGameFolder = string.Empty;
			}
			GUILayout.EndHorizontal ();

			// Clearing the folder before SaveDropboxConfig makes it switch to folderselecting and
			// list the team folder again.
			if (GUILayout.Button ("Change game folder")) {
				folders.entries = new folderType[0];
				DropboxGameFolder = string.Empty;
				SaveDropboxConfig (DropboxToken);
			}

			GUILayout.Space (10);

			dropboxScrollPos = GUILayout.BeginScrollView (dropboxScrollPos);

			if (foldercurrent != string.Empty) {
				if (GUILayout.Button ("UP", GUILayout.Height (bth))) {
					// Drops the last segment: "/a/b" becomes "/a" and "/a" becomes "", which hides
					// this button.
					foldercurrent = foldercurrent.Substring (0, foldercurrent.LastIndexOf ("/"));
					GetFilesCurrent ();
				}
			}


			foreach (localFileType fo in filescurrent) {
			GUILayout.BeginHorizontal ();
				if (fo.type == 0) { // folder
					savedBackgroundColor = GUI.backgroundColor;
					if (fo.updating != 0) {
						// Folder rows test the code bit by bit and can show several markers,
						// whereas file rows below compare the exact value.
						if ((fo.updating & 1) != 0)
							GUILayout.Box ("↓", boxinfo_g, GUILayout.Width (btw));
						if ((fo.updating & 2) != 0)
							GUILayout.Box ("↑", boxinfo_y, GUILayout.Width (btw));
						if ((fo.updating & 4) != 0)
							GUILayout.Box ("x", boxinfo_r, GUILayout.Width (btw));
					}
					if (GUILayout.Button (fo.name, buttonleft, GUILayout.Height (bth))) {
						foldercurrent += "/" + fo.name;

						GetFilesCurrent ();
					}
					// Download is offered for states 1 and 2; upload for 1 and 3 only while left
					// ctrl is held and nothing is in progress, otherwise an inert box takes its
					// place.
					if (fo.state == 1 || fo.state == 2) {
						if (fo.updating == 0) {
							GUI.backgroundColor = Color.green;
							if (GUILayout.Button ("↓", GUILayout.Width (btw), GUILayout.Height (bth)))
								Downloads (fo);
						} else {
							GUILayout.Box ("↓", GUILayout.Width (btw));
						}
					}
					if (fo.state == 1 || fo.state == 3) {
						if (controlKeyLeft && fo.updating == 0) {
							GUI.backgroundColor = Color.yellow;
							if (GUILayout.Button ((!shiftKeyLeft) ? "↑" : "↺", GUILayout.Width (btw), GUILayout.Height (bth)))
								Uploads (fo, shiftKeyLeft);
						} else {
							GUILayout.Box ("↑", GUILayout.Width (btw));
						}
					}

					GUI.backgroundColor = savedBackgroundColor;


				} else if (fo.type == 1) {
					savedBackgroundColor = GUI.backgroundColor;

					if (fo.updating != 0) {
						if (fo.updating == 1)
							GUILayout.Box ("↓", boxinfo_g, GUILayout.Width (btw));
						else if (fo.updating == 2)
							GUILayout.Box ("↑", boxinfo_y, GUILayout.Width (btw));
						else if (fo.updating == 4)
							GUILayout.Box ("x", boxinfo_r, GUILayout.Width (btw));
					}
					
					// This local shadows the user field, so this.user is the signed-in account;
					// owned files are tinted green.
					userType user = GetOwner (fo);
				Color org = GUI.color;
				if (user.account_id == this.user.account_id)
					GUI.color = Color.green;
					GUILayout.Box (user.name.abbreviated_name, GUILayout.Width (btw), GUILayout.Height (bth));
				GUILayout.Box (fo.name, boxleft);
				GUI.color = org;

					

					// In-sync files get no transfer buttons.
					if (fo.state == 0) {
					} else if (fo.state == 1 || fo.state == 2) {
						if (fo.updating == 0) {
							GUI.backgroundColor = Color.green;
							if (GUILayout.Button ("↓", GUILayout.Width (btw), GUILayout.Height (bth))) {
								// A successful download marks the entry in sync in fileslocal.
								StartCoroutine (Download (fo, (bool result) => {
									if (result)
										UpdateFileState (fo, 0);
									else
										Debug.LogWarning ("Error while downloading");
								}));
							}
						} else {
							GUILayout.Box ("↓", GUILayout.Width (btw));
						}
					}
					if (fo.state == 1 || fo.state == 3) {
						if (controlKeyLeft && fo.updating == 0) {
							GUI.backgroundColor = Color.yellow;
							if (GUILayout.Button ("↑", GUILayout.Width (btw), GUILayout.Height (bth))) {
								StartCoroutine (Upload (fo, (bool result) => {
									if (result)
										UpdateFileState (fo, 0);
									else
										Debug.LogWarning ("Error while uploading");
								}));
							}
						} else {
							GUILayout.Box ("↑", GUILayout.Width (btw));
						}
					}


					GUI.backgroundColor = savedBackgroundColor;

				} else {
					Debug.LogWarning ("unknown entrie type : " + fo.type);
				}

				// Delete needs left ctrl and an idle row; folders go through Deletes, and a file
				// deleted successfully is removed from fileslocal with state -1.
				if (controlKeyLeft && fo.updating == 0) {
					savedBackgroundColor = GUI.backgroundColor;
					GUI.backgroundColor = Color.red;
					if (GUILayout.Button ("x", GUILayout.Width (btw), GUILayout.Height (bth))) {
						if (fo.type == 0) {
							Deletes (fo);
						} else if (fo.type == 1) {
							StartCoroutine (Delete (fo, (bool result) => {
								if (result)
									UpdateFileState (fo, -1);
								else
									Debug.LogWarning ("Error while deleting");
							}));
						}
					}
					GUI.backgroundColor = savedBackgroundColor;
				} else {
					GUILayout.Box ("x", GUILayout.Width (btw), GUILayout.Height (bth));
				}


				GUILayout.EndHorizontal ();
			}

			GUILayout.EndScrollView ();
			break;
		}

		GUILayout.FlexibleSpace ();
		// Holding left shift shows a button that copies the current token to the clipboard.
		if (Input.GetKey ("left shift")) {
			if (GUILayout.Button ("copy token")) {
				ClipboardHelper.clipBoard = DropboxToken;
			}
		}
	}

	/// <summary>
	/// Checks a token by listing up to 100 mountable shared folders; it needs exactly one team
	/// folder among them and only then stores the token through SaveDropboxConfig. Any error sets
	/// the status to disconnected.
	/// </summary>
	public IEnumerator TokenTest (string token)
	{
		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Authorization", "Bearer " + token);
		postHeader.Add ("Content-Type", "application/json");
		var postData = Encoding.ASCII.GetBytes ("{\"limit\": 100,\"actions\": []}");
		WWW www = new WWW ("https://api.dropboxapi.com/2/sharing/list_mountable_folders", postData, postHeader);

		yield return www;
		if (www.error != null)
		{
			Debug.Log(www.error+" "+www.text);
			DropboxStatus = DropboxStatusType.disconnected;
		}
		else
		{
			sharedfolders = JsonMapper.ToObject<sharedfoldersType> (www.text);
			int foundteamfolders = 0;
			foreach(sharedfolderType sfo in sharedfolders.entries)
			{
				if (sfo.is_team_folder)
				{
					teamfolder = sfo;
					foundteamfolders++;
				}
			}

			// Both zero and several team folders end here, since teamfolder must name a single
			// root.
			if (foundteamfolders != 1)
			{
				Debug.LogWarning("найдено больше одной общей папки, требуется дополнительное программирование");
				DropboxStatus = DropboxStatusType.disconnected;
				yield break;
			}
			SaveDropboxConfig (token);
		}
	}

	/// <summary>
	/// Exchanges the authorization code held in DropboxToken for an access token through the OAuth
	/// token endpoint, then checks that token with TokenTest.
	/// </summary>
	public IEnumerator GetDropboxAccessToken()
	{
		Dictionary<string, string> postHeader = new Dictionary<string, string>();		
		postHeader.Add ("Content-Type", "application/x-www-form-urlencoded");
		string dataString = "client_id=" + "YOUR_APP_KEY" + "&client_secret=" + "YOUR_APP_SECRET" + "&code=" + DropboxToken + "&grant_type=authorization_code";
		byte[] postData = Encoding.ASCII.GetBytes(dataString);
		WWW www = new WWW("https://api.dropboxapi.com/oauth2/token", postData, postHeader);
		
		yield return www;
		if (www.error != null)
		{
			Debug.Log (www.error + " " + www.text);
			DropboxStatus = DropboxStatusType.disconnected;
		}
		else
		{
			var result = JsonMapper.ToObject<autorizationTokenType> (www.text);
			StartCoroutine (TokenTest (result.access_token));
		}
	}

	/// <summary>
	/// Resets the merged list and browse path before loading, so a re-setup starts from the game
	/// folder root.
	/// </summary>
	public void SetupDropbox()
	{
		fileslocal = new localFileType[0];
		foldercurrent = string.Empty;
		DropboxStatus = DropboxStatusType.connecting;
		LoadDropboxConfig ();
	}

	public void LoadDropboxConfig()
	{
		DropboxToken = PlayerPrefs.GetString ("dropboxaccesstoken", string.Empty);
		DropboxGameFolder = PlayerPrefs.GetString ("dropboxgamefolder", string.Empty);

		// With no stored token, the panel offers the two ways to obtain one; a stored token is
		// checked again before use.
		if (DropboxToken == string.Empty) {
			DropboxStatus = DropboxStatusType.disconnected;
			return;
		}

		StartCoroutine (TokenTest (DropboxToken));
	}

	/// <summary>
	/// Persists the token, then lists "/" plus the team folder name without recursion for selection
	/// if no game folder is set, otherwise connects and syncs.
	/// </summary>
	public void SaveDropboxConfig (string token)
	{
		PlayerPrefs.SetString ("dropboxaccesstoken", token);
		DropboxToken = token;
		DropboxStatus = DropboxStatusType.folderselecting;
		if (DropboxGameFolder == string.Empty)
			StartCoroutine (GetGameFolders ("/" + teamfolder.name, false));
		else {
			DropboxStatus = DropboxStatusType.connected;
			SyncFolders ();
		}
	}

	/// <summary>
	/// Lists one folder into folders for the selection buttons. Roots under a previously failed
	/// root are skipped, and a failure records this root.
	/// </summary>
	public IEnumerator GetGameFolders(string root, bool recursive)
	{
		if (localfolderonly != string.Empty) // если уже найдена папка то не искать остальные родительские
		if (root.IndexOf(localfolderonly) == 0)
			yield break;

		Dictionary<string, string> postHeader = new Dictionary<string, string>();

		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", "application/json");
		string json = "{\"path\": \"" + EncodeNonAsciiCharacters(root) + "\",\"recursive\": " + ((!recursive) ? "false" : "true") + ",\"include_media_info\": false,\"include_deleted\": false,\"include_has_explicit_shared_members\": false,\"include_mounted_folders\": true}";
		byte[] postData = Encoding.ASCII.GetBytes (json);
		WWW www = new WWW ("https://api.dropboxapi.com/2/files/list_folder", postData, postHeader);
		
		yield return www;
		if (www.error != null) {
			localfolderonly = root;
		} else {
			localfolderonly = string.Empty;
			folders = JsonMapper.ToObject<foldersType> (www.text);
			if (folders.has_more) {
				print ("HAS MORE!");
				// FindNext only logs later pages, so folders keeps just the first page.
				StartCoroutine (FindNext (folders.cursor));
			}
		}
	}

	/// <summary>
	/// Follows the listing cursor page by page until has_more is false, logging each page.
	/// </summary>
	public IEnumerator FindNext (string cursor)
	{
		Dictionary<string, string> postHeader = new Dictionary<string, string> ();

		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", "application/json");
		var postData = Encoding.ASCII.GetBytes ("{\"cursor\": \"" + cursor + "\"}");
		WWW www = new WWW ("https://api.dropboxapi.com/2/files/list_folder/continue", postData, postHeader);

		yield return www;
		if (www.error != null) {
			Debug.Log (www.error + " " + www.text);
		} else {
			Debug.Log ("Success!");
			print (Regex.Unescape (www.text));
			foldersType continuefolders = JsonMapper.ToObject<foldersType> (www.text);
			print (continuefolders.cursor);
			print (continuefolders.has_more);
			print (continuefolders.entries.Length);
			if (continuefolders.has_more)
				StartCoroutine (FindNext (continuefolders.cursor));
		}
	}

	public string EncodeNonAsciiCharacters(string value) {
		StringBuilder sb = new StringBuilder();
		char c;
		foreach( var item in value )
		{
			c = item;
			if( c > 127 ) {
				string encodedValue = "\\u" + ((int) c).ToString("x4");
				sb.Append(encodedValue);
			} else {
				sb.Append(c);
			}
		}

		return sb.ToString();
	}

	public string GetFileHash(FileInfo f){
		return GetFileHash (f.FullName);
	}

	/// <summary>
	/// Streams the file in 1024-byte chunks through DropboxContentHasher, finishes with an empty
	/// block and returns hex, the form CompareFiles compares with content_hash.
	/// </summary>
	public string GetFileHash(string f){

		DropboxContentHasher algorithm = new DropboxContentHasher();

		Byte[] buf = new Byte[1024];
		FileStream stream = File.OpenRead(f);

		while (true)
		{
			int length = stream.Read(buf, 0, buf.Length);
			if (length <= 0)
				break;
			algorithm.TransformBlock(buf, 0, length, buf, 0);
		}
		stream.Close();

		algorithm.TransformFinalBlock(new Byte[0], 0, 0);
		string result = DropboxContentHasher.ToHex(algorithm.Hash);
		return result;
	}

	/// <summary>
	/// Requests the account in parallel with an ignored callback, scans local files synchronously,
	/// then lists the cloud; only a successful listing leads to compare, refresh and a new long
	/// poll.
	/// </summary>
	public void SyncFolders(){
		if (DropboxStatus != DropboxStatusType.connected) return;
		StartCoroutine (GetUserAccount ((bool b) => {
			}));


		GetFolderLocal ();

		StartCoroutine (GetFolderCloud ((bool result) => {
			if (result)
			{
				CompareFiles();
				GetFilesCurrent();

				StartCoroutine(WaitForChanges());
			}
		}));
	}

	/// <summary>
	/// Collects every file under streamingAssets except .meta as local-only. E.g. root
	/// "C:/p/StreamingAssets", file "C:/p/StreamingAssets/lvl/a.txt" and game folder "/Team/Game"
	/// give pathcloud "/Team/Game/lvl/a.txt". Each file is hashed on every sync.
	/// </summary>
	public void GetFolderLocal(){

		string[] files = System.IO.Directory.GetFiles(Application.streamingAssetsPath, "*.*", SearchOption.AllDirectories);
		fileslocal_tmp = new localFileType[0];

		foreach (string p in files) {
			if (p.EndsWith (".meta")) // exclude meta from unity
				continue;
			var t = new localFileType ();
			t.type = 1;
			t.state = 3; // local

			// Backslashes become slashes so the path can be compared with cloud paths.
			t.pathlocal = p.Replace("\\","/");
			t.pathcloud = DropboxGameFolder + t.pathlocal.Substring (Application.streamingAssetsPath.Length);
			t.name = Path.GetFileName (t.pathlocal);
			t.hash = GetFileHash (t.pathlocal);
			t.modified_by = "own";
			fileslocal_tmp = fileslocal_tmp.Concat (new localFileType[]{
				t
			}).ToArray ();
		}			
	}

	/// <summary>
	/// Lists the game folder recursively into filescloud; the callback gets false on error.
	/// </summary>
	public IEnumerator GetFolderCloud(System.Action<bool> f)
	{
		Dictionary<string, string> postHeader = new Dictionary<string, string>();

		postHeader.Add ("Authorization", "Bearer " + DropboxToken);
		postHeader.Add ("Content-Type", "application/json");
		string json = "{\"path\": \"" + EncodeNonAsciiCharacters(DropboxGameFolder) + "\",\"recursive\": true,\"include_media_info\": false,\"include_deleted\": false,\"include_has_explicit_shared_members\": false,\"include_mounted_folders\": true}";
		byte[] postData = Encoding.ASCII.GetBytes (json);
		WWW www = new WWW ("https://api.dropboxapi.com/2/files/list_folder", postData, postHeader);

		yield return www;
		if (www.error != null) {
			Debug.Log (www.error + " " + www.text);
			if (f != null)
				f (false);
		} else {
			// ".tag" is renamed to "tag" so JsonMapper can fill the tag field, since a C# member
			// name cannot contain a dot. Only the first page is read; has_more just logs a
			// warning.
			filescloud = JsonMapper.ToObject<foldersType> (www.text.Replace ("\".tag\"", "\"tag\""));
			if (f != null)
				f (true);
			if (filescloud.has_more)
				Debug.LogWarning ("HAS MORE!");
		}
	}

	/// <summary>
	/// For each cloud file (folders skipped), finds the local entry with the same path ignoring
	/// case; equal hashes give state 0 and different ones give 1, and the entry takes the cloud
	/// casing and modifier. Unmatched cloud files are added as state 2, unmatched local ones keep
	/// 3. The distinct modifier ids are then looked up to fill owners.
	/// </summary>
	public void CompareFiles ()
	{
		string[] tLst = new string[0];

		foreach (folderType fo in filescloud.entries) {
			if (fo.tag == "folder")
				continue;
			bool flagfindfile = false;
			for (int j = 0; j < fileslocal_tmp.Length; j++) {
				localFileType fi = fileslocal_tmp [j];
				// E.g. cloud "/Team/Game/LVL/A.txt" matches the local file
				// ".../StreamingAssets/lvl/a.txt".
				if (fo.path_display.ToLower () == (DropboxGameFolder + fi.pathlocal.Substring (Application.streamingAssetsPath.Length)).ToLower ()) {
					flagfindfile = true;

					fileslocal_tmp [j].state = ((fo.content_hash == fi.hash) ? 0 : 1);
					fileslocal_tmp [j].pathcloud = fo.path_display;
					fileslocal_tmp [j].modified_by = fo.sharing_info.modified_by;
					if (!tLst.Contains (fileslocal_tmp [j].modified_by))
						tLst = tLst.Concat (new string[]{ fileslocal_tmp [j].modified_by }).ToArray ();
					break;
				}
			}




			if (!flagfindfile) {
				var t = new localFileType ();
				t.type = 1;
				t.state = 2; // cloud

				t.pathcloud = fo.path_display;
				// Derives the local path by replacing the game folder prefix with the
				// streamingAssets root.
				t.pathlocal = Application.streamingAssetsPath + t.pathcloud.Substring (DropboxGameFolder.Length);
				t.name = fo.name;
				t.hash = fo.content_hash;
				t.modified_by = fo.sharing_info.modified_by;
				if (!tLst.Contains (t.modified_by))
					tLst = tLst.Concat (new string[]{ t.modified_by }).ToArray ();

				fileslocal_tmp = fileslocal_tmp.Concat (new localFileType[]{
					t
				}).ToArray ();
			}
		}

		fileslocal = fileslocal_tmp;

		StartCoroutine (GetUsersAccount (tLst, (bool b) => {
		}));
	}

	/// <summary>
	/// Long-polls the cursor with a 30-second timeout and no Authorization header. Errors are
	/// parsed and logged, then polling restarts; a change waits until no upload (2) or delete (4)
	/// is in progress, checking every half second, and then resyncs, which polls again. Downloads
	/// do not hold up the resync.
	/// </summary>
	public IEnumerator WaitForChanges ()
	{
		var postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Content-Type", "application/json");
		string json = "{\"cursor\": \"" + filescloud.cursor + "\",\"timeout\": 30}";
		byte[] postData = Encoding.ASCII.GetBytes (json);
		WWW www = new WWW ("https://notify.dropboxapi.com/2/files/list_folder/longpoll", postData, postHeader);

		yield return www;
		if (www.error != null) {
			Debug.LogWarning (www.error);
			ErrorLongpollType error = JsonMapper.ToObject<ErrorLongpollType> (www.text);
			Debug.LogWarning (error.error_summary);
			Debug.LogWarning (error.access_type.tag);

		} else {
			changesType result = JsonMapper.ToObject<changesType> (www.text);
			if (result.changes) {
				float tmr = Time.realtimeSinceStartup;
				while (true) {
					bool updating = false;
					foreach (localFileType fu in filesupdating)
						if (fu.updating == 2 || fu.updating == 4)
							updating = true;
					if (updating)
						yield return new WaitForSeconds (0.5f);
					if (!updating)
						break;
				}

				SyncFolders ();
				yield break;
			}
		}
		StartCoroutine (WaitForChanges ());
	}

	/// <summary>
	/// Bubble sort in place by pathlocal using culture-sensitive CompareTo; swapped is true when a
	/// pass made no swap, so the loop repeats until the array is ordered. It returns the same array
	/// it was given.
	/// </summary>
	public localFileType[] Sort (localFileType[] files)
	{
		bool swapped = false;


		while (!swapped) {
			swapped = true;
			for (int i = 1; i < files.Length; i++) {
				if (files [i].pathlocal.CompareTo (files [i - 1].pathlocal) < 0) {
					localFileType tmp = files [i];
					files [i] = files [i - 1];
					files [i - 1] = tmp;
					swapped = false;
				}
			}
		}

		return files;
	}

}
