/*
 * Builds and refreshes a scrolling list of achievements. Awake caches the scroll panel and slider,
 * and Setup creates one prefab per achievement element under that panel, but only on its first
 * call. OnWindowBecameActive finds those entries again by element name, greys out icons that are
 * not reached and sets the progress bars and texts from each element's level. The mouse wheel in
 * Update moves the slider, and Drag sets the panel's vertical position. GetIcon reads a sprite
 * back from a built entry, so Setup must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
 
[System.Serializable]
public class windowAchivments : ui_window
{
    [NonSerialized]
    public static windowAchivments instance;
 
    private Slider slider;
    private Transform pin;
 
    private RectTransform scroll;
    private int pinPos;
 
    private tk2dCamera clipCam;
    private tk2dSlicedSprite clip;
 
    private Transform back;
    private Component[] listSpr;
    private Component[] listTxt;
 
    public override void Awake()
    {
        base.Awake();
        instance = this;
        // In edit mode only the static instance is set; the child lookups below run only in play
        // mode.
        if (!Application.isPlaying) 
            return;
 
        scroll = (RectTransform)transform.FindChild("window/content/List/ScrollPanel").GetComponent(typeof(RectTransform));
        slider = (Slider)transform.FindChild("window/content/sliderMenu").GetComponent(typeof(Slider));
    }
 
    public virtual void Setup()
    {
        if (!Application.isPlaying) return;
        // Any existing child means the list is already built, so calling Setup again adds no
        // duplicate entries.
        if (scroll.GetChildCount() > 0) return;
        AchievementElement[] aes = Achievements.instance.GetAchievmentElements();
        // Entries go into two columns by flipping the sign of x, and y drops after every second
        // entry: the first sits at (-170,-60), the second at (170,-60) and the third at
        // (-170,-175).
        Vector2 pos=new Vector2(-170,-60);
        foreach(AchievementElement ui in aes)
        {
            Transform ob = ((GameObject)Instantiate(ui.type==AchievementType.t1 ? Res.instance.ach_t1 : Res.instance.ach_t2)).transform;
            ob.name = ui.name;
            ob.SetParent(scroll);
            ob.localPosition = pos;
 
            pos.x*=-1;
            if(pos.x<0)
                pos.y -= 115;
 
            Image img = (Image)ob.FindChild("window/open/img").GetComponent(typeof(Image));
            // Icon, title and description keys all use the element name without its first four
            // characters; if the icon is missing, the key is only logged and the prefab keeps its
            // default sprite.
            Sprite s = (Sprite)Resources.Load("GUI/icons_ach/" + ui.name.Substring(4), typeof(Sprite));
            if (s==null) Debug.Log("GUI/icons_ach/" + ui.name.Substring(4) );else
            {
            img.sprite = s;
            img.SetNativeSize();
            }
            Text txt=(Text)ob.FindChild("t1").GetComponent(typeof(Text));
            txt.text = LanguageManager_js.GetText("Achievements." + ui.name.Substring(4));
            // Only t2 entries have a description, which goes into their t2 child.
            if(ui.type==AchievementType.t2)
            {
            txt=(Text)ob.FindChild("t2").GetComponent(typeof(Text));
            txt.text = LanguageManager_js.GetText("Achievements." + ui.name.Substring(4) + "_desc");
            }
        }
    }
 
    public virtual Sprite GetIcon(string s)
    {
        return ((Image)transform.FindChild("window/content/List/ScrollPanel").FindChild(s).FindChild("window/open/img").GetComponent(typeof(Image))).sprite;
    }
 
    public virtual void Close()
    {
        Hide();
    }
 
    public virtual void Drag(float value)
    {
        float t = value;
        Vector2 temp = scroll.anchoredPosition;
        temp.y = t;
        scroll.anchoredPosition = temp;
    }
 
    public override void Update()
    {
        base.Update();
        if (windowState == WindowState.closed) return;
        float offset = Input.GetAxis("Mouse ScrollWheel"); 
        // The wheel offset is scaled by 200 and subtracted, so a positive wheel value lowers the
        // slider value.
        if (offset != 0) slider.value = slider.value - offset * 200; 
    }
 
    public override void OnWindowBecameActive()
    {
        Transform ob = null;
        Image img=null;
        Text txt=null;
        string s = null;
        string d=null;
        int ind;
        string res=null;
        string[] sp=null;
        int lvl;
 
        // The level indexes this table directly and maps levels 0 to 3 to fill amounts from empty
        // to full.
        float[] fills = {0, 0.33f, 0.66f, 1};
 
        AchievementElement[] aes = Achievements.instance.GetAchievmentElements();
        foreach(AchievementElement ui in aes)
        {
            lvl = Achievements.instance.GetAchievementElementLevel(ui.name);
            ob=transform.FindChild("window/content/List/ScrollPanel/"+ui.name+"/t2");
            img = (Image)ob.parent.FindChild("window/open/img").GetComponent(typeof(Image));
            // Icons of achievements that are not reached are tinted dark grey, and reached ones
            // are reset to white.
            img.color=(!ui.reached) ? new Color(0.25f,0.25f,0.25f) : Color.white;
 
            if(ui.type==AchievementType.t1)
                continue;
 
            // The description is split at its "(": for "Win N games (5 10 20)" sp is
            // ["5","10","20"], and the text before " (" has N replaced by sp[lvl], capped at index
            // 2, so level 0 gives "Win 5 games" and level 3 gives "Win 20 games".
            d = LanguageManager_js.GetText("Achievements." + ui.name.Substring(4) + "_desc");
            ind = d.IndexOf("(");
            sp = (d.Substring(ind+1,d.Length-ind-2)).Split(" "[0]);
 
            res = d.Substring(0,ind-1).Replace("N",sp[(lvl>=3) ? 2 : lvl]);
 
            txt = (Text)ob.GetComponent(typeof(Text));
            txt.text=res;
 
            ((Image)ob.parent.FindChild("window/open").GetComponent(typeof(Image))).color=new Color(0.25f,0.25f,0.25f);
            // The frame of each t2 entry is greyed, and its progress image fills from the level.
            Image im=(Image)ob.parent.FindChild("window/open/progress").GetComponent(typeof(Image));
            im.fillAmount = fills[lvl];
        }
    }
}
