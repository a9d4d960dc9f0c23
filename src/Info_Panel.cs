/*
 * Builds two pieces of game UI: a row of unit icons counting how many units of each kind are idle,
 * and a tooltip panel that fades in beside a building with a header, a description and an optional
 * progress bar. IconsController.Setup groups the given units by kind into UnitIcon entries. Sort,
 * which In and Out also call, recounts waiting units, shows or hides each icon and lays the row
 * out centred. InfoPanel is reached through the static inst set in Awake: Show waits a short
 * delay, then Showing fills, sizes and clamps the panel, while the Anim coroutine started in
 * OnEnable drives the fade from the state field. Each content call records itself in ipsave so
 * UpdateInfo() can rebuild the same content later, and Hide stops both the pending show and that
 * replay.
 */
using System.Collections;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

/// <summary>
/// One icon per unit kind: u gathers every unit of that kind passed to Setup, t is the icon's
/// transform, and count is the number of those units that Sort last found in their Wait state.
/// </summary>
[Serializable]
public class UnitIcon
{
    public Unit[] u;

    public UnityEngine.Transform t;

    public int count;

    public UnitIcon()
    {
    }
}

/// <summary>
/// Keeps the icon row under root in step with the units given to Setup; AllHome reports the result
/// of the last Sort.
/// </summary>
[Serializable]
public class IconsController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Starts empty in the constructor so Setup and Sort can loop over it before any setup has run.
    /// </summary>
    private UnitIcon[] icons;

    /// <summary>
    /// Written only by Sort: it stays true unless a tracked unit was outside its Wait state, so it
    /// is also true when there are no icons.
    /// </summary>
    private bool _allHome;

    /// <summary>
    /// Parent of all icon objects; Setup creates it on first need and OnDestroy destroys it.
    /// </summary>
    public UnityEngine.Transform root;

    public IconsController()
    {
        icons = new UnitIcon[0];
    }

    public virtual bool AllHome()
    {
        return _allHome;
    }

    /// <summary>
    /// Rebuilds the icon row from scratch; pos only applies when the root is created, so later
    /// calls keep the existing root position.
    /// </summary>
    public virtual void Setup(Unit[] units, UnityEngine.Vector2 pos)
    {
        UnitIcon unitIcon = default(UnitIcon);
        int num = 0;
        UnitIcon[] array = icons;
        for (int length = array.Length; num < length; num++)
            UnityEngine.Object.Destroy((UnityEngine.Object)array[num].t.gameObject);
        icons = new UnitIcon[0];
        // Old icon objects are destroyed first and the icons array is emptied right after them.
        // On null or empty input the method returns early, leaving icons empty until the next
        // non-empty Setup.
        if (units == null || RuntimeServices.op_Equality((System.Array)units, (System.Array)new object[0]))
            return;
        string[] array2 = new string[0];
        int num2 = default(int);
        UnitIcon[] array3 = default(UnitIcon[]);
        int num3 = default(int);
        int num4 = 0;
        Unit[] array4 = units;
        for (int length2 = array4.Length; num4 < length2; num4++)
        {
            // Only the five unit classes below get a key, and the key is both the icon object's
            // name and the sprite name: a Worker gives "worker" and loads
            // "Art/GUI/Icons/units/worker".
            string text = string.Empty;
            Type typeOf = UnityRuntimeServices.GetTypeOf(array4[num4]);
            if (RuntimeServices.EqualityOperator(typeOf, typeof(Worker)))
                text = "worker";
            else if (RuntimeServices.EqualityOperator(typeOf, typeof(Aerin)))
                text = "aerin";
            else if (RuntimeServices.EqualityOperator(typeOf, typeof(Sonya)))
                text = "sonya";
            else if (RuntimeServices.EqualityOperator(typeOf, typeof(Griffin)))
                text = "griffin";
            else if (RuntimeServices.EqualityOperator(typeOf, typeof(Tillian)))
                text = "tillian";
            // Units of any other class are logged and skipped, so they never get an icon and never
            // affect counts or AllHome.
            if (text == string.Empty)
            {
                UnityEngine.Debug.LogWarning((object)"Unknown unit icon");
                continue;
            }
            // The container is made lazily as a child of this object, placed at pos with z set to
            // -100.
            if (!root)
            {
                root = new UnityEngine.GameObject("unitIcons").transform;
                root.SetParent(transform);
                root.localPosition = (UnityEngine.Vector3)pos;
                int num5 = -100;
                UnityEngine.Vector3 localPosition = root.localPosition;
                float num6;
                localPosition.z = (float)(num6 = (float)num5);
                UnityEngine.Vector3 localPosition2;
                root.localPosition = (localPosition2 = localPosition);
            }
            // array2 lists the keys that already got an icon during this call; the first unit of a
            // kind creates the icon, and later ones fall through to the merge loop below.
            if (!axiTools.Contains((UnityScript.Lang.Array)array2, text))
            {
                array2 = (string[])RuntimeServices.AddArrays(typeof(string), (System.Array)array2, (System.Array)new string[1]
                {
                    text
                });
                UnityEngine.GameObject gameObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate((UnityEngine.Object)Res.instance.prefabUnitIconNew);
                ((UnityEngine.Object)gameObject).name = text;
                UnityEngine.Sprite sprite = (UnityEngine.Sprite)UnityEngine.Resources.Load(RuntimeServices.op_Addition("Art/GUI/Icons/units/", text), typeof(UnityEngine.Sprite));
                ((UnityEngine.SpriteRenderer)gameObject.GetComponent(typeof(UnityEngine.SpriteRenderer))).sprite = sprite;
                gameObject.transform.SetParent(root);
                unitIcon = new UnitIcon();
                unitIcon.u = new Unit[1]
                {
                    array4[num4]
                };
                unitIcon.t = gameObject.transform;
                icons = (UnitIcon[])RuntimeServices.AddArrays(typeof(UnitIcon), (System.Array)icons, (System.Array)new UnitIcon[1]
                {
                    unitIcon
                });
                // The new icon and all its children are moved to the "UI" layer.
                axiTools.SetLayerRecursivelyWithIcons(gameObject, UnityEngine.LayerMask.NameToLayer("UI"));
                continue;
            }
            // Finds the existing icon by comparing the lower-cased class name of its first unit
            // with the key, which matches because each key is its class name in lower case; a
            // second Sonya joins the icon whose u[0] is a Sonya. Child 0 of an icon is the count
            // badge, and its child 0 holds the badge Text.
            num2 = 0;
            array3 = icons;
            for (num3 = array3.Length; num2 < num3; num2++)
            {
                if (UnityRuntimeServices.GetTypeOf(array3[num2].u[0]).ToString().ToLower() != text)
                    continue;
                array3[num2].u = (Unit[])RuntimeServices.AddArrays(typeof(Unit), (System.Array)array3[num2].u, (System.Array)new Unit[1]
                {
                    array4[num4]
                });
                // Sort at the end of Setup resets count and rewrites this badge, so the value
                // written here is replaced.
                array3[num2].t.GetChild(0).gameObject.SetActive(true);
                ((UnityEngine.UI.Text)array3[num2].t.GetChild(0).GetChild(0).GetComponent(typeof(UnityEngine.UI.Text))).text = array3[num2].count.ToString();
            }
        }
        // One Sort after all merges counts waiting units, hides icons that have none and positions
        // the row.
        Sort();
    }

    /// <summary>
    /// The unit argument is not read; any unit coming in triggers a full recount.
    /// </summary>
    public virtual void In(Unit unit)
    {
        Sort();
    }

    /// <summary>
    /// Same as In: a full recount with the unit argument unused.
    /// </summary>
    public virtual void Out(Unit unit)
    {
        Sort();
    }

    /// <summary>
    /// Works in three passes: reset every count, recount waiting units while clearing _allHome for
    /// any unit that is not waiting, then update visibility, badges and layout.
    /// </summary>
    public virtual void Sort()
    {
        _allHome = true;
        int num3 = 0;
        UnitIcon[] array3 = icons;
        for (int length = array3.Length; num3 < length; num3++)
        {
            array3[num3].count = 0;
        }
        int num4 = default(int);
        Unit[] array4 = default(Unit[]);
        int num5 = default(int);
        int num6 = 0;
        UnitIcon[] array5 = icons;
        for (int length2 = array5.Length; num6 < length2; num6++)
        {
            num4 = 0;
            array4 = array5[num6].u;
            for (num5 = array4.Length; num4 < num5; num4++)
            {
                Type typeOf = UnityRuntimeServices.GetTypeOf(array4[num4]);
                // Each kind is matched by exact runtime type plus a cast, and its own State enum's
                // Wait value decides whether it counts; the five blocks differ only in the type.
                if (RuntimeServices.EqualityOperator(typeOf, typeof(Worker)) && array4[num4] as Worker != null)
                {
                    Worker worker = array4[num4] as Worker;
                    if (worker.CurrentState == Worker.State.Wait)
                    {
                        array5[num6].count++;
                    }
                    else
                    {
                        _allHome = false;
                    }
                }
                if (RuntimeServices.EqualityOperator(typeOf, typeof(Aerin)) && array4[num4] as Aerin != null)
                {
                    Aerin aerin = array4[num4] as Aerin;
                    if (aerin.CurrentState == Aerin.State.Wait)
                    {
                        array5[num6].count++;
                    }
                    else
                    {
                        _allHome = false;
                    }
                }
                if (RuntimeServices.EqualityOperator(typeOf, typeof(Sonya)) && array4[num4] as Sonya != null)
                {
                    Sonya sonya = array4[num4] as Sonya;
                    if (sonya.CurrentState == Sonya.State.Wait)
                    {
                        array5[num6].count++;
                    }
                    else
                    {
                        _allHome = false;
                    }
                }
                if (RuntimeServices.EqualityOperator(typeOf, typeof(Griffin)) && array4[num4] as Griffin != null)
                {
                    Griffin griffin = array4[num4] as Griffin;
                    if (griffin.CurrentState == Griffin.State.Wait)
                    {
                        array5[num6].count++;
                    }
                    else
                    {
                        _allHome = false;
                    }
                }
                if (RuntimeServices.EqualityOperator(typeOf, typeof(Tillian)) && array4[num4] as Tillian != null)
                {
                    Tillian tillian = array4[num4] as Tillian;
                    if (tillian.CurrentState == Tillian.State.Wait)
                    {
                        array5[num6].count++;
                    }
                    else
                    {
                        _allHome = false;
                    }
                }
            }
        }
        int num7 = 0;
        int num8 = 0;
        UnitIcon[] array6 = icons;
        for (int length3 = array6.Length; num8 < length3; num8++)
        {
            // An icon is visible only with at least one waiting unit and its badge only with two
            // or more, so a single waiting unit shows no number; num7 counts the visible icons.
            array6[num8].t.gameObject.SetActive(array6[num8].count > 0);
            array6[num8].t.GetChild(0).gameObject.SetActive(array6[num8].count > 1);
            ((UnityEngine.UI.Text)array6[num8].t.GetChild(0).GetChild(0).GetComponent(typeof(UnityEngine.UI.Text))).text = array6[num8].count.ToString();
            num7 += ((!array6[num8].t.gameObject.activeSelf) ? 0 : 1);
        }
        // Icons are 50 apart starting at -(visible × 25) + 25, so the visible count centres the
        // row on 0: with 3 visible icons the start is -50 and the positions are -50, 0, 50. The
        // index advances for every icon in array order, hidden ones included.
        int num9 = 50;
        int num10 = 0;
        int num11 = -num7 * (num9 / 2) + num9 / 2;
        int num12 = 0;
        UnitIcon[] array7 = icons;
        int length4 = array7.Length;
        while (num12 < length4)
        {
            UnitIcon unitIcon3 = array7[num12];
            UnityEngine.Transform t = unitIcon3.t;
            int num14 = num11;
            int num15;
            num10 = (num15 = num10) + 1;
            t.localPosition = new UnityEngine.Vector2((float)(num14 + num15 * num9), 0f);
            num12++;
        }
    }

    /// <summary>
    /// Removes the icon container together with every icon under it when this component is
    /// destroyed.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (root)
        {
            UnityEngine.Object.Destroy((UnityEngine.Object)root.gameObject);
        }
    }
}

/// <summary>
/// Snapshot of the last content shown, which UpdateInfo() uses to rebuild it. Type 0 replays
/// Showing with b, button and hd; 1 replays UpdateInfo(b); 2 replays UpdateInfo(hd[0], hd[1]); and
/// -1, set by Hide, replays nothing.
/// </summary>
[Serializable]
public struct IPSaveType
{
    public BuildingComponent b;

    public UnityEngine.Transform button;

    public string[] hd;

    public int type;
}

/// <summary>
/// Tooltip panel driven by the cycle hide, showing, show, hiding, hide, with alpha as the fade
/// level shared by Anim, Showing and UpdateInfo.
/// </summary>
[Serializable]
public class InfoPanel : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites it, so inst refers to the InfoPanel that woke last.
    /// </summary>
    [NonSerialized]
    public static InfoPanel inst;

    private UnityEngine.RectTransform t;

    private TMPro.TextMeshProUGUI header;

    private TMPro.TextMeshProUGUI description;
    private UnityEngine.UI.Slider progress;

    /// <summary>
    /// Starts at hide. Showing turns hide or hiding into showing, Hide sets hiding, and Anim
    /// finishes each fade as show or hide.
    /// </summary>
    private InfoPanelState state;

    private float alpha;

    /// <summary>
    /// The building whose info is on the panel; Showing sets it only after a successful layout.
    /// </summary>
    private BuildingComponent _building;

    /// <summary>
    /// The building a pending Show coroutine waits for; replacing or clearing it cancels that wait.
    /// </summary>
    private BuildingComponent _waiting;

    private IPSaveType ipsave;

    public InfoPanel()
    {
        state = InfoPanelState.hide;
    }

    /// <summary>
    /// Child objects named Header, Desc and Progress must exist under this transform; their
    /// components are cached for all later calls.
    /// </summary>
    public virtual void Awake()
    {
        inst = this;
        t = (UnityEngine.RectTransform)GetComponent(typeof(UnityEngine.RectTransform));
        header = (TMPro.TextMeshProUGUI)t.FindChild("Header").GetComponent(typeof(TMPro.TextMeshProUGUI));
        description = (TMPro.TextMeshProUGUI)t.FindChild("Desc").GetComponent(typeof(TMPro.TextMeshProUGUI));
        progress = (UnityEngine.UI.Slider)t.FindChild("Progress").GetComponent(typeof(UnityEngine.UI.Slider));
    }

    /// <summary>
    /// Each enable starts another Anim loop.
    /// </summary>
    public virtual void OnEnable()
    {
        StartCoroutine_Auto(Anim());
    }

    public virtual void OnDisable()
    {
    }

    /// <summary>
    /// Clears only building; waiting, state, alpha and ipsave keep their values.
    /// </summary>
    public virtual void Reset()
    {
        building = null;
    }

    /// <summary>
    /// The components are gathered once, inactive ones included, so children added after the
    /// coroutine starts are not faded.
    /// </summary>
    public virtual IEnumerator Anim()
    {
        UnityEngine.Component[] images = t.GetComponentsInChildren(typeof(UnityEngine.UI.Image), true);
        UnityEngine.Component[] texts = t.GetComponentsInChildren(typeof(TMPro.TextMeshProUGUI), true);
        UnityEngine.Component[] textUGUIs = t.GetComponentsInChildren(typeof(TMPro.TextMeshProUGUI), true);
        while (true)
        {
            if (state == InfoPanelState.showing || state == InfoPanelState.hiding)
            {
                // alpha moves 10 units per second, up while showing and down while hiding, so a
                // fade takes 0.1 s: at 60 frames per second each frame adds about 0.167 and full
                // opacity arrives on the sixth frame. The clamp keeps alpha in 0..1 so the end
                // tests below can match.
                alpha += UnityEngine.Time.deltaTime * (float)((state != InfoPanelState.showing) ? (-1) : 1) * 10;
                alpha = UnityEngine.Mathf.Clamp01(alpha);
                for (int i = 0; i < images.Length; i++)
                {
                    UnityEngine.UI.Image image = (UnityEngine.UI.Image)images[i];
                    UnityEngine.Color color = image.color;
                    color.a = alpha;
                    image.color = color;
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    TMPro.TextMeshProUGUI text = (TMPro.TextMeshProUGUI)texts[i];
                    UnityEngine.Color color = text.color;
                    color.a = alpha;
                    text.color = color;
                }
                for (int i = 0; i < textUGUIs.Length; i++)
                {
                    TMPro.TextMeshProUGUI text = (TMPro.TextMeshProUGUI)textUGUIs[i];
                    UnityEngine.Color color = text.color;
                    color.a = alpha;
                    text.color = color;
                }
                // A fade ends only at exactly 1 or 0; in show and hide, alpha and colours are left
                // alone.
                if (!(alpha < 1) && state == InfoPanelState.showing)
                {
                    state = InfoPanelState.show;
                }
                else if (!(alpha > 0) && state == InfoPanelState.hiding)
                {
                    state = InfoPanelState.hide;
                }
            }
            yield return null;
        }
    }

    public virtual BuildingComponent building
    {
        get
        {
            return _building;
        }
        set
        {
            _building = value;
        }
    }

    public virtual BuildingComponent waiting
    {
        get
        {
            return _waiting;
        }
        set
        {
            _waiting = value;
        }
    }

    /// <summary>
    /// Both short overloads start the delayed coroutine with an empty hd, which makes Showing take
    /// its text from b.GetInfo().
    /// </summary>
    public virtual void Show(BuildingComponent b)
    {
        Show(b, null);
    }

    public virtual void Show(BuildingComponent b, UnityEngine.Transform button)
    {
        StartCoroutine_Auto(Show(b, button, new string[0]));
    }

    /// <summary>
    /// Waits 0.3 s of scaled time and shows b only if waiting still holds b. A Show for another
    /// building or a Hide during the wait replaces or clears waiting, and the coroutine ends
    /// without showing anything.
    /// </summary>
    public virtual IEnumerator Show(BuildingComponent b, UnityEngine.Transform button, string[] hd)
    {
        waiting = b;
        float tmr = default(float);
        tmr = 0f;
        while (!(tmr >= 0.3f) && waiting == b)
        {
            tmr += UnityEngine.Time.deltaTime * 1f;
            yield return null;
        }
        if (waiting == b)
        {
            Showing(waiting, button, hd);
        }
    }

    /// <summary>
    /// Fills, sizes and places the panel for b and starts a fade-in if it is hidden. The arguments
    /// go into ipsave before any check, so they are recorded even when the method returns early.
    /// </summary>
    public virtual bool Showing(BuildingComponent b, UnityEngine.Transform button, string[] hd)
    {
        ipsave.b = b;
        ipsave.button = button;
        ipsave.hd = hd;
        ipsave.type = 0;
        string[] array = null;
        UnityEngine.Vector2 sizeDelta = default(UnityEngine.Vector2), sizeDelta2 = default(UnityEngine.Vector2);
        float num = default(float), num2 = default(float), aspectFix = default(float);
        InfoPanelState infoPanelState = default(InfoPanelState);
        UnityEngine.Vector2 vector = default(UnityEngine.Vector2);
        float num3 = default(float), num4 = default(float), num5 = default(float);
        if (!b)
        {
            return false;
        }
        // When hd compares equal to an empty array, b.GetInfo() supplies the text. In either case
        // index 0 is the header and index 1 the description, and an empty header leaves the panel
        // untouched.
        array = ((!RuntimeServices.EqualityOperator((object)hd, (object)new object[0])) ? hd : b.GetInfo());
        if (array[0] == string.Empty)
        {
            return false;
        }
        header.text = array[0];
        header.ForceMeshUpdate();
        description.text = array[1];
        description.ForceMeshUpdate();
        // The position comes from waiting rather than b; Show and UpdateInfo(b) both set waiting
        // to b before calling.
        t.position = (UnityEngine.Vector3)waiting.InfoPos;
        UnityEngine.Vector3 localPosition = t.localPosition;
        float num6;
        localPosition.z = (float)(num6 = 0f);
        UnityEngine.Vector3 localPosition2;
        t.localPosition = (localPosition2 = localPosition);
        // aspectFix is the screen aspect over the camera's native aspect: a 4:3 native resolution
        // on a 16:9 screen gives 1.778 / 1.333 ≈ 1.333, which widens the half-width used for
        // clamping below.
        sizeDelta = ((tk2dCamera)UnityEngine.Camera.main.GetComponent(typeof(tk2dCamera))).NativeResolution;
        sizeDelta2 = new UnityEngine.Vector2((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height);
        num = sizeDelta.x / sizeDelta.y;
        num2 = sizeDelta2.x / sizeDelta2.y;
        aspectFix = num2 / num;
        // alpha drops to 0 on every call, but state changes only from hide or hiding; UpdateInfo()
        // saves and restores alpha around its replay for this reason.
        alpha = 0f;
        infoPanelState = state;
        if (infoPanelState == InfoPanelState.hiding || infoPanelState == InfoPanelState.hide)
        {
            state = InfoPanelState.showing;
        }
        // The size is the text's preferred size plus padding: 40 more than the wider of header and
        // description, and 57 more than the description height. Widths 120 and 160 with a
        // description height of 30 give 200 by 87.
        vector = new UnityEngine.Vector2(UnityEngine.Mathf.Max(header.preferredWidth, description.preferredWidth) + 40f, description.preferredHeight + 57f);
        UnityEngine.UI.Slider obj = progress;
        // The progress bar appears only if b has a progress hook, no button was given and b's
        // object is active. The hook then fills the slider, and the panel grows 20 taller and at
        // least 200 wide.
        bool num7 = b.InfoProgressHook != null;
        if (num7)
        {
            num7 = !button;
        }
        if (num7)
        {
            num7 = b.gameObject.activeSelf;
        }
        obj.gameObject.SetActive(num7);
        if (progress.gameObject.activeSelf)
        {
            b.InfoProgressHook(progress);
            vector.y += 20f;
            vector.x = UnityEngine.Mathf.Max(vector.x, 200f);
        }
        t.sizeDelta = vector;
        // num3 is the gap between the panel's left edge and -halfWidth, where halfWidth = native
        // width × aspectFix / 2; a negative gap shifts the panel right by exactly that amount.
        // With halfWidth 682.7, x -600 and width 200, the gap is -17.3 and x becomes -582.7.
        num3 = sizeDelta.x * aspectFix / 2f + t.position.x - ((UnityEngine.RectTransform)t.GetComponent(typeof(UnityEngine.RectTransform))).sizeDelta.x / 2f;
        if (!(num3 >= 0f))
        {
            UnityEngine.Vector3 position = t.position;
            float num8;
            position.x = (float)(num8 = t.position.x - num3);
            UnityEngine.Vector3 position2;
            t.position = (position2 = position);
        }
        // The right check mirrors the left one and runs after it, so a panel wider than the view
        // ends flush with the right limit.
        num4 = sizeDelta.x * aspectFix / 2f - t.position.x - t.sizeDelta.x / 2f;
        if (!(num4 >= 0f))
        {
            UnityEngine.Vector3 position3 = t.position;
            float num9;
            position3.x = (float)(num9 = t.position.x + num4);
            UnityEngine.Vector3 position4;
            t.position = (position4 = position3);
        }
        // Only the top is limited: if y plus height passes 384, the panel moves down by the
        // overshoot.
        num5 = 384f - t.position.y - t.sizeDelta.y;
        if (!(num5 >= 0f))
        {
            UnityEngine.Vector3 position5 = t.position;
            float num10;
            position5.y = (float)(num10 = t.position.y + num5);
            UnityEngine.Vector3 position6;
            t.position = (position6 = position5);
        }
        building = b;
        return false;
    }

    /// <summary>
    /// Recomputes size and position from the current text with the same arithmetic as Showing,
    /// without touching text, state or alpha. With no building it falls back to
    /// BuildingsController.instance.mousein.
    /// </summary>
    public virtual void UpdateBounds()
    {
        header.ForceMeshUpdate();
        description.ForceMeshUpdate();
        UnityEngine.Vector2 sizeDelta = ((tk2dCamera)UnityEngine.Camera.main.GetComponent(typeof(tk2dCamera))).NativeResolution;
        UnityEngine.Vector2 vector = new UnityEngine.Vector2((float)UnityEngine.Screen.width, (float)UnityEngine.Screen.height);
        float num = sizeDelta.x / sizeDelta.y;
        float num2 = vector.x / vector.y;
        float num3 = num2 / num;
        UnityEngine.Vector2 vector2 = new UnityEngine.Vector2(UnityEngine.Mathf.Max(header.preferredWidth, description.preferredWidth) + 40f, description.preferredHeight + 57f);
        if (!building)
        {
            building = BuildingsController.instance.mousein;
            print(string.Format("ВОТ!!! - {0}", building));
        }
        t.position = (UnityEngine.Vector3)building.InfoPos;
        UnityEngine.Vector3 localPosition = t.localPosition;
        float num6;
        localPosition.z = (float)(num6 = 0f);
        UnityEngine.Vector3 localPosition2;
        t.localPosition = (localPosition2 = localPosition);
        // Unlike in Showing, this size never includes the extra room for the progress bar.
        t.sizeDelta = vector2;
        float num7 = sizeDelta.x * num3 / 2f + t.position.x - ((UnityEngine.RectTransform)t.GetComponent(typeof(UnityEngine.RectTransform))).sizeDelta.x / 2f;
        if (!(num7 >= 0f))
        {
            UnityEngine.Vector3 position = t.position;
            float num8;
            position.x = (float)(num8 = t.position.x - num7);
            UnityEngine.Vector3 position2;
            t.position = (position2 = position);
        }
        float num9 = sizeDelta.x * num3 / 2f - t.position.x - t.sizeDelta.x / 2f;
        if (!(num9 >= 0f))
        {
            UnityEngine.Vector3 position3 = t.position;
            float num10;
            position3.x = (float)(num10 = t.position.x + num9);
            UnityEngine.Vector3 position4;
            t.position = (position4 = position3);
        }
        float num11 = 384f - t.position.y - t.sizeDelta.y;
        if (!(num11 >= 0f))
        {
            UnityEngine.Vector3 position5 = t.position;
            float num12;
            position5.y = (float)(num12 = t.position.y + num11);
            UnityEngine.Vector3 position6;
            t.position = (position6 = position5);
        }
    }

    /// <summary>
    /// Rebuilds the last recorded content so the panel follows changing data; it does nothing while
    /// the panel is hidden or fading out.
    /// </summary>
    public virtual void UpdateInfo()
    {
        if (state == InfoPanelState.hiding || state == InfoPanelState.hide)
        {
            return;
        }
        switch (ipsave.type)
        {
            case -1:
                break;
            // Showing resets alpha to 0, so this case restores full opacity when shown and keeps
            // the current fade level while fading in.
            case 0:
                if (state == InfoPanelState.show)
                {
                    Showing(ipsave.b, ipsave.button, ipsave.hd);
                    state = InfoPanelState.show;
                    alpha = 1f;
                }
                else if (state == InfoPanelState.showing)
                {
                    float num = alpha;
                    Showing(ipsave.b, ipsave.button, ipsave.hd);
                    state = InfoPanelState.showing;
                    alpha = num;
                }
                break;
            case 1:
                UpdateInfo(ipsave.b);
                break;
            case 2:
                UpdateInfo(ipsave.hd[0], ipsave.hd[1]);
                break;
        }
    }

    /// <summary>
    /// Sets building and writes b.GetInfo() text at once, then records type 1. If no Show is
    /// pending, it opens the panel immediately without the 0.3 s delay, unless a fade-out is
    /// running, in which case it returns without changes.
    /// </summary>
    public virtual bool UpdateInfo(BuildingComponent b)
    {
        building = b;
        string[] array = null;
        array = b.GetInfo();
        if (array[0] == string.Empty)
        {
            return false;
        }
        if (waiting == null)
        {
            if (state == InfoPanelState.hiding)
            {
                return false;
            }
            alpha = 0f;
            state = InfoPanelState.showing;
            waiting = b;
            Showing(waiting, null, array);
        }
        header.text = array[0];
        header.ForceMeshUpdate();
        description.text = array[1];
        description.ForceMeshUpdate();
        UpdateBounds();
        ipsave.b = b;
        ipsave.type = 1;
        return false;
    }

    /// <summary>
    /// Changes the header; the description is cleared by the two-argument overload.
    /// </summary>
    public virtual void UpdateInfo(string h)
    {
        UpdateInfo(h, null);
    }

    /// <summary>
    /// Hides the progress bar, then shows a header looked up from the key h and the description d
    /// as given. An empty h keeps the previous header, and an empty or null d clears the
    /// description. The raw key is stored, so a replay looks it up again.
    /// </summary>
    public virtual void UpdateInfo(string h, string d)
    {
        progress.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(h))
        {
            header.text = LanguageManager_js.GetText(h);
        }
        if (!string.IsNullOrEmpty(d))
        {
            description.text = d;
        }
        else
        {
            description.text = string.Empty;
        }
        UpdateBounds();
        ipsave.hd = new string[2]
        {
            h,
            d
        };
        ipsave.type = 2;
    }

    /// <summary>
    /// Clearing waiting cancels any pending Show, hiding lets Anim fade the panel out, and type -1
    /// stops UpdateInfo() from replaying content.
    /// </summary>
    public virtual void Hide()
    {
        waiting = null;
        state = InfoPanelState.hiding;
        ipsave.type = -1;
    }
}
