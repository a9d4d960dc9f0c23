/*
 * Modal window whose buttons switch scene (map, main menu or Loading), resume play through
 * TimerController or just close. Show locks clickManager to this window's transform, and Hide
 * releases that lock, so each button that ends in Hide also frees input.
 */
using UnityEngine;

[System.Serializable]
public class windowLooser : ui_window
{
    public static windowLooser instance;

    public override void Awake()
    {
        base.Awake();
        
        // Static handle set on Awake so other code can reach the window; a second instance would
        // overwrite it.
        instance = this;
    }

    public override void Show()
    {
        clickManager.instance.Lock(transform);

        base.Show();
    }

    public override void Hide()
    {
        clickManager.instance.Unlock();

        base.Hide();
    }

    public virtual void Map()
    {
        SceneController.instance.SetScene(Scene.Map);
        Hide();
    }
    
    public virtual void ContinueGame()
    {
        TimerController.instance.ContinueGame();
        Hide();
    }

    public virtual void Menu()
    {
        SceneController.instance.SetScene(Scene.MainMenu);
        Hide();
    }
    
    public virtual void Restart()
    {
        Hide();
        SceneController.instance.SetScene(Scene.Loading);
    }
    
    public virtual void Continue()
    {
        Hide();
    }
    
    public virtual void LoadLevel()
    {
    }
}
