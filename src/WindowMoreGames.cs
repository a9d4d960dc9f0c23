/*
 * Confirmation window that stores a string on Show(string) and, on Ok, hides itself and passes
 * that string to Application.OpenURL; clicks are locked to the window while it is shown.
 */
using UnityEngine;

[System.Serializable]
public class windowMoreGames : ui_window
{
    public static windowMoreGames instance;

    private string message;

    public override void Awake()
    {
        base.Awake();
        
        instance = this;
    }

    public virtual void Show(string m)
    {
        message = m;
        Show();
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

    public virtual void Ok()
    {
        Hide();
        Application.OpenURL(message);
    }

    public virtual void Cancel()
    {
        Hide();
    }
}
