/*
 * A resource building that, once above level 0, counts time every frame and drops resources every
 * ten seconds, highlighting itself shortly before each drop. Level changes install or remove the
 * per-frame update and progress-slider hooks. Blocked pauses both the timer and the child
 * animators. The info panel shows how much each drop yields.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


[Serializable]
public class Well : BuildingComponent
{
	public	    float	            time;
	            bool	            highlighted;
	            bool	            animating;

    public Well() : base()
    {
        this.time = 0.0f;
    }

    public override void Awake()
    {
        base.Awake();
        // Only the level hook is set here; updateLevel installs the other two.
        UpdateLevel = this.updateLevel;
    }

    public virtual void updateLevel()
    {
        // The hooks are cleared first, so at level 0 there is no timer and no progress bar.
        UpdateState = null;
        InfoProgressHook = null;
        if (Level > 0)
        {
            UpdateState = this.updateState;
            InfoProgressHook = this.updateProgress;
        }
    }

    public override bool Blocked
    {
        get { return base.Blocked; }
        set
        {
            base.Blocked = value;
            // animating mirrors the last applied Blocked value, so setting the same value again
            // skips the animator scan.
            if (value == animating) return;
            animating = value;
            Component[] animators = GetComponentsInChildren(typeof(Animator), true);
            foreach (Animator animator in animators)
                animator.enabled = !value;
        }
    }

    public virtual void updateState()
    {
        if (Blocked) return;
        time += Time.deltaTime;
        if (time > 10)
        {
            // Subtracting keeps the overshoot, so 10.05 becomes 0.05 rather than 0.
            time -= 10;
            GameController.instance.DropResources(Res, this);
        }
        // The highlight starts once time passes 9. The flag clears after the drop brings time
        // below 9, which re-arms it for the next cycle.
        if (time > 9 && !highlighted)
        {
            highlighted = true;
            StartCoroutine(BuildingsController.instance.HighlightObject(gameObject, true));
        }
        else if (time < 9 && highlighted) highlighted = false;
    }

    /// <summary>
    /// Only the fourth slot is filled: level 2 yields {0,0,0,2}, or {0,0,0,4} with the buildings_x2
    /// bonus.
    /// </summary>
    public virtual	int[] Res { get { return new[] {0, 0, 0, Level*(BonusController.instance.IsActiveBonus(BonusType.buildings_x2) ? 2 : 1)}; } }

    public override string GetInfoDesc()
    {
        // At max level, the description key is the building name plus "_level3".
        if (LevelMax > 0 && Level == LevelMax) return building.Name + "_level3";
        return base.GetInfoDesc();
    }
    
    public override string GetInfoDescValue(string val)
    {
        if (val == "%gen") return iUI.instance.ResourcesToString(Res);
        return base.GetInfoDescValue(val);
    }

    public virtual void updateProgress(Slider slider) { StartCoroutine(this.updateProgressAnim(slider)); }

    public override IEnumerator updateProgressAnim(Slider slider)
    {
        for (;;)
        {
            slider.value = time/10.0f;
            yield return null;
            // The check follows the yield, so the slider is set at least once. The loop ends when
            // the slider is hidden or another building is selected.
            if (!slider.active || GameController.instance.activeBuilding != this) break;
        }
    }
}
