/*
 * Plays the intro movie on a UI raw image with its sound track and fades in timed, localized
 * captions while it runs. After the movie ends it restores the shoulders UI, preloads a fixed list
 * of sounds and switches to the main menu. OnOpenBegin starts activate_video, which calls
 * PlayVideo and starts PlayTitles. PlayTitles starts one ShowTitle coroutine for each caption
 * whose time has passed. SkipIntro or the movie's end closes the sequence, and OnCloseEnd stops
 * every coroutine started on this component.
 */
using System.Collections;
using UnityEngine;

[System.Serializable()]
public class VideoController : MonoBehaviour {

//Make instance Variable
[System.NonSerialized()]
public static VideoController instance;

private UnityEngine.UI.Text t_txt;


[HideInInspector]
private object[][] video_titles = new object[][] {
	new object[] {"intro", 2.0f,	"video.intro.0"		, false,3.0f,false},
	new object[] {"intro", 6.5f,	"video.intro.1"		, false,2.0f,false},
	new object[] {"intro", 10f,		"video.intro.2"		, false,2.0f,false},
	new object[] {"intro", 12f,		"video.intro.3"		, false,2.0f,false},
	new object[] {"intro", 15f,		"video.intro.4"		, false,2.0f,false},
	new object[] {"intro", 18f,		"video.intro.5"		, false,2.0f,true}
};

public MovieTexture intro;
public MovieTexture outro;


private bool preloadingAudio;

private string[] preloadSounds = new string[] {
	"buttonOver", "button", "fillbar", "taskfinished", "bonuson", "bonusaccessable", "bonusoff", "hurryup", "loser", "loststar",
	"rain", "repair", "achivment", "winer", "forest", "rocks", "Main", "GriffinPlace", "gryphon_voice1", "troll",
	"ghost", "yeti", "ogre", "wolf", "pickupres", "renew", "beastaway", "collectres", "workAxe", "workPAxe",
	"workShovel", "el5_aerin_hi", "el5_tillian_hi", "el5_rabbit", "el5_duck_quack", "worker_voice0", "worker_voice1", "worker_water", "block_error", "lightrays",
	"door_close", "door_open", "building_complete", "end_blocker_remove", "drop_resource", "running", "testVoice", "testSound", "aerin_spell", "tillian_spell",
	"sawmill", "farm", "mine", "well", "tillianhouse", "fishing", "warehouse", "minelarge", "watertower", "market",
	"builddestroy", "smithy", "queue", "firework", "item_window", "item_assemble_window", "level_start", "win_music", "aerin_voice1", "aerin_voice2",
	"tillian_voice1", "tillian_voice2", "tillian_voice3"
};

public void Awake()
{
	// Each Awake overwrites the static reference, so the last controller to wake is the one other
	// code reaches.
	instance = this;
}

public void Start () 
{
	t_txt = (UnityEngine.UI.Text)transform.FindChild("back/ui/text").GetComponent(typeof(UnityEngine.UI.Text));
			
	foreach(Component component in GetComponentsInChildren(typeof(UnityEngine.UI.Text), true))
	{
		UnityEngine.UI.Text txt = (UnityEngine.UI.Text)component;
		// The text already set on each child, including inactive children, is used as a language
		// key and replaced by its translation; empty texts are left alone.
		if(txt.text!=string.Empty)														txt.text = LanguageManager_js.GetText(txt.text);
	}
	
	
}

public void OnCloseBegin()
{}
	
public void OnCloseEnd()
{
	StopAllCoroutines();
}

public void OnOpenEnd()
{}

public void OnOpenBegin ()
{
	StartCoroutine(activate_video());
}


public IEnumerator activate_video ()
{

	iUI.instance.root.FindChild("shoulders").active = false;
	
	Transform back = transform.GetChild(0);
	
	UnityEngine.UI.RawImage spr = (UnityEngine.UI.RawImage)back.FindChild("ui/spr").GetComponent(typeof(UnityEngine.UI.RawImage));
	
	Vector2 backgroundSize = new Vector2(1366,768);

	AudioSource audio = (AudioSource)GetComponent(typeof(AudioSource));

	// With no intro movie assigned, the loops are skipped and control goes straight to cleanup and
	// preloading.
	if(intro) 
	{
	
		spr.color = new UnityEngine.Color(1,1,1,1);
		spr.texture = intro;
	
	
		PlayVideo();
		
		StartCoroutine(PlayTitles("intro"));
	
		while(!intro.isReadyToPlay)
		{
			yield return null;
		}
		
		while(intro.isPlaying)
		{
			// The screen aspect is divided by the 1366x768 design aspect (about 1.778). A 1024x768
			// screen gives 1.333/1.778, about 0.75, and 1920x1080 gives about 1.0.
			float scale = Screen.width*1.0f/(Screen.height*1.0f)/(backgroundSize.x/backgroundSize.y);
			
			spr.transform.localScale = new Vector3(scale, scale,1);
		
			Color sprColor = spr.color;
			sprColor.a = Mathf.Clamp(spr.color.a+Time.deltaTime*2, 0,1);
			spr.color = sprColor;
		
			yield return null;
		}
		
	}
	
	
	
	audio.clip = null;
	
	spr.texture = null;
	spr.active = false;
	
	iUI.instance.root.FindChild("shoulders").active = true;
	
	
	StartCoroutine(PreloadAudio());

}

public IEnumerator PreloadAudio()
{
	
	preloadingAudio = true;
	
	StartCoroutine(SoundManager.instance.PreloadAudio(preloadSounds));
	
	// Polls once per frame until the sound manager reports that preloading has finished; only then
	// is the main menu scene set.
	while(SoundManager.instance.Preloading)
	{
		yield return null;
	}
	
	preloadingAudio = false;
	
	SceneController.instance.SetScene(Scene.MainMenu, false);
	
}


public void ResetTitles()
{
	foreach(object[] title in video_titles)
	{
		
		// Clearing the shown flags lets every caption fire again if the intro is replayed.
		title[3] = false;
	}
}

public IEnumerator PlayTitles(string file)
{
	ResetTitles();
	
	yield return null;
	
	float time = 0;
	
	while(intro.isPlaying)
	{
		time+=Time.deltaTime;
		
		
		
		foreach(object[] title in video_titles)
		{
			float title_tmr = (float)title[1];
			
			if(object.Equals(title[0], file))
			{
				// Time is summed from frame deltas while the movie plays. A caption fires on the
				// first frame after its start second, so the caption at 2.0 fires once time
				// exceeds 2.0. A long frame can fire several captions at once.
				if(title_tmr< time && (bool)title[3]==false) 
				{
					
					title[3] = true;
					
					StartCoroutine(ShowTitle((string)title[2], (float)title[4], (bool)title[5]));
				
				}
			}
			
		}
		
		yield return null;
	
	}
	
}

public IEnumerator ShowTitle(string title, float length, bool hide)
{
	// Every caption writes to the same text, so a new one replaces the last and resets its alpha
	// to 0.
	t_txt.text = LanguageManager_js.GetText(title);
		
	Color txtColor = t_txt.color;
	txtColor.a = 0;
	t_txt.color = txtColor;
	float tmr = 0;
	
	while(tmr<length)					
	{		
		tmr+=Time.deltaTime;
			
		txtColor = t_txt.color;
		// Alpha rises 2 per second, so it reaches 1 after 0.5 s and stays there until the next
		// caption.
		txtColor.a = Mathf.Clamp(t_txt.color.a+Time.deltaTime*2,0,1);
		t_txt.color = txtColor;
		
		yield return null;
	}
	
}

//Actions




public void PlayVideo () 
{
	
	AudioSource audio = (AudioSource)GetComponent(typeof(AudioSource));
	audio.clip = intro.audioClip;
	// The volume setting is a percentage, so 50 becomes 0.5.
	audio.volume = config.volMuz/100f;
	// Stopping first makes both the movie and its audio restart together from the beginning.
	intro.Stop();
	audio.Stop();
	intro.Play();
	audio.Play();
	
}
		

public void SkipIntro ()
{
	// Once the movie stops, the playing loops in activate_video and PlayTitles end, which leads
	// into cleanup and sound preloading.
	intro.Stop();
}
}
