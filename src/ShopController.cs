/*
 * Builds the collection room screen from CEController's collection flags each time the screen
 * starts to open. Sixty slots form six groups of ten. OnOpenBegin shows each collected item
 * through SetupItem using CollectThird. It counts CollectObjects per group to show that group's
 * gear part, and when all six groups are complete it turns on the light and spins the gear. The
 * blink and rotation coroutines run only while their objects are active. btnBack returns to the
 * main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class ShopController : MonoBehaviour
{
    [NonSerialized]
    public static ShopController instance;

    public virtual void Awake()
    {
        instance = this;
    }

    public virtual void Start()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void OnCloseBegin()
    {
    }

    public virtual void OnCloseEnd()
    {
    }

    public virtual void OnOpenEnd()
    {
    }

    public virtual void OnOpenBegin()
    {
        int i = 0;
        int total = 0;
        // total counts the slots whose CollectThird flag is set, because SetupItem returns that
        // flag.
        for (i = 0; i < 60; i += 1)
        {
            total += ((!SetupItem(i)) ? 0 : 1);
        }
        // A group stays full only if none of its ten CollectObjects flags is false; integer
        // division gives the group, so slot 37 falls in group 3.
        bool[] full = new bool[] {true, true, true, true, true, true};
        int[] count = new int[6];
        int found = 0;
        for (i = 0; i < 60; i += 1)
        {
            if (!CEController.instance.CollectObjects[i])
            {
                full[UnityBuiltins.parseInt(i / 10)] = false;
            }
            else
            {
                count[UnityBuiltins.parseInt(i / 10)] += 1;
                found += 1;
            }
        }
        // Goes false if any group is incomplete; only then are the light and the gear rotation
        // left off.
        bool found_all = true;
        for (i = 0; i < 6; i += 1)
        {
            ((Text)((Component)((Component)this).transform.FindChild("back/art/room/gear/count" + (i + 1).ToString())).GetComponent(typeof(Text))).text = string.Format("<b><color=yellow>{0}</b>", count[i].ToString() + "</color>/<color=orange>10</color>");
            // Gear parts are named "1" to "6", one higher than the group index, and each part is
            // shown only when its group is full.
            Transform gearPart = ((Component)this).transform.FindChild("back/art/room/gear/" + (i + 1).ToString());
            ((Component)gearPart).gameObject.SetActive(full[i]);
            if (full[i])
            {
                StartCoroutine_Auto(AnimateBlink((SpriteRenderer)((Component)gearPart.GetChild(0)).GetComponent(typeof(SpriteRenderer))));
            }
            else
            {
                found_all = false;
            }
        }
        ((Component)((Component)this).transform.FindChild("back/art/room/gear/light")).gameObject.SetActive(found_all);
        if (found_all)
        {
            StartCoroutine_Auto(RotateGear());
        }
        ((Text)((Component)((Component)this).transform.FindChild("back/ui/count1")).GetComponent(typeof(Text))).text = string.Format("<b>{0}</b>", LanguageManager_js.GetText("UI.CE.CollectedStones").Replace("@", "<color=yellow>" + total.ToString() + "</color>/<color=orange>" + CEController.instance.CollectObjects.Length.ToString() + "</color>"));
        ((Text)((Component)((Component)this).transform.FindChild("back/ui/count2")).GetComponent(typeof(Text))).text = string.Format("<b>{0}</b>", LanguageManager_js.GetText("UI.CE.CollectedGears").Replace("@", "<color=yellow>" + found.ToString() + "</color>/<color=orange>" + CEController.instance.CollectThird.Length.ToString() + "</color>"));
    }

    /// <summary>
    /// Slot i maps to the object path "back/art/room/{i/10}/{i%10+1}", so slot 37 is
    /// "back/art/room/3/8". The return value is that slot's CollectThird flag.
    /// </summary>
    public virtual bool SetupItem(int i)
    {
        SpriteRenderer img = (SpriteRenderer)((Component)((Component)this).transform.FindChild("back/art/room/" + UnityBuiltins.parseInt(i / 10).ToString() + "/" + (i % 10 + 1).ToString())).GetComponent(typeof(SpriteRenderer));
        ((Component)img).gameObject.SetActive(CEController.instance.CollectThird[i]);
        if (CEController.instance.CollectThird[i])
        {
            // The first child copies the item's sprite and blinks over it as a highlight.
            SpriteRenderer imgAnim = (SpriteRenderer)((Component)((Component)img).transform.GetChild(0)).GetComponent(typeof(SpriteRenderer));
            imgAnim.sprite = img.sprite;
            StartCoroutine_Auto(AnimateBlink(imgAnim));
        }
        return CEController.instance.CollectThird[i];
    }

    /// <summary>
    /// Waits a random 0 to 5 seconds so items do not blink in step. After that the timer runs a
    /// 5-second cycle: while it is below 1 the alpha is |sin(tmr·π)|·0.5, peaking at 0.5 when tmr
    /// is 0.5. When it drops below 0 the sprite is hidden and 5 is added. Each cycle therefore
    /// shows about one second of pulse and about four seconds hidden. The loop ends once the object
    /// is inactive.
    /// </summary>
    public virtual IEnumerator AnimateBlink(SpriteRenderer spr)
    {
        yield return new WaitForSeconds(UnityEngine.Random.value * 5);
        float tmr = 1f;
        while (((Component)spr).gameObject.active)
        {
            tmr -= UnityEngine.Time.deltaTime;
            if (tmr < 0)
            {
                tmr += 5;
                Color hidden = spr.color;
                hidden.a = 0;
                spr.color = hidden;
            }
            else if (tmr < 1)
            {
                Color col = spr.color;
                col.a = Mathf.Abs(Mathf.Sin(tmr * Mathf.PI) * 0.5f);
                spr.color = col;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Turns the gear 10 degrees per second around the z axis, once per frame, for as long as the
    /// gear object is active.
    /// </summary>
    public virtual System.Collections.IEnumerator RotateGear()
    {
        Transform gear = ((Component)this).transform.FindChild("back/art/room/gear");
        while (((Component)gear).gameObject.active)
        {
            gear.Rotate(new Vector3((float)0, (float)0, UnityEngine.Time.deltaTime * 10));
            yield return null;
        }
    }

    public virtual void btnBack()
    {
        SceneController.instance.SetScene(Scene.MainMenu);
    }
}
