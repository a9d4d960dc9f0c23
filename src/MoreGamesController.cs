/*
 * Shows and hides the more-games panel, the first child, as a fade coroutine. Each game entry's
 * sibling index picks its message text for windowMoreGames.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

[Serializable]
public class MoreGamesController : MonoBehaviour {
	[NonSerialized]
	public static MoreGamesController instance;
	public string[] messages;

	// Use this for initialization
	void Awake(){
		instance = this;
	}

	void Start () {
		foreach(Text ui in GetComponentsInChildren(typeof(Text),true)) ui.text=LanguageManager_js.GetText(ui.text);
	}
	
	public void OnCloseBegin (){}
	
	public void OnCloseEnd (){}
	
	public void OnOpenEnd (){}
	
	public void OnOpenBegin (){}

	public IEnumerator Show(){
		float tmr=0;
		transform.GetChild(0).active=true;
		CanvasGroup cg = (CanvasGroup)transform.GetChild(0).GetComponent(typeof(CanvasGroup));
		// tmr rises by three times the frame time, so the fade takes about a third of a second,
		// and input is enabled only after it ends.
		while(tmr<1){
			tmr+=Time.deltaTime*3;
			cg.alpha = Mathf.Lerp(0,1,tmr);
			yield return null;
		}
		cg.interactable=true;
	}

	public IEnumerator Hide(){
		float tmr=0;
		CanvasGroup cg = (CanvasGroup)transform.GetChild(0).GetComponent(typeof(CanvasGroup));
		// Input is blocked before the fade starts, and the panel is deactivated only once it is
		// fully transparent.
		cg.interactable=false;
		while(tmr<1){
			tmr+=Time.deltaTime*3;
			cg.alpha = Mathf.Lerp(1,0,tmr);
			yield return null;
		}
		transform.GetChild(0).active=false;
	}

	public void GameClick(Transform t){
		// The sibling index must be below messages.Length to pick a message.
		int n = t.GetSiblingIndex();
		windowMoreGames.instance.Show(messages[n]);
	}

	public void btnBack(){
		StartCoroutine( Hide() ); 
	}
}
