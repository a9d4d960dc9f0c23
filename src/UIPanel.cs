/*
 * Runs a building context panel made of the button children under the UI root's "root/UIPanel".
 * Start collects those children and hides them. SetButtonCount centers the first count buttons in
 * a horizontal row and records the total width. ShowUI registers the panel with iUI and stores the
 * building. It runs the SetupUI hook and moves the panel to the building, keeping the panel's z.
 * Finally it activates the panel and shifts it so the recorded width stays within half a screen
 * width of the centre.
 */
using Boo.Lang;
using UnityEngine; 
using UnityEngine.UI;
using System;
using UnityScript.Lang;

using System.Collections;
using System.Collections.Generic;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;
using Screen = UnityEngine.Screen;

[Serializable]
public class UIPanel : MonoBehaviour
{
    private Transform _t;
    private Transform[] _buttons;
    private Transform[] _buttonsAll;
    private int _width;
    public bool _show;
    public BuildingComponent building;
    public UIPanel panel;

    public UIPanel()
    {
        _buttons = new Transform[0];
        _buttonsAll = new Transform[0];
    }

    virtual public void Start()
    {
        // The panel registers itself with iUI.instance in ShowUI through this reference.
        panel = this;
        _t = iUI.instance.transform.FindChild("root/UIPanel");
        foreach (Transform i in _t)
        {
            i.gameObject.SetActive(false);
            // Both arrays start as the full child list. Buttons is later narrowed by
            // SetButtonCount, while ButtonsAll keeps every child.
            _buttons = (Transform[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof (Transform), _buttons,
                                                                                new Transform[] {i});
            _buttonsAll = (Transform[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof (Transform), _buttonsAll,
                                                                                   new Transform[] {i});
        }
    }

    virtual public void SetButtonCount(int count, int width)
    {
        // If more buttons are requested than exist, a message is logged and _buttons and _width
        // keep their earlier values.
        if (count > _t.GetChildCount())
        {
            Debug.Log("Кнопок меньше чем надо: " + count);
        }
        else
        {
            Transform[] buttons = new Transform[0];
            int rw = 0;
            foreach (Transform item in _t)
            {
                if (buttons.Length < count)
                {
                    // Integer maths spreads the buttons evenly around x = 0. Example: count 3 and
                    // width 100 give -100, 0 and 100. Count 2 and width 75 give -37 and 38,
                    // because the division truncates. Buttons placed here are not activated, and
                    // the extra ones are hidden.
                    int pos = (count - 1)*width/(-2) + rw*width;
                    Vector3 i2 = item.localPosition;
                    float pos2;
                    i2.x = pos2 = pos;
                    Vector3 i1;
                    item.localPosition = i1 = i2;
                    buttons = (Transform[]) Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof (Transform), buttons,
                                                                                       new Transform[] {item});
                }
                else item.gameObject.SetActive(false);
                rw++;
            }
            _buttons = buttons;
            // The total row width is used by ShowUI to keep the panel on screen.
            _width = width*count;
        }
    }

    virtual public Transform[] Buttons
    {
        get { return _buttons; }
    }

    virtual public Transform[] ButtonsAll
    {
        get { return _buttonsAll; }
    }

    virtual public void OnMouseIn(GameObject ob)
    {
    }

    virtual public void OnMouseOut(GameObject ob)
    {
    }

    virtual public void OnMouseClick(GameObject ob)
    {
    }

    virtual public void ShowUI(BuildingComponent b)
    {
        _show = true;
        iUI.instance.uiPanel = panel;
        building = b;
        SetupUI();
        // The z is saved first because assigning Pos from the building's position replaces the
        // whole position. It is then restored locally.
        float z = _t.localPosition.z;
        Pos = (Vector3) building.PosBuilding;
        Vector3 i3 = _t.localPosition;
        float z1;
        i3.z = z1 = z;
        Vector3 i2;
        _t.localPosition = i2 = i3;
        _t.gameObject.SetActive(true);
        // Integer halves are used. Example: a screen 800 wide, _width 300 and Pos.x -300 give -450
        // < -400, so x becomes -400 + 150 = -250.
        if (Pos.x - _width/2 < -Screen.width/2)
        {
            int x = -Screen.width/2 + _width/2;
            Vector3 i1 = Pos;
            float x2;
            i1.x = x2 = x;
            Vector3 i;
            Pos = i = i1;
        }
        else if (Pos.x + _width/2 > Screen.width/2)
        {
            int x3 = Screen.width/2 - _width/2;
            Vector3 i5 = Pos;
            float x1;
            i5.x = x1 = x3;
            Vector3 i4;
            Pos = i4 = i5;
        }
    }

    virtual public Vector3 Pos
    {
        get { return _t.position; }
        set { _t.position = value; }
    }

    virtual public void SetupUI()
    {
    }

    virtual public void HideUI()
    {
        _show = false;
        iUI.instance.uiPanel = null;
        // Hiding deactivates iUI's UIPanelT and keeps the last building reference.
        iUI.instance.UIPanelT.gameObject.SetActive(false);
    }

    virtual public IEnumerator AnimShow(Image i)
    {
        float tmr = 0;
        Transform t = i.transform;
        Vector3 scale1 = Vector3.one*0.5f;
        Vector3 scale2 = t.localScale;
        while (tmr < 1)
        {
            // The animation takes about 1/6 s. Lerp clamps tmr, so the scale ends exactly at the
            // value it had when the animation started, growing from half size.
            tmr += (Time.deltaTime*6);
            t.localScale = Vector3.Lerp(scale1, scale2, tmr);
            float a;
            float a2 = a = Mathf.Lerp(0, 1, tmr);
            Color c1;
            Color c = c1 = i.color;
            float c2;
            c1.a = c2 = a2;
            Color c3;
            i.color = c3 = c;
            yield return null;
        }
    }

    virtual public bool IsShown
    {
        get { return _show; }
    }

    virtual public void Main()
    {
    }
}
