/*
 * Profile list window: Add opens windowNewPlayer while fewer than 10 players exist, Delete opens
 * windowAreYouDel unless only one player is left, and Select makes the chosen player active. Every
 * Hide reloads UserSettings and refreshes the main-menu user name, so closing by any route applies
 * the current selection.
 */
using UnityEngine;

[System.Serializable]
public class windowProfiles : ui_window
{
    public static windowProfiles instance;

    public override void Awake()
    {
        base.Awake();
        
        instance = this;
    }

    public override void Show()
    {
        clickManager.instance.Lock(transform);

        base.Show();
    }
    
    public override void Hide()
    {
        UserSettings.instance.Load();
        
        Players.instance.SetMainMenuUserName();
        
        clickManager.instance.Unlock();

        base.Hide();
    }
        
    public virtual void Add()
    {
        if (Players.instance.UserCount < 10)
        windowNewPlayer.instance.Show();
        else
        iUI.instance.ShowNotification("UI.MaxPlayers");
    }

    public virtual void Select()
    {
        Players.instance.SetSelectedAsActive();
        Hide();
    }

    public virtual void Delete()
    {
        if (Players.instance.UserCount == 1)
        iUI.instance.ShowNotification("UI.CantDelete");
        else
        windowAreYouDel.instance.Show();
    }

    public virtual void Close()
    {
        Hide();
    }
}
