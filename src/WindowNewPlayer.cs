/*
 * Name-entry window used both to create a player profile and, through ShowCapital, to enter a
 * capital name. Show fills the input with a localized default and focuses it one frame later; Ok
 * checks the trimmed text and, in player mode, adds it through Players. Hide refuses to close
 * while no players exist unless a capital name is being entered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[System.Serializable]
public class windowNewPlayer : ui_window
{
    public static windowNewPlayer instance;

    private tk2dTextMesh      text;
    private tk2dSlicedSprite  cursor;
    private InputField        inputText;
    
    /// <summary>
    /// Set by ShowCapital and cleared in Hide; it picks the default text and skips the player
    /// checks in Ok and Hide.
    /// </summary>
    private bool EnterCapital;

    public override void Awake()
    {
        base.Awake();
        
        instance = this;
        
        inputText = transform.FindChild("window/content/up/Input").GetComponent(typeof(InputField)) as InputField;
    }

    public override void Show()
    {
        clickManager.instance.Lock(transform);

        inputText.text = (!EnterCapital)
            ? LanguageManager_js.GetText("UI.DefaultPlayerName")
            : LanguageManager_js.GetText("UI.DefaultCapitalName");

        StartCoroutine(SetActive());

        base.Show();
    }

    public virtual IEnumerator SetActive()
    {
        // Waiting one frame lets base.Show, which runs after StartCoroutine in Show, take effect
        // before the field is activated and selected.
        yield return null;

        inputText.ActivateInputField();
        inputText.Select();
    }
    
    public virtual void ShowCapital()
    {
        EnterCapital = true;
        Show();
    }

    public override void Hide()
    {
        if (EnterCapital) 
        {
        }
        else 
        if (Players.instance.UserCount == 0)
        {
            print("Вы должны создать как минимум одного игрока");
            return;
        }
        
        clickManager.instance.Unlock();

        EnterCapital = false;

        base.Hide();
    }

    public virtual void Ok()
    {
        if (inputText.text.Trim() == string.Empty)
        {
            iUI.instance.ShowNotification("UI.BlankName");
            return;
        }

        if (EnterCapital) 
        {
            Hide();
        }
        else
        {
            // A duplicate name returns silently and leaves the window open.
            if (Players.instance.AlreadyExist(inputText.text.Trim()))
                return;

            Players.instance.AddNew(inputText.text.Trim());
        
            if (Players.instance.UserCount == 1)
                Players.instance.SetMainMenuUserName();
        
            Hide();
        }
    }

    public virtual void Cancel()
    {
        Hide();
    }
}
