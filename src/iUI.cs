/*
 * Drives the in-level HUD as a singleton MonoBehaviour. It shows resource counters with per-slot
 * caps, the pulsing marker around the active building, progress icons and speech clouds over
 * buildings, weather toggles, the timer bar with stars, notifications and the collector-edition
 * item popups. Awake stores the instance and caches transforms under the first child, which every
 * other member relies on. Start begins a resolution monitor that rebuilds the highlight render
 * texture on every size change. Coroutines share state through fields: progressPanels,
 * bulkTransforms, the cloud building and unit, the selection counter and break flag, and the
 * focus/pause flags.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using System.Collections;

[System.Serializable]
public class iUI : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake; other code and several methods here (IsEnaughResources, SetUITimer) read
	/// the HUD through this static rather than through this.
	/// </summary>
	[System.NonSerialized]
	public static iUI instance;
	
	
	private bool _showInfo = false;
	/// <summary>
	/// Six slots. DrawResources shows slots 0–4 in r1..r5 and slot 5 in coins.
	/// </summary>
	private int[] _resources = new int[6];
	/// <summary>
	/// Per-slot cap for _resources_level; a zero entry means that slot has no cap.
	/// </summary>
	private int[] _resources_limit = new int[6];
	/// <summary>
	/// Levels kept at or below the matching nonzero limit by the ResourcesLevel setter.
	/// </summary>
	private int[] _resources_level = new int[6];
	private Transform _root;
	private Transform _infoPanel;
	private Transform _infoNoMoreItems;
	
	/// <summary>
	/// The building panel that is open now. The setter maps null, or the default child, back to the
	/// default "UIPanel" child.
	/// </summary>
	private Transform _UIPanelT;
	private UIPanel _uiPanel;	
	private RectTransform timer;
	private Transform buildingSelect;
	private UnityEngine.UI.Image iconBlock;
	
	/// <summary>
	/// Passed to LoadLanguage in Awake and to the dialogue XML loader in Start.
	/// </summary>
	public Language_js Language = Language_js.Russian;
	/// <summary>
	/// Zero hides the timer bar and stars, and makes SetUITimer return at once.
	/// </summary>
	public int Difficult = 0;
	
	/// <summary>
	/// Target of the cam_hl camera; mouseOverFX rebuilds it at the current screen size.
	/// </summary>
	private RenderTexture HLTexture;
	/// <summary>
	/// The plane that displays HLTexture. HighLightOn and HighLightOff change only its alpha.
	/// </summary>
	public GameObject ObjectHL;

	private UnityEngine.UI.Text workersIndicator;
	private bool _updateInfo = false;
	
	private tk2dCamera _camui;
	
	private Transform star0ob;
	private Transform star1ob;
	private Transform star2ob;
	
	public bool MouseAtUIPanelButton = false;
	
	/// <summary>
	/// Transforms that AnimBulk is pulsing right now; a transform already in here is not animated a
	/// second time.
	/// </summary>
	private Transform[] bulkTransforms = new Transform[0];
	/// <summary>
	/// A non-null value means an exclusive cloud dialogue is running; ShowCloud clears it once the
	/// texts run out.
	/// </summary>
	private BuildingComponent _cloudBuilding;
	private Unit _cloudUnit;
	/// <summary>
	/// Progress icons now on screen; Reset destroys them all at once.
	/// </summary>
	private GameObject[] progressPanels = new GameObject[0];
	/// <summary>
	/// Seconds left on the current notification; above zero means NotificationAnim is running.
	/// </summary>
	private float notificationTmr = 0f;
	
	private bool _infoPanelAfterClick = false;
	private bool InfoPanel_active = false;
	public enum InfoPanelAnimType {wait, show, hide};
	/// <summary>
	/// Count of open collector-edition panels, used to stack new ones 115 units apart.
	/// </summary>
	private int cePanelOpenCounter = 0;
	public enum CeItemsPanelType { collectables, morph, collectablesthird };

	
	bool _CursorOverUI = false;
	
	private Transform _iconroot;
	private iUI.InfoPanelAnimType IPAnimType = iUI.InfoPanelAnimType.wait;
	private BuildingComponent IPBuilding;
	/// <summary>
	/// Bumped by each UpdateSelectBuilding call.
	/// </summary>
	private int selectBuildingCalls = 0;
	private ReachableType select_rt;
	private BuildingComponent select_b;
	/// <summary>
	/// Held true for exactly one frame by a new UpdateSelectBuilding so that older copies leave
	/// their loops.
	/// </summary>
	private bool select_forcedbreak = false;
	private Transform pausePlane;

	public virtual void test() {
		print(1);
	}
	
	/// <summary>
	/// Every FindChild below returns null for a missing path, and the cast GetComponent call on it
	/// then throws, so the hierarchy under root must match these paths.
	/// </summary>
	public virtual void Awake() {
		instance = this;				
		timer = (RectTransform)root.FindChild("upperPanel/panel/panelsArt/time/fill").GetComponent(typeof(RectTransform));
		star0ob = root.FindChild("upperPanel/panel/panelsArt/time/stars/star0");
		star1ob = root.FindChild("upperPanel/panel/panelsArt/time/stars/star1");
		star2ob = root.FindChild("upperPanel/panel/panelsArt/time/stars/star2");		
		iconBlock = (UnityEngine.UI.Image)root.FindChild("iconBlock").GetComponent(typeof(UnityEngine.UI.Image));
		buildingSelect = root.FindChild("buildingSelect");
		_UIPanelT = root.FindChild("UIPanel");		
		workersIndicator = (UnityEngine.UI.Text)root.FindChild("upperPanel/panel/workers").GetComponent(typeof(UnityEngine.UI.Text));
		(GameObject.Find("/Level/Background").GetComponent(typeof(clickable)) as clickable).OnClick = go => ClickBackground();
		(GameObject.Find("/Level/Background").GetComponent(typeof(clickable)) as clickable).OnIn = go => InBackground();
		(GameObject.Find("/Level/Background").GetComponent(typeof(clickable)) as clickable).OnOut = go => OutBackground();
		// Must run before the loops below, which treat each Text's current content as a key and
		// replace it with the loaded translation.
		LoadLanguage(Language);
		_infoNoMoreItems = root.FindChild("InfoNoItems");
		// The true argument includes inactive children, so hidden texts are translated too.
		foreach (UnityEngine.UI.Text ui in _infoNoMoreItems.GetComponentsInChildren(typeof(UnityEngine.UI.Text), true)) ui.text = LanguageManager_js.GetText(ui.text);
		pausePlane = GameObject.Find("/Fader").transform.FindChild("focusout");
		foreach (UnityEngine.UI.Text ui in pausePlane.GetComponentsInChildren(typeof(UnityEngine.UI.Text), true)) ui.text = LanguageManager_js.GetText(ui.text);
		// Only texts whose parent is named "hint" are translated here; other upper-panel texts
		// keep their content.
		foreach (UnityEngine.UI.Text ui in root.FindChild("upperPanel/panel").GetComponentsInChildren(typeof(UnityEngine.UI.Text), true)) if (ui.transform.parent.name == "hint") ui.text = LanguageManager_js.GetText(ui.text);
		foreach (UnityEngine.UI.Text ui in root.FindChild("dialogue").GetComponentsInChildren(typeof(UnityEngine.UI.Text), true)) if (ui.transform.name == "btnSkip") ui.text = LanguageManager_js.GetText(ui.text);
		foreach (UnityEngine.UI.Text ui in root.FindChild("Tutorial").GetComponentsInChildren(typeof(UnityEngine.UI.Text), true)) if (ui.transform.name == "click") ui.text = LanguageManager_js.GetText(ui.text);
	}
	
	/// <summary>
	/// ResolutionMonitor only reacts to later changes, so ResolutionChanged is also called once
	/// directly to set up the current size.
	/// </summary>
	public virtual void Start() {
		StartCoroutine_Auto(ResolutionMonitor());
		ResolutionChanged();
		StartCoroutine_Auto(Dialogue.instance.LoadXml(Language));
		mouseOverFX();
	}
	
	/// <summary>
	/// Found lazily on first use and then cached; Unity's overloaded ! operator also re-finds it
	/// after the object is destroyed.
	/// </summary>
	public virtual Transform iconroot {
		get {
			if (!_iconroot) _iconroot = root.FindChild("iconroot");
			return _iconroot;
		}
	}
	
	/// <summary>
	/// The first child of this object, and the base for every path lookup in this class.
	/// </summary>
	public virtual Transform root {
		get {
			if (!_root) _root = transform.GetChild(0);
			return _root;
		}
	}
	
	public virtual bool CursorOverUI {
		get {
			return _CursorOverUI;
		}
		set {
			_CursorOverUI = value;
		}
	}
	
	public virtual void LoadLanguage(Language_js lng) {	
		LanguageManager_js.LoadLanguageFile(lng);
	}
	
	/// <summary>
	/// Polls the screen size every frame against the last size seen and calls ResolutionChanged
	/// only on a change. It never ends on its own.
	/// </summary>
	public virtual IEnumerator ResolutionMonitor() {
		int scrW = Screen.width; int scrH = Screen.height;
		while (true) {
			if (scrW != Screen.width || scrH != Screen.height) {
				scrW = Screen.width; scrH = Screen.height;
				ResolutionChanged();
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Progress icons are destroyed at once here, with no IconOut fade.
	/// </summary>
	public virtual void Reset() {
		GameController.instance.delayedWin = false;
		HideUIPanel();
		foreach (GameObject ui in progressPanels) Destroy(ui);
		progressPanels = new GameObject[0];		
	}
	/// <summary>
	/// In a level, a tutorial that waits on a UI button keeps the panel open; a pending exclusive
	/// cloud advances in any scene.
	/// </summary>
	public virtual void ClickBackground() {
		if (SceneController.instance.currentScene == Scene.Level) {
			if (Tutorial.instance.UIButton) return;
			HideUIPanel();
		}
		if (ActiveCloud) ShowCloudNext();
	}
	
	/// <summary>
	/// While BuildingsController owns the UI, hovering the background leaves the info panel and
	/// cursor alone.
	/// </summary>
	public virtual void InBackground() {
		if (BuildingsController.instance.OwnUI) return;
		InfoPanel.inst.Hide();
		cursor.instance.ActiveCursor = CursorState.arrow;
	}
	
	public virtual void OutBackground() {
	}
	
	public virtual tk2dCamera camUI {
		get {
			// Lazily taken from the cam_ui child of clickManager and then cached.
			if (!_camui) _camui = (tk2dCamera)clickManager.instance.transform.FindChild("cam_ui").GetComponent(typeof(tk2dCamera));
			return _camui;
		}
	}
	
	public virtual void ResolutionChanged() {
		camUI.forceResolutionInEditor = false;
		mouseOverFX();	
	}
	
	/// <summary>
	/// Rebuilds the highlight overlay. The cam_hl camera renders into a full-screen texture, and a
	/// plane under /Level at local z -4999 shows that texture. Any previous plane and texture are
	/// destroyed first, so repeated calls leave one of each.
	/// </summary>
	public virtual void mouseOverFX() {
		if (ObjectHL) Destroy(ObjectHL);
		if (HLTexture) Destroy(HLTexture);
		float scl = 1366/(float)Screen.width;
		// The plane is scaled by 768 over the screen height; for example, at 1080 pixels high this
		// gives about 0.711.
		float scl2 = 768/(float)Screen.height;
	
		HLTexture = new RenderTexture((int)(Screen.width*1), (int)(Screen.height*1), 24, RenderTextureFormat.ARGB32);
		HLTexture.anisoLevel = 0;
		HLTexture.filterMode = FilterMode.Point;
		Camera cam = GameObject.Find("/2D/cam_hl").camera;
		cam.targetTexture = HLTexture;
		GameObject plane = new GameObject("buildingHL");
		Radical.SetParent(plane.transform, GameObject.Find("/Level"));
		plane.transform.localPosition = new Vector3(0,0,-4999);
		plane.transform.localScale = new Vector3(scl2,scl2,1);
		plane.AddComponent(typeof(MeshFilter));
		plane.AddComponent(typeof(MeshRenderer));
		
		// The mesh is as large as the screen in pixels, which the scale above maps back to the
		// 768-unit-high layout.
		axiTools.CreateMesh(plane, (int)(Screen.width*1), (int)(Screen.height*1), 0, 0);
		
		Material objectMaterial = null;
		// In the editor the overlay uses a red outline shader; in play it uses additive blending.
		if (EditorController.instance.Active) {
			objectMaterial = new Material(Shader.Find("Sprites/Outline"));
			objectMaterial.SetFloat("_Outline", 1);
			objectMaterial.SetColor("_OutlineColor", Color.red);
		}
		else objectMaterial = new Material(Shader.Find("tk2d/AdditiveVertexColor"));
		objectMaterial.mainTexture = HLTexture;
		plane.renderer.material = objectMaterial;
		
		ObjectHL = plane;
		
		axiTools.SetColor(ObjectHL, new Color32(255,255,255,255));
	}
	
	/// <summary>
	/// Moves the object and all its children onto the "HL" layer and makes the overlay visible, at
	/// full alpha in the editor and half alpha in play.
	/// </summary>
	public virtual void HighLightOn(GameObject b) {
		if (EditorController.instance.Active) {
			axiTools.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("HL"));
			axiTools.SetColor(ObjectHL, new Color32(255,255,255,255));
		}
		else {
			axiTools.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("HL"));
			axiTools.SetColor(ObjectHL, new Color(1,1,1,0.5f));
		}
	}
	
	/// <summary>
	/// Always puts the object back on "Default", whatever its layer was before, and hides the
	/// overlay by setting alpha to zero.
	/// </summary>
	public virtual void HighLightOff(GameObject b) {
		if (EditorController.instance.Active) {
			axiTools.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("Default"));
			axiTools.SetColor(ObjectHL, new Color32(255,255,255,0));
		}
		else {
			axiTools.SetLayerRecursively(b.gameObject, LayerMask.NameToLayer("Default"));
			axiTools.SetColor(ObjectHL, new Color32(255,255,255,0));
		}	
	}
	
	public virtual void UpdateWorkerInformation(int workersFree, int workersAll) {
		// For example, 3 free workers of 5 show as "3/5".
		workersIndicator.text = string.Format("{0}/{1}", workersFree, workersAll);
	}
	
	
	public virtual UIPanel uiPanel {
		get {
			return _uiPanel;
		}
		set {
			_uiPanel = value;
		}
	}
	
	/// <summary>
	/// Assigning null or the default panel both select the default, so after HideUIPanel,
	/// IsShowUIPanel reports on the default "UIPanel".
	/// </summary>
	public virtual Transform UIPanelT {
		get {
			return _UIPanelT;
		}
		set {
			Transform defval = root.FindChild("UIPanel");
			if (value && value != defval) _UIPanelT = value;
				else _UIPanelT = defval;
		}
	}
	
	public virtual bool IsShowUIPanel() {		
		return UIPanelT.gameObject.activeSelf;
	}
	
	/// <summary>
	/// Closes everything tied to a building: its panel, a "no more items" cloud that is showing,
	/// and the building UI in BuildingsController.
	/// </summary>
	public virtual void HideUIPanel() {
		if (uiPanel) uiPanel.HideUI();
		// cloud_out is played only while the cloud is in its cloud_in state, so a hidden cloud is
		// not animated again.
		if (((Animator)_infoNoMoreItems.GetComponent(typeof(Animator))).GetCurrentAnimatorStateInfo(0).IsName("cloud_in")) ((Animator)_infoNoMoreItems.GetComponent(typeof(Animator))).Play("cloud_out");
		// A panel named "UI" belongs to a TillianHouse. It is closed only if that house is not the
		// active building; otherwise it stays open and UIPanelT is kept.
		if (UIPanelT.name == "UI") {
			TillianHouse b = (TillianHouse)UIPanelT.GetComponentInParent(typeof(TillianHouse));
			if (b != GameController.instance.activeBuilding) {
				StartCoroutine_Auto(b.CloseUI());
				UIPanelT = null;
			}
		} else {
			UIPanelT.gameObject.SetActive(false);
			UIPanelT = null;
		}
		// Runs on every path, including the one that leaves the TillianHouse panel open.
		StartCoroutine_Auto(BuildingsController.instance.CloseBuildingUI());
	}

	public virtual bool InfoPanelAfterClick { get { return _infoPanelAfterClick;} set { _infoPanelAfterClick = value;} }
	/// <summary>
	/// Sets the refresh flag only while the info panel is active and was not opened by a click.
	/// </summary>
	public virtual void UpdateInfo() {
		if (InfoPanelAfterClick) return;
		if (InfoPanel_active) _updateInfo = true;
	}
	public virtual void UpdateInfo(BuildingComponent building) {
		InfoPanel.inst.UpdateInfo(building);
	}
	
	public virtual void AddProgressPanel(GameObject go) {
		// Appends by building a new array; a null argument is ignored.
		if (go != null) progressPanels = (GameObject[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(GameObject), progressPanels, new GameObject[] {go});
	}
	
	/// <summary>
	/// The panel stays in progressPanels until IconOut finishes, and only then is it removed and
	/// destroyed.
	/// </summary>
	public virtual void RemoveProgressPanel(GameObject go) {		
		if (go != null) StartCoroutine_Auto(IconOut(go.transform, delegate() {
			UnityScript.Lang.Array a = new UnityScript.Lang.Array(progressPanels); a.Remove(go);
			progressPanels = (GameObject[])a.ToBuiltin(typeof(GameObject));
			Destroy(go);
		}));
	}
	
	/// <summary>
	/// Puts a progress icon under iconroot at the building's ProgressPos and copies the unit's
	/// WorkProgress into the fill each frame. Once progress reaches 1 it fades the icon out and
	/// removes it. If WorkProgress never reaches 1, the icon stays.
	/// </summary>
	public virtual IEnumerator ShowProgress(BuildingComponent b, Unit u) {
		GameObject go = (GameObject)Instantiate(Res.instance.prefabProgressPanel);
		progressPanels = (GameObject[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(GameObject), progressPanels, new GameObject[] {go});		
		go.name = "progress";
		go.transform.SetParent(iconroot);
		go.transform.position = b.ProgressPos;
		// Local z is set to zero so the icon lies on the iconroot plane, whatever z the world
		// position had.
		go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);
		StartCoroutine_Auto(IconIn(go.transform));
		UnityEngine.UI.Image img = (UnityEngine.UI.Image)go.transform.FindChild("fill").GetComponent(typeof(UnityEngine.UI.Image));
		while (u.WorkProgress < 1) {			
			img.fillAmount = u.WorkProgress;
			yield return null;			
		};		
		StartCoroutine_Auto(IconOut(go.transform, delegate() {
			UnityScript.Lang.Array a = new UnityScript.Lang.Array(progressPanels); a.Remove(go);
			progressPanels = (GameObject[])a.ToBuiltin(typeof(GameObject));
			Destroy(go);
		}));
	}
	
	/// <summary>
	/// Joins the nonzero slots as count plus placeholder, for ReplaceImageInText to turn into
	/// sprites. For example, {5,0,2,0,0,0} gives "5!tree, 2!crystall". The placeholder order here
	/// (tree, food, crystall, water, alchemy, coin) is not the same as the sprite order.
	/// </summary>
	public virtual string ResourcesToString(int[] a) {
		string s = string.Empty;
		string[] sPath = {"!tree", "!food", "!crystall", "!water", "!alchemy", "!coin"};
		for (int i=0; i<a.Length; i++)
			if (a[i] != 0) s = s + ((s == string.Empty ? string.Empty : ", ") + a[i] + sPath[i]);
		return s;
	}
	
	/// <summary>
	/// Replaces each "!name" placeholder with a sprite tag. Longer names are replaced before
	/// shorter names that are their prefixes ("!fruits" before "!fruit", "!hookchain" and
	/// "!hookrope" before "!hook", "!crystall" before "!crystal"). For example, "5!fruits" becomes
	/// "5&lt;sprite=61&gt;"; with "!fruit" first it would become "5&lt;sprite=12&gt;s".
	/// </summary>
	public virtual string ReplaceImageInText(string s) {
		string result = s;
		string tag = "<sprite={0}>";
		result = result.Replace("!food", string.Format(tag, "1"));
		result = result.Replace("!water", string.Format(tag, "2"));
		result = result.Replace("!tree", string.Format(tag, "3"));
		result = result.Replace("!crystall", string.Format(tag, "4"));
		result = result.Replace("!coin", string.Format(tag, "5"));
		result = result.Replace("!alchemy", string.Format(tag, "6"));
		result = result.Replace("!figurine", string.Format(tag, "7"));
		result = result.Replace("!blueflower", string.Format(tag, "8"));
		result = result.Replace("!greenflower", string.Format(tag, "9"));
		result = result.Replace("!redflower", string.Format(tag, "10"));
		result = result.Replace("!palette", string.Format(tag, "11"));
		result = result.Replace("!fruits", string.Format(tag, "61"));
		result = result.Replace("!fruit", string.Format(tag, "12"));
		result = result.Replace("!oars", string.Format(tag, "13"));
		result = result.Replace("!holywater", string.Format(tag, "14"));
		result = result.Replace("!arrow", string.Format(tag, "15"));
		result = result.Replace("!metal", string.Format(tag, "16"));
		result = result.Replace("!bar", string.Format(tag, "17"));
		result = result.Replace("!body", string.Format(tag, "18"));
		result = result.Replace("!gloves", string.Format(tag, "19"));
		result = result.Replace("!helmet", string.Format(tag, "20"));
		result = result.Replace("!blueprint", string.Format(tag, "21"));
		result = result.Replace("!cage", string.Format(tag, "22"));
		result = result.Replace("!fakecrystal", string.Format(tag, "23"));
		result = result.Replace("!wire", string.Format(tag, "24"));				
		result = result.Replace("!map", string.Format(tag, "25"));	
		result = result.Replace("!goggles", string.Format(tag, "26"));	
		result = result.Replace("!clock", string.Format(tag, "27"));	
		result = result.Replace("!coockoo", string.Format(tag, "28"));	
		result = result.Replace("!carcass", string.Format(tag, "29"));	
		result = result.Replace("!reed", string.Format(tag, "30"));	
		result = result.Replace("!rope", string.Format(tag, "31"));	
		result = result.Replace("!gears", string.Format(tag, "32"));	
		result = result.Replace("!glass", string.Format(tag, "33"));	
		result = result.Replace("!hookchain", string.Format(tag, "47"));	
		result = result.Replace("!hookrope", string.Format(tag, "35"));	
		result = result.Replace("!hook", string.Format(tag, "34"));	
		result = result.Replace("!leather", string.Format(tag, "36"));	
		result = result.Replace("!oil", string.Format(tag, "37"));	
		result = result.Replace("!poster", string.Format(tag, "38"));	
		result = result.Replace("!plaster", string.Format(tag, "39"));	
		result = result.Replace("!shovel", string.Format(tag, "40"));	
		result = result.Replace("!presssuit", string.Format(tag, "41"));	
		result = result.Replace("!crystal", string.Format(tag, "42"));	
		result = result.Replace("!stardust", string.Format(tag, "43"));	
		result = result.Replace("!moonlight", string.Format(tag, "44"));	
		result = result.Replace("!crowbar", string.Format(tag, "45"));	
		result = result.Replace("!chain", string.Format(tag, "46"));	
		result = result.Replace("!ore", string.Format(tag, "48"));	
		result = result.Replace("!clay", string.Format(tag, "49"));	
		result = result.Replace("!candle", string.Format(tag, "50"));	
		result = result.Replace("!firewood", string.Format(tag, "51"));	
		result = result.Replace("!gooseberry", string.Format(tag, "52"));	
		result = result.Replace("!grain", string.Format(tag, "53"));	
		result = result.Replace("!lilac", string.Format(tag, "54"));	
		result = result.Replace("!plank", string.Format(tag, "55"));	
		result = result.Replace("!straw", string.Format(tag, "56"));	
		result = result.Replace("!torch", string.Format(tag, "57"));	
		result = result.Replace("!wax", string.Format(tag, "58"));	
		result = result.Replace("!cloth", string.Format(tag, "59"));	
		result = result.Replace("!copper", string.Format(tag, "60"));	
		result = result.Replace("!herb", string.Format(tag, "62"));	
		result = result.Replace("!potion", string.Format(tag, "63"));	
		result = result.Replace("!stone", string.Format(tag, "64"));	
		result = result.Replace("!whiteflag", string.Format(tag, "65"));
		result = result.Replace("!stick", string.Format(tag, "66"));
		result = result.Replace("!pump", string.Format(tag, "67"));
		result = result.Replace("!sweets", string.Format(tag, "68"));
		result = result.Replace("!flower", string.Format(tag, "69"));
		result = result.Replace("!present", string.Format(tag, "70"));
		result = result.Replace("!flask", string.Format(tag, "71"));
		result = result.Replace("!perfume", string.Format(tag, "72"));
		// Removes the ":inf" marker without replacing it.
		result = result.Replace(":inf", string.Empty);
		return result;
	}

	public virtual int[] Resources {
		get {
			// Returns a copy, so callers can change the result without touching the stored counts.
			return new int[] {_resources[0],_resources[1],_resources[2],_resources[3],_resources[4], _resources[5]};
		}
		set {
			// If RuntimeServices.op_Equality reports the arrays equal, the setter returns early
			// and skips the redraw.
			if (RuntimeServices.op_Equality((System.Array)_resources, (System.Array)value)) return;
			// Stores the passed array itself; AddResources and DelResources hand over the copy
			// made by the getter.
			_resources = value;
			DrawResources(_resources);
		}
	}	
	public virtual int[] ResourcesLimit {
		get {
			return new int[] {_resources_limit[0],_resources_limit[1],_resources_limit[2],_resources_limit[3],_resources_limit[4], _resources_limit[5]};
		}
		// Lowers any level above a new positive limit. For example, limit {10,0,…} with level
		// {15,…} makes level {10,…}. Slots with a zero limit are left as they are.
		set {			
			if (RuntimeServices.op_Equality((System.Array)_resources_limit, (System.Array)value)) return;
			_resources_limit = value;
			int[] res = new int[] {_resources_level[0],_resources_level[1],_resources_level[2],_resources_level[3],_resources_level[4], _resources_level[5]};
			
			bool needdraw = false;
			for (int i=0; i<6; i++) if (_resources_limit[i] > 0 && _resources_limit[i] < res[i]) { res[i] = _resources_limit[i]; needdraw = true; }
			if (needdraw) ResourcesLevel = res;
		}
	}
		public virtual int[] ResourcesLevel {
			get {
				return new int[] { _resources_level[0], _resources_level[1], _resources_level[2],_resources_level[3],_resources_level[4], _resources_level[5] };
			}
			set {
				// A 4-element array is padded with two zeros; any other length below six throws on
				// the indexing below.
				if (value.Length == 4) value = (int[])RuntimeServices.AddArrays(typeof(int), value, new int[2]);
				if (RuntimeServices.op_Equality((System.Array)_resources_level, (System.Array)value)) return;
				// Each slot is capped by a nonzero limit. For example, limit 20 with value 25
				// stores 20; limit 0 stores 25 unchanged.
				_resources_level[0] = (_resources_limit[0] != 0 ? (value[0] <= _resources_limit[0] ? value[0] : _resources_limit[0]) : value[0]);
				_resources_level[1] = (_resources_limit[1] != 0 ? (value[1] <= _resources_limit[1] ? value[1] : _resources_limit[1]) : value[1]);
				_resources_level[2] = (_resources_limit[2] != 0 ? (value[2] <= _resources_limit[2] ? value[2] : _resources_limit[2]) : value[2]);
				_resources_level[3] = (_resources_limit[3] != 0 ? (value[3] <= _resources_limit[3] ? value[3] : _resources_limit[3]) : value[3]);
				_resources_level[4] = (_resources_limit[4] != 0 ? (value[4] <= _resources_limit[4] ? value[4] : _resources_limit[4]) : value[4]);
				_resources_level[5] = (_resources_limit[5] != 0 ? (value[5] <= _resources_limit[5] ? value[5] : _resources_limit[5]) : value[5]);
			}
		}
	
	/// <summary>
	/// Looks up each counter text on every call and writes slot 5 to the coins label.
	/// </summary>
	public virtual void DrawResources(int[] a) {
		int[] b = a;
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/r1").GetComponent(typeof(UnityEngine.UI.Text))).text = a[0].ToString();
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/r2").GetComponent(typeof(UnityEngine.UI.Text))).text = a[1].ToString();
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/r3").GetComponent(typeof(UnityEngine.UI.Text))).text = a[2].ToString();
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/r4").GetComponent(typeof(UnityEngine.UI.Text))).text = a[3].ToString();	
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/r5").GetComponent(typeof(UnityEngine.UI.Text))).text = a[4].ToString();
		((UnityEngine.UI.Text)root.FindChild("upperPanel/panel/coins").GetComponent(typeof(UnityEngine.UI.Text))).text = a[5].ToString();
	}
	
	/// <summary>
	/// Passes any cost while both CheaterOn and ScrollLock are set. Otherwise every slot must hold
	/// at least the cost, so {5,…} against a stock of {4,…} fails.
	/// </summary>
	public virtual bool IsEnaughResources(int[] i) {
		if (GameModes.instance.CheaterOn && GameModes.instance.ScrollLock) return true;
		int[] a = instance.Resources;
		bool returnvalue = a[0] >= i[0];
		if (returnvalue) returnvalue = a[1] >= i[1];
		if (returnvalue) returnvalue = a[2] >= i[2];
		if (returnvalue) returnvalue = a[3] >= i[3];
		if (returnvalue) returnvalue = a[4] >= i[4];
		if (returnvalue) returnvalue = a[5] >= i[5];
		return returnvalue;
	}
	
	/// <summary>
	/// Adds the amounts, redraws through the Resources setter, and reports only the added amounts
	/// (not the totals) to GameController as collectresources.
	/// </summary>
	public virtual void AddResources(int[] a) {
		int[] b = Resources;
		for (int i=0; i<6; i++) b[i] = b[i] + a[i];
		Resources = b;
		GameController.instance.UpdateGameState(GameState.collectresources, new int[][] {a});
	}
	
	/// <summary>
	/// Does the same as AddResources but without notifying GameController.
	/// </summary>
	public virtual void ReAddResources(int[] a) {
		int[] b = Resources;
		for (int i=0; i<6; i++) b[i] = b[i] + a[i];
		Resources = b;
	}
	
	/// <summary>
	/// Applies nothing if any slot would go below zero: it logs the slot and value, or returns
	/// quietly in cheat mode. For example, a stock of 3 and a cost of 5 gives -2, and the resources
	/// stay as they were.
	/// </summary>
	public virtual void DelResources(int[] a) {
		int[] b = Resources;
		for (int i=0; i<6; i++) b[i] = b[i] - a[i];
		for (int i=0; i<6; i++) if (b[i] < 0) {
			if (GameModes.instance.CheaterOn && GameModes.instance.ScrollLock) return;
			Debug.Log(string.Format("Попытка отнять от ресурсов больше чем есть - r[{0}] = {1}", i, b[i])); return;
		}
		Resources = b;
	}



	/// <summary>
	/// The selectBuildingCalls counter is bumped on every call. Setting select_forcedbreak for one frame ends the
	/// loops of an older running copy of this coroutine, so only the newest copy drives the marker.
	/// </summary>
	public virtual IEnumerator UpdateSelectBuilding() {
		float scaleX = 0, scaleY = 0;
		BuildingComponent b = GameController.instance.activeBuilding;
		ReachableType rt = GameController.instance.reachableType;
		selectBuildingCalls++;
		int thisCall = selectBuildingCalls;
		SpriteRenderer spr = (SpriteRenderer)buildingSelect.GetComponent(typeof(SpriteRenderer));
		// notaccessable and buisy end the coroutine before anything is shown. Failure reasons pick
		// the R sprite, the other listed reasons pick G, and the default case keeps the current
		// sprite.
		switch (rt) {
		case ReachableType.notaccessable:
		case ReachableType.buisy: yield break;
		case ReachableType.nopath:
		case ReachableType.noresouces:
		case ReachableType.noplacereadygriffin:
		case ReachableType.noplacereadytillian:
		case ReachableType.noplacereadygolem:
		case ReachableType.nogolemabilityactive:
		case ReachableType.nogolemabilityaccess:
		case ReachableType.nogolempicketitem:
		case ReachableType.nogolemupgraded:
		case ReachableType.notready:
		case ReachableType.noitem:
		case ReachableType.notenoughunits:
		case ReachableType.notenoughfreeunits:
		case ReachableType.undefined:
		case ReachableType.noworkersstuck:
			
			spr.sprite = Res.instance.spritebuildingSelectR;
			break;
		case ReachableType.noworkers:
		case ReachableType.nogriffin:
		case ReachableType.noaerin:
		case ReachableType.nosonya:
		case ReachableType.notillian:
		case ReachableType.nomortessa:
		case ReachableType.nogolem:
			
			spr.sprite = Res.instance.spritebuildingSelectG;
			break;
		case ReachableType.reachable:
			if (b.Unit == UnitType.worker) spr.sprite = Res.instance.spritebuildingSelectG; else spr.sprite = Res.instance.spritebuildingSelectG;
			break;
		default:
			
			break;
		}
		
		// Stores the target and raises the break flag for one frame so that older copies stop;
		// this copy clears it after its own yield.
		select_b = b; select_rt = rt; select_forcedbreak = true;
		yield return null; select_forcedbreak = false;
		try {
			// Centres the marker on the building's bounds, one unit behind it in z. The scale is
			// taken from a 140×70 base, so extents of (140,70) give a scale of (2,1). Exceptions
			// are printed and not rethrown, so the loops below still run.
			buildingSelect.position = b.PosBuilding + (Vector2)b.Bounds.center;
			Vector3 pos = buildingSelect.position; pos.z = b.transform.position.z + 1; buildingSelect.position = pos;
			scaleX = b.Bounds.extents.x*2/140; scaleY = b.Bounds.extents.y*2/70;
			buildingSelect.active = true;
		} catch(System.Exception) { print(buildingSelect); print(b); }
		float _scale;
		// Runs while the same building and reason stay in effect. Alpha rises by 5 per second up
		// to 1, and the scale pulses by ±0.02.
		while (b == GameController.instance.activeBuilding && rt == GameController.instance.reachableType && !select_forcedbreak) {
			float a = spr.color.a; a = Mathf.Clamp(a + Time.deltaTime*5, 0, 1);
			Color c = spr.color; c.a = a; spr.color = c;
			_scale = Mathf.Sin(Time.realtimeSinceStartup*6)*0.02f;
			buildingSelect.localScale = new Vector3(scaleX + _scale, scaleY + _scale, 1);
			yield return null; 
		}
		float tmr = 0;
		
		// The marker grows by 50% as it fades only when the same building stays active and its
		// reason changed away from reachable. Otherwise it fades while still pulsing. Both fades
		// last about 0.2 s, because tmr grows by 5 per second.
		if (b == GameController.instance.activeBuilding && rt != GameController.instance.reachableType && rt == ReachableType.reachable) {
			while (!(tmr >= 1) && !select_forcedbreak) {
				tmr += (Time.deltaTime*5); float a = 1-tmr; Color c = spr.color; c.a = a; spr.color = c;
				buildingSelect.localScale = new Vector3(scaleX + tmr*(scaleX*0.5f), scaleY + tmr*(scaleY*0.5f), 1);
				yield return null; 
			}		
		} else {
			while (!(tmr >= 1) && !select_forcedbreak) {
				tmr += (Time.deltaTime*5); float a = 1-tmr; Color c = spr.color; c.a = a; spr.color = c;
				_scale = Mathf.Sin(Time.realtimeSinceStartup*6)*0.02f;
				buildingSelect.localScale = new Vector3(scaleX + _scale, scaleY + _scale, 1);
				yield return null; 
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Places the shared "no more items" cloud at the building's CloudPos with local z zero and
	/// plays cloud_in; HideUIPanel fades it out again.
	/// </summary>
	public virtual void ShowNoMoreItems(BuildingComponent b) {
		_infoNoMoreItems.position = b.CloudPos;
		Vector3 pos = _infoNoMoreItems.localPosition; pos.z = 0; _infoNoMoreItems.localPosition = pos;
		((UnityEngine.Component)_infoNoMoreItems).gameObject.SetActive(true);
		((Animator)_infoNoMoreItems.GetComponent(typeof(Animator))).Play("cloud_in");
	}

	/// <summary>
	/// Shows the bar and the three stars only when Difficult is above zero, then resets the bar to
	/// full.
	/// </summary>
	public virtual void SetupUITimer() {
		timer.gameObject.SetActive(instance.Difficult > 0);
		star0ob.gameObject.SetActive(instance.Difficult > 0);
		star1ob.gameObject.SetActive(instance.Difficult > 0);
		star2ob.gameObject.SetActive(instance.Difficult > 0);
		SetUITimer(0);
	}
	
	/// <summary>
	/// f is the fraction of time used, and the bar width is 248·(1−f), so f=0.25 gives 186. star0
	/// stays while TimeCurrent is below TimeLimit. Star1 and Star2 are percentages: with Star1=50,
	/// f=0.49 keeps it and f=0.5 hides it. "loststar" plays when a star changes from shown to
	/// hidden during this call.
	/// </summary>
	public virtual void SetUITimer(float f) {
		if (instance.Difficult == 0) return;
		float x = 248 - f*248;
		timer.sizeDelta = new Vector2(x, timer.sizeDelta.y);
		bool z = star1ob.gameObject.activeSelf==true, z2 = star2ob.gameObject.activeSelf==true;
		star0ob.gameObject.SetActive(TimerController.instance.TimeCurrent < TimerController.instance.TimeLimit);
		star1ob.gameObject.SetActive(f < TimerController.instance.Star1/100f);
		star2ob.gameObject.SetActive(f < TimerController.instance.Star2/100f);
		if (z && !star1ob.gameObject.activeSelf) bgMusic.inst.play("loststar");
		if (z2 && !star2ob.gameObject.activeSelf) bgMusic.inst.play("loststar");
	}
	
	public virtual void SetUIStar1(int i) {
		// Places the star along a 236-unit track from a percentage; i=50 gives x=118.
		float x = 236 - (i/100f)*236;
		star1ob.localPosition = new Vector3(x, star1ob.localPosition.y, star1ob.localPosition.z);
	}
	public virtual void SetUIStar2(int i) {
		float x = 236 - (i/100f)*236;
		star2ob.localPosition = new Vector3(x, star2ob.localPosition.y, star2ob.localPosition.z);
	}
	
	/// <summary>
	/// This and the SFX properties below look up their effect object under /Level/sfx on every
	/// access.
	/// </summary>
	public virtual bool SFXSun {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/sun_fx").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/sun_fx").active = value;
		}
	}
	
	public virtual bool SFXSun2 {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/sun2_fx").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/sun2_fx").active = value;
		}
	}

	public virtual bool SFXMoon {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/moon_fx").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/moon_fx").active = value;
		}
	}
	/// <summary>
	/// Setting the same state again does nothing. Turning rain on starts weatherFX, which keeps
	/// running until the object is deactivated.
	/// </summary>
	public virtual bool SFXRain {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/rain_fx").active;
		}
		set {
			GameObject go = GameObject.Find("/Level").transform.FindChild("sfx/rain_fx").gameObject;
			if (go.active == value) return; go.active = value;
			if (value) StartCoroutine_Auto(weatherFX(go));
		}
	}
	public virtual bool SFXSnow {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/snow_fx").active;
		}
		set {
			GameObject go = GameObject.Find("/Level").transform.FindChild("sfx/snow_fx").gameObject;
			if (go.active == value) return; go.active = value;
			if (value) StartCoroutine_Auto(weatherFX(go));
		}
	}

	public virtual bool SFXAsh {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/ash_fx").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/ash_fx").active = value;
		}
	}
	public virtual bool SFXBird {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/bird").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/bird").active = value;
		}
	}
	public virtual bool SFXCloud {
		get {
			return GameObject.Find("/Level").transform.FindChild("sfx/clouds").active;
		}
		set {
			GameObject.Find("/Level").transform.FindChild("sfx/clouds").active = value;
		}
	}
	/// <summary>
	/// True only for "el8level" level names whose CE index is between 14 and 21 inclusive.
	/// </summary>
	public virtual bool Suits {
		get {
			return GameController.instance.LevelName.StartsWith("el8level") && CEController.instance.GetLevelIndexByName(GameController.instance.LevelName) >= 14 && CEController.instance.GetLevelIndexByName(GameController.instance.LevelName) <= 21;
		}
	}

	/// <summary>
	/// Deactivating rain_fx and snow_fx here also ends their weatherFX loops on the next frame.
	/// </summary>
	public virtual void TurnOffUIEffects() {
		Transform ui = GameObject.Find("/Level").transform.FindChild("sfx");
		ui.FindChild("sun_fx").gameObject.SetActive(false);
		ui.FindChild("sun2_fx").gameObject.SetActive(false);
		ui.FindChild("moon_fx").gameObject.SetActive(false);
		ui.FindChild("rain_fx").gameObject.SetActive(false);
		ui.FindChild("snow_fx").gameObject.SetActive(false);
		ui.FindChild("ash_fx").gameObject.SetActive(false);
		ui.FindChild("bird").gameObject.SetActive(false);
		ui.FindChild("clouds").gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggles the particles and looping sound every 10–30 s while the object is active. The toggle
	/// runs only when a sound name is set, and the switch sets one for rain_fx alone.
	/// </summary>
	public virtual IEnumerator weatherFX(GameObject fx) {
		fx.SetActive(true);
		ParticleSystem particles = (ParticleSystem)fx.GetComponent(typeof(ParticleSystem));
		bool playing = false;
		string weatherSound = string.Empty;
		switch (fx.name) {
		case "rain_fx": weatherSound = "rain"; break;
		case "snow_fx": break;
		}
		// Random.value is in [0,1], so the first wait lasts 10–30 s.
		float tmr_wait = 10 + UnityEngine.Random.value * 20;
		while (fx.active) {
			tmr_wait -= Time.deltaTime; if (tmr_wait < 0) {
				tmr_wait = 10 + UnityEngine.Random.value * 20;
				playing = !playing;
				if (weatherSound != string.Empty) if (playing) { particles.Play(); bgMusic.inst.play(weatherSound, true); } else { particles.Stop(); bgMusic.inst.stop(weatherSound); }
			}
			yield return null;
		}
		// When the object is deactivated, the sound and particles are stopped whatever state the
		// toggle was in.
		bgMusic.inst.stop(weatherSound);
		particles.Stop();
	}


	/// <summary>
	/// If a notification is already showing, its timer is reset to 3 s and no second coroutine
	/// starts, so the new text replaces the old and stays longer.
	/// </summary>
	public virtual void ShowNotification(string text) {
		Transform root = this.root.FindChild("notification");
		Animator anim = (Animator)root.GetComponent(typeof(Animator));
		UnityEngine.UI.Text txt = (UnityEngine.UI.Text)root.FindChild("txt").GetComponent(typeof(UnityEngine.UI.Text));
		txt.text = LanguageManager_js.GetText(text);
		if (notificationTmr > 0) notificationTmr = 3; else StartCoroutine_Auto(NotificationAnim(anim));
	}
	/// <summary>
	/// Keeps the "show" flag set until notificationTmr runs out, then sets the timer back to zero
	/// so the next ShowNotification starts a new run.
	/// </summary>
	public virtual IEnumerator NotificationAnim(Animator anim) {
		notificationTmr = 3;
		anim.SetBool("show", true);
		while (notificationTmr > 0) {
			notificationTmr -= Time.deltaTime;
			yield return null;
		}
		anim.SetBool("show", false);
		notificationTmr = 0;
	}

	/// <summary>
	/// Scales from half size up to full with an overshoot and fades every Image in, including
	/// inactive ones, over about 1/3 s. At tmr 0.5 the scale is Lerp(1.5, 1, 0.5) = 1.25 of the
	/// original. It stops early if t is destroyed.
	/// </summary>
	public virtual IEnumerator IconIn(Transform t) {
		float tmr = 0;
		Vector3 s1 = t.localScale/2; Vector3 s2 = t.localScale; UnityEngine.Component[] sprs = t.GetComponentsInChildren(typeof(UnityEngine.UI.Image), true);
		while (!(tmr >= 1) && t) {
			tmr += (Time.deltaTime*3); t.localScale = Vector3.Lerp(s1*(1 + Mathf.Sin(tmr*Mathf.PI)*2), s2, tmr);
			for (int i = 0; i < sprs.Length; i++) { float a = tmr; Color c = (sprs[i] as UnityEngine.UI.Image).color; c.a = a; (sprs[i] as UnityEngine.UI.Image).color = c; }
			yield return null;
		}
	}
	/// <summary>
	/// The reverse of IconIn: it shrinks and fades out over about 1/3 s. The loop keeps going even
	/// if t is destroyed, checking t before each use, so the callback runs after the fade.
	/// </summary>
	public virtual IEnumerator IconOut(Transform t, Action f) {
		float tmr = 0;
		Vector3 s1 = t.localScale; Vector3 s2 = t.localScale/2; UnityEngine.Component[] sprs = t.GetComponentsInChildren(typeof(UnityEngine.UI.Image), true);
		while (tmr < 1) {
			tmr += (Time.deltaTime*3); if (t) t.localScale = Vector3.Lerp(s1, s2 * (1 + Mathf.Sin(tmr*Mathf.PI)*2), tmr);
			for (int i = 0; i < sprs.Length; i++) if (sprs[i] as UnityEngine.UI.Image) { float a = 1-tmr; Color c = (sprs[i] as UnityEngine.UI.Image).color; c.a = a; (sprs[i] as UnityEngine.UI.Image).color = c; }
			yield return null;
		}
		if (f != null) f();
	}


	/// <summary>
	/// Pulses the scale to (1+sc) times its size at the midpoint, for 1/speed seconds; sc=0.2 peaks
	/// at 1.2×. It then restores the original scale. A transform already being pulsed is ignored.
	/// </summary>
	public virtual IEnumerator AnimBulk(Transform t, float sc, float speed) {
		if (axiTools.Contains(new UnityScript.Lang.Array(bulkTransforms), t)) yield break;
		float tmr = 0;
		bulkTransforms = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulkTransforms, new Transform[] { t });
		Vector3 scale = t.localScale;
		while (!(tmr >= 1)) {
			tmr += (Time.deltaTime * speed); if (t) t.localScale = scale + scale * Mathf.Sin(tmr*Mathf.PI) * sc;
			yield return null;
		}
		if (t) t.localScale = scale;
		UnityScript.Lang.Array a = new UnityScript.Lang.Array(bulkTransforms); a.Remove(t); bulkTransforms = (Transform[])a.ToBuiltin(typeof(Transform));
	}
	
	/// <summary>
	/// Returns the shortfall in each slot and zero where the stock is enough; needing 10 with 4 in
	/// stock gives 6.
	/// </summary>
	public virtual int[] HowMuchNoResources(int[] i) {
		int[] a = instance.Resources;
		int[] res = new int[6];
		if (i[0] > a[0]) res[0] = i[0] - a[0];
		if (i[1] > a[1]) res[1] = i[1] - a[1];
		if (i[2] > a[2]) res[2] = i[2] - a[2];
		if (i[3] > a[3]) res[3] = i[3] - a[3];
		if (i[4] > a[4]) res[4] = i[4] - a[4];
		if (i[5] > a[5]) res[5] = i[5] - a[5];
		return res;
	}
	
	/// <summary>
	/// Works out the same shortfall as HowMuchNoResources and pulses each short counter red. It
	/// returns before the animation ends.
	/// </summary>
	public virtual int[] AnimNoResources(int[] i) {
		int[] a = instance.Resources; Transform[] bulks = new Transform[0]; int[] res = new int[6];
		if (i[0] > a[0]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/r1") }); res[0] = i[0] - a[0]; }
		if (i[1] > a[1]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/r2") }); res[1] = i[1] - a[1]; }
		if (i[2] > a[2]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/r3") }); res[2] = i[2] - a[2]; }
		if (i[3] > a[3]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/r4") }); res[3] = i[3] - a[3]; }
		if (i[4] > a[4]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/r5") }); res[4] = i[4] - a[4]; }
		if (i[5] > a[5]) { bulks = (Transform[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Transform), bulks, new Transform[] { root.FindChild("upperPanel/panel/coins") }); res[5] = i[5] - a[5]; }
		StartCoroutine_Auto(_AnimNoResources(bulks));
		return res;
	}
	public virtual IEnumerator _AnimNoResources(Transform[] bulks) {
		// Turns the counters red, pulses them to 1.2× over 0.2 s, then sets them to scale one and
		// white, not to their earlier values.
		foreach (Transform b in bulks) ((UnityEngine.UI.Text)b.GetComponent(typeof(UnityEngine.UI.Text))).color = Color.red;
		float tmr = 0;
		while (tmr < 1) {
			tmr += Time.deltaTime*5;
			foreach (Transform b in bulks) b.localScale = Vector3.one + Vector3.one*Mathf.Sin((float)(tmr * Mathf.PI)) * 0.2f;
			yield return null;
		}
		foreach (Transform b in bulks) {
			b.localScale = Vector3.one;
			((UnityEngine.UI.Text)b.GetComponent(typeof(UnityEngine.UI.Text))).color = Color.white;
		}
	}

	/// <summary>
	/// Creates a "cloud" child on the building if it has none and plays cloud_in. In exclusive
	/// mode, once TextIndex reaches Texts.Length, the cloud fades out, the stored unit starts work
	/// on the stored building, and ActiveCloud becomes false. Otherwise the current text is shown.
	/// In non-exclusive mode the text is set only for a new cloud or one fading out, and an
	/// existing cloud gets the "switch" trigger.
	/// </summary>
	public virtual void ShowCloud(BuildingComponent b, bool exclusive) {
		Transform cloud = b.transform.FindChild("cloud");
		bool makevisible = false;
		if (!cloud) {
			cloud = ((GameObject)Instantiate(Res.instance.prefabCloud)).transform;
			cloud.SetParent(b.transform);
			cloud.name = "cloud";
			cloud.position = b.CloudPos;
			cloud.gameObject.SetActive(true);
			((UnityEngine.Animator)cloud.GetComponent(typeof(UnityEngine.Animator))).Play("cloud_in");
			makevisible = true;
		}
		if (exclusive) {
			if (b.building.LevelParams[b.Level].cloud.TextIndex == b.building.LevelParams[b.Level].cloud.Texts.Length) {
				((UnityEngine.Animator)cloud.GetComponent(typeof(UnityEngine.Animator))).Play("cloud_out");
				_cloudUnit.StartWork(_cloudBuilding);
				_cloudBuilding = null;
			}
			else ((UnityEngine.UI.Text)cloud.FindChild("back/text").GetComponent(typeof(UnityEngine.UI.Text))).text = LanguageManager_js.GetText(b.building.LevelParams[b.Level].cloud.Text);
		} else {
			if (((Animator)cloud.GetComponent(typeof(Animator))).GetCurrentAnimatorStateInfo(0).IsName("cloud_out") || makevisible) ((UnityEngine.UI.Text)cloud.FindChild("back/text").GetComponent(typeof(UnityEngine.UI.Text))).text = LanguageManager_js.GetText(b.building.LevelParams[b.Level].cloud.Text);
			if (!makevisible) ((Animator)cloud.GetComponent(typeof(Animator))).SetTrigger("switch");
		}
	}
	
	public virtual void ShowCloud(BuildingComponent b) { ShowCloud(b, false); }
	/// <summary>
	/// Stores the building and unit that the exclusive steps finish with; each background click
	/// then advances through ShowCloudNext.
	/// </summary>
	public virtual void ShowCloud(BuildingComponent b, Unit u) {
		_cloudBuilding = b; _cloudUnit = u;
		ShowCloud(b, true);
	}
	
	/// <summary>
	/// Triggers "switch" only on a cloud that is in its cloud_in state; a building with no cloud is
	/// ignored.
	/// </summary>
	public virtual void CloseCloud(BuildingComponent b) {
		Transform cloud = b.transform.FindChild("cloud");
		if (cloud) if (((Animator)cloud.GetComponent(typeof(Animator))).GetCurrentAnimatorStateInfo(0).IsName("cloud_in")) ((Animator)cloud.GetComponent(typeof(Animator))).SetTrigger("switch");
	}
	
	public virtual bool ActiveCloud { get {return _cloudBuilding != null;} }
	public virtual void ShowCloudNext() { ShowCloud(_cloudBuilding, true); }
	
	/// <summary>
	/// A null building hides the block icon; otherwise the icon moves to the building's Pos.
	/// </summary>
	public virtual void IconBlock(BuildingComponent b) {
		if (!b) iconBlock.enabled = false;
		else {
			iconBlock.transform.position = b.Pos;
			iconBlock.enabled = true;
		}
	}
	
	public virtual void ShowNoPath() {
		StartCoroutine_Auto(WayPointsController.instance.DrawBrokenPath());
	}

	/// <summary>
	/// Records 1 for paused and 0 for resumed, then evaluates together with any focus event.
	/// DontUsePause turns off both handlers.
	/// </summary>
	public virtual void OnApplicationPause(bool b) {
		if (GameModes.instance.DontUsePause) return;
		infopause = !b ? 0 : 1; StartCoroutine_Auto(showpausefocusinfo());
	}
	/// <summary>
	/// Records 1 for focus gained and 0 for focus lost.
	/// </summary>
	public virtual void OnApplicationFocus(bool b) {
		if (GameModes.instance.DontUsePause) return;
		infofocus = !b ? 0 : 1; StartCoroutine_Auto(showpausefocusinfo());
	}
	/// <summary>
	/// -1 means no event has arrived since the last evaluation. The prev fields only record the
	/// outcome.
	/// </summary>
	private int infopause = -1, infofocus = -1, prevfocus = -1, prevpause = -1, prevstate = -1;
	private bool showingpausefocus = false;
	public virtual IEnumerator showpausefocusinfo() {
		// Only one evaluation runs at a time. It waits one frame so that a pause event and a focus
		// event in the same frame are judged together.
		if (showingpausefocus) yield break; showingpausefocus = true; yield return null;
		bool pause = false;
		// The default pauses when focus was lost or when the pause flag is anything but 0. For
		// example, focus 0 with no pause event reaches the last branch and stays paused.
		if (infofocus == 0 || infopause != 0) pause = true;
		
		if (infofocus == 1 && infopause == 0) {
			prevstate = 0;
			pause = false;
		} else if (infofocus == 0 && infopause == 1) {
			prevstate = 1;
			pause = true;
			states = Time.realtimeSinceStartup; StartCoroutine_Auto(clearstack());
		} else if (infofocus == -1 && infopause == 0) {
			prevstate = 2;
			if (Screen.fullScreen) pause = true;
			else if (!(states <= 0) && !(Time.realtimeSinceStartup - states >= 0.2f)) pause = true; else pause = false;
			states = 0;
		} else if (infofocus == 1 && infopause == -1) {
			prevstate = 3;
			pause = false;
		} else { prevstate = 4; }
		// The time scale is saved only when the pause plane goes from hidden to shown, and
		// restored only when it goes from shown to hidden, so repeated events cannot overwrite the
		// saved value with 0.
		if (!pausePlane.active && pause != false) { savedTimeScale = Time.timeScale; Time.timeScale = 0; }
			else if (pausePlane.active && !pause) Time.timeScale = savedTimeScale;
		pausePlane.active = pause;
		AudioListener.pause = pause;
		if (infofocus != -1) prevfocus = infofocus; if (infopause != -1) prevpause = infopause;
		// Both flags go back to "no event" so that the next evaluation sees only new events.
		infopause = -1; infofocus = -1;
		showingpausefocus = false;
	}
	private float states = 0;
	private float savedTimeScale = -1;
	
	/// <summary>
	/// Clears the focus-loss timestamp after two frames, which limits how long the windowed resume
	/// check above can see it.
	/// </summary>
	public virtual IEnumerator clearstack() {
		yield return null;
		yield return null; states = 0;
	}
	
	/// <summary>
	/// Does nothing while the level editor is active.
	/// </summary>
	public virtual void menuInGame() { if (EditorController.instance && EditorController.instance.Active) return; windowInGameMenu.instance.Show(); }
	public virtual void ShowCE() { windowExtras.instance.Show(); }
	
	
	public Texture2D test_texture;
	/// <summary>
	/// After the frame ends, copies a 600×400 area from the bottom-left of the current render
	/// target and shows it as a sprite on the "test_texture" child, centred, at one pixel per unit.
	/// </summary>
	public virtual IEnumerator CreatePlane(Transform t) {
		int w = 600;
		int h = 400;
		yield return new WaitForEndOfFrame();
		test_texture = new Texture2D(w, h);
		test_texture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
		test_texture.Apply();
		SpriteRenderer sr = (SpriteRenderer)(transform.FindChild("test_texture").GetComponent(typeof(SpriteRenderer)));
		sr.sprite = Sprite.Create(test_texture, new Rect(0, 0, test_texture.width, test_texture.height), new Vector2(0.5f, 0.5f), 1);
		yield break;
	}

	/// <summary>
	/// Destroys the panel only while the counter is positive, so extra calls leave panels in place.
	/// </summary>
	public virtual void cePanelOpenCounterDecrease(GameObject CeItemsPanel) {
		if (cePanelOpenCounter > 0) {
			cePanelOpenCounter--;
			GameObject.Destroy(CeItemsPanel);
		}
	}

	/// <summary>
	/// Only in collector-edition mode. It counts the collected flags for the given type and fills
	/// the header from the "UI.CE." keys, replacing "@" with count/60 (12 found gives "12/60"). It
	/// loads the icon from Art/GUI/Icons by header key plus index; morph adds no index.
	/// </summary>
	public virtual void ShowCeItemsPanel(iUI.CeItemsPanelType value, int index) {
		if (!GameModes.instance.CE) return;
		Transform root = this.root.FindChild("ceItems");
		bgMusic.inst.play("achievement");
		GameObject go = (GameObject)Instantiate(Res.instance.prefabCeItemsPanel);
		go.transform.SetParent(root);
		Vector3 p0 = go.transform.localPosition; p0.z = 0;
		go.transform.localPosition = p0;
		
		Transform header = go.transform.FindChild("Header");
		
		int completeness = 0;
		string headerT = string.Empty , imageT = string.Empty;
		
		switch (value) {
			case iUI.CeItemsPanelType.collectables:
				foreach (bool b in CEController.instance.CollectObjects) completeness += b ? 1 : 0;
				headerT = "collectablesfound";
				imageT = index.ToString();
			break;
			case iUI.CeItemsPanelType.collectablesthird:
				foreach (bool b in CEController.instance.CollectThird) completeness += b ? 1 : 0;
				headerT = "collectablesthirdfound";
				imageT = index.ToString();
			break;
			case iUI.CeItemsPanelType.morph:
				foreach (bool b in CEController.instance.MorphObjects) completeness += b ? 1 : 0;
				headerT = "morphfound";
			break;
		}
		header.GetComponent<UnityEngine.UI.Text>().text = LanguageManager_js.GetText("UI.CE." + headerT);
		header.FindChild("Desc").GetComponent<UnityEngine.UI.Text>().text = LanguageManager_js.GetText("UI.CE." + headerT + "Desc").Replace("@", completeness + "/60");
		UnityEngine.UI.Image img = (UnityEngine.UI.Image)go.transform.FindChild("img").GetComponent(typeof(UnityEngine.UI.Image));
		img.sprite = (Sprite)UnityEngine.Resources.Load("Art/GUI/Icons/" + headerT + imageT, typeof(Sprite));
		img.SetNativeSize();
		// Each open panel moves the next one down by 115, so with two open the new one sits at y
		// -230.
		int pos = cePanelOpenCounter*-115;
		Vector3 p = go.transform.localPosition; p.y = pos;
		go.transform.localPosition = p;
		((Animator)go.transform.GetComponent(typeof(Animator))).Play("show");
		
		// Flags the score data as changed, and counts the panel so that the next one stacks below
		// it.
		ScoreController.instance.HasChanges = true;
		cePanelOpenCounter++;
		switch (value) {
			case iUI.CeItemsPanelType.collectables:
				foreach (bool b in CEController.instance.MorphObjects) completeness += b ? 1 : 0;
				break;
			case iUI.CeItemsPanelType.collectablesthird:
				foreach (bool b in CEController.instance.CollectThird) completeness += b ? 1 : 0;
				break;
			case iUI.CeItemsPanelType.morph:
				foreach (bool b in CEController.instance.CollectObjects) completeness += b ? 1 : 0;
				break;
		}
	}
}
