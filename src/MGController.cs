/*
 * Drives the mini-game screen. Start translates child labels whose text begins with "UI.",
 * OnOpenBegin instantiates the selected mini-game prefab under back/game, and OnCloseEnd destroys
 * it. GoToMainMenu returns to the map scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

[System.Serializable]
public class MGController : MonoBehaviour
{
    [System.NonSerialized]
    static public MGController instance;
    private Transform game;

    public virtual void Awake ()
    {
        instance = this;
    }

    public virtual void Start ()
    {
        Text ui;
        var i = 0;
        // Includes inactive children, so hidden labels are translated too; this runs once, at
        // Start.
        UnityEngine.Component[] texts = GetComponentsInChildren(typeof(Text), true);
        for (int length = texts.Length; i < length; ++i)
        {
            ui = (Text) texts[i];
            // Only text beginning with "UI." counts, and the whole text is passed as the lookup
            // key.
            if (ui.text.IndexOf("UI.")==0) {
                ui.text = LanguageManager_js.GetText(ui.text);
            }
        }
    }

    public virtual void GoToMainMenu ()
    {
        SceneController.instance.SetScene(Scene.Map);
    }

    public virtual void OnCloseBegin ()
    {
    }

    public virtual IEnumerator OnOpenBegin ()
    {
        // The prefab path is "MG/" followed by MapController's selectedMG name.
        var mg = Resources.Load("MG/" + MapController.instance.selectedMG, typeof(GameObject)) as GameObject;
        game = ((GameObject)Instantiate(mg)).transform;
        game.SetParent(transform.FindChild("back/game"));
        game.localPosition = Vector3.zero;
        yield return null;
    }

    public virtual IEnumerator OnCloseEnd ()
    {
        // Uses the instance stored by OnOpenBegin, so that must have run first.
        Destroy(game.gameObject);
        yield return null;
    }

    public virtual void OnOpenEnd ()
    {
    }

}
