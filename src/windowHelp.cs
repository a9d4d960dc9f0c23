/*
 * Shows a paged help window. Show locks clicks to this window, resets to page 1 of 4 and draws it.
 * SetScreen activates only the content child that matches the current page and writes the page
 * counter into the footer text. Right and Left move one page within 1..count and redraw. Hide
 * releases the click lock.
 */
using System;
[System.Serializable]
public class windowHelp : ui_window
{
    [System.NonSerialized]
    public static  windowHelp instance;

    private  int p;

    private  int count;

    public  override  void  Awake()
    {
        base.Awake();
        instance = this;
    }

    public  override  void  Show()
    {
        clickManager.instance.Lock(this.transform);
        p = 1;
        count = 4;
        SetScreen();
        base.Show();
    }

    public  override  void  Hide()
    {
        clickManager.instance.Unlock();
        base.Hide();
    }

    public  virtual  void  Ok()
    {
        Hide();
    }

    public  virtual  void  SetScreen()
    {
        {
            int _count = count;
            int _i = 1;
            while (_i <= _count)
            {
                {
                    ((UnityEngine.Component) transform.FindChild(("window/content/p" + _i))).gameObject.SetActive( _i == p );
                }
                _i++;
            }
        }
        tk2dTextMesh _text = ((tk2dTextMesh) ((UnityEngine.Component) transform.FindChild("window/footer/count/text")).GetComponent(typeof(tk2dTextMesh)));
        // For page 2 of 4 the footer reads "2/4".
        _text.text = (p + ("/" + count));
        _text.Commit();
    }

    public  virtual  void  Right()
    {
        if( p < count ) p = p + 1;
        SetScreen();
    }

    public  virtual  void  Left()
    {
        if( p > 1 ) p = p - 1;
        SetScreen();
    }
}
