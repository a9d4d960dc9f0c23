/*
 * Shows an upgrade icon over a building by fading its Image's alpha in or out and bobbing it at
 * the building's upgrade-icon position while shown. Every show or hide that changes the state
 * first calls actionChangeState with the parent building and the new state. After that it adjusts
 * the icon's horizontal mirroring, starts move() when showing, and fades over about half a second.
 * The fade-out's end clears _move, which stops move().
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine; 
using UnityEngine.UI;
using UnityScript.Lang;
using System.Collections.Generic;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;
using Screen = UnityEngine.Screen;

[Serializable]
public class IconUpgrade : MonoBehaviour
{
    /// <summary>
    /// Subscribers get the building and the new visibility when each fade starts, not when it ends.
    /// </summary>
    public System.Action<BuildingComponent, bool> actionChangeState;
    private Image _image;
    private BuildingComponent _building;
    private bool _show;
    private bool _move;

    virtual public void Awake()
    {
        _image = (Image) GetComponent(typeof (Image));
    }

    virtual public System.Object Show
    {
        set
        {
            if (!active) return;
            // Show takes a boxed value. It is compared and unboxed through the runtime helpers,
            // and a repeated value is ignored.
            if (RuntimeServices.EqualityOperator(_show, value)) return;
            _show = RuntimeServices.UnboxBoolean(value);
            StartCoroutine_Auto(AnimShow(RuntimeServices.UnboxBoolean(value)));
        }
    }

    virtual public IEnumerator AnimShow(bool b)
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        // This gives |x| times the sign of the parent's x-scale, so a mirrored parent does not
        // show the icon mirrored.
        var a = Mathf.Sign(transform.localScale.x)*transform.localScale.x*Mathf.Sign(transform.parent.localScale.x);
        var i = transform.localScale;
        i.x = a;
        transform.localScale = i;

        if (actionChangeState != null)
            actionChangeState(building, b);

        if (b)
            StartCoroutine_Auto(move());

        float tmr = 0;
        while (tmr < 1)
        {
            tmr += (Time.deltaTime*2);
            var a2 = !b ? 1 - tmr : tmr;
            var al = _image.color;
            al.a = a2;
            _image.color = al;
            yield return null;
        }
        // move() keeps running until this point, so the icon bobs during the whole fade-out.
        if (!b) _move = false;
    }

    virtual public BuildingComponent building
    {
        get
        {
            if (!_building)
                _building = (BuildingComponent) GetComponentInParent(typeof (BuildingComponent));
            return _building;
        }
    }

    virtual public IEnumerator move()
    {
        _move = true;
        while (_move)
        {
            var i = transform.position;
            i.x = building.IconUpgradePos.x;
            transform.position = i;
            i = transform.position;
            // The icon is placed again each frame from the building's current IconUpgradePos, so
            // it follows a building that moves. It bobs ±2 units in real time.
            i.y = building.IconUpgradePos.y + Mathf.Sin(Time.realtimeSinceStartup*5)*2;
            transform.position = i;
            yield return null;
        }
    }

    virtual public void Main()
    {
    }
}
