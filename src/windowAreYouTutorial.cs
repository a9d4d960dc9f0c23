/*
 * Asks the player to confirm turning the tutorial off. It locks clicks while shown, and Ok hides
 * the window and then tells Tutorial to stop showing again.
 */
using System;
using UnityEngine;
 
[System.Serializable]
public class windowAreYouTutorial : ui_window
{
	[NonSerialized]
	public static windowAreYouTutorial instance;
 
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
 
    public virtual void Ok()
    {
        Hide();
        Tutorial.instance.DontShowAgainAgree();
    }
 
    public virtual void Cancel()
    {
        Hide();
    }
}
