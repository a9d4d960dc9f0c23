/*
 * Difficulty picker: the toggles write a pending mode, and Ok decides how to commit it. Show seeds
 * the pending mode from iUI.instance.Difficult, treating -1 as unset (mode 0), and syncs the
 * toggles. Committing may open a map scene, ask windowReplay for confirmation while a level is
 * loaded, or store and save the value directly.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class windowMode : ui_window
{
    public static windowMode instance;
    
    private int mode;
    
    private bool openRegularMap;
    
    public override void Awake()
    {
        base.Awake();
        
        instance = this;
    }

    public virtual void Show (bool map)
    {
        // Chooses which map Ok opens after a first-time choice: true gives Scene.Map, false
        // Scene.MapCE.
        openRegularMap = map;
        Show();
    }
    
    public override void Show ()
    {
        if (iUI.instance.Difficult == -1)
            mode = 0;
        else
            mode = iUI.instance.Difficult;
        
        UpdateSelect();
        
        base.Show();
    }

    public override void Hide()
    {
        base.Hide();
    }
    
    public virtual void Ok()
    {
        if (iUI.instance.Difficult == -1)
        {
            iUI.instance.Difficult = mode;
            Hide();
            
            // The map scene is only loaded when the options window is not open; with options open
            // the choice is only stored.
            if (windowOptions.instance.windowState != WindowState.opened)
                if (openRegularMap)
                    SceneController.instance.SetScene(Scene.Map);
                else
                    SceneController.instance.SetScene(Scene.MapCE);
        }
        else
        if (iUI.instance.Difficult == mode)
        {
            Hide();
        }
        else
        if (GameController.instance.levelLoaded)
        {
            // Changing difficulty mid-level goes through windowReplay; mode is written to
            // Difficult only when the OnReplay callback runs.
            windowReplay.instance.Show(this,string.Empty,OnReplay);
        }
        else
        {
            iUI.instance.Difficult = mode;
            ScoreController.instance.HasChanges = true;
            UserSettings.instance.Save();

            Hide();
        }
    }

    public virtual void OnReplay()
    {
        SetSelectedMode();
        Hide();
        windowInGameMenu.instance.Hide();
        windowOptions.instance.Hide();
    }

    public virtual void SetSelectedMode()
    {
        iUI.instance.Difficult = mode;
    }

    public virtual void UpdateSelect()
    {
        var toggles = GetComponentsInChildren<Toggle>(true);
        // Each toggle's GameObject name must parse as an int, e.g. the toggle named "1" is on when
        // mode is 1; any other name makes int.Parse throw.
        for (var i = 0; i < toggles.Length; i++)
            toggles[i].isOn = int.Parse(toggles[i].name) == mode;
    }

    public virtual void Close()
    {
        Hide();
    }

    public virtual void setEasy(bool value)
    {
        if (value) mode = 0;
    }

    public virtual void setNormal(bool value)
    {
        if (value) mode = 1;
    }

    public virtual void setSetHard(bool value)
    {
        if (value) mode = 2;
    }
}
