/*
 * Tutorial window shown without a fade, calling axiTools.Lock(true) when showing begins and
 * Lock(false) when it ends. Awake wires hover and click handlers on the header button_x and on the
 * dontshow checkbox; entering a control sets the alpha of its "hl" child sprite to 1, and leaving
 * sets it back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class windowTutorial : ui_window
{
    public static windowTutorial instance;
    
    private Transform checkbox;
    private Transform btn;
    
    public override void Awake()
    {
        base.Awake();
        instance = this;

        // This local btn shadows the field of the same name, so the field stays null until a
        // pointer enters a control.
        var btn = (transform.FindChild("window/header/button_x").GetComponent(typeof(clickable)) as clickable);
         btn.OnClick = go => Close();
         btn.OnIn  = btnIn;
         btn.OnOut = go => btnOut();

        checkbox = transform.FindChild("window/content/dontshow/cb");

         btn = (checkbox.GetComponent(typeof(clickable)) as clickable);
         btn.OnIn  = btnIn;
         btn.OnOut = go => btnOut();
        
        btn.OnClick = go => Switch();
     
        OnEnable();
     }

     public virtual void btnIn(GameObject ob)
     {
         // Clears the previous highlight first, so at most one control is lit.
         if (btn)
            btnOut();
        
         btn = ob.transform;
         var c = ((tk2dSprite)btn.FindChild("hl").GetComponent(typeof(tk2dSprite))).color;
         c.a = 1;
         ((tk2dSprite)btn.FindChild("hl").GetComponent(typeof(tk2dSprite))).color = c;
     }

    public virtual void btnOut()
    {
        var c = ((tk2dSprite)btn.FindChild("hl").GetComponent(typeof(tk2dSprite))).color;
        c.a = 0;
        ((tk2dSprite)btn.FindChild("hl").GetComponent(typeof(tk2dSprite))).color = c;
        btn = null;
    }

    public virtual void Switch()
    {
        Check();
    }

    public virtual void Check()
    {
    }

     public override void Show()
     {
         ShowWithoutFade();
     }

    public override void OnWindowShowBegin()
    {
        axiTools.Lock(true);
    }

    public override void OnWindowShowEnd()
    {
        axiTools.Lock(false);
    }

    public override void Hide()
    {
        base.Hide();
    }

     public virtual void Close()
     {
     }
}
