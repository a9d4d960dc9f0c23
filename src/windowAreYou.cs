/*
 * Asks the player to confirm quitting. Show locks input to this window through clickManager and
 * Hide unlocks it, so Ok releases the lock before it quits the application.
 */
using System;
using UnityEngine;
 
[System.Serializable]
public class windowAreYou : ui_window
{
	[NonSerialized]
	public static windowAreYou instance;
 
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
        Application.Quit();
    }
 
    public virtual void Cancel()
    {
        Hide();
    }
}
