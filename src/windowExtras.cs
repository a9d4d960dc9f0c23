/*
 * A Unity UI window with six content pages: wallpaper, concept art, morph, collectables, alchemy
 * and guide. Awake caches the page transforms. Start localizes labels and builds clickable
 * thumbnails from JPG files under the streaming assets "CE" folder. Show locks clicks elsewhere
 * and starts UpdateCycle, which reads `currentPage` (set by btnSelect) to route the mouse wheel to
 * the right slider. Clicking a thumbnail runs wpClick, which opens the full image in "window/big"
 * and records `imagePath`; wpSet and wpcaSave later read that path.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Collections;
using System.IO;
using Boo.Lang.Runtime;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Drawing.Imaging;

[System.Serializable]
public class windowExtras : ui_window
{
	/// <summary>
	/// Assigned in Awake, so it refers to whichever window instance ran Awake last.
	/// </summary>
	public static windowExtras instance;
	/// <summary>
	/// Set by wpClick before the file is opened, so it holds the attempted path even when loading
	/// fails; wpSet and wpcaSave read it.
	/// </summary>
	string imagePath;
	/// <summary>
	/// Read by UpdateCycle to choose a slider and by wpcaSave to choose wallpaper or concept-art
	/// naming.
	/// </summary>
	Pages currentPage = Pages.Menu;
	Transform root_content;
	Transform root_buttons;
	Transform morphScroll;
	Transform guideMenuScroll;
	Transform guideContentScroll;
	Transform wallpaperScroll;
	Transform conceptartScroll;
	Transform alchemyScroll;
	Text guideContentTxt;
	/// <summary>
	/// Matches the numeric names of the guide buttons and selects the guide image file and text
	/// key.
	/// </summary>
	int selectedGuideLevel = 0;
	Text count;
	string CollectedString;
	string AlchemyString;
	string[] AlchemyText;
	/// <summary>
	/// Toggled between 0 and 1 by wpSet so consecutive wallpapers are written to two alternating
	/// temp files.
	/// </summary>
	int wallpaperCounter = 0;
	public Font font;


	public override void Awake ()
	{
		base.Awake();
		instance=this;
		
		// All later lookups depend on these hierarchy paths; a missing child gives null and a
		// NullReferenceException on first use.
		root_content = transform.FindChild("window/content/up/content");
		root_buttons = transform.FindChild("window/content/up/buttons");
		morphScroll = root_content.FindChild("morph/mask/root");		
		guideMenuScroll = root_buttons.FindChild("guideButtons");
		guideContentScroll = root_content.FindChild("guide/content");
		guideContentTxt = (Text)root_content.FindChild("guide/content/txt").GetComponent(typeof(Text));
		wallpaperScroll = root_content.FindChild("wallpaper/root");
		conceptartScroll = root_content.FindChild("conceptart/root");
		alchemyScroll = root_content.FindChild("alchemy/root");
		count = (Text)root_content.parent.FindChild("count").GetComponent(typeof(Text));		
	}

	public override void Start ()
	{
		base.Start();
		
		// Skips setup outside play mode and when the CE game mode is off.
		if (!Application.isPlaying) return;
		if (!GameModes.instance.CE) return;
				
		// Passing true includes inactive children, so labels on hidden pages are localized too.
		foreach(Text t in GetComponentsInChildren(typeof(Text), true)){
			if(iUI.instance.Language == Language_js.German) {
				if( t.text == "UI.CE.btnSet"  || t.text =="UI.CE.btnSave" ) t.fontSize = 16;
			}
			// Any label text starting with "UI." is treated as a localization key and replaced by
			// its translation.
			if(t.text.IndexOf("UI.")==0 || t.text.IndexOf("UI.Item_")==0 ) t.text = LanguageManager_js.GetText(t.text);
		}
		
		CollectedString = LanguageManager_js.GetText("UI.CE.Collected");
		
		
		// Thumbnails are scaled 2x, so each wallpaper row is (163+10)*2 = 346 units below the
		// previous one; for example, i=3 sits at y = -692.
		Vector2 size = new Vector2(289,163);
		UnityEngine.EventSystems.EventTrigger.Entry entry = null;
		UnityEngine.EventSystems.EventTrigger trigger = null;
		Texture2D tex = null;
		FileStream fileStream = null;
		BinaryReader fileRead = null;
		byte[] bin = null;
		// Loads 1.jpg through 9.jpg; the first file that is missing or fails ends the loop, so
		// files after a gap in the numbering are never shown.
		for (int i=1; i<10; i++){
			try {
				fileStream = new FileStream(Application.streamingAssetsPath+"/CE/wallpaper/"+i.ToString()+".jpg", FileMode.Open, FileAccess.Read, FileShare.Read);
				
				fileRead = new BinaryReader(fileStream);
				// Reads at most 10,000,000 bytes of the file.
				bin = fileRead.ReadBytes(10*1000*1000);
				
				// LoadImage resizes the 1x1 placeholder texture to the decoded image size.
				tex = new Texture2D(1, 1);
				tex.LoadImage(bin);
				
				var wp = new GameObject("wp"+i);
				wp.AddComponent(typeof(Image));
				wp.GetComponent<Image>().sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width, tex.height)/2); 
				wp.transform.SetParent(root_content.FindChild("wallpaper/root"));
				wp.transform.localPosition = new Vector2(0, (i-1)*(size.y+10) *-2);
				wp.transform.localScale = Vector3.one*2;
				wp.GetComponent<RectTransform>().sizeDelta = size;
				wp.layer = LayerMask.NameToLayer("UI");
				
				entry = new UnityEngine.EventSystems.EventTrigger.Entry();
				entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick;
				// `wp` is declared inside the loop body, so each closure captures its own
				// thumbnail object.
				entry.callback.AddListener((eventData) => {wpClick(wp);});
				trigger = (UnityEngine.EventSystems.EventTrigger)wp.AddComponent(typeof(UnityEngine.EventSystems.EventTrigger));
				trigger.delegates = new System.Collections.Generic.List<UnityEngine.EventSystems.EventTrigger.Entry>();
				trigger.delegates.Add(entry);

			} catch (System.Exception) {
				tex=null;
				break;
			} 
		} 
		
		// Concept art rows are spaced (214+10)*2 = 448 units apart, and files 1.jpg to 8.jpg are
		// tried.
		size = new Vector2(260,214);
		for (int i=1; i<9; i++){
			try {
				fileStream = new FileStream(Application.streamingAssetsPath+"/CE/conceptart/"+i.ToString()+".jpg", FileMode.Open, FileAccess.Read, FileShare.Read);
				fileRead = new BinaryReader(fileStream);
				bin = fileRead.ReadBytes(10*1000*1000);
				tex = new Texture2D(1, 1);
				tex.LoadImage(bin);
				var ca = new GameObject("ca"+i.ToString());
				ca.AddComponent(typeof(Image));
				ca.GetComponent<Image>().sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width, tex.height)/2); 
				ca.transform.SetParent(root_content.FindChild("conceptart/root"));
				ca.transform.localPosition = new Vector2(0, (i-1)*(size.y+10) *-2);
				ca.transform.localScale = Vector3.one*2;
				ca.GetComponent<RectTransform>().sizeDelta = size;
				ca.layer = LayerMask.NameToLayer("UI");
				
				entry = new UnityEngine.EventSystems.EventTrigger.Entry();
				entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick;
				// Concept-art thumbnails share wpClick; it tells the two apart by the name of the
				// thumbnail's grandparent.
				entry.callback.AddListener((eventData) => {wpClick(ca);});
				trigger = (UnityEngine.EventSystems.EventTrigger)ca.AddComponent(typeof(UnityEngine.EventSystems.EventTrigger));
				trigger.delegates = new System.Collections.Generic.List<UnityEngine.EventSystems.EventTrigger.Entry>();
				trigger.delegates.Add(entry);

			} catch (System.Exception) {
				tex=null;
				break;
			} 
		} 
		

		SetupGuideButtons();

		// Numbers the morph grid: index i goes to row i/5+1, column i%5+1. For example, i=7 labels
		// cell "2/3" with "8".
		for (int i=0; i<CEController.instance.MorphObjects.Length; i++) {
				((Text)morphScroll.FindChild((i/5+1).ToString()+"/"+((int)(i%5+1)).ToString()).GetChild(0).GetChild(0).GetComponent(typeof(Text))).text = (i+1).ToString();
		}
		
	}

	public override void Show ()
	{
		// Locks clicks to this window's transform; Hide releases the lock.
		clickManager.instance.Lock(transform);
		base.Show();
		// The coroutine runs until windowState becomes closed.
		StartCoroutine(UpdateCycle());

		// Inside a level, the window opens straight on the guide for the current level and stops
		// the level music; otherwise every page is hidden, leaving the page menu.
		if(GameController.instance.levelLoaded){
			btnSelect(root_buttons.FindChild("ui/guide").gameObject);
			selectedGuideLevel = CEController.instance.GetLevelIndexByName(GameController.instance.LevelName);				
			CallSound.instance.StopLevelMusic();
			SetupGuide();
		}
		else {
			HideAllMenus();
		}
	}
	public override void Hide ()
	{
		clickManager.instance.Unlock();
		base.Hide();
	}
	
	public virtual void Ok ()
	{
		Hide();
	}

	/// <summary>
	/// With a level loaded, Back closes the window and resumes the level music; otherwise it
	/// returns to the wallpaper page.
	/// </summary>
	public virtual void Back ()
	{
		if(GameController.instance.levelLoaded){
			Hide();
			CallSound.instance.PlayLevelMusic();
		}
		else {
			btnSelect(root_buttons.FindChild("ui/wallpaper").gameObject);
		}
	}
	/// <summary>
	/// Polls the mouse wheel every frame while the window is open and moves the active page's
	/// slider. The multipliers differ per page: 200 for morph, 400 for wallpaper and concept art,
	/// 300 for alchemy.
	/// </summary>
	public virtual IEnumerator UpdateCycle ()
	{	
		var morphSlider = (Slider)root_content.FindChild("morph/slider").GetComponent(typeof(Slider));
		var guideSlider1 = (Slider)root_buttons.FindChild("guideSlider").GetComponent(typeof(Slider));
		var guideSlider2 = (Slider)root_content.FindChild("guide/slider").GetComponent(typeof(Slider));		
		var wallpaperSlider = (Slider)root_content.FindChild("wallpaper/slider").GetComponent(typeof(Slider));
		var conceptartSlider = (Slider)root_content.FindChild("conceptart/slider").GetComponent(typeof(Slider));
		var alchemySlider = (Slider)root_content.FindChild("alchemy/slider").GetComponent(typeof(Slider));
		while (windowState != WindowState.closed){
			var scroll = Input.GetAxis("Mouse ScrollWheel");
			if(scroll!=0){
				if(currentPage == Pages.Morph)
					morphSlider.value -= scroll * 200;
				else if(currentPage == Pages.Guide)
				{
					// The guide page is split by cursor x. Between -490 and -190 the wheel scrolls
					// the button list; between -190 and 490 it scrolls the content at a factor of
					// 2. The bounds are exclusive, so x = -190 scrolls neither.
					if(cursor.pos().x>-490 && cursor.pos().x<-190) guideSlider1.value -= scroll * 200;
					if(cursor.pos().x>-190 && cursor.pos().x<490 ) guideSlider2.value -= scroll * 2;
				}				
				else if(currentPage == Pages.Wallpaper)
					wallpaperSlider.value -= scroll * 400;					
				else if(currentPage == Pages.Conceptart)
					conceptartSlider.value -= scroll * 400;									
				else if(currentPage == Pages.Alchemy)
					alchemySlider.value -= scroll * 300;					
			}			
			yield return null;
		}
	}

	/// <summary>
	/// Deactivates all six pages and returns true if any of them had been active.
	/// </summary>
	public virtual bool HideAllMenus ()
	{
		bool returnValue=false;
		foreach ( string s in new string[] {"wallpaper" ,"conceptart" ,"morph" ,"collectables" ,"alchemy" ,"guide"}){
			Transform ob = root_content.FindChild(s);
			if(ob.active) returnValue=true;
			ob.active=false;
		}
		return returnValue;
	}

	/// <summary>
	/// `ob.name` must match both a child of root_content and a page case. The guide page swaps the
	/// normal buttons and OK for the guide buttons, guide slider and Back.
	/// </summary>
	public virtual void btnSelect (GameObject ob)
	{
		bool musicPlay = HideAllMenus();
		root_content.FindChild(ob.name).active=true;
		root_buttons.FindChild("ui").gameObject.SetActive(ob.name != "guide");
		root_buttons.FindChild("guideButtons").gameObject.SetActive(ob.name == "guide");
		root_buttons.FindChild("guideSlider").gameObject.SetActive(ob.name == "guide");		
		transform.FindChild("window/content/down/ButtonOk").gameObject.SetActive(ob.name != "guide");
		transform.FindChild("window/content/down/ButtonBack").gameObject.SetActive(ob.name == "guide");
		// An unmatched name leaves the page set to Menu.
		currentPage = Pages.Menu;
		count.gameObject.SetActive(false);
		switch(ob.name)
		{
			case "morph":
				currentPage = Pages.Morph;
				SetupMorph();
				break;
			case "collectables":
				currentPage = Pages.Collectables;
				SetupCollectables();				
				break;
			case "alchemy":
				currentPage = Pages.Alchemy;			
				break;
			case "guide":
				currentPage = Pages.Guide;
				SetupGuide();
				break;
			case "wallpaper":
				currentPage = Pages.Wallpaper;
				break;
			case "conceptart":
				currentPage = Pages.Conceptart;
				break;
		}	
		
	}
	
	public virtual void wpClick (GameObject ob)
	{
		// A thumbnail's parent is "root" and its grandparent is "wallpaper" or "conceptart", which
		// names the image folder.
		string folder = ob.transform.parent.parent.name;
		Vector2 bgsize = new Vector2(1366,768);
		FileStream fileStream = null;
		BinaryReader fileRead = null;
		byte[] bin = null;
		Texture2D tex = null;
		
		// Wallpapers on screens wider than 1.5:1 (for example 16:9, about 1.78) come from the
		// folder root; narrower screens use the "_" subfolder. Concept art always uses the root.
		string aspect = (folder =="conceptart") ? "/" : (Camera.mainCamera.aspect>1.5f) ? "/" : "/_/";
		
		try {	
			
			// Takes the third character of the thumbnail name, so "wp3" and "ca3" both give "3".
			imagePath =  Application.streamingAssetsPath+"/CE/"+folder+aspect+ob.name.Substring(2,1)+".jpg";
			fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			fileStream.Seek (0, SeekOrigin.Begin);
			fileRead = new BinaryReader(fileStream);
			bin = fileRead.ReadBytes(10*1000*1000);
			tex = new Texture2D(1, 1);
			tex.LoadImage(bin);
		} catch (System.Exception) {	
			tex=null;	
		} 		
		
		// A failed load prints a message and opens nothing.
		if(!tex) {print(folder + " not found");return;}
		
		var size = new Vector2(tex.width, tex.height);
		GameObject curimg = new GameObject("wp");
		curimg.AddComponent(typeof(Image));
		curimg.GetComponent<Image>().sprite = Sprite.Create (tex, new Rect(0, 0, size.x, size.y), size/2);
		curimg.GetComponent<RectTransform>().sizeDelta = size;
		curimg.transform.SetParent(transform.FindChild("window/big"));
		// Sibling index 1 places the image after the first child of "window/big" and before the
		// rest, such as the Set and Save buttons.
		curimg.transform.SetSiblingIndex(1);
		curimg.transform.localPosition = new Vector3(0,0,0);
		curimg.layer = LayerMask.NameToLayer("UI");
		
		// With `musicPlay` false, a wallpaper shows Set at x=-100 and Save at x=100, while concept
		// art hides Set and centers Save at 0.
		bool musicPlay = false;
		var btnSet = curimg.transform.parent.FindChild("btnSet");
		var btnSave = curimg.transform.parent.FindChild("btnSave");		
		bool showSet = (folder =="conceptart" || musicPlay) ? false : true;
		btnSet.gameObject.SetActive(showSet);
		var setpos = btnSet.localPosition;
		setpos.x =(folder =="conceptart") ? 0 : -100; btnSet.localPosition = setpos;
		var savepos = btnSave.localPosition;
		savepos.x =(folder =="conceptart") ? 0 : (musicPlay) ? 0 : 100; btnSave.localPosition = savepos;
		

		// Scales the image to a height of 768; for example, a 1080-pixel-high image gets a scale
		// of about 0.711.
		float localscale = bgsize.y/size.y;
		curimg.transform.localScale = new Vector2 (localscale,localscale);	
		// The collider covers the whole image, so a click anywhere on it triggers wallpaperClose
		// through `clickable`.
		curimg.AddComponent(typeof(BoxCollider));
		((BoxCollider)curimg.GetComponent(typeof(BoxCollider))).size = new Vector3(size.x, size.y, 1);
		curimg.AddComponent(typeof(clickable));		
		((clickable)curimg.GetComponent(typeof(clickable))).OnClick = wallpaperClose;

		transform.FindChild("window/big").active = true;
	}
	
	public virtual void wallpaperClose (GameObject ob)
	{
		StartCoroutine(_wallpaperClose(ob));
	}
	
	/// <summary>
	/// Waits one frame, then destroys the large image and hides "window/big".
	/// </summary>
	public virtual IEnumerator _wallpaperClose (GameObject ob)
	{
		yield return null;
		Destroy(ob);
		transform.FindChild("window/big").active = false;
	}	
	
	/// <summary>
	/// Decodes `imagePath` with System.Drawing, saves it as a BMP in the temp folder and applies it
	/// with Fill style. Because of the toggle, the first call writes el_wallpaper_1.bmp. Any
	/// exception only prints a message.
	/// </summary>
	public virtual void wpSet ()
	{
		print("set wallpaper: "+imagePath);
		FileStream fileStream = null;		
		try {	
			fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);		
			System.Drawing.Image returnImage = System.Drawing.Image.FromStream(fileStream);
			wallpaperCounter = (wallpaperCounter==1) ? 0 : 1;
			string path = Path.Combine(Path.GetTempPath(), "el_wallpaper_"+wallpaperCounter+".bmp");
			returnImage.Save(path, ImageFormat.Bmp);
			print(path);
			Wallpaper.Set(path, Wallpaper.Style.Fill);
		} catch (System.Exception) {
			print("can't set wallpaper");
		} 
	}
	
	/// <summary>
	/// The image number is the character just before ".jpg"; for example, ".../wallpaper/3.jpg"
	/// gives "3". The copy goes to the Documents folder and FileMode.Create overwrites an existing
	/// file. There is no try block here, so I/O errors propagate.
	/// </summary>
	public virtual void wpcaSave ()
	{
		bool wp = currentPage == Pages.Wallpaper;
		print("save "+((wp) ? "wallpaper" : "concept art")+": "+imagePath);
		string imageno = imagePath.Substring(imagePath.Length-5,1);
		FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		BinaryReader fileRead = new BinaryReader(fileStream);
		byte[] bin = fileRead.ReadBytes(10*1000*1000);
		string myDocumentPath = Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
		myDocumentPath = Path.Combine(myDocumentPath,"Elven_Legend_8_"+((wp) ? "Wallpaper" : "ConceptArt")+"_"+imageno+".jpg");
		print(myDocumentPath);
		FileStream wpcon = File.Open(myDocumentPath, FileMode.Create);
		var binwp = new BinaryWriter(wpcon);
		binwp.Write(bin);
		wpcon.Close();
		iUI.instance.ShowNotification("UI."+((wp) ? "Wallpaper" : "Conceptart")+"Save");
	}

	/// <summary>
	/// Groups the CollectThird flags by tens into six counters; for example, index 23 counts toward
	/// group 2, shown on label "3". Any index of 60 or higher would throw IndexOutOfRangeException.
	/// </summary>
	public virtual void SetupCollectables ()
	{
		count.gameObject.SetActive(true);
		Transform CollectMask = root_content.FindChild("collectables/mask/root");
		int active;
		int[] ActiveNum = new int[6];		
		for (active=0; active<CEController.instance.CollectThird.Length; active++) {
			if(CEController.instance.CollectThird[active]) ActiveNum[(int)(active/10)]++;
		}
		int total=0;
		for (active=0; active<6; active++) {
			var Num = (Text)CollectMask.FindChild((active+1).ToString()).GetChild(0).GetComponent(typeof(Text));
			// Each group label shows a fixed denominator of 10.
			Num.text =  ActiveNum[active]+"/"+((int)(10));
			total+=ActiveNum[active];
		}
		count.text = string.Format("<b>{0}{1}/{2}</b>", CollectedString, total, ((int)(CEController.instance.CollectThird.Length)));
	}
	
	public virtual void morphDrag (float value)
	{
		var pos = morphScroll.localPosition;
		pos.y = value;
		morphScroll.localPosition = pos;		
	}
	
	/// <summary>
	/// In each cell, child 0 (which holds the number label set in Start) is shown while the object
	/// is not collected and hidden once it is.
	/// </summary>
	public virtual void SetupMorph ()
	{
		count.gameObject.SetActive(true);
		Transform MorphMask = root_content.FindChild("morph/mask/root");
		int total=0;
		for (int i=0; i<CEController.instance.MorphObjects.Length; i++) {
			var sprite = MorphMask.FindChild((i/5+1).ToString()+"/"+((int)(i%5+1)).ToString()).GetChild(0);
			sprite.gameObject.SetActive(!CEController.instance.MorphObjects[i]);
			total+=(CEController.instance.MorphObjects[i]) ? 1 :0;
		}
		count.text = string.Format("<b>{0}{1}/{2}</b>", CollectedString, total, ((int)(CEController.instance.MorphObjects.Length)));
	}
	
	public virtual void guideMenuDrag (float value)
	{
		var pos = guideMenuScroll.localPosition;
		pos.y = value;
		guideMenuScroll.localPosition = pos;		
	}
	
	/// <summary>
	/// Scales the slider value by the text's overflow beyond 140 units. For example, text 640 units
	/// high with value 1 gives y = 500.
	/// </summary>
	public virtual void guideContentDrag (float value)
	{
		var pos = guideContentScroll.localPosition;
		pos.y = value * (-140+guideContentTxt.preferredHeight);
		guideContentScroll.localPosition = pos;			
	}
	
	public virtual void btnGuideClick (GameObject ob)
	{
		// Guide buttons must have numeric names; anything else makes int.Parse throw
		// FormatException.
		selectedGuideLevel = int.Parse(ob.name);
		SetupGuide();
	}
	
	/// <summary>
	/// Resets the content slider, highlights the selected button in yellow and replaces the
	/// previous guide image with img{level}.jpg. If the image fails to load, the page shows no
	/// image, but the text is still set.
	/// </summary>
	public virtual void SetupGuide ()
	{		
		((Slider)root_content.FindChild("guide/slider").GetComponent(typeof(Slider))).value = (0);
		var nm = selectedGuideLevel.ToString();
		foreach(Text t in root_buttons.FindChild("guideButtons").GetComponentsInChildren(typeof(Text), true)){
			t.color = (nm == t.transform.parent.name) ? Color.yellow : Color.white;
		}
		var tmpImg = root_content.FindChild("guide/content/i/img");
		// Destroy takes effect at the end of the frame, so the old "img" briefly coexists with the
		// new one.
		if(tmpImg) Destroy(tmpImg.gameObject);
		GameObject curimg = null;
		Texture2D tex = null;
		FileStream fileStream = null;
		BinaryReader fileRead = null;
		byte[] bin = null;
		try {	
			
			fileStream = new FileStream(Application.streamingAssetsPath+"/CE/guide/img"+selectedGuideLevel.ToString()+".jpg", FileMode.Open, FileAccess.Read, FileShare.Read);

			fileRead = new BinaryReader(fileStream);
			bin = fileRead.ReadBytes(10*1000*1000);
			tex = new Texture2D(1, 1);
			tex.LoadImage(bin);
			curimg = new GameObject("img");
			curimg.AddComponent(typeof(Image));
			curimg.GetComponent<Image>().sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width, tex.height)/2);
			curimg.transform.SetParent(root_content.FindChild("guide/content/i"));
			curimg.transform.localPosition = Vector3.zero;
			curimg.transform.localScale = Vector3.one;
			curimg.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.width, tex.height);
			curimg.layer = LayerMask.NameToLayer("scroll");
		} catch (System.Exception) {	
			tex=null;	
		} 	
		guideContentTxt.text = LanguageManager_js.GetText("UI.CE.GUIDE.txt"+selectedGuideLevel.ToString());
		var contentPos = guideContentScroll.localPosition;
		contentPos.y = 0;
		guideContentScroll.localPosition = contentPos;
	}
	
	/// <summary>
	/// Labels guide buttons by name: 0 gets the guide title, 1 to 50 get a level number, and above
	/// 50 get a CE level number minus 50 (for example, 53 shows 3).
	/// </summary>
	public virtual void SetupGuideButtons ()
	{
		foreach(Text t in root_buttons.FindChild("guideButtons").GetComponentsInChildren(typeof(Text), true)){
			int tIndex = int.Parse(t.transform.parent.name);
			if(tIndex == 0) t.text = LanguageManager_js.GetText("UI.CE.guide");
			else if (tIndex <=50) t.text = LanguageManager_js.GetText("UI.CE.GuideLevel").Replace("#",tIndex.ToString());
			else t.text = LanguageManager_js.GetText("UI.CE.GuideLevelCE").Replace("#",((int)(tIndex-50)).ToString());
		}
	}

	/// <summary>
	/// Like the other drag handlers, this writes the slider value directly as the scroll root's
	/// local y.
	/// </summary>
	public virtual void wallpaperDrag (float value)
	{
		var pos = wallpaperScroll.localPosition;
		pos.y = value;
		wallpaperScroll.localPosition = pos;		
	}
	
	public virtual void conceptartDrag (float value)
	{
		var pos = conceptartScroll.localPosition;
		pos.y = value;
		conceptartScroll.localPosition = pos;			
	}

	public virtual void alchemyDrag (float value)
	{
		var pos = alchemyScroll.localPosition;
		pos.y = value;
		alchemyScroll.localPosition = pos;						
	}
}
