using UnityEngine;

/// <summary>
/// Loss dialog; while shown it holds the click lock on its own transform, so Show and Hide must
/// stay paired.
/// </summary>
[System.Serializable]
public class windowLooser : ui_window
{
    public static windowLooser instance;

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
        clickManager.instance.Unlock();

        base.Hide();
    }

    public override void Map()
    {
        SceneController.instance.SetScene(Scene.Map);
        Hide();
    }
    
    public override void ContinueGame()
    {
        TimerController.instance.ContinueGame();
        Hide();
    }

    public override void Menu()
    {
        SceneController.instance.SetScene(Scene.MainMenu);
        Hide();
    }
    
    /// <summary>
    /// Hides first so the click lock is released before the loading scene takes over.
    /// </summary>
    public override void Restart()
    {
        Hide();
        SceneController.instance.SetScene(Scene.Loading);
    }
    
    public override void Continue()
    {
        Hide();
    }
    
    /// <summary>
    /// Intentionally empty; this window does not load levels itself.
    /// </summary>
    public override void LoadLevel()
    {
    }
}
