/*
 * Shows a repair icon over a building by fading its own Image's alpha in or out, and fades a child
 * Image separately for the active state. Show and Active start a coroutine only when their value
 * changes. Show does nothing while the object is inactive. Showing starts move(), which keeps the
 * icon at the building's repair position with a vertical bob. move() keeps running until the
 * fade-out at the end of AnimShow clears _move.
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
public class IconRepair : MonoBehaviour
{
    private Image _image;
    private Image _color;
    private BuildingComponent _building;
    private bool _show;
    private bool _active;
    private bool _move;

    virtual public void Awake()
    {
        _image = (Image) GetComponent(typeof (Image));
        // The active-state tint is the first child's Image, so the icon needs at least one child.
        _color = (Image) transform.GetChild(0).GetComponent(typeof (Image));
    }

    virtual public bool Show
    {
        get { return _show; }
        set
        {
            if (!active) return;
            if (_show == value) return;
            _show = value;
            StartCoroutine_Auto(AnimShow(value));
        }
    }

    virtual public System.Object Active
    {
        set
        {
            // Active takes a boxed value and unboxes it to a bool. Coroutines cannot start on an
            // object that is inactive in the hierarchy, so in that case the flag is stored with no
            // fade.
            if (RuntimeServices.EqualityOperator(_active, value)) return;
            _active = RuntimeServices.UnboxBoolean(value);
            if (gameObject.activeInHierarchy)
                StartCoroutine_Auto(AnimActive(_active));
        }
    }

    virtual public IEnumerator AnimShow(bool b)
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        // The result is |x| times the sign of the parent's x-scale, so the icon is mirrored
        // whenever its parent is, which keeps it facing the right way. Example: x = -1 with parent
        // -1 gives (-1)(-1)(-1) = -1.
        var a = Mathf.Sign(transform.localScale.x)*transform.localScale.x*Mathf.Sign(transform.parent.localScale.x);
        var i = transform.localScale;
        i.x = a;
        transform.localScale = i;
        if (b)
            StartCoroutine_Auto(move());

        float tmr = 0;
        while (tmr < 1)
        {
            // The fade takes about half a second, since tmr grows by twice the frame time. tmr can
            // pass 1 on the last frame, so the last alpha can land slightly outside 0–1.
            tmr += (Time.deltaTime*2);
            var a2 = !b ? 1 - tmr : tmr;
            var al = _image.color;
            al.a = a2;
            _image.color = al;
            yield return null;
        }
        // Clearing _move only after the fade-out ends lets the icon keep bobbing while it fades
        // away.
        if (!b) _move = false;
    }

    virtual public IEnumerator AnimActive(bool b)
    {
        if (!_color.gameObject.activeSelf) _color.gameObject.SetActive(true);
        float tmr = 0;
        while (tmr < 1)
        {
            tmr += (Time.deltaTime*2);
            var a = !b ? 1 - tmr : tmr;
            var c = _color.color;
            c.a = a;
            _color.color = c;
            yield return null;
        }
    }

    virtual public BuildingComponent building
    {
        get
        {
            // The parent building is looked up once and cached. Unity's null check means a
            // destroyed building is looked up again.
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
            i.x = building.IconRepairPos.x;
            transform.position = i;
            i = transform.position;
            // The bob is ±2 units at 5 rad/s, which is a period of about 1.26 s. It uses real
            // time, so it keeps moving when timeScale is zero.
            i.y = building.IconRepairPos.y + Mathf.Sin(Time.realtimeSinceStartup*5)*2;
            transform.position = i;
            yield return null;
        }
    }

    virtual public void Main()
    {
    }
}
