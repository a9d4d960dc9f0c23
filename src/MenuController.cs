/*
 * Runs the main menu screen: its buttons open windows or switch scenes, and Start localizes texts,
 * stacks the visible buttons and records the home positions of the parallax layers. Update then
 * eases each layer toward its home plus a cursor-driven offset. The screen-transition callbacks
 * run in order OnOpenBegin, OnOpenEnd, OnCloseBegin and OnCloseEnd, handling music, saving
 * settings, the bonus-content lock animation and a one-time sound-device notice.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

[Serializable]
public class MenuController : MonoBehaviour {
	[NonSerialized]
	public static MenuController instance;
	Transform back;
	Transform btn;
	bool splash;
	bool splash_click;
	bool _menuOpen;
	public bool AnimCELock=false;
	public float layersDist=5;
	public Transform[] layers;
	/// <summary>
	/// Filled in Start with one home position per entry of layers, in the same order, so Update can
	/// index both arrays with i.
	/// </summary>
	Vector3[] layersPos=new Vector3[]{};
	/// <summary>
	/// Cleared by the first OnOpenEnd, so the sound-device check runs once.
	/// </summary>
	bool detectSoundCard;

	public void btnPlay(){
		// A Difficult of -1 opens the mode window instead of going straight to the map.
		if(iUI.instance.Difficult==-1) windowMode.instance.Show(true); else SceneController.instance.SetScene(Scene.Map);
	}

	public void btnPlayCE(){
		// The else belongs to the inner if, so outside CE mode this button does nothing.
		if(GameModes.instance.CE)
			if(MapController.instance.unlockBonusContent) SceneController.instance.SetScene(Scene.Map);else iUI.instance.ShowNotification("UI.CE.unlockBonusContent");
	}

	public void btnOptions(){ windowOptions.instance.Show(); }

	public void btnCE(){
		windowExtras.instance.Show();
	}

	public void btnMoreGames(){
		StartCoroutine( MoreGamesController.instance.Show() ); 
	}

	public void btnShop(){
		SceneController.instance.SetScene(Scene.Shop);
	}

	public void btnAchivments(){
		windowAchivments.instance.Show();
	}

	public void btnRecords(){
		windowTableOfRecords.instance.Show();
	}
	
	public void btnExit(){
		windowAreYou.instance.Show();
	}

	public void btnProfile(){
		windowProfiles.instance.Show();
	}

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		back=transform.FindChild("back");
		foreach(Text ui in GetComponentsInChildren(typeof(Text),true)) ui.text=LanguageManager_js.GetText(ui.text);
		// Array order sets the stacking order, from btnExit at the bottom up to btnPlayCE at the
		// top.
		Transform[] buttons = new Transform[]{	
			back.FindChild("ui/btnExit"),
			back.FindChild("ui/btnRecords"),
			back.FindChild("ui/btnAchievements"),
			back.FindChild("ui/btnShop"),
			back.FindChild("ui/btnCE"),
			back.FindChild("ui/btnOptions"),
			back.FindChild("ui/btnPlay"),
			back.FindChild("ui/btnPlayCE")
		};
		float offsetY = GameModes.instance.Survey ? -150:-290;
		if(GameModes.instance.Survey){
			Vector3 vv = back.transform.FindChild("art/logo").localPosition;
			vv.y = 300;
			back.transform.FindChild("art/logo").localPosition = vv;
		}
			
		// Hidden buttons skip the 60 step, so no gap is left. With neither mode set: btnExit -290,
		// btnRecords -230, btnOptions -170, btnPlay -110, btnPlayCE -50.
		foreach(Transform t in buttons){
			if(!GameModes.instance.CE)
				if(t.name=="btnAchievements" || t.name=="btnCE" || t.name=="btnShop"){
					t.active = false;
					continue;
				}
			Vector3 v = t.localPosition;
			v.y = offsetY;
			t.localPosition = v;
			offsetY+=60;
		}

		iUI.instance.root.FindChild("upperPanel/panel/btnHelp").active = GameModes.instance.CE;
		
		back.FindChild("ui/btnMoreGames").active = GameModes.instance.MoreGames;
		back.FindChild("ui/btnPlayCE").active = GameModes.instance.CE;
		back.FindChild("art/CE").active = GameModes.instance.CE;

		CheckChain();

        // Appends each layer's starting world position, so layersPos ends with one entry per
        // layer.
        foreach(Transform tl in layers) layersPos = (Vector3[])RuntimeServices.AddArrays(typeof(Vector3), layersPos, new Vector3[]{tl.position});
		
		detectSoundCard=false;
		detectSoundCard=true;

	}

	// Update is called once per frame
	void Update () {
		for(int i=0;i<layers.Length;i++){
			// Cursor position divided by 384 and clamped to ±1.5, so a cursor at 768 counts as
			// 1.5.
			Vector2 lp = cursor.pos_main()/384;
			lp.x = Mathf.Clamp( lp.x, -1.5f, 1.5f );
			lp.y = Mathf.Clamp( lp.y, -1.5f, 1.5f );
			// Each layer's offset is scaled by (i-1), so layer 1 stays fixed and layer 0 moves
			// against the cursor. With layersDist 5 and lp.x 1.5, layer 2 targets home +7.5. The
			// Lerp factor Time.deltaTime*3 makes the motion ease in rather than snap.
			layers[i].position = Vector3.Lerp( layers[i].position, layersPos[i] + (Vector3)(lp * layersDist * (i-1)),Time.deltaTime * 3);
		}
	}

	public void CheckChain(){
		Animator anim = (Animator)back.FindChild("ui/btnPlayCE/lock").GetComponent(typeof(Animator));
		// The lock shows while bonus content is still locked, or while AnimCELock holds it for the
		// animation in OnOpenEnd.
		anim.active = !MapController.instance.unlockBonusContent||AnimCELock;
		anim.Play("button_locked");	 
	}

	public void OnOpenBegin(){
		CheckChain();
		iUI.instance.TurnOffUIEffects();
		StartCoroutine(PlayMus());
		if(Players.instance.lateAdd)
			Players.instance.Add();
	}

	public IEnumerator PlayMus(){
		// Waits one frame before starting the theme.
		yield return null;
		bgMusic.inst.play("main_menu_theme",true);
	}

	public void OnOpenEnd(){
		MenuOpen = true;
		ScoreController.instance.HasChanges = true;
		UserSettings.instance.Save();

		// Clears AnimCELock and plays "button_lock" once, after the opening transition ends.
		if(AnimCELock){
			AnimCELock=false;
			Animator anim = (Animator)back.FindChild("ui/btnPlayCE/lock").GetComponent(typeof(Animator));
			anim.Play("button_lock");	 
		}
		if(detectSoundCard == true){
			detectSoundCard = false;
			if(GameModes.SoundDevicesCount() < 1)
				iUI.instance.ShowNotification("UI.nosoundcard");
		}
	}

	public void OnCloseBegin(){
		MenuOpen = false;
		
		bgMusic.inst.stop("main_menu_theme");
			
		
	}
	
	public void OnCloseEnd(){ }

	public bool MenuOpen{
		get { return _menuOpen; }
		set { _menuOpen = value; }
	}

	public void SetUserName(string name){
		Text userName = (Text)transform.FindChild("back/ui/btnProfile/UserName").GetComponent(typeof(Text));
		userName.text = name;
	}
}
