/*
 * Plays a cutscene for the level in selectedLevel. OnOpenBegin loads a prefab named after that
 * level, places it under the first child and starts OpenPage. OpenPage either fires an Animator
 * trigger for each page or fades each page's sprites in and out. btnNext advances page, and the
 * running OpenPage notices the change, fades its page out and hides it. Reaching pageCount closes
 * the cutscene through btnSkip and Close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class IntroController : MonoBehaviour
{
	[NonSerialized]
	public static IntroController instance;

	private Transform root;

	private Transform t;

	private bool _opening;

	public int page;

	public int pageCount;

	public string selectedLevel;

	public void Awake()
	{
		// The static instance is overwritten by whichever component wakes last; root is the parent
		// of every loaded cutscene.
		instance = this;
		root = transform.GetChild(0);
	}

	public void Start()
	{
		int num = 0;
		// Passing true includes inactive Text components, so each label under back/ui is replaced
		// once from its key with the localized string.
		Component[] componentsInChildren = transform.FindChild("back/ui").GetComponentsInChildren(typeof(Text), true);
		int num2 = componentsInChildren.Length;
		while (num < num2)
		{
			((Text)componentsInChildren[num]).text = LanguageManager_js.GetText(((Text)componentsInChildren[num]).text);
			num++;
		}
	}

	public void OnOpenBegin()
	{
		iUI.instance.root.FindChild("shoulders").active = false;
		bgMusic.inst.play("cutscenes_theme", true);
		// When no prefab is found, this only logs and returns, so t keeps any earlier instance and
		// no page coroutine starts.
		GameObject gameObject = ((GameObject)Resources.Load(RuntimeServices.op_Addition("Intro/", selectedLevel), typeof(GameObject)));
		if (!gameObject)
		{
			Debug.Log(RuntimeServices.op_Addition("Try to load cutscene, but not found : ", selectedLevel));
			return;
		}
		t = ((GameObject)UnityEngine.Object.Instantiate(gameObject)).transform;
		t.parent = root;
		t.localPosition = new Vector3(0f, 0f, -1f);
		page = 0;
		// Each direct child is one page unless a Triggers child exists; then its local z position,
		// truncated to int, is the count (z 4.0 gives 4 pages).
		pageCount = t.GetChildCount();
		if ((bool)t.FindChild("Triggers"))
		{
			pageCount = (int)t.FindChild("Triggers").localPosition.z;
		}
		StartCoroutine(OpenPage());
	}

	public void OnCloseBegin()
	{
	}

	public void OnCloseEnd()
	{
		iUI.instance.root.FindChild("shoulders").active = true;
		if ((bool)t)
		{
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}

	public void btnNext()
	{
		// Presses are ignored during the first second of a sprite fade-in. With pageCount 3, pages
		// 0 to 2 are shown, the press on page 2 makes page 3 and closes, and later presses do
		// nothing.
		if (!_opening)
		{
			bgMusic.inst.stop(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Voiceover.", selectedLevel), "."), (page + 1).ToString()));
			page++;
			if (page <= pageCount)
			{
				if (page == pageCount)
				{
					btnSkip();
				}
				else
				{
					StartCoroutine(OpenPage());
				}
			}
		}
	}

	public void btnSkip()
	{
		bgMusic.inst.stop(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Voiceover.", selectedLevel), "."), (page + 1).ToString()));
		Close();
	}

	public void _Loading()
	{
		SceneController.instance.SetScene(Scene.Loading);
	}

	public void _MenuOpen()
	{
		Close();
		SceneController.instance.SetScene(Scene.MainMenu);
	}

	public IEnumerator OpenPage()
	{
		Text txt = (Text)root.FindChild("ui/text").GetComponent(typeof(Text));
		txt.text = LanguageManager_js.GetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Cutscene.", selectedLevel), "."), page.ToString()));
		// cp is the page this coroutine owns; once btnNext changes page, the fade-in loop ends and
		// this page fades out while another coroutine shows the next page.
		int cp = page;
		if (!t)
		{
			yield break;
		}
		// Animator cutscenes stop here after firing Page1, Page2 and so on, with no fade and
		// without setting _opening.
		if ((bool)t.FindChild("Triggers"))
		{
			((Animator)((Component)t).GetComponentInChildren(typeof(Animator))).SetTrigger(RuntimeServices.op_Addition("Page", (cp + 1).ToString()));
			yield break;
		}
		if (!t.GetChild(cp))
		{
			yield break;
		}
		t.GetChild(cp).active = true;
		Component[] sprites = t.GetChild(cp).GetComponentsInChildren(typeof(SpriteRenderer), true);
		float tmr = 0f;
		// This loop runs until the page changes; alpha stays at 1 after the first second because
		// Lerp clamps its parameter.
		while (cp == page)
		{
			if (!t)
			{
				yield break;
			}
			tmr += Time.deltaTime;
			_opening = tmr < 1f;
			int i = 0;
			int length = sprites.Length;
			while (i < length)
			{
				float alpha = Mathf.Lerp(0f, 1f, tmr);
				Color color = ((SpriteRenderer)sprites[i]).color;
				color.a = alpha;
				((SpriteRenderer)sprites[i]).color = color;
				i++;
			}
			yield return null;
		}
		tmr = 0f;
		while (tmr < 1f)
		{
			if (!t)
			{
				yield break;
			}
			tmr += Time.deltaTime;
			int j = 0;
			int length2 = sprites.Length;
			while (j < length2)
			{
				if ((bool)(SpriteRenderer)sprites[j])
				{
					float alpha2 = Mathf.Lerp(1f, 0f, tmr);
					Color color2 = ((SpriteRenderer)sprites[j]).color;
					color2.a = alpha2;
					((SpriteRenderer)sprites[j]).color = color2;
				}
				j++;
			}
			yield return null;
		}
		if (!t)
		{
			yield break;
		}
		if ((bool)t.GetChild(cp))
		{
			t.GetChild(cp).active = false;
		}
		// After the last page, the cutscene instance is destroyed here too.
		if (page == pageCount)
		{
			UnityEngine.Object.Destroy(t.gameObject);
		}
	}

	public bool isPlayable(string name)
	{
		selectedLevel = name;
		// selectedLevel is stored even when the result is false, and OnOpenBegin, OpenPage and
		// Close read it.
		bool result = selectedLevel == "el8level1" || selectedLevel == "Outro" || selectedLevel == "el8level51" || selectedLevel == "OutroCE";
		return result;
	}

	public void Close()
	{
		bgMusic.inst.stop("cutscenes_theme");
		// Names starting with Outro, such as Outro and OutroCE, go to the main menu; every other
		// name goes to loading.
		if (selectedLevel.IndexOf("Outro") != 0)
		{
			SceneController.instance.SetScene(Scene.Loading);
		}
		else
		{
			SceneController.instance.SetScene(Scene.MainMenu);
		}
	}
}
