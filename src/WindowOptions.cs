/*
 * Settings window for volumes, fullscreen, custom cursor, intro and tutorial flags, all held in
 * config and Tutorial.instance. Show snapshots the current values so Cancel can restore them,
 * while the controls write straight into config. Display switches run through the changeResolution
 * coroutine, which sets the resolution, saves state in ClearReg and clears changingRes. Once
 * changingRes is false, Update checks the real screen each frame and pulls it back to the native
 * size in fullscreen or to the windowed size otherwise, keeping full and config.FullScreen in
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[System.Serializable]
public class windowOptions : ui_window
{
    public static windowOptions instance;

    private Transform       pin;
    private tk2dSlicedSprite progress;
    /// <summary>
    /// Snapshot taken by SaveSettings and written back by RestoreSettings.
    /// </summary>
    private int              restore_volMuz;
    private int              restore_volSnd;
    private int              restore_volVoi;
    private bool             restore_FullScreen;
    private bool             restore_CustomCursor;
    private bool             restore_showIntro;
    private bool             restore_showTutorial;

    /// <summary>
    /// native is the desktop resolution captured in Awake and used for fullscreen; windowed is the
    /// size used for windowed mode.
    /// </summary>
    private Resolution native;
    private Resolution windowed;
    /// <summary>
    /// While true, Update skips its screen checks; it starts true and is cleared only at the end of
    /// a changeResolution coroutine.
    /// </summary>
    private bool       changingRes;
    /// <summary>
    /// Last mode Update recorded, used to detect a change of Screen.fullScreen since the previous
    /// check.
    /// </summary>
    private bool       full;

    private string[] str;
    
    public override void Awake()
    {
        base.Awake();
        
        instance    = this;
        changingRes = true;
        str         = new string[] { };
        // Read before any resolution change, so it holds the desktop size, e.g. 1920x1080, which
        // every fullscreen request reuses.
        native      = Screen.currentResolution;
                 
        // Fixed windowed size of 1366x768; Update also compares native against it.
        windowed.width  = 1366;
        windowed.height = 768;
    }

    public override void Start()
    {
        base.Start();
        
        if (Application.isPlaying)
            LogStats();
    }

    public virtual void Log(string s)
    {
    }

    public virtual void LogStats()
    {
        Log( "native: (" + native.width     +   ", " + native.height +   ")" );
        Log( "windowed: (" + windowed.width +   ", " + windowed.height + ")" );
        Log( "Screen: (" + Screen.width     +   ", " + Screen.height   + ")" );
        Log( "full: " + full);
    }

    public virtual void TestButton()
    {
        print(1);
    }

    public virtual void fullScreen(bool b)
    {
        // Forced changes set changingRes first, so Update does not fight the switch while it is in
        // progress.
        if (b)
            StartCoroutine(changeResolution(native.width,native.height,true, true));
        else
            StartCoroutine(changeResolution(windowed.width,windowed.height,false, true));
    }

    public override void Update()
    {
        base.Update();
            
        // Because Awake sets the flag, none of the checks below run before the first
        // changeResolution coroutine completes.
        if (changingRes)
            return;

 // Fullscreen branch: if the real size differs from native, either record the switch into
 // fullscreen (full was false) or just re-request native.
 if (Screen.fullScreen)
        if (Screen.width != native.width || Screen.height != native.height)
        {
            Log( "[Screen.fullScreen = true], [Screen != native], [Screen = (" + Screen.width + "," + Screen.height + ")]");
            
            if (!full)
            {
                Log( "Screen.fullScreen && !full");
                
                // Stops any pending resolution coroutine so an older request cannot reapply a
                // different size.
                StopAllCoroutines();
                
                changeResolution(native.width,native.height,true);
                
                full = true;
                
                // config.FullScreen and the checkbox follow the detected mode.
                config.FullScreen = full;
                Log( "full = true");
                
                DrawCheckBox();
            }
            else
            {
                
                Log( "Screen.fullScreen && full");
                
                changeResolution(native.width,native.height,true);
            }
        }
        else
        {
            // Screen already matches native, so only the flag is updated.
            if (!full) Log( "full = true");
            full = true;
        }
        else
        if (!Screen.fullScreen)
        {
            // Windowed branch mirrors the fullscreen one, against the 1366x768 size.
            if (Screen.width != windowed.width || Screen.height != windowed.height)
            {
                Log( "[Screen.fullScreen = false], [Screen != windowed], [Screen = (" + Screen.width + "," + Screen.height + ")]");
                
                if (full)
                {
                    Log("!Screen.fullScreen && full");
                    
                    StopAllCoroutines();
                    
                    changeResolution(windowed.width,windowed.height,false);
                    
                    full = false;
                    
                    config.FullScreen = full;
                    Log( "full = false");
                    
                    DrawCheckBox();
                }
                else
                {
                    Log( "!Screen.fullScreen && !full");
                    
                    changeResolution(windowed.width,windowed.height,false);
                }
            }
            else
            {
                if (full) Log( "full = false");
                full = false;
            }

            // If the desktop is not larger than the windowed size in both dimensions, e.g. native
            // 1280x1024 where 1280 <= 1366, windowed mode is refused: a notification is shown and
            // fullscreen at native size is forced. This only happens while iUI.instance exists.
            if (native.width <= windowed.width || native.height <= windowed.height)
            if (iUI.instance)
            {
                Log("!!!"+native.width+"-"+native.height);  

                StopAllCoroutines();
                
                iUI.instance.ShowNotification("UI.ScreenResolutionNotSupport");
                changeResolution(native.width, native.height, true);

                config.FullScreen = true;
                full = true;
                DrawCheckBox();
            }
        }
    }

    public virtual void changeResolution(int w, int h, bool fs)
    {
        // Unforced variant: runs the coroutine without setting changingRes, though the coroutine
        // still clears it at the end.
        StartCoroutine(changeResolution(w,h,fs, false));
    }

    public virtual IEnumerator changeResolution(int w, int h, bool fs, bool force)
    {
        if (force)
            changingRes = true;
        
        Log("changeResolution: " + new Vector2(w,h) + ", fs: " + fs);
        Screen.SetResolution(w,h,fs);
        
        // On macOS players the requested mode is re-applied each frame for 5 seconds, starting two
        // frames after the first request, whenever the screen does not report the asked width,
        // height and fullscreen state.
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            int maxTime = 5;
            var time = Time.time;
            
            yield return null;
            yield return null;

            while (Time.time-time < maxTime)
            {
                if (Screen.width != w || Screen.height != h || Screen.fullScreen != fs)
                    Screen.SetResolution(w,h,fs);

                yield return null; 
            }
            
            Log("changeResolution: end");
        }
        
        // One more frame before saving, then changingRes is cleared so Update resumes its checks.
        yield return null;

        ClearReg();
        
        changingRes = false;
    }
        
    /// <summary>
    /// With Players present, wipes every PlayerPrefs key when GameModes.instance.EditorDisabled is
    /// true, records Screen.fullScreen in config and calls SaveXml. The sleep timeout then follows
    /// config.FullScreen: NeverSleep in fullscreen, SystemSetting otherwise.
    /// </summary>
    public virtual void ClearReg()
    {
        if (Players.instance)
        {
            if (GameModes.instance.EditorDisabled)
                PlayerPrefs.DeleteAll();

            config.FullScreen = Screen.fullScreen;
            Players.instance.SaveXml();
        }

        if (config.FullScreen)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        else
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    public override void Show()
    {
        // The snapshot is taken before any control changes values, so Cancel returns to what was
        // set when the window opened.
        SaveSettings();
        clickManager.instance.Lock(transform);
        
        DrawCheckBox();
        DrawSliders();

        base.Show();
    }

    public override void Hide()
    {
        clickManager.instance.Unlock();

        base.Hide();
    }

    public virtual void SaveSettings()
    {
        restore_volMuz           = config.volMuz;
        restore_volSnd           = config.volSnd;
        restore_volVoi           = config.volVoi;
        // config.FullScreen is first synced from the real screen, so the snapshot holds the actual
        // mode rather than an older setting.
        config.FullScreen        = Screen.fullScreen;        
        restore_FullScreen       = config.FullScreen;
        restore_CustomCursor     = config.CustomCursor;
        restore_showIntro        = config.showIntro;
        restore_showTutorial     = Tutorial.instance.dontShowAgain;

        DrawSliders();
        DrawCheckBox();

        cursor.instance.UpdateCursor();
    }
    
    public virtual void RestoreSettings()
    {
        config.volMuz           = restore_volMuz;
        config.volSnd           = restore_volSnd;
        config.volVoi           = restore_volVoi;
        config.FullScreen       = restore_FullScreen;
        config.CustomCursor     = restore_CustomCursor;
        config.showIntro        = restore_showIntro;
        Tutorial.instance.dontShowAgain = restore_showTutorial;

        bgMusic.inst.setVolMus();

        // The display is changed only when the restored flag disagrees with the real screen; a
        // matching mode starts no coroutine.
        if (!config.FullScreen && Screen.fullScreen)
        {
            StopAllCoroutines();
            changeResolution(windowed.width,windowed.height,false);
        }
        else
        if (config.FullScreen && !Screen.fullScreen)
        {
            StopAllCoroutines();
            changeResolution(native.width,native.height,true);
        }

        cursor.instance.UpdateCursor();
    }

    public virtual void DrawCheckBox()
    {
        ((Toggle)transform.FindChild("window/content/up/checkboxes/fullscreen").GetComponent(typeof(Toggle))).isOn = config.FullScreen;
        ((Toggle)transform.FindChild("window/content/up/checkboxes/customcursor").GetComponent(typeof(Toggle))).isOn = config.CustomCursor;
        ((Toggle)transform.FindChild("window/content/up/checkboxes/showintro").GetComponent(typeof(Toggle))).isOn = config.showIntro;
        ((Toggle)transform.FindChild("window/content/up/checkboxes/showtutorial").GetComponent(typeof(Toggle))).isOn = Tutorial.instance.dontShowAgain;
    }

    public virtual void DrawSliders()
    {
        ((Slider)transform.FindChild("window/content/up/sliders/volume_sound").GetComponent(typeof(Slider))).value = config.volSnd;
        ((Slider)transform.FindChild("window/content/up/sliders/volume_music").GetComponent(typeof(Slider))).value = config.volMuz;
        ((Slider)transform.FindChild("window/content/up/sliders/volume_voice").GetComponent(typeof(Slider))).value = config.volVoi;
    }

    /// <summary>
    /// Slider floats are truncated to int, e.g. 74.9 becomes 74, then bgMusic reapplies the
    /// volumes.
    /// </summary>
    public virtual void setMusicVolume(float value)
    {
        config.volMuz = (int) value;
        bgMusic.inst.setVolMus();
    }

    public virtual void setSFXVolume(float value)
    {
        config.volSnd = (int) value;
        bgMusic.inst.setVolMus();
    }

    public virtual void setVoiceVolume(float value)
    {
        config.volVoi = (int) value;
        bgMusic.inst.setVolMus();
    }

    public virtual void onSFXSliderDragEnd()
    {
        bgMusic.inst.play("testSound");
    }

    public virtual void onVoiceSliderDragEnd()
    {
        bgMusic.inst.play("testVoice");
    }
    
    /// <summary>
    /// Writes the flag first because checkFullScreen reads it from config to choose native
    /// fullscreen or the windowed size.
    /// </summary>
    public virtual void setFullscreen(bool value)
    {
        config.FullScreen = value;
        checkFullScreen();
    }

    public virtual void checkFullScreen()
    {
        if (!config.FullScreen)
        {
            StopAllCoroutines();
            changeResolution(windowed.width,windowed.height,false);
        }
        else
        {
            StopAllCoroutines();
            changeResolution(native.width,native.height,true);
        }
    }

    public virtual void setCustomCursor(bool value)
    {
        config.CustomCursor = value;
        cursor.instance.UpdateCursor();
    }

    public virtual void setShowIntro(bool value)
    {
        config.showIntro = value;
    }

    public virtual void setShowTutorial(bool value)
    {
        Tutorial.instance.dontShowAgain = value;
    }

    public virtual void GameMode()
    {
        windowMode.instance.Show();
    }

    public virtual void Credits()
    {
        windowCredits.instance.Show();
    }

    public virtual void Ok()
    {
        // Asks for a replay only when the tutorial flag was true at Show and is false now while a
        // level is loaded; every other case saves and closes.
        if (!Tutorial.instance.dontShowAgain && restore_showTutorial != Tutorial.instance.dontShowAgain && GameController.instance.levelLoaded)
        {
            windowReplay.instance.Show(this, "UI.tutorialSettingsChanged", OnReplay);
        }
        else
        {
            Players.instance.SaveXml();
            Hide();
        }
    }
    
    public virtual void Cancel()
    {
        // Settings are restored before saving, so SaveXml stores the snapshot values.
        RestoreSettings();
        Players.instance.SaveXml();
        Hide();
    }

    public virtual void OnReplay()
    {
        Players.instance.SaveXml();
        Hide();
        windowInGameMenu.instance.Hide();
        
        instance.Hide();
    }
}
