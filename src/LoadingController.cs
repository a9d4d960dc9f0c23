/*
 * Runs a loading screen: opening resets a fill bar and shows a random localized hint, then
 * animates the bar for about one second before asking XmlController to load the level. When that
 * load calls back, it waits three frames and switches to the level scene. Awake must run before
 * the open callbacks, since it sets the static instance and the fill image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class LoadingController : MonoBehaviour{
	[System.NonSerialized]
	public static LoadingController instance;

	Image slider;

	public virtual void Awake(){
		instance = this;
		slider = ((Image)transform.FindChild("back/ui/fill").GetComponent(typeof(Image)));
		foreach (ParticleSystem ps in transform.FindChild("back/art").GetComponentsInChildren(typeof(ParticleSystem),true)){
			// Moves the particles onto the "ui" sorting layer.
			ps.renderer.sortingLayerName = "ui";
			ps.renderer.sortingOrder = 1;
		}
	}

	public virtual void Start (){
		foreach (Text txt in transform.FindChild("back/ui").GetComponentsInChildren(typeof(Text),true))
			if (txt.text != string.Empty)txt.text = LanguageManager_js.GetText(txt.text);
	}

	public virtual void OnOpenBegin (){
		slider.fillAmount = 0;
		// Random.value lies in 0 to 1, so hintId is 1 to 5, or 6 only when the value is exactly 1.
		var hintId = (int)(1+Random.value*5);
		((Text)transform.FindChild("back/ui/hint").GetComponent(typeof(Text))).text = LanguageManager_js.GetText("UI.hint"+hintId);
	}

	public virtual void OnOpenEnd (){
		StartCoroutine(animSlider());
	}

	public virtual void OnCloseBegin (){
	}

	public virtual void OnCloseEnd (){
	}

	public virtual IEnumerator animSlider (){
		float per = 0;
		while (per < 1){
			// per grows by each frame's duration, so the fill reaches 1 after roughly one second.
			per+= Time.deltaTime;
			slider.fillAmount = per;
			yield return null; 
		}
		XmlController.instance.LevelLoad(OnLoad);
	}

	public virtual void OnLoad (){
		StartCoroutine(_OnLoad());
	}

	public virtual IEnumerator _OnLoad (){
		yield return null; yield return null; yield return null;
		SceneController.instance.SetScene(Scene.Level);
	}

	public virtual void Main (){
	}
}
