/*
 * Runs the game's screen switching: one component turns the top-level screens (main menu, map,
 * level UI, loading, intro, video, logo, shop and others) on and off and cross-fades through a
 * full-screen image. `Start` picks the first screen, and every later switch goes through the
 * coroutine `SetScene`. For the old screen it calls the close hooks, fades to black, calls the
 * close-end hooks, activates only the new screen's root (firing its open-begin hook), fades back
 * in and calls the open-end hook. The field `fadeTime` is shared between `fadeIn` and `SetScene`:
 * the switch polls it to drive scale effects and waits until it becomes -1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;

[System.Serializable]
public class SceneController : MonoBehaviour {

    /// <summary>
    /// Singleton handle set in `Awake`; the other controllers are reached the same way, through
    /// their own static `instance` fields.
    /// </summary>
    [System.NonSerialized]
    public static SceneController instance;
    /// <summary>
    /// Screen shown after the last completed switch; it is updated partway through `SetScene`, only
    /// after the new roots are active.
    /// </summary>
    public Scene currentScene;
    /// <summary>
    /// Lazily cached root transforms, one per screen, filled by the `root_*` properties below.
    /// </summary>
    private Transform _root_mainmenu;
    private Transform _root_map;
    private Transform _root_ui;
    private Transform _root_loading;
    private Transform _root_intro;
    private Transform _root_video;
    private Transform _root_logo;
    private Transform _root_ce;
    private Transform _root_moregames;
    private Transform _root_shop;
    private Transform _root_survey;
    private Transform _root_mg;
    /// <summary>
    /// Progress of the running fade, from above 0 to 1 or slightly past it, or -1 once `fadeIn` has
    /// finished; `SetScene` waits on the -1.
    /// </summary>
    private float fadeTime;
    /// <summary>
    /// Full-screen image whose alpha is animated to hide the screen swap.
    /// </summary>
    private Image fadeObject;

    public SceneController() 
    {
        // Starting as `undefined` means the first `SetScene` matches no close case, so no close
        // hooks fire for a screen that never opened.
        currentScene = Scene.undefined;
    }

    public virtual void Awake () 
    {
        // Set in `Awake` rather than `Start` so other scripts can use `instance` in their own
        // `Start`.
        instance = this;
        // Expects a root object named Fader with a child named fade that carries an `Image`; if
        // either is missing this line throws.
        fadeObject = ((Image)GameObject.Find("/Fader").transform.FindChild("fade").GetComponent(typeof(Image)));
    }

    public virtual void Start () 
    {
        // The first screen opens with `fast` set to true, so there is no fade. Because that path
        // never yields, the whole switch finishes inside this call.
        if (GameModes.instance.showLogo) 
        {
            SetScene(Scene.Logo, true);
        }
        else
        {
            if (GameModes.instance.showVideo) 
            {
                SetScene(Scene.Video, true);
            }
            else
            {
                SetScene(Scene.MainMenu, true);
            }
        }
    }

    /// <summary>
    /// Fire-and-forget wrapper: it starts the switch with a fade and returns at once.
    /// `currentScene` changes only when the coroutine reaches that point, several frames later.
    /// </summary>
    public virtual void SetScene ( Scene scene)  
    {
        StartCoroutine_Auto(SetScene(scene, false, null, null));
    }

    public virtual void SetScene ( Scene scene,  bool fast)  
    {
        StartCoroutine_Auto(SetScene(scene, fast, null, null));
    }

    /// <summary>
    /// The two `Func` parameters are never read here, and both wrappers pass null. With `fast`
    /// false the coroutine spans the frames of two fades; with `fast` true it completes
    /// synchronously.
    /// </summary>
    public virtual System.Collections.IEnumerator SetScene ( Scene scene,  bool fast, CompilerGenerated.xr funcFadeIn, CompilerGenerated.xr funcFadeOut) 
    { 
        // Captured before anything changes, because `currentScene` is overwritten halfway through,
        // while the close-end switch still needs the old screen.
        Scene prevscene;
        prevscene = currentScene;
        // Opening the map is redirected to the survey when survey mode is on and the map reports
        // it open. The exception is arriving from the main menu. The redirect starts a new faded
        // switch and ends this one before any close hook runs, so the old screen is closed once,
        // by the new run.
        if (scene == Scene.Map && GameModes.instance.Survey && MapController.instance.SurveyOpen && prevscene != Scene.MainMenu) 
        {
            SetScene(Scene.Survey);
            yield break;
        }
        // Close-begin hooks run while the old screen is still visible, before the fade. Leaving a
        // level has no controller hook here. It stops level music and turns off UI effects only
        // when the target differs, so reloading a level keeps both.
        switch (prevscene)
        {
            case Scene.MainMenu:
                MenuController.instance.OnCloseBegin();
                break;
            case Scene.Map:
                MapController.instance.OnCloseBegin();
                break;
            case Scene.Loading:
                LoadingController.instance.OnCloseBegin();
                break;
            case Scene.Level:
                if (prevscene != scene) 
                {
                    CallSound.instance.StopLevelMusic();
                    iUI.instance.TurnOffUIEffects();
                }
                break;
            case Scene.Intro:
                IntroController.instance.OnCloseBegin();
                break;
            case Scene.Video:
                VideoController.instance.OnCloseBegin();
                break;
            case Scene.Logo:
                LogoController.instance.OnCloseBegin();
                break;
            case Scene.CE:
                CEController.instance.OnCloseBegin();
                break;
            case Scene.MoreGames:
                MoreGamesController.instance.OnCloseBegin();
                break;
            case Scene.Shop:
                ShopController.instance.OnCloseBegin();
                break;
            case Scene.Survey:
                SurveyController.instance.OnCloseBegin();
                break;
            case Scene.MG:
                MGController.instance.OnCloseBegin();
                break;
        }
        // The fade coroutine runs up to its first `yield` during `StartCoroutine_Auto`, so
        // `fadeTime` already holds a positive value when the loop condition is first tested. The
        // loop therefore cannot see a stale -1 from the previous fade and skip waiting.
        if (fast == false) 
        {
            StartCoroutine_Auto(fadeIn(true));
            while (fadeTime != -1) 
            {
                // `currentScene` still names the old screen here, so only the menu or the map gets
                // the zoom-out effect while the screen goes dark.
                if (currentScene == Scene.MainMenu) 
                {
                    fade_from_mainmenu(fadeTime);
                }
                else
                {
                    if (currentScene == Scene.Map) 
                    {
                        fade_from_map(fadeTime);
                    }
                }
                yield return null;
            }
        }
        // Close-end hooks run after the screen is fully covered (or immediately when `fast` is
        // set). The MG hook is an enumerator, so it is started as a coroutine on this component
        // and runs on after this switch moves on.
        switch (prevscene)
        {
            case Scene.MainMenu:
                MenuController.instance.OnCloseEnd();
                break;
            case Scene.Map:
                MapController.instance.OnCloseEnd();
                break;
            case Scene.Loading:
                LoadingController.instance.OnCloseEnd();
                break;
            case Scene.Intro:
                IntroController.instance.OnCloseEnd();
                break;
            case Scene.Video:
                VideoController.instance.OnCloseEnd();
                break;
            case Scene.Logo:
                LogoController.instance.OnCloseEnd();
                break;
            case Scene.CE:
                CEController.instance.OnCloseEnd();
                break;
            case Scene.MoreGames:
                MoreGamesController.instance.OnCloseEnd();
                break;
            case Scene.Shop:
                ShopController.instance.OnCloseEnd();
                break;
            case Scene.Survey:
                SurveyController.instance.OnCloseEnd();
                break;
            case Scene.MG:
                StartCoroutine_Auto(MGController.instance.OnCloseEnd());
                break;
        }
        // Every case deactivates all roots except one, so exactly one screen root is active
        // afterwards. An activated screen's open-begin hook fires here while the screen is still
        // hidden behind the fader. A scene value with no case leaves every root as it was.
        switch (scene)
        {
            case Scene.MainMenu:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(true);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Map:
                activate_ui(false);
                activate_map(true);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Level:
                activate_ui(true);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Loading:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(true);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Intro:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(true);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Video:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(true);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Logo:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(true);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.CE:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(true);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.MoreGames:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(true);
                activate_shop(false);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Shop:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(true);
                activate_survey(false);
                activate_mg(false);
                break;
            case Scene.Survey:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(true);
                activate_mg(false);
                break;
            case Scene.MG:
                activate_ui(false);
                activate_map(false);
                activate_mainmenu(false);
                activate_loading(false);
                activate_intro(false);
                activate_video(false);
                activate_logo(false);
                activate_ce(false);
                activate_moregames(false);
                activate_shop(false);
                activate_survey(false);
                activate_mg(true);
                break;
        }
        // `currentScene` still holds the previous screen, so the game state resets only when a
        // level is being left for a different screen, not when a level is reloaded.
        if (currentScene == Scene.Level && scene != Scene.Level) 
        {
            GameController.instance.Reset();
        }
        currentScene = scene;
        // Same polling as the fade-out, but `currentScene` now names the new screen. Entering the
        // menu or map shrinks it back from the 1.01 zoom to 1 while the black image fades away.
        if (fast == false) 
        {
            StartCoroutine_Auto(fadeIn(false));
            while (fadeTime != -1) 
            {
                if (currentScene == Scene.MainMenu) 
                {
                    fade_to_mainmenu(fadeTime);
                }
                else
                {
                    if (currentScene == Scene.Map) 
                    {
                        fade_to_map(fadeTime);
                    }
                }
                yield return null;
            }
        }
        // Open-end hooks run once the new screen is fully visible. A level gets no controller
        // hook; it shows the briefing window unless the editor is active.
        switch (scene)
        {
            case Scene.MainMenu:
                MenuController.instance.OnOpenEnd();
                break;
            case Scene.Map:
                MapController.instance.OnOpenEnd();
                break;
            case Scene.Level:
                if (EditorController.instance.Active == false) 
                {
                    windowBriffing.instance.Show();
                }
                break;
            case Scene.Loading:
                LoadingController.instance.OnOpenEnd();
                break;
            case Scene.Logo:
                LogoController.instance.OnOpenEnd();
                break;
            case Scene.Video:
                VideoController.instance.OnOpenEnd();
                break;
            case Scene.CE:
                CEController.instance.OnOpenEnd();
                break;
            case Scene.MoreGames:
                MoreGamesController.instance.OnOpenEnd();
                break;
            case Scene.Shop:
                ShopController.instance.OnOpenEnd();
                break;
            case Scene.Survey:
                SurveyController.instance.OnOpenEnd();
                break;
            case Scene.MG:
                MGController.instance.OnOpenEnd();
                break;
        }
    }

    /// <summary>
    /// Each `root_*` property returns the first child of the matching controller's transform and
    /// caches it. The `(bool)` cast uses Unity's object truth test, which is false for null and for
    /// destroyed objects, so a destroyed root is looked up again. The controller must have at least
    /// one child, or `GetChild(0)` throws.
    /// </summary>
    public virtual Transform root_mainmenu 
    {
        get
        {
            if (!(bool)(_root_mainmenu)) 
            {
                _root_mainmenu = MenuController.instance.transform.GetChild(0);
            }
            return _root_mainmenu;
        }
    }

    public virtual Transform root_map 
    {
        get
        {
            if (!(bool)(_root_map)) 
            {
                _root_map = MapController.instance.transform.GetChild(0);
            }
            return _root_map;
        }
    }

    public virtual Transform root_loading 
    {
        get
        {
            if (!(bool)(_root_loading)) 
            {
                _root_loading = LoadingController.instance.transform.GetChild(0);
            }
            return _root_loading;
        }
    }

    public virtual Transform root_intro 
    {
        get
        {
            if (!(bool)(_root_intro)) 
            {
                _root_intro = IntroController.instance.transform.GetChild(0);
            }
            return _root_intro;
        }
    }

    public virtual Transform root_video 
    {
        get
        {
            if (!(bool)(_root_video)) 
            {
                _root_video = VideoController.instance.transform.GetChild(0);
            }
            return _root_video;
        }
    }

    /// <summary>
    /// Despite its name, this property returns the logo screen's root and fills `_root_logo`.
    /// </summary>
    public virtual Transform logo_intro 
    {
        get
        {
            if (!(bool)(_root_logo)) 
            {
                _root_logo = LogoController.instance.transform.GetChild(0);
            }
            return _root_logo;
        }
    }

    public virtual Transform root_ce 
    {
        get
        {
            if (!(bool)(_root_ce)) 
            {
                _root_ce = CEController.instance.transform.GetChild(0);
            }
            return _root_ce;
        }
    }

    public virtual Transform root_moregames 
    {
        get
        {
            if (!(bool)(_root_moregames)) 
            {
                _root_moregames = MoreGamesController.instance.transform.GetChild(0);
            }
            return _root_moregames;
        }
    }

    public virtual Transform root_shop 
    {
        get
        {
            if (!(bool)(_root_shop)) 
            {
                _root_shop = ShopController.instance.transform.GetChild(0);
            }
            return _root_shop;
        }
    }

    public virtual Transform root_survey 
    {
        get
        {
            if (!(bool)(_root_survey)) 
            {
                _root_survey = SurveyController.instance.transform.GetChild(0);
            }
            return _root_survey;
        }
    }

    public virtual Transform root_mg 
    {
        get
        {
            if (!(bool)(_root_mg)) 
            {
                _root_mg = MGController.instance.transform.GetChild(0);
            }
            return _root_mg;
        }
    }

    /// <summary>
    /// The in-level HUD is not a separate root; it is five named children of the UI root toggled
    /// together. Hiding always hides the bonuses panel. Showing it needs a non-empty bonus list:
    /// with zero bonuses the panel keeps whatever state it had, usually hidden from the last
    /// switch.
    /// </summary>
    public virtual void activate_ui ( bool act) 
    {
        if (act == false || System.Linq.Enumerable.Count(BonusController.instance.Bonuses) > 0) 
        {
            ((Component)((Component)iUI.instance.root).transform.FindChild("bonuses")).gameObject.SetActive(act);
        }
        ((Component)((Component)iUI.instance.root).transform.FindChild("upperPanel")).gameObject.SetActive(act);
        ((Component)((Component)iUI.instance.root).transform.FindChild("inventory")).gameObject.SetActive(act);
        ((Component)((Component)iUI.instance.root).transform.FindChild("CraftingPanel")).gameObject.SetActive(act);
        ((Component)((Component)iUI.instance.root).transform.FindChild("InfoPanel")).gameObject.SetActive(act);
    }

    /// <summary>
    /// Deactivation only hides the root; close hooks come from the switches in `SetScene`.
    /// Activation calls the open-begin hook right after `SetActive(true)`, so the hook runs on an
    /// already active hierarchy.
    /// </summary>
    public virtual void activate_mainmenu ( bool act) 
    {
        ((Component)root_mainmenu).gameObject.SetActive(act);
        if (act) 
        {
            MenuController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_map ( bool act) 
    {
        ((Component)root_map).gameObject.SetActive(act);
        if (act) 
        {
            MapController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_loading ( bool act) 
    {
        ((Component)root_loading).gameObject.SetActive(act);
        if (act) 
        {
            LoadingController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_intro ( bool act) 
    {
        ((Component)root_intro).gameObject.SetActive(act);
        if (act) 
        {
            IntroController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_video ( bool act) 
    {
        ((Component)root_video).gameObject.SetActive(act);
        if (act) 
        {
            VideoController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_logo ( bool act) 
    {
        ((Component)logo_intro).gameObject.SetActive(act);
        if (act) 
        {
            LogoController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_ce ( bool act) 
    {
        ((Component)root_ce).gameObject.SetActive(act);
        if (act) 
        {
            CEController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_moregames ( bool act) 
    {
        ((Component)root_moregames).gameObject.SetActive(act);
        if (act) 
        {
            MoreGamesController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_shop ( bool act) 
    {
        ((Component)root_shop).gameObject.SetActive(act);
        if (act) 
        {
            ShopController.instance.OnOpenBegin();
        }
    }

    public virtual void activate_survey ( bool act) 
    {
        ((Component)root_survey).gameObject.SetActive(act);
        if (act) 
        {
            SurveyController.instance.OnOpenBegin();
        }
    }

    /// <summary>
    /// The MG open hook is an enumerator. It is started on this component, so it runs on this
    /// component's lifetime, and `SetScene` does not wait for it.
    /// </summary>
    public virtual void activate_mg ( bool act) 
    {
        ((Component)root_mg).gameObject.SetActive(act);
        if (act) 
        {
            StartCoroutine_Auto(MGController.instance.OnOpenBegin());
        }
    }

    /// <summary>
    /// The four `fade_*` helpers map fade progress to a small uniform zoom of x and y only.
    /// `SmoothStep` clamps `t` to 0..1, so a progress that overshoots to 1.1 is treated as 1.
    /// Example: at `time` = 0.5 this one gives 1.005.
    /// </summary>
    public virtual void fade_from_mainmenu ( float time) 
    {
        float s;
        s = Mathf.SmoothStep(1, 1.01f, time);
        root_mainmenu.localScale = new Vector3(s, s, 1);
    }

    /// <summary>
    /// Mirror of the zoom-out: scale goes from 1.01 back to 1. At `time` = 0 it is 1.01, so the
    /// menu starts slightly enlarged right after the swap.
    /// </summary>
    public virtual void fade_to_mainmenu ( float time) 
    {
        float s;
        s = Mathf.SmoothStep(1.01f, 1, time);
        root_mainmenu.localScale = new Vector3(s, s, 1);
    }

    public virtual void fade_from_map ( float time) 
    {
        float s;
        s = Mathf.SmoothStep(1, 1.01f, time);
        root_map.localScale = new Vector3(s, s, 1);
    }

    public virtual void fade_to_map ( float time) 
    {
        float s;
        s = Mathf.SmoothStep(1.01f, 1, time);
        root_map.localScale = new Vector3(s, s, 1);
    }

    /// <summary>
    /// With `show` true it enables the fader and raises alpha from near 0 to 1 to cover the screen.
    /// With `show` false it lowers alpha toward 0 and then disables the fader. In both cases it
    /// finally sets `fadeTime` to -1, which is what releases the waiting loop in `SetScene`.
    /// </summary>
    public virtual System.Collections.IEnumerator fadeIn ( bool show) 
    { 
        if (show) 
        {
            ((Component)fadeObject).gameObject.SetActive(true);
        }
        float tmr;
        tmr = 0f;
        // Progress grows by twice `Time2.deltaTime` per frame. Example: with a step of 0.1 per
        // frame, `tmr` runs 0.2, 0.4, 0.6, 0.8, 1.0 and the loop ends after five frames. With a
        // step of 0.15 the last value is 1.2, so the final alpha can fall outside 0..1.
        while (tmr < 1f) 
        {
            tmr += Time2.deltaTime * 2;
            fadeTime = tmr;
            float a;
            if (show == false) 
            {
                a = 1 - tmr;
            }
            else
            {
                a = tmr;
            }
            Color k;
            // `Color` is a struct, so the alpha is changed on a copy and the copy is written back
            // to the image.
            k = ((Graphic)fadeObject).color;
            k.a = a;
            ((Graphic)fadeObject).color = k;
            yield return null;
        }
        // Set only after the last frame, so the polling loop in `SetScene` always gets at least
        // one frame with the final alpha before it continues.
        fadeTime = -1;
        if (!(show)) 
        {
            ((Component)fadeObject).gameObject.SetActive(false);
        }
    }

}
