/*
 * Handles the in-game menu buttons. Resume, Map, Replay and Exit hide the menu, while Options,
 * GameMode, brif and Records open another window without hiding this one. Show takes no click
 * lock, yet Hide releases one.
 */
using System;
[System.Serializable]
public class windowInGameMenu : ui_window
{
    [System.NonSerialized]
    public static  windowInGameMenu instance;

    public  override  void  Awake()
    {
        base.Awake();
        instance = this;
    }

    public  override  void  Show()
    {
        base.Show();
    }

    public  override  void  Hide()
    {
        clickManager.instance.Unlock();
        base.Hide();
    }

    public  virtual  void  Resume()
    {
        Hide();
    }

    public  virtual  void  Map()
    {
        // Map switches scene through SceneController before hiding.
        SceneController.instance.SetScene(Scene.Map);
        Hide();
    }

    public  virtual  void  Options()
    {
        windowOptions.instance.Show();
    }

    public  virtual  void  GameMode()
    {
        windowMode.instance.Show();
    }

    public  virtual  void  brif()
    {
        windowBriffing.instance.Show();
    }

    public  virtual  void  Records()
    {
        windowTableOfRecords.instance.Show();
    }

    public  virtual  void  Replay()
    {
        Hide();
        // Replay switches to the Loading scene after hiding, the reverse of the order in Map and
        // Exit.
        SceneController.instance.SetScene(Scene.Loading);
    }

    public  virtual  void  Exit()
    {
        SceneController.instance.SetScene(Scene.MainMenu);
        Hide();
    }
}
