/*
 * Info window that locks clicks to itself while shown and releases them on Hide; Ok has an empty
 * body and does not close it.
 */
using System;
[System.Serializable]
public class windowInfo : ui_window
{
    [System.NonSerialized]
    public static  windowInfo instance;

    public  override  void  Awake()
    {
        base.Awake();
        instance = this;
    }

    public  override  void  Show()
    {
        clickManager.instance.Lock(this.transform);
        base.Show();
    }

    public  override  void  Hide()
    {
        clickManager.instance.Unlock();
        base.Hide();
    }

    public  virtual  void  Ok()
    {
    }
}
