/*
 * A blinking collectable for the morph set. While its level's MorphObjects flag is clear, it fades
 * its "img" sprite in and out, and clicks count only while the sprite is mostly opaque. A valid
 * click goes to CEController.MorphClick, which calls Delete. Delete sets the flag, stops the
 * blinking, animates the object out and shows the morph panel.
 */
using System;
using Boo.Lang;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections;


[Serializable]
public class CEMorph : BuildingComponent
{
    SpriteRenderer                      spr;

    public override void Awake()
    {
        base.Awake();
        // spr has to be fetched before UpdateVis, because UpdateVis writes its alpha.
        spr = (SpriteRenderer) transform.FindChild("img").GetComponent(typeof(SpriteRenderer));
        UpdateVis();
        if (active) StartCoroutine(Anim());
    }

    public virtual void UpdateVis()
    {
        active = Visible();
        Color c = spr.color;
        c.a = 1;
        spr.color = c;
    }
    
    public override void BuildingIn(GameObject ob) {}

    public override void BuildingOut(GameObject ob) {}
    public override bool BuildingClick(GameObject ob)
    {
        if (GameController.instance.gamePaused) return false;
        // Clicks while alpha is below 0.25 are ignored, so the object can only be caught in its
        // visible phase.
        if (spr.color.a < 0.25f) return false;
        CEController.instance.MorphClick(this);
	    return false;
    }

    public virtual bool Visible()
    {
        return  (EditorController.instance && EditorController.instance.Active)
                || ((index == -1) ||
                 !CEController.instance.MorphObjects[index-1]);
    }

    public virtual IEnumerator Anim()
    {
        float tmr = 0;
        bool show = true;
        for (;;)
        {
            tmr += Time.deltaTime;
            // Alpha rises from 0 to 1 over the first second and then holds. Past 6 s, show flips
            // and tmr restarts at -3. Because Lerp clamps its factor, the old value holds for 3 s
            // and then fades over 1 s, so each phase after the first lasts about 9 s.
            if (tmr > 6)
            {
                show = !show;
                tmr = -3;
            }
            if (spr)
            {
                float c = Mathf.Lerp(show ? 0 : 1, show ? 1 : 0, tmr);
                Color col = spr.color;
                col.a = c;
                spr.color = col;
            }
            // In editor mode, alpha is forced to 1 every frame.
            if (EditorController.instance && EditorController.instance.Active)
            {
                int c = 1;
                Color col = spr.color;
                col.a = c;
                spr.color = col;
            }
            yield return null;
        }
    }

    public virtual int index
    {
        get { return GameController.instance.LevelNum; }
    }

    public virtual void Delete()
    {
        if (index > 0) CEController.instance.MorphObjects[index-1] = true;
        // The blink loop is stopped first; calling StopAllCoroutines after StartCoroutine would
        // also stop the exit animation.
        StopAllCoroutines();
        StartCoroutine(BuildingsController.instance.AnimBulk(this, false));
        BuildingsController.instance.Del(this, true);

        // The morph panel receives the level number itself, not a group.
        iUI.instance.ShowCeItemsPanel(iUI.CeItemsPanelType.morph, index);
        Achievements.instance.CheckHiddenObjects();
    }
}
