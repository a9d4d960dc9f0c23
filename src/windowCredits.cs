/*
 * Shows the credits. The window locks clicks to itself while shown, and Ok just hides it, which
 * releases the lock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 
[System.Serializable]
public class windowCredits : ui_window
{
	[NonSerialized]
	public static windowCredits instance;
 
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
    }
}
