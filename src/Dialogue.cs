/*
 * Loads named speeches from a language-specific XML file and plays them in a dialogue bar one
 * phrase at a time. Show or CinemaShow looks up a speech by name, places the speaker's avatar on
 * the left or right slot and fades the bar in; Next advances through the phrases. When a speech's
 * phrases run out, Next reports a dialogevent to GameController and then either chains into the
 * speech named by next or fades everything out. When config.showIntro is off, Show calls Skip
 * instead, which walks the whole next chain, reporting each speech, without displaying anything.
 * Speech is the plain record each XML speech node becomes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System;

[System.Serializable()]
public class Dialogue : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the most recently awoken Dialogue is the one other code reaches.
	/// </summary>
	[NonSerialized]
	public static Dialogue
		instance;
	/// <summary>
	/// Filled by LoadXml in file order; lookups by name take the first match, so loading twice
	/// leaves duplicates that are never reached.
	/// </summary>
	public List<Speech> Speeches = new List<Speech> ();
	/// <summary>
	/// Index of the next phrase Next will display, always one past the phrase currently on screen.
	/// </summary>
	private int _currentPhrase;
	private Speech _currentSpeech;
	private bool direction = false;
	private int AvatarPos = 0;
	private bool hlavatars = false;
	private Transform _bg, p_up, p_down;
	private Text _text;
	

	
	/// <summary>
	/// Becomes true only when the AnimShow fade-in finishes, and false again on close; Next ignores
	/// input while it is false.
	/// </summary>
	private bool _show = false;
	private int _avatarAnimsRunning = 0;

	/// <summary>
	/// Name of the person last shown in each slot, used to play the slide-in only when the speaker
	/// in that slot changes.
	/// </summary>
	private string avatar1_prevName = string.Empty, avatar2_prevName = string.Empty;

	private tk2dCamera camera_dialogue;

	/// <summary>
	/// Requires a child "root" holding "frame/text", a grandparent holding "cinema_skip", and a
	/// "cam_dialogue" child under clickManager.instance.
	/// </summary>
	public virtual void Awake ()
	{
		instance = this;
		_bg = transform.FindChild ("root");;
		_text = _bg.FindChild ("frame/text").GetComponent<Text> ();
		p_up = transform.parent;
		p_down = p_up.parent.FindChild ("cinema_skip");

		camera_dialogue = clickManager.instance.transform.FindChild("cam_dialogue").GetComponent<tk2dCamera>();
	}

	public virtual void Start ()
	{
		_show = false;
	}
	
	//Загрузить диалоги из xml.
	public virtual IEnumerator LoadXml (Language_js lng)
	{
		XmlDocument xml = new XmlDocument ();
		xml.XmlResolver = null;
		// The file is named from the language value, and it is read from StreamingAssets.
		string filePath = Path.Combine (Application.streamingAssetsPath, "Dialogues_" + lng + ".xml");
		// A path containing "://" cannot be opened as a file, so it is fetched through WWW first;
		// plain paths are loaded inside the try below.
		if (filePath.Contains ("://")) {
			// the URL using WWW
			var www = new WWW (filePath);
			yield return www;
			xml.LoadXml (www.text);
		}
		try {
			var 
				phrases = new UnityScript.Lang.Array ();
			if (!filePath.Contains ("://")) //если запускаем из папки, то без WWW
				xml.Load (filePath);
			var _globalNode = xml.SelectSingleNode ("Speeches");
			foreach (XmlNode _speechNodes in _globalNode.SelectNodes("speech")) {
				Speech _speech = new Speech ();
				string _spName = _speechNodes.Attributes.GetNamedItem ("name").Value;
				string _spPers = _speechNodes.Attributes.GetNamedItem ("persona").Value;
				string _spNext = _speechNodes.Attributes.GetNamedItem ("next").Value;
				foreach (XmlNode _phraseNodes in _speechNodes.SelectNodes("phrase")) {
					// The "#n" marker in phrase text becomes a real line break.
					phrases.Add (_phraseNodes.Attributes.GetNamedItem ("text").Value.Replace ("#n", Environment.NewLine));
				}
				var _pos = _speechNodes.Attributes.GetNamedItem ("pos");
				// pos is optional: only the value "r" selects the right side; a missing attribute
				// or any other value gives left.
				_speech.SetSpeech (_spName, _spPers, (string[])phrases.ToBuiltin (typeof(string)), _spNext, (_pos != null && _pos.Value == "r") ? Speech.Pos.right : Speech.Pos.left);
				phrases.Clear ();
				Speeches.Add (_speech);
			}
		} catch (XmlException e) {
			print (e);
		}
	}

	//Очистить значения, для новой игры.
	public	virtual void Clear ()
	{
		foreach (Speech v in Speeches) {
			v.asked = false;
		}
	}

	//Показать текст из диалога с наименованием sp.
	public virtual void Show (string sp)
	{
		Show (sp, 0, false);
	}

	//Тоже самое, что предыд., только с кинопоказом.
	public virtual void CinemaShow (string sp)
	{
		// Same as Show(sp) but picks a background image from the current level's index and does
		// not mark the speech as asked.
		GameController.instance.activeBuilding = null;
		if (config.showIntro) iUI.instance.HideUIPanel ();
		int i = 0;
		int bgScene = 1;
		try {
			i = CEController.instance.GetLevelIndexByName(GameController.instance.LevelName);
			// Example: index 25 gives bg3, index 51 or 52 gives bg7 because that test comes before
			// i<51, and index 61 or above keeps the default bg1. A failed lookup also leaves bg1.
			if(i<11) bgScene = 1;
			else if(i<21) bgScene = 2;
			else if(i<31) bgScene = 3;
			else if(i<41) bgScene = 4;
			else if(i==51 || i == 52) bgScene = 7;
			else if(i<51) bgScene = 5;
			else if(i<61) bgScene = 6;
		} catch (Exception) {
		}

		(_bg.FindChild ("frame/back/back").GetComponent<Image> ()).sprite = (Sprite)Resources.Load ("Art/GUI/Dialogue/Backgrounds/bg"+bgScene, typeof(Sprite));
		Show (sp, 0, true);
	}

		

	//Сама метод показа, и через _from указывается с какого номера фразы из диалога начать воспроизводить.
	public virtual void Show (string sp, int from, object cinema)
	{
		camera_dialogue.active = true;
		_bg.FindChild ("frame/avatar1").active = true;
		_bg.FindChild ("frame/avatar2").active = true;

		Speech _sp = null;
		foreach (Speech v in Speeches) {
			if (v.speech == sp) {
				_sp = v;
				break;
			}
		}

		if (_sp == null)
			return;
		if (_sp.count == 0)
			return;
		_currentSpeech = _sp;
		if (!config.showIntro) {
			Skip ();
		} else { //если в конфигах установлен показ интро	
			// AnimShow returns immediately when the bar is already visible, so a chained speech
			// swaps text and avatar without fading again.
			StartCoroutine (AnimShow ());
			if (!(bool)cinema)
				_currentSpeech.asked = true;
			GameObject 
				obj = null;
			// Left speakers go into avatar1 unmirrored with the speech cloud flipped (x = -1);
			// right speakers go into avatar2 mirrored with the cloud at x = 1.
			if (_currentSpeech.pos == Speech.Pos.left) { //если pos="left"
				DelAvatar (_bg.FindChild ("frame/avatar1"));
				obj = Resources.Load ("Art/GUI/Dialogue/Avatars/" + _currentSpeech.person, typeof(GameObject)) as GameObject;
				if (obj) {
					obj = Instantiate (obj) as GameObject;
					obj.transform.SetParent (_bg.FindChild ("frame/avatar1"));
					
					var scale = obj.transform.localScale;
					scale.x = 1;
					obj.transform.localScale = scale;
				
					// A new speaker slides in through AnimAvaIn, which moves it to the UI layer at
					// the end; the same speaker as last time is moved to the UI layer at once.
					if (avatar1_prevName != _currentSpeech.person) {
						avatar1_prevName = _currentSpeech.person;
						StartCoroutine (AnimAvaIn (_bg.FindChild ("frame/avatar1")));
					} else
						axiTools.SetLayerRecursively (obj, LayerMask.NameToLayer ("UI"));
				}
				
				var scale2 = _bg.FindChild ("frame/cloud").localScale;
				scale2.x = -1;
				_bg.FindChild ("frame/cloud").localScale = scale2;
			} else { //если pos="right"
				DelAvatar (_bg.FindChild ("frame/avatar2"));
				obj = Resources.Load ("Art/GUI/Dialogue/Avatars/" + _currentSpeech.person, typeof(GameObject)) as GameObject;
				if (obj) {
					obj = Instantiate (obj) as GameObject;
					obj.transform.SetParent (_bg.FindChild ("frame/avatar2"));
					
					var scale = obj.transform.localScale;
					scale.x = -1;
					obj.transform.localScale = scale;
				
					if (avatar2_prevName != _currentSpeech.person) {
						avatar2_prevName = _currentSpeech.person;
						StartCoroutine (AnimAvaIn (_bg.FindChild ("frame/avatar2")));
					} else
						axiTools.SetLayerRecursively (obj, LayerMask.NameToLayer ("UI"));
				}

				var scale2 = _bg.FindChild ("frame/cloud").localScale;
				scale2.x = 1;
				_bg.FindChild ("frame/cloud").localScale = scale2;
			}

			if (obj)
				((RectTransform)obj.GetComponent (typeof(RectTransform))).anchoredPosition3D = Vector3.zero;

			AvatarPos++;
			_bg.gameObject.active = true;
			// Shows phrase from and leaves the index at from + 1. Example: with 3 phrases and from
			// = 0, Next shows phrases 1 and 2, and the third Next ends the speech.
			_currentPhrase = from;
			_text.text = _currentSpeech.phrases [_currentPhrase];
			_currentPhrase++;
		}
	}
	
	//ТУт удаляем аватарку
	public virtual void DelAvatar (Transform t)
	{
		foreach (Transform v in t) {
			DestroyImmediate (v.gameObject);
		}
		
	}

	//Анимация испорта аватарки вертущкой.
	public virtual IEnumerator AnimAvaIn (Transform t)
	{
		axiTools.Lock (true);
		RawImage spr = (_bg.FindChild ("frame/avatar_rt").GetComponent<RawImage> ());
		// avatar1 slides in from the left (negative x), anything else from the right.
		int pos = t.name == "avatar1" ? -1 : 1;
		float tmr = 0;
		while (tmr < 1) {
			// The timer gains 2 per second, so the animation lasts about half a second.
			tmr += Time.deltaTime * 2;

			var posX = t.localPosition;
			// The x position is interpolated by sin(tmr), not tmr. Example for avatar1: at tmr =
			// 1, sin(1) ≈ 0.841, so x ≈ -600 + 0.841 × 150 ≈ -474, short of -450.
			posX.x = Mathf.Lerp (600 * pos, 450 * pos, Mathf.Sin (tmr));
			t.localPosition = posX;

			var color = spr.color;
			color.a = tmr;
			spr.color = color;

			yield return null;
		}

		if (t && t.GetChild(0))
			axiTools.SetLayerRecursively (t.GetChild (0).gameObject, LayerMask.NameToLayer ("UI"));

		axiTools.Lock (false);
	}
	
	//Анимация появления горизонтальной полосы диалога.
	public virtual IEnumerator AnimShow ()
	{
		if (_show)
			yield break;
		axiTools.Lock (true);
		Transform frame = transform.FindChild ("root/frame");
		frame.active = true;
		CanvasGroup frames = frame.GetComponent <CanvasGroup> ();
		float tmr = 0;
		while (tmr < 1) {
			tmr += Time.deltaTime * 2;
			frames.alpha = Mathf.Lerp (0, 1, tmr);
			var color = _text.color;
			color.a = Mathf.Lerp (0, 1, tmr);
			_text.color = color;
			yield return null;
		}
		_show = true;
		axiTools.Lock (false);
	}

	//След. фраза
	public virtual void Next ()
	{
		if (!_show)
			return;
		// _avatarAnimsRunning is never set above zero in this class, so this guard never blocks here.
		if (_avatarAnimsRunning != 0)
			return;
		if (_currentPhrase < _currentSpeech.count) {
			_text.text = _currentSpeech.phrases [_currentPhrase++];
		} else {
			// Fired before chaining or closing, with the finished speech name and its next name.
			string[] _param = {_currentSpeech.speech, _currentSpeech.next};
			GameController.instance.UpdateGameState (GameState.dialogevent, _param);
			if (_currentSpeech.next != string.Empty) {
				// CinemaShow is used for the continuation, so the background is recomputed and the
				// chained speech is not marked asked.
				CinemaShow (_currentSpeech.next);
			} else {
				Close ();
			}
		}
	}
	
	/// <summary>
	/// Reports the current speech, then follows next links, marking each as asked and reporting it,
	/// until next is empty or names a speech that is missing or has no phrases, then fades out.
	/// </summary>
	public virtual void Skip ()
	{
		string[] _param = {_currentSpeech.speech, _currentSpeech.next};
		GameController.instance.UpdateGameState (GameState.dialogevent, _param);
		while (_currentSpeech.next != string.Empty) {
			Speech _speech = null;
			foreach (Speech v in Speeches) {
				if (v.speech == _currentSpeech.next) {
					_speech = v;
					break;
				}
			}
			if (_speech != null && _speech.count > 0) {
				_currentSpeech = _speech;
				_currentSpeech.asked = true;
				string[] _param2 = {_currentSpeech.speech, _currentSpeech.next};
				GameController.instance.UpdateGameState (GameState.dialogevent, _param2);
			} else {
				break;
			}
		}
		Close ();
	}
	
	/// <summary>
	/// Hides the bar at once without animation. Unlike AnimClose, it leaves the avatar instances,
	/// the remembered names and the dialogue camera as they are.
	/// </summary>
	public virtual void FastClose ()
	{
		_bg.gameObject.active = false;
		_show = false;
		AvatarPos = 0;
		_bg.FindChild ("frame/avatar1").active = false;
		_bg.FindChild ("frame/avatar2").active = false;
	}
	
	
	public virtual void Close ()
	{
		StartCoroutine (AnimClose ());
	}
	
	public virtual IEnumerator AnimClose ()
	{
		Transform 
			frame = transform.FindChild ("root/frame");
		CanvasGroup frames = frame.GetComponent<CanvasGroup> ();
		RawImage image_rt = frame.FindChild ("avatar_rt").GetComponent<RawImage> ();
		
		float 
			tmr = 0;

		GameObject avatar1 = null;
		GameObject avatar2 = null;

		// The avatar instance is looked up before fading so it can be moved off the UI layer
		// during the fade.
		if(_bg.FindChild("frame/avatar1").childCount > 0)
			avatar1 = _bg.FindChild("frame/avatar1").GetChild(0).gameObject;
		if(_bg.FindChild("frame/avatar2").childCount > 0)
			avatar2 = _bg.FindChild("frame/avatar2").GetChild(0).gameObject;

		//вос-ем мы сами прячем аватарку
		if (avatar1)
			axiTools.SetLayerRecursively (avatar1, LayerMask.NameToLayer ("Dialogue"));
		if (avatar2)
			axiTools.SetLayerRecursively (avatar2, LayerMask.NameToLayer ("Dialogue"));

		while (tmr < 1) {
			tmr += Time.deltaTime * 2;
			frames.alpha = Mathf.Lerp (1, 0, tmr);

			var colorIR = image_rt.color;
			colorIR.a = Mathf.Lerp (1, 0, tmr);
			image_rt.color = colorIR;
			
			var color = _text.color;
			color.a = Mathf.Lerp (1, 0, tmr);
			_text.color = color;

			yield return null;
		}
		
		frame.active = false;
		_bg.gameObject.active = false;
		AvatarPos = 0;
		_bg.FindChild ("frame/avatar1").active = false;
		DelAvatar (_bg.FindChild ("frame/avatar1"));
		_bg.FindChild ("frame/avatar2").active = false;
		DelAvatar (_bg.FindChild ("frame/avatar2"));
		// Resetting the remembered names makes the first speaker of the next dialogue slide in
		// again.
		_show = false;
		//сброс прошлых названий
		avatar1_prevName = string.Empty;
		avatar2_prevName = string.Empty;

		camera_dialogue.active = false;
	}

	//Тру, если запущен диалог, и идет воспроизведение.
	public virtual bool IsShown ()
	{
		// Stays true during the AnimClose fade-out and turns false only when it finishes or
		// FastClose runs.
		return _bg.gameObject.active;
	}
}

/// <summary>
/// Immutable apart from asked once SetSpeech fills it; next is an empty string when the speech ends
/// the chain.
/// </summary>
[System.Serializable()]
[SerializeAll()]
public class Speech
{
	public enum Pos
	{
		left = 0,
		right = 1
	}
	private string _speech;

	private bool _asked;

	private string _person;

	private string _next;

	private string[] _phrases;

	private Speech.Pos _pos;

	public virtual void SetSpeech (string sp, string person, string[] ph, string next, Speech.Pos pos)
	{
		_speech = sp;
		_person = person;
		_phrases = ph;
		_next = next;
		_pos = pos;
	}

	public virtual string speech {
		get { return _speech; }
	}

	public virtual string person {
		get { return _person; }
	}

	public virtual string next {
		get { return _next; }
	}

	public virtual string[] phrases {
		get { return _phrases; }
	}

	/// <summary>
	/// The number of phrases; Show refuses speeches where this is zero.
	/// </summary>
	public virtual int count {
		get { return _phrases.Length; }
	}

	public virtual bool asked {
		get { return _asked; }
		set { _asked = value; }
	}

	public virtual Speech.Pos pos {
		get { return _pos; }
	}
}
