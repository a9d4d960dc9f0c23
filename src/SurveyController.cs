/*
 * Localizes its child texts on start. When leaving for the main menu, it opens a survey link read
 * from streaming assets.
 */
using System;
using System.IO;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;

[Serializable]
public class SurveyController : MonoBehaviour
{
	[NonSerialized] public static SurveyController instance;

	public SurveyController()
	{
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		// Includes inactive children. Any text starting with "UI." is treated as a key and
		// replaced with its translation.
		Component[] texts = GetComponentsInChildren(typeof (Text), true);
		int count = texts.Length;
		int index = 0;
		while (index < count)
		{
			if (((Text) texts[index]).text.IndexOf("UI.") == 0)
				((Text) texts[index]).text = LanguageManager_js.GetText(((Text) texts[index]).text);
			index++;
		}
	}

	public virtual void GoToMainMenu()
	{
		// Opens the first line of survey.txt as a URL when the file exists; the scene change
		// happens either way.
		string text = Application.streamingAssetsPath + "/survey.txt";
		if (File.Exists(text))
		{
			var streamReader = new StreamReader(text);
			string s = streamReader.ReadLine();
			streamReader.Close();
			Application.OpenURL(s);
		}
		SceneController.instance.SetScene(Scene.MainMenu);
	}

	public virtual void OnCloseBegin()
	{
	}

	public virtual void OnOpenBegin()
	{
	}

	public virtual void OnCloseEnd()
	{
	}

	public virtual void OnOpenEnd()
	{
	}
}
