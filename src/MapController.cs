/*
 * Runs a level-select map screen. It wires pointer events onto numbered level buttons and two
 * extra buttons, keeps lock, star and score records in Locations and MGs, and moves page roots
 * between holders so one page of location art is on show at a time. Awake caches child transforms
 * and builds the records. Start snapshots layer positions and then calls Reset to rebuild the
 * records for page 0. While mapopened is true, AnimMap drives the backdrop. A page switch sets
 * LocSwitchAnim, which blocks further switches until FinishPageSwitch clears it 0.75 s later, and
 * UpdateInfo feeds level results back in and unlocks the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.IO;
using System.Linq;
using TMPro;

[System.Serializable]
public class MapController : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the most recent Awake decides which map other code reaches through
	/// this field.
	/// </summary>
	public static MapController instance;

	/// <summary>
	/// Together with ceLevelCount this sizes Locations and bounds every loop over level records.
	/// </summary>
	public int seLevelCount = 50;
	/// <summary>
	/// LevelName appends a number to this prefix, so 7 gives "el8level7"; PlayLevel strips the
	/// eight prefix characters again with Substring(8).
	/// </summary>
	string _seLevelName = "el8level";
	
	/// <summary>
	/// Set in OnOpenBegin and cleared in OnCloseEnd and Reset; AnimMap loops only while it is true.
	/// </summary>
	public bool mapopened = false;
	
	public Location[] Locations;
	public MG[] MGs;
	
	[HideInInspector] Transform infoPanel;
	Transform selected;
	
	/// <summary>
	/// selectedLevel and selectedMG are kept mutually exclusive: OnClick empties selectedMG and
	/// OnClickMG empties selectedLevel, and btnPlay branches on whether selectedMG is empty.
	/// </summary>
	public string selectedLevel = "";
	public string selectedMG = "";
	
	public int CurrentLevel = 0;
	/// <summary>
	/// Index into locs, ranging from 0 to 4, or to 5 when GameModes.instance.CE is set, as bounded
	/// by btnRight.
	/// </summary>
	public int CurrentPage = 0;
	/// <summary>
	/// Raised by UpdateInfo when record index 9 is completed and GameModes.instance.Survey is set.
	/// </summary>
	public bool SurveyOpen = false;
	/// <summary>
	/// Latch checked by UnlockBonusContent so its work runs once until Reset clears it.
	/// </summary>
	public bool unlockBonusContent = false;
	
	bool mouseOver;
	
	
	/// <summary>
	/// Read by level index (level number minus 1) in SetupLocationButtons and Reset; its 60 entries
	/// cover 50 standard plus 10 extra records.
	/// </summary>
	int[] developerscores = new int[]
	{2137, 2230, 4901, 6051, 6053, 5899, 7799, 6705, 9009, 7300, 8750, 9024, 10671, 11085, 12807, 12311, 9397, 9527, 8328, 7016, 8202, 8413, 13316, 10705, 5024, 9298, 9011, 11440, 14766, 11687, 10767, 6251, 11338, 10451, 7638, 7377, 6765, 12152, 6972, 7485, 12848, 3642, 8635, 8473, 11018, 9600, 9240, 12555, 9880, 11469, 10810, 5966, 10108, 15968, 9928, 7557, 7845, 5314, 3465, 9200};
	
	object[] ceDeveloperScores = new object[]
	{
	}
	;
	
	bool _fading;
	
	/// <summary>
	/// Each effect object spawned by ShowSFX is appended here, so OnCloseEnd can destroy any that
	/// are still alive.
	/// </summary>
	GameObject[] sfxstack = new GameObject[0];
	public GameObject mapsfx;
	
	Transform btnsRoot;
	Transform locsRoot;
	Transform locIn;
	Transform locOut;
	Transform locButtons;
	/// <summary>
	/// True from the start of LocSwitch until FinishPageSwitch ends; it blocks btnLeft, btnRight
	/// and LocSwitch re-entry, speeds AnimMap's rotation tenfold and keeps FollowSelectedButton
	/// tracking its button.
	/// </summary>
	bool LocSwitchAnim;
	/// <summary>
	/// Page root whose "buttons" child is currently lifted out, so the next switch knows where to
	/// put that child back.
	/// </summary>
	Transform locPrev;
	/// <summary>
	/// Entries 0 to 3 must hold SpriteRenderers and entries 4 and 5 ParticleSystems, matching the
	/// index switch in UpdateBtnArrows.
	/// </summary>
	Transform[] btnL;
	Transform[] btnR;
	
	[HideInInspector] public Transform[] locs;
	[HideInInspector] public float layersDist = 5f;
	/// <summary>
	/// Element 0 is replaced by the current page root on every page setup, and element i is offset
	/// by (i-1) times layersDist, so element 1 never shifts and element 0 moves against the
	/// pointer.
	/// </summary>
	[HideInInspector] public Transform[] layers;
	/// <summary>
	/// Resting positions in the same order as layers, captured once in Start; null layers get zero.
	/// </summary>
	Vector3[] layersPos = new Vector3[0];
	
	/// <summary>
	/// Set by UpdateInfo when the newly unlocked button is not among the currently lifted buttons;
	/// OnOpenEnd consumes it once by switching right.
	/// </summary>
	bool autoSwitchRight;
	
	
	
	
	public virtual void Awake() {
		instance = this;
		infoPanel = transform.FindChild("back/art/info");
		selected = transform.FindChild("back/art/selected");
		locsRoot = transform.FindChild("back/art/locations");
		btnsRoot = transform.FindChild("back/art/buttons");
		locIn = transform.FindChild("back/art/locIn");
		locOut = transform.FindChild("back/art/locOut");
		
		btnL = new Transform[] {
			transform.FindChild("back/art/btnLeft/el8_map_portal/el8_map_19/el8_map_24"),
			transform.FindChild("back/art/btnLeft/el8_map_portal/el8_map_19/el8_map_button_light_2"),
			transform.FindChild("back/art/btnLeft/el8_map_portal/el8_map_19/el8_map_button_light_1"),
			transform.FindChild("back/art/btnLeft/el8_map_portal/button/el8_map_button"),
			transform.FindChild("back/art/btnLeft/el8_map_portal/map_portal_particles"),
			transform.FindChild("back/art/btnLeft/el8_map_portal/button/map_portal_button")
		};
		btnR = new Transform[] {
			transform.FindChild("back/art/btnRight/el8_map_portal/el8_map_19/el8_map_24"),
			transform.FindChild("back/art/btnRight/el8_map_portal/el8_map_19/el8_map_button_light_2"),
			transform.FindChild("back/art/btnRight/el8_map_portal/el8_map_19/el8_map_button_light_1"),
			transform.FindChild("back/art/btnRight/el8_map_portal/button/el8_map_button"),
			transform.FindChild("back/art/btnRight/el8_map_portal/map_portal_particles"),
			transform.FindChild("back/art/btnRight/el8_map_portal/button/map_portal_button")
		};
		
		// SetupLocationButtons must run first because it allocates the MGs array that
		// SetupMGButtons fills.
		SetupLocationButtons();
		SetupMGButtons();
	}
	
	public virtual IEnumerator AnimMap() {
		Transform anim_space = transform.FindChild("back/art/space");
		while(mapopened) {
			Quaternion r = anim_space.localRotation;
			Vector3 r_ = r.eulerAngles;
			// The backdrop turns 1 degree per second, or 10 while a page switch is animating.
			r_.z = ( anim_space.localRotation.eulerAngles.z + Time.deltaTime * 1 * (LocSwitchAnim?10:1) );
			r.eulerAngles = r_;
			anim_space.localRotation = r;
			
			for(int i=0;i<layers.Length;i++) {
				if(!layers[i])continue;

				// The pointer position is divided by 384 and clamped to ±1.5; for example (768,
				// -192) becomes (2, -0.5), then (1.5, -0.5). With layersDist 5, layer 3 targets an
				// offset of (15, -5).
				var pos = cursor.pos_main()/384;
				pos.x = Mathf.Clamp(pos.x,-1.5f,1.5f);
				pos.y = Mathf.Clamp(pos.y,-1.5f,1.5f);
				
				// Lerp with deltaTime*3 eases each layer toward its target instead of snapping.
				layers[i].localPosition = Vector3.Lerp(layers[i].localPosition, layersPos[i] + ((Vector3)pos*layersDist*(i-1)), Time.deltaTime*3);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// CurrentPage has already been stepped by the caller, and prev is that step (+1 right, -1
	/// left), so CurrentPage-prev is the page being left.
	/// </summary>
	public virtual void LocSwitch(int prev) {
		if(LocSwitchAnim) return;
		LocSwitchAnim = true;
		
		Animator caption = (Animator)transform.FindChild("back/ui/Caption").GetComponent(typeof(Animator));
		Text capIn = (Text)caption.transform.FindChild("CaptionIn").GetComponent(typeof(Text));
		Text capOut = (Text)caption.transform.FindChild("CaptionOut").GetComponent(typeof(Text));
		// Going left from page 3 to 2 gives capIn "Map.Page3" and capOut "Map.Page2"; speed -1
		// played from normalized time 1 then runs the caption animation backwards, so the new
		// page's text ends up shown.
		capIn.text = LanguageManager_js.GetText("Map.Page"+(CurrentPage-((prev!=1)?prev:0)));
		capOut.text = LanguageManager_js.GetText("Map.Page"+(CurrentPage-((prev!=1)?0:prev)));
		caption.speed = prev;
		caption.Play("animCaptIn",0,(prev==1)?0:1);

		// Every page root first returns to locsRoot, so only the entering and leaving pages end up
		// under locIn and locOut.
		foreach(Transform ob in locs) ob.SetParent(locsRoot);
		
		layers[0] = locs[CurrentPage];
		locs[CurrentPage].SetParent(locIn);
		locs[CurrentPage].localScale = Vector3.one;
		
		// Rotation z and position are zeroed so the holder's animator starts from a neutral pose.
		Quaternion r = locs[CurrentPage].localRotation;
		Vector3 r_ = r.eulerAngles;
		r_.z = 0;
		r.eulerAngles = r_;
		locs[CurrentPage].localRotation = r;
		locs[CurrentPage].localPosition = Vector3.zero;
		
		locs[CurrentPage-prev].SetParent(locOut);
		locs[CurrentPage-prev].localScale = Vector3.one;
		
		r = locs[CurrentPage-prev].localRotation;
		r_ = r.eulerAngles;
		r_.z = 0;
		r.eulerAngles = r_;
		locs[CurrentPage-prev].localRotation = r;
		locs[CurrentPage-prev].localPosition = Vector3.zero;
		
		((Animator)locIn.GetComponent(typeof(Animator))).Play("animLocIn"+(prev<=0?2:1),-1,0);
		((Animator)locOut.GetComponent(typeof(Animator))).Play("animLocOut"+(prev<=0?22:11),-1,0);
		
		// The previously lifted buttons go back into their own page root at the fixed page scale;
		// locButtons is null before the first page setup.
		if(locButtons) {
			locButtons.SetParent(locPrev);
			((RectTransform)locButtons.GetComponent(typeof(RectTransform))).anchoredPosition3D = Vector3.zero;
			locButtons.localScale = new Vector3(1.408f,1.408f,1f);
			
			r = locButtons.localRotation;
			r_ = r.eulerAngles;
			r_.z=0;
			r.eulerAngles = r_;
			locButtons.localRotation = r;
		}
		locButtons = locs[CurrentPage].FindChild("buttons");
		// The old root is captured here because locPrev is overwritten next and FinishPageSwitch
		// runs later.
		Transform previousPage = locPrev;
		locPrev = locs[CurrentPage];
		StartCoroutine(FinishPageSwitch());
		IEnumerator FinishPageSwitch()
		{
			
			yield return new WaitForSeconds(0.75f);
			// The new page's buttons move under back/art/buttons, which is the container that
			// GetLevelButton and FollowSelectedButton treat as the visible set.
			locButtons.SetParent(locIn.parent.FindChild("buttons"));
			locButtons.localScale = Vector3.one;
			LocSwitchAnim = false;
			
			previousPage.SetParent(locsRoot);
			
			// Each ParticleSystem on an active object under the old page is stopped and played
			// again, restarting its effect.
			Component[] psystems = previousPage.GetComponentsInChildren(typeof(ParticleSystem),true); foreach(ParticleSystem v in psystems)
			 {
				if(!v.active)
					continue;
				
				print ("STOP/PLAY: "+v);
				v.Stop();
				v.Play();
			}
		}
		
		// UpdateSelect runs now, while LocSwitchAnim is still true, so its coroutine follows the
		// selected button through the move.
		UpdateSelect();
		UpdateBtnArrows();
	}
	
	/// <summary>
	/// The left arrow is on when CurrentPage is above 0 and the right arrow when CurrentPage is
	/// below the last page; the sprites then fade over about half a second.
	/// </summary>
	public virtual void UpdateBtnArrows() {
		bool btnL_ = CurrentPage > 0;
		int n;
		SpriteRenderer[] ren1 = new SpriteRenderer[0];
		n=0;
		
		foreach(Transform t in btnL) {
			switch(n) {
				case 0:
				case 1:
				case 2:
				case 3: {
					ren1 = ren1.Concat(new SpriteRenderer[]{((SpriteRenderer)t.GetComponent(typeof(SpriteRenderer)))}).ToArray();
					break;
				}
				case 4:
				case 5: {
					if(btnL_)((ParticleSystem)t.GetComponent(typeof(ParticleSystem))).Play(); else ((ParticleSystem)t.GetComponent(typeof(ParticleSystem))).Stop();
					break;
				}
			}
			n++;
		}
		
		n=0;
		
		SpriteRenderer[] ren2 = new SpriteRenderer[0];
		
		// Same bound as btnRight, so the right arrow hides exactly when btnRight would refuse to
		// move.
		bool btnR_ = CurrentPage < (GameModes.instance.CE?5:4);
		
		foreach(Transform t in btnR) {
			switch(n) {
				case 0:
				case 1:
				case 2:
				case 3: {
					ren2 = ren2.Concat(new SpriteRenderer[]{((SpriteRenderer)t.GetComponent(typeof(SpriteRenderer)))}).ToArray();
					break;
				}
				case 4:
				case 5: {
					if(btnR_)((ParticleSystem)t.GetComponent(typeof(ParticleSystem))).Play(); else ((ParticleSystem)t.GetComponent(typeof(ParticleSystem))).Stop();
					break;
				}
			}
			n++;
		}
		
		StartCoroutine(AnimBtn());
		// tmr grows by deltaTime*2, so the loop lasts about 0.5 s. Fade-ins run alpha from 0
		// upward whatever the current alpha, and sprites already at their target alpha are
		// skipped; Lerp clamps tmr above 1, so the last frame lands exactly on 1 or 0.
		IEnumerator AnimBtn() {
			Color c0_l = new Color();
			Color c1_l = new Color();
			float c0_f = 0;
			float c3_f = 0;
			
			Color c0_r = new Color();
			Color c1_r = new Color();
			float c1_f = 0;
			float c2_f = 0;
			
			float tmr = 0;
			SpriteRenderer spr = null;
			while(tmr < 1) {
				tmr+=Time.deltaTime*2;
				
				foreach(SpriteRenderer spr_ in ren1) {
					spr = spr_;
					if(btnL_) {
						if(spr.color.a != 1) {
							c0_f = Mathf.Lerp(0, 1, tmr);
							c0_l = spr.color;
							c0_l.a = c0_f;
							spr.color = c0_l;
						}
					} else {
						if(spr.color.a != 0) {
							c3_f = Mathf.Lerp(1, 0, tmr);
							c1_l = spr.color;
							c1_l.a = c3_f;
							spr.color = c1_l;
						}
					}
				}
				
				foreach(SpriteRenderer spr_ in ren2) {
					spr = spr_;
					if(btnR_) {
						if(spr.color.a != 1) {
							c1_f = Mathf.Lerp(0, 1, tmr);
							c0_r = spr.color;
							c0_r.a = c1_f;
							spr.color = c0_r;
						}
					} else {
						if(spr.color.a != 0) {
							c2_f = Mathf.Lerp(1, 0, tmr);
							c1_r = spr.color;
							c1_r.a = c2_f;
							spr.color = c1_r;
						}
					}
				}
				
				yield return null;
			}
		}
	}
	
	
	
	
	public virtual void Start() {
		// Each Text's current content is used as its lookup key and replaced by the translation,
		// so this must happen once only.
		foreach(Text ui in transform.FindChild("back/ui").GetComponentsInChildren(typeof(Text),true)) {
			ui.text = LanguageManager_js.GetText(ui.text);
		}
		
		// layersPos must be filled in layer order before AnimMap indexes it.
		foreach(Transform tr in layers) {
			if(!tr)layersPos = layersPos.Concat(new Vector3[]{Vector3.zero}).ToArray();
			else layersPos = layersPos.Concat(new Vector3[]{((Transform)tr).localPosition}).ToArray();
		}
		
		Reset();
	}
	
	/// <summary>
	/// Read at each use: 10 extra records when GameModes.instance.CE is set, otherwise 0.
	/// </summary>
	public virtual int ceLevelCount {get{
		return GameModes.instance.CE?10:0;
	}}
	public virtual string seLevelName {get{
		return _seLevelName;
	}}
	public virtual string LevelName(int n) {
		string res = "";
		res = seLevelName+n;
		return res;
	}
	
	
	
	
	/// <summary>
	/// Buttons are numbered 1-based in hierarchy traversal order and get that number in their "n"
	/// label. A button past seLevelCount without CE, or one with no level file, is hidden; every
	/// other button is renamed btn_n, given a record, and wired to OnClick, OnIn and OnOut.
	/// </summary>
	public virtual void SetupLocationButtons() {
		Locations = new Location[seLevelCount+ceLevelCount];
		MGs = new MG[2];
		
		int n = 0;
		foreach(EventTrigger ui in transform.FindChild("back/art/locations").GetComponentsInChildren(typeof(EventTrigger),true)) {
			n++;
			((TextMeshPro)((Transform)ui.transform.FindChild("n")).GetComponent(typeof(TextMeshPro))).text = n.ToString();
			if(n>seLevelCount && !GameModes.instance.CE)
				ui.gameObject.SetActive(false);
			else {
				string ln = LevelName(n);
				// Level 12 looks for StreamingAssets/Levels/el8level12.xml.
				string path = Path.Combine(Application.streamingAssetsPath, "Levels/"+ln+".xml");
				bool exists = File.Exists(path);
				ui.name = "btn_"+n;
				if(exists) {
					int i = n-1;
					Locations[i].name = ln;
					Locations[i].stars = -1;
					// Only the first level starts unlocked.
					Locations[i].locked = i>0;
					Locations[i].developerscore = developerscores[i];
					
					EventTrigger.Entry enter = new EventTrigger.Entry();
					enter.eventID = EventTriggerType.PointerClick;
					enter.callback.AddListener(delegate(BaseEventData data) { OnClick(ui.gameObject); });
					
					EventTrigger.Entry exit1 = new EventTrigger.Entry();
					exit1.eventID = EventTriggerType.PointerEnter;
					exit1.callback.AddListener(delegate(BaseEventData data) { OnIn(ui.gameObject); });
					
					EventTrigger.Entry exit2 = new EventTrigger.Entry();
					exit2.eventID = EventTriggerType.PointerExit;
					exit2.callback.AddListener(delegate(BaseEventData data) { OnOut(ui.gameObject); });
					
					EventTrigger trigger = (EventTrigger)ui.GetComponent(typeof(EventTrigger));
					// Existing entries are cleared first, so running the setup again does not
					// stack duplicate handlers.
					trigger.delegates.Clear();
					trigger.delegates.Add(enter);
					trigger.delegates.Add(exit1);
					trigger.delegates.Add(exit2);
				} else ui.gameObject.SetActive(false);
			}
		}
	}
	
	
	
	/// <summary>
	/// Fills at most two records, since both names and MGs have length 2. Index i takes names[i]
	/// and also uses i itself as the developer score.
	/// </summary>
	public virtual void SetupMGButtons() {
		string[] names = new string[2]{"floorplan","lightbulb"};
		
		int n = 0;
		foreach(EventTrigger ui in transform.FindChild("back/art/ScrollView/content/buttonsMG").GetComponentsInChildren(typeof(EventTrigger),true)) {
			n++;
			int i = n-1;
			MGs[i].name = names[i];
			MGs[i].stars = -1;
			MGs[i].locked = false;
			MGs[i].developerscore = i;
			
			EventTrigger.Entry enter = new EventTrigger.Entry();
			enter.eventID = EventTriggerType.PointerClick;
			enter.callback.AddListener(delegate(BaseEventData data) { OnClickMG(ui.gameObject); });
			
			EventTrigger.Entry exit1 = new EventTrigger.Entry();
			exit1.eventID = EventTriggerType.PointerEnter;
			exit1.callback.AddListener(delegate(BaseEventData data) { OnInMG(ui.gameObject); });
			
			EventTrigger.Entry exit2 = new EventTrigger.Entry();
			exit2.eventID = EventTriggerType.PointerExit;
			exit2.callback.AddListener(delegate(BaseEventData data) { OnOutMG(ui.gameObject); });
			
			EventTrigger trigger = (EventTrigger)ui.GetComponent(typeof(EventTrigger));
			trigger.delegates.Clear();
			trigger.delegates.Add(enter);
			trigger.delegates.Add(exit1);
			trigger.delegates.Add(exit2);
		}
	}
	
	/// <summary>
	/// Places the current page without animation: the caption shows only this page, the page root
	/// goes straight under locIn, and its buttons are lifted at once, with LocSwitchAnim cleared.
	/// Reset, CEMap and AfterLoad rely on this.
	/// </summary>
	public virtual void SetupLocations() {
		Animator caption = (Animator)transform.FindChild("back/ui/Caption").GetComponent(typeof(Animator));
		Text capIn = (Text)caption.transform.FindChild("CaptionIn").GetComponent(typeof(Text));
		Text capOut = (Text)caption.transform.FindChild("CaptionOut").GetComponent(typeof(Text));
		capIn.text = LanguageManager_js.GetText("Map.Page"+CurrentPage);
		capOut.text = "";
		caption.Play("animCaptIn");

		foreach(Transform ob in locs) ob.SetParent(locsRoot);
		
		layers[0] = locs[CurrentPage];
		locs[CurrentPage].SetParent(locIn);
		locs[CurrentPage].localScale = Vector3.one;
		
		Quaternion r = locs[CurrentPage].localRotation;
		Vector3 r_ = r.eulerAngles;
		r_.z = 0;
		r.eulerAngles = r_;
		locs[CurrentPage].localRotation = r;
		locs[CurrentPage].localPosition = Vector3.zero;
		
		if(locButtons) {
			locButtons.SetParent(locPrev);
			((RectTransform)locButtons.GetComponent(typeof(RectTransform))).anchoredPosition3D = Vector3.zero;
			locButtons.localScale = new Vector3(1.408f,1.408f,1f);
			
			r = locButtons.localRotation;
			r_ = r.eulerAngles;
			r_.z=0;
			r.eulerAngles = r_;
			locButtons.localRotation = r;
		}
		locButtons = locs[CurrentPage].FindChild("buttons");
		locPrev = locs[CurrentPage];
		locButtons.SetParent(locIn.parent.FindChild("buttons"));
		locButtons.localScale = Vector3.one;
		LocSwitchAnim = false;
	}
	
	/// <summary>
	/// Returns the map to page 0 with no selection, then rebuilds every record: zero score, stars
	/// -1 (not yet passed) and all but the first level locked.
	/// </summary>
	public virtual void Reset() {
		unlockBonusContent = false;
		mapopened = false;
		CurrentLevel = 0;
		CurrentPage = 0;
		selectedLevel = "";
		selectedMG = "";
		
		SetupLocations();
		
		// Unlike SetupLocationButtons, this covers every index, including those whose level file
		// was missing.
		for(int i=0;i<seLevelCount+ceLevelCount;i++) {
			string ln = LevelName(i+1);
			Locations[i].name = ln;
			
			Locations[i].developerscore = developerscores[i];
			Locations[i].score = 0;
			Locations[i].stars = -1;
			Locations[i].locked = i>0;
			UpdateLocationButton(i);
		}
		
		// Both selections are empty at this point, so UpdateSelect falls back to level 1.
		UpdateSelect();
		
		for(int i=0;i<2;i++) {
			MGs[i].stars = -1;
			MGs[i].locked = false;
			UpdateMGButton(i);
		}
	}
	
	public virtual void UnlockBonusContent() {
		if(unlockBonusContent)return;
		unlockBonusContent = true;
		
		MenuController.instance.AnimCELock = true;
	}
	
	/// <summary>
	/// Looks first in page root index/10 (index 23 gives locs[2], "buttons/btn_24"), then among the
	/// lifted buttons under back/art/buttons, then in page root index/11. Returns null if none of
	/// these match.
	/// </summary>
	public virtual Transform GetLevelButton(int index) {
		Transform ret = locs[index/10].FindChild("buttons/btn_"+(index+1));
		if(!ret)ret = transform.FindChild("back/art/buttons/buttons/btn_"+(index+1));
		if(!ret)ret = locs[index/11].FindChild("buttons/btn_"+(index+1));
		return ret;
	}
	
	public virtual void UpdateLocationButton(int index) {
		Transform button = GetLevelButton(index);
		// A locked button shows only "blocked". An unlocked one shows "active" while stars is -1
		// and "passed" otherwise, and stars 2 lights "act" on stars 1 and 2.
		button.FindChild("active").active = !Locations[index].locked && Locations[index].stars == -1;
		button.FindChild("passed").active = !Locations[index].locked && Locations[index].stars != -1;
		button.FindChild("blocked").active = Locations[index].locked;
		button.FindChild("n").active = !Locations[index].locked;
		button.FindChild("stars").active = !Locations[index].locked;
		button.FindChild("stars/1/act").active = Locations[index].stars >= 1;
		button.FindChild("stars/2/act").active = Locations[index].stars >= 2;
		button.FindChild("stars/3/act").active = Locations[index].stars >= 3;
	}
	/// <summary>
	/// Same pattern as level buttons, except that "active" depends on the lock alone.
	/// </summary>
	public virtual void UpdateMGButton(int index) {
		Transform button = transform.FindChild("back/art/ScrollView/content/buttonsMG/btn_"+(index+1));
		button.FindChild("active").active = !MGs[index].locked;
		button.FindChild("blocked").active = MGs[index].locked;
		button.FindChild("n").active = !MGs[index].locked;
		button.FindChild("stars").active = !MGs[index].locked;
		button.FindChild("stars/1/act").active = MGs[index].stars >= 1;
		button.FindChild("stars/2/act").active = MGs[index].stars >= 2;
		button.FindChild("stars/3/act").active = MGs[index].stars >= 3;
	}
	
	public virtual void UpdateLocationButtons() {
		for(int i=0;i<seLevelCount+ceLevelCount;i++) UpdateLocationButton(i);
	}
	public virtual void UpdateMGButtons() {
		for(int i=0;i<2;i++) UpdateMGButton(i);
	}
	/// <summary>
	/// Each level adds 3 to the maximum, and stars of -1 or 0 count as nothing; for example 60
	/// levels give a maximum of 180, and stars 3, 2 and -1 add up to 5.
	/// </summary>
	public virtual void UpdateStarsInfo() {
		int stars = 0, starsMax = 0;
		for(int i=0;i<seLevelCount+ceLevelCount;i++) {
			starsMax += 3;
			stars += (Locations[i].stars<=0)?0:Locations[i].stars;
		}
		((Text)transform.FindChild("back/ui/stars/txt").GetComponent(typeof(Text))).text = stars+"/"+starsMax;
	}
	
	public virtual void OnOpenBegin() {
		iUI.instance.TurnOffUIEffects();
		
		UpdateLocationButtons();
		UpdateMGButtons();
		
		if(unlockBonusContent)
			UnlockBonusContent();
		
		UpdateSelect();
		UpdateStarsInfo();
		
		bgMusic.inst.play("map_ambient", true);
		
		// mapopened must be true before AnimMap starts, because the loop checks it on its first
		// frame.
		mapopened = true;
		StartCoroutine(AnimMap());
		
		UpdateBtnArrows();
		
		Animator caption = (Animator)transform.FindChild("back/ui/Caption").GetComponent(typeof(Animator));
		Text capIn = (Text)caption.transform.FindChild("CaptionIn").GetComponent(typeof(Text));
		Text capOut = (Text)caption.transform.FindChild("CaptionOut").GetComponent(typeof(Text));
		capIn.text = LanguageManager_js.GetText("Map.Page"+CurrentPage);
		capOut.text = "";
		caption.speed = 1;
		caption.Play("animCaptIn",0,0);
	}
	
	public virtual void OnOpenEnd() {
		ScoreController.instance.HasChanges = true;
		UserSettings.instance.Save();
		
		// Performs the right page switch that UpdateInfo deferred until the map is open.
		if(autoSwitchRight) btnRight();
		
		autoSwitchRight = false;
	}
	
	public virtual void OnCloseBegin() {
		bgMusic.inst.stop("map_ambient");
		
		infoPanel.gameObject.SetActive(false);
	}
	
	public virtual void OnCloseEnd() {
		foreach(GameObject ob in sfxstack) if(ob) Destroy(ob);
		sfxstack = new GameObject[0];
		// AnimMap's loop ends on its next frame once this is false.
		mapopened = false;
	}
	
	/// <summary>
	/// With show and fast both true, the buttons appear at once. Otherwise they are hidden, and if
	/// fast is false they fade in over one second after a three-second wait, whatever show is.
	/// </summary>
	public virtual IEnumerator ShowButtons(bool show, bool fast) {
		CanvasGroup group = (CanvasGroup)transform.FindChild("back/art/ScrollView/content/buttons").GetComponent(typeof(CanvasGroup));
		group.alpha = show&&fast?1:0;
		transform.FindChild("back/art/ScrollView/content/selected").active = show&&fast?true:false;
		if(fast) yield break;
		
		yield return new WaitForSeconds(3);
		float tmr = 0;
		while(tmr<1) {
			tmr += Time.deltaTime;
			group.alpha = tmr;
			yield return null;
		}
		transform.FindChild("back/art/ScrollView/content/selected").active = true;
	}
	
	public virtual void btnUnlock() {
		for(int i=0;i<seLevelCount+ceLevelCount;i++)
			Locations[i].locked = false;
			
		UpdateLocationButtons();
	}
	public virtual void btnPlay() {
		if(selectedMG=="") {
			GameController.instance.LevelName = selectedLevel;
			PlayLevel();
		}
		else {
			PlayMG();
		}
	}
	public virtual void btnMenu() {
		SceneController.instance.SetScene(Scene.MainMenu);
	}
	public virtual void OnIn(GameObject ob) {
		// The number after the first underscore picks the record: "btn_12" gives Locations[11].
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		if(!Locations[n-1].locked) StartCoroutine(ShowSFX(ob.transform,1));
		ShowInfo(ob);
		CallSound.instance.btnOver();
	}
	public virtual void OnOut(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		if(!Locations[n-1].locked) StartCoroutine(HideSFX(ob.transform));
		HideInfo();
	}
	/// <summary>
	/// The first click on an unlocked, unselected level selects it, and a click on the already
	/// selected level plays it. With CheaterOn, a locked level is unlocked on its first click;
	/// otherwise it plays an error sound and shakes.
	/// </summary>
	public virtual void OnClick(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));

		var name_ = LevelName(n);
		if(selectedLevel!=name_) {
			if(GameModes.instance.CheaterOn) Locations[n-1].locked = false;
			if(!Locations[n-1].locked) {
				selectedMG = "";
				selectedLevel = name_;
				bgMusic.inst.playforce("map_click");
				UpdateSelect();
			}
			else {
				bgMusic.inst.play("block_error");
				StartCoroutine(iUI.instance.AnimBulk(ob.transform,0.2f,5));
			}
		}
		else {
			bgMusic.inst.play("map_click");
			if(Locations[n-1].locked) return;
			GameController.instance.LevelName = name_;
			PlayLevel();
		}
	}
	public virtual void PlayLevel() {
		((Text)iUI.instance.transform.FindChild("root/upperPanel/panel/panelsArt/rightPanelMini/levelName").GetComponent(typeof(Text))).text = LanguageManager_js.GetText("UI.level").Replace("#",GameController.instance.LevelName.Substring(8));
		// Goes to Intro when IntroController reports the level as playable, otherwise straight to
		// Loading.
		if(IntroController.instance.isPlayable(GameController.instance.LevelName)) SceneController.instance.SetScene(Scene.Intro);
		else SceneController.instance.SetScene(Scene.Loading);
	}
	public virtual void PlayMG() {
		((Text)MGController.instance.transform.FindChild("back/GameName").GetComponent(typeof(Text))).text = LanguageManager_js.GetText("MG."+MGs[GetGameIndexByName(selectedMG)].name);
		SceneController.instance.SetScene(Scene.MG);
	}
	public virtual void OnInMG(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		if(!MGs[n-1].locked) StartCoroutine(ShowSFX(ob.transform,1));
		ShowInfoMG(ob);
		CallSound.instance.btnOver();
	}
	public virtual void OnOutMG(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		if(!MGs[n-1].locked) StartCoroutine(HideSFX(ob.transform));
		HideInfo();
	}
	/// <summary>
	/// Same select-then-play pattern as OnClick, but keyed by record name.
	/// </summary>
	public virtual void OnClickMG(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));

		var name_ = MGs[n-1].name;
		if(selectedMG!=name_) {
			if(GameModes.instance.CheaterOn) MGs[n-1].locked = false;
			if(!MGs[n-1].locked) {
				selectedLevel = "";
				selectedMG = name_;
				bgMusic.inst.playforce("map_click");
				UpdateSelect();
			}
			else {
				bgMusic.inst.play("block_error");
				StartCoroutine(iUI.instance.AnimBulk(ob.transform,0.2f,5));
			}
		}
		else {
			bgMusic.inst.play("map_click");
			if(MGs[n-1].locked) return;
			PlayMG();
		}
	}
	public virtual void ShowInfo(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		int i = n-1;
		// Only the displayed number wraps, so btn_53 shows as level 3 while scores still come from
		// Locations[52].
		if(n>50)n-=50;
		
		// Placed 75 units above the button and capped at y 340 in world space so it stays on
		// screen; local z -11 keeps it in front.
		infoPanel.position = ob.transform.position + (Vector3)new Vector2(0,75);
		
		if(infoPanel.position.y>340) {
			var pos_ = infoPanel.position;
			pos_.y=340;
			infoPanel.position = pos_;
		}
		
		var v = infoPanel.localPosition;
		v.z = -11;
		infoPanel.localPosition = v;
		
		Text capOut = (Text)infoPanel.GetChild(0).GetComponent(typeof(Text));
		
		capOut.text = LanguageManager_js.GetText("Map.playlevel")+n+"\n"+LanguageManager_js.GetText("Map.score")+Locations[i].score+"\n"+LanguageManager_js.GetText("Map.developerscore")+Locations[i].developerscore;
		
		infoPanel.gameObject.SetActive(true);
	}
	/// <summary>
	/// Same panel as ShowInfo, without the height cap or number wrap.
	/// </summary>
	public virtual void ShowInfoMG(GameObject ob) {
		int n = int.Parse(ob.name.Substring(ob.name.IndexOf("_")+1));
		
		infoPanel.position = ob.transform.position + (Vector3)new Vector2(0,75);
		
		var v = infoPanel.localPosition;
		v.z = -11;
		infoPanel.localPosition = v;
		
		Text capOut = (Text)infoPanel.GetChild(0).GetComponent(typeof(Text));
		
		capOut.text = LanguageManager_js.GetText("Map.playgame")+LanguageManager_js.GetText("MG."+MGs[n-1].name)+"\n"+LanguageManager_js.GetText("Map.score")+MGs[n-1].score+"\n"+LanguageManager_js.GetText("Map.developerscore")+MGs[n-1].developerscore;
		
		infoPanel.gameObject.SetActive(true);
	}
	public virtual void HideInfo() {
		infoPanel.gameObject.SetActive(false);
	}
	public virtual void btnLeft() {
		if(LocSwitchAnim) return;
		if(CurrentPage>0) {
			// The page is stepped before LocSwitch, which derives the old page from
			// CurrentPage-prev.
			CurrentPage--;
			LocSwitch(-1);
		}
	}
	public virtual void btnRight() {
		if(LocSwitchAnim) return;
		if(CurrentPage < (GameModes.instance.CE?5:4)) {
			CurrentPage++;
			LocSwitch(1);
		}
	}
	
	/// <summary>
	/// Unlocks the matching record and keeps its best stars and score. If stars is at least 0, or
	/// Difficult is 0, the next level is unlocked, except at index 9 with Survey on, at index 49
	/// without CE, and at index 59. Finishing "el8level7" unlocks Locations[7] and selects it; if
	/// btn_8 is not among the lifted buttons, the map switches right on its next open.
	/// </summary>
	public virtual void UpdateInfo(string level, int stars, int score) {
		for(int i=0; i<seLevelCount+ceLevelCount; i++)if(Locations[i].name == level) {
			Locations[i].locked = false;
			
			if(Locations[i].stars < stars)
				Locations[i].stars = stars;
				
			if(Locations[i].score < score)
				Locations[i].score = score;
			
			if(Locations[i].stars >= 0 || iUI.instance.Difficult==0) {
				SurveyOpen = false;
				if(i==9 && GameModes.instance.Survey) {
					SurveyOpen = true;
				}
				else if(i == 49) {
					print("Win!!!");
					if(GameModes.instance.CE) {
						UnlockBonusContent();
						if(Locations[i+1].locked) {
							Locations[i+1].locked = false;
							selectedLevel = Locations[i+1].name;
							UpdateLocationButton(i+1);
							if(!transform.FindChild("back/art/buttons/buttons/btn_"+(i+2))) autoSwitchRight = true;
							selectedLevel = "";
						}
					}
				}
				else if(i == 59) {
					print("Win CE!!!");
				}
				else if(Locations[i+1].locked) {
					Locations[i+1].locked = false;
					selectedLevel = Locations[i+1].name;
					UpdateLocationButton(i+1);
					if(!transform.FindChild("back/art/buttons/buttons/btn_"+(i+2))) autoSwitchRight = true;
				}
				UpdateLocationButton(i);
				UpdateSelect();
				break;
			}
		}
		// Runs whether or not a record matched.
		Achievements.instance.CheckWalkthroughAchievements();
	}
	/// <summary>
	/// a 0 is the selection effect at z -10, which after 1.1 s freezes its animator and turns on
	/// dust if present; a 1 is the hover effect at z -9, which freezes after 1.01 s. Any older
	/// "sfx" child is destroyed first.
	/// </summary>
	public virtual IEnumerator ShowSFX(Transform t, int a) {
		Transform old = t.FindChild("sfx");
		if(old) Destroy(old.gameObject);
		Transform sfx = ((GameObject)Instantiate(mapsfx)).transform;
		sfxstack = sfxstack.Concat(new GameObject[]{((GameObject)sfx.gameObject)}).ToArray();
		sfx.name = "sfx";
		sfx.SetParent(t);
		// Assigning a Vector2 sets z to 0, which the next line overrides.
		sfx.localPosition = new Vector2(-0.5f,2.5f);
		int n = a==0?-10:-9;
		int n_ = n;Vector3 v = sfx.localPosition;v.z = n_;sfx.localPosition = v;
		sfx.active = true;
		Transform dust = (Transform)sfx.FindChild("el6_gui_anim_particles");
		Animator anim = (Animator)((Transform)sfx.FindChild("map_gui_anim")).GetComponent(typeof(Animator));
		anim.Play((a==0)?"map_gui_anim":"map_gui_anim_on_pointing");
		if(a == 0) {
			yield return new WaitForSeconds(1.1f);
			if(dust) {
				anim.enabled = false;
				dust.active = true;
			}
		} else if(a == 1) {
			yield return new WaitForSeconds(1.01f);
			if(anim) anim.enabled = false;
		}
	}
	/// <summary>
	/// Alpha eases from its current value toward 0 while tmr gains 0.8 per second, about 1.25 s in
	/// all. The loop stops early if ShowSFX destroyed the animator, and the effect is destroyed at
	/// the end.
	/// </summary>
	public virtual IEnumerator HideSFX(Transform t) {
		Transform sfx = (Transform)t.FindChild("sfx");
		if(!sfx) yield break;
		Transform dust = (Transform)sfx.FindChild("el6_gui_anim_particles");
		Animator anim = (Animator)((Transform)sfx.FindChild("map_gui_anim")).GetComponent(typeof(Animator));
		anim.enabled = false;
		float tmr = 0;
		while(tmr < 1) {
			tmr += Time.deltaTime*0.8f;
			if(!anim) {
				break;
			}
			Component[] renderers = anim.GetComponentsInChildren(typeof(SpriteRenderer)); foreach(SpriteRenderer ren in renderers)
			{
				float k;
				Vector4 v = ren.color;v.w = k = Mathf.Lerp(ren.color.a,0,tmr);ren.color = v;
			}
			yield return null;
		}
		if(sfx) Destroy(sfx.gameObject);
	}
	
	public virtual void UpdateSelect() {
		if(selectedLevel=="" && selectedMG=="")selectedLevel=LevelName(1);
		int n = 0;
		Transform b = null;
		if(selectedMG=="") {
			// GetLevelIndexByName is taken as 1-based here, since n-1 is passed on, while the MG
			// index is 0-based and gets +1.
			n = CEController.instance.GetLevelIndexByName(selectedLevel);
			b = GetLevelButton(n-1);
		} else {
			n = GetGameIndexByName(selectedMG);
			b = transform.FindChild("back/art/ScrollView/content/buttonsMG/btn_"+(n+1));
		}
		
		StartCoroutine(FollowSelectedButton());
		IEnumerator FollowSelectedButton()
		{
			selected.active = b.active;
			
			while(LocSwitchAnim) {
				selected.position = b.position;
				selected.localScale = b.lossyScale;
				yield return null;
			}
			
			// The marker stays visible only if the button sits in the lifted container named
			// "buttons", meaning the page currently shown.
			selected.active = b.active && b.parent.parent.name=="buttons";
			
			if(!selected.active) yield break;
			
			selected.position = b.position;
			selected.localScale = Vector3.one;
			StartCoroutine(ShowSFX(selected,0));
		}
	}
	/// <summary>
	/// Returns -1 when no record has the name.
	/// </summary>
	public virtual int GetGameIndexByName(string s) {
		int i = 0;
		foreach(MG mg in MGs) {
			if(mg.name == s)return i;
			i++;
		}
		return -1;
	}
	public virtual bool fading {
		get {
			return _fading;
		}
		// While fading is true, the first child's CanvasGroup stops taking pointer raycasts.
		set {
			_fading = value;
			((CanvasGroup)transform.GetChild(0).GetComponent(typeof(CanvasGroup))).blocksRaycasts = !_fading;
		}
	}
	/// <summary>
	/// fading goes true and back to false right away, and f is then called at once on this frame.
	/// </summary>
	public virtual void Fade(bool fin, System.Action f) {
		fading = true;
		
		fading = false;
		
		if(f!=null) f();
	}
	/// <summary>
	/// Unlocks bonus content and every level, then jumps straight to page 5 through SetupLocations
	/// without the LocSwitch animation.
	/// </summary>
	public virtual void CEMap() {
		UnlockBonusContent();
		btnUnlock();
		if(CurrentPage == 5) return;
		Fade(false, delegate(){
			print ("cemap");
			CurrentPage = 5;
			SetupLocations();
			UpdateBtnArrows();
			Fade(true, null);
		});
	}
	public virtual void AfterLoad() {
		SetupLocations();
	}
	public virtual void Main() {
	}
}
