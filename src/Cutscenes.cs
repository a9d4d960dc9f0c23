/*
 * Controls cutscene state and the HUD around it; instance is set in Awake. Setting IsPlaying to
 * true starts a coroutine that slides three HUD anchors under iUI (resources, tasks, timer) away
 * over about one second. Setting it to false starts one that slides them back. Play returns true
 * for any scene name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Cutscenes : MonoBehaviour
{
    [NonSerialized]
    public static Cutscenes instance;

    public GameObject aerin;
    public GameObject mortess;
    private bool _isplaying = false;
    
    public Cutscenes() : base() { }

    public virtual void Awake()
    {
        instance = this;
    }

    public virtual bool IsPlaying
    {
        get
        {
            return _isplaying;
        }
        set
        {
            _isplaying = value;
            if (_isplaying)
                StartCoroutine(HideUI());
            else
                StartCoroutine(ShowUI());
        }
    }

    public virtual bool Play(string scene)
    {
        if (scene == "L40_finish")
        {
        }
        return true;

    }

    public virtual IEnumerator ShowUI()
    {
        // Both coroutines need these three tk2dCameraAnchor objects to exist under iUI's "root".
        var panel_res = (iUI.instance.transform.FindChild("root/resources_panel").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        var panel_tsk = (iUI.instance.transform.FindChild("root/tasks").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        var panel_tmr = (iUI.instance.transform.FindChild("root/timer_panel").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        float tmr = 0;
        // tmr adds up frame time, and SmoothStep clamps its factor to 0..1, so the last frame
        // lands exactly on the target even when tmr passes 1.
        while (tmr < 1)
        {
            tmr += Time.deltaTime;
            // The panels end at these offsets: resources y eases from 100 to 4, tasks x from 300
            // to 180, and timer x from -100 to -6.
            var a = Mathf.SmoothStep(100, 4, tmr);
            var b = panel_res.AnchorOffsetPixels;
            b.y = a;
            panel_res.AnchorOffsetPixels = b;
            var c = Mathf.SmoothStep(300, 180, tmr);
            var d = panel_tsk.AnchorOffsetPixels;
            d.x = c;
            panel_tsk.AnchorOffsetPixels = d;
            var e = Mathf.SmoothStep(-100, -6, tmr);
            var f = panel_tmr.AnchorOffsetPixels;
            f.x = e;
            panel_tmr.AnchorOffsetPixels = f;
            yield return null;
        }
    }

    public virtual IEnumerator HideUI()
    {
        var panel_res = (iUI.instance.transform.FindChild("root/resources_panel").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        var panel_tsk = (iUI.instance.transform.FindChild("root/tasks").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        var panel_tmr = (iUI.instance.transform.FindChild("root/timer_panel").GetComponent(typeof(tk2dCameraAnchor)) as tk2dCameraAnchor);
        float tmr = 0;
        while (tmr < 1)
        {
            tmr += Time.deltaTime;
            var a = Mathf.SmoothStep(4, 100, tmr);
            var b = panel_res.AnchorOffsetPixels;
            b.y = a;
            panel_res.AnchorOffsetPixels = b;
            // Tasks uses Lerp from its current offset each frame, so it closes in on 300 faster
            // than linear. Lerp clamps its factor, so it ends at 300 once tmr reaches 1.
            var c = Mathf.Lerp(panel_tsk.AnchorOffsetPixels.x, 300, tmr);
            var d = panel_tsk.AnchorOffsetPixels;
            d.x = c;
            panel_tsk.AnchorOffsetPixels = d;
            var e = Mathf.SmoothStep(-6, -100, tmr);
            var f = panel_tmr.AnchorOffsetPixels;
            f.x = e;
            panel_tmr.AnchorOffsetPixels = f;
            yield return null;
        }
    }

    public virtual void Reset()
    {
    }
}
