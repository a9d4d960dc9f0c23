/*
 * Confirmation window that holds a callback and the window that asked for it. On Ok the callback
 * runs, the window hides and the Loading scene is set; Cancel only hides, and Hide drops both
 * references.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class windowReplay : ui_window
{
    public static windowReplay instance;

    private System.Action func;
    private ui_window sender;
    
    public override void Awake()
    {
        base.Awake();
        
        instance = this;
    }

    public virtual void Show(ui_window w, string s, System.Action f)
    {
        sender = w;
        func   = f;
        
        Show();

        // Show() has already set the default "UI.Replay" text, so a non-empty key replaces it; an
        // empty key keeps the default.
        if (s != string.Empty)
            ((Text)transform.FindChild("window/content/up/Text").GetComponent(typeof(Text))).text  = LanguageManager_js.GetText(s);
    }

    public override void Show()
    {
        clickManager.instance.Lock(transform);

        ((Text)transform.FindChild("window/content/up/Text").GetComponent(typeof(Text))).text  = LanguageManager_js.GetText("UI.Replay");
        
        base.Show();
    }
    
    public override void Hide()
    {
        func = null;
        sender = null;

        clickManager.instance.Unlock();

        base.Hide();
    }
    
    public virtual void Ok()
    {
        // func is called before Hide because Hide sets it to null.
        if (func != null)
            func();

        Hide();
        SceneController.instance.SetScene(Scene.Loading);
    }
    
    public virtual void Cancel()
    {
        Hide();
    }
}
