/*
 * Modal window that locks clicks to itself while shown; Ok only releases that lock and leaves the
 * window visible, while Hide releases it and closes.
 */
using UnityEngine;

[System.Serializable]
public class windowTutorialBrif : ui_window
{
    public static windowTutorialBrif instance;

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
        clickManager.instance.Unlock();
    }
}
