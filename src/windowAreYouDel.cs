/*
 * Asks the player to confirm a delete. While shown it holds the clickManager lock, and Ok hides
 * the window before calling Players.instance.Delete.
 */
using System;
using UnityEngine;
 
[System.Serializable]
public class windowAreYouDel : ui_window
{
	[NonSerialized]
	public static windowAreYouDel instance;
 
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
        // Hiding first releases the click lock before the delete runs.
        Hide();
        Players.instance.Delete();
    }
 
    public virtual void Cancel()
    {
        Hide();
    }
}
