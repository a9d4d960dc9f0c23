/*
 * Holds collection progress for sixty levels: one flag array each for morph objects, books and the
 * third collectable kind, plus a list of (level, index) pairs for gold that has been picked up.
 * Scene objects call BookClick, ThirdClick and MorphClick, which play a sound, set a flag and
 * delete the object. Gold goes through PickupGold and IsGoldPicked, keyed by the level number
 * parsed from the level name. The component also tracks whether the collection screen is open and
 * where it was opened from, and it pages through alchemy spreads with a fade coroutine.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Boo.Lang.Runtime;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


[Serializable]
public class CEController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every collectable reads its flags through this reference without a null check,
    /// so it has to be set before they wake or are clicked.
    /// </summary>
    [NonSerialized]	public static CEController instance;
                    /// <summary>
                    /// Flags are indexed by level number minus one, so level 1 uses slot 0 and
                    /// level 60 uses slot 59.
                    /// </summary>
                    public bool[]   	        MorphObjects;
                    public bool[]   	        CollectObjects;
                    public bool[]   	        CollectThird;
                    public Vector2[]            Gold; // первое значение - значение уровня, второе значение - индекс в золоте Object.
                        Texture2D[]             wpTextures;
                        string                  imagePath;

                        Transform	collectablesScroll, morphScroll;

                        dragable	guideMenuSlider;
                        Transform	guideMenuPin;
                        Transform	guideMenuScroll;
                        Transform	guideContentScroll;
                        Text	    guideContentTxt;
                        int	        selectedGuideLevel;
            bool    CEopened;
            bool    openFromMenu;
                        Pages       currentPage;
                        bool	    alchemyAnim;
                        int	        alchemyPage;
    
    

    
    public CEController() : base()
    {
        // The arrays start empty until Reset or OnDeserialized gives them sixty slots.
        MorphObjects = new bool[0];
        CollectObjects = new bool[0];
        CollectThird = new bool[0];
        Gold = new Vector2[0];
        wpTextures = new Texture2D[0];
        currentPage = Pages.Menu;
    }
    
    public virtual void OnDeserialized()
    {
        bool[] prev = null;
        // Resizes loaded arrays to sixty slots and keeps what fits. A saved array of 40 keeps its
        // 40 flags and gains 20 cleared ones; an array of 70 loses its last 10.
        if (MorphObjects.Length != 60)
        {
            prev = MorphObjects;
            MorphObjects = new bool[60];
            for (int i = 0; i < Math.Min(60, prev.Length); i++) MorphObjects[i] = prev[i];
        }
        if (CollectObjects.Length != 60)
        {
            prev = CollectObjects;
            CollectObjects = new bool[60];
            for (int i = 0; i < Math.Min(60, prev.Length); i++) CollectObjects[i] = prev[i];
        }
        if (CollectThird.Length != 60)
        {
            prev = CollectThird;
            CollectThird = new bool[60];
            for (int i = 0; i < Math.Min(60, prev.Length); i++) CollectThird[i] = prev[i];
        }
    }
    /// <summary>
    /// The "forest" track stops when closing begins and plays again once opening ends.
    /// </summary>
    public virtual void OnCloseBegin() { bgMusic.inst.stop("forest"); }

    public virtual void OnOpenEnd() { bgMusic.inst.play("forest", true); }

    public virtual void OnCloseEnd() { }

    public virtual void OnOpenBegin() { Open(); }

    public virtual void OnEnable()
    {
    }

    public virtual void Awake()
    {
        instance = this;
        // Reset runs on wake, so a fresh instance starts with all flags cleared and no gold.
        Reset();
    }

    public virtual void Reset()
    {
        MorphObjects = new bool[60];
        CollectObjects = new bool[60];
        CollectThird = new bool[60];
        Gold = new Vector2[0];    
    }

    public virtual bool IsOpened { get { return CEopened; } }

    public virtual void Open()
    {
        CEopened = true;
        // Marking the screen as opened from the menu makes Close return to the main menu scene.
        openFromMenu = true;
    }

    public virtual void OpenFromGameplay()
    {
        // Switches the first child on directly, and clears openFromMenu so Close leaves the scene
        // as it is.
        transform.GetChild(0).active = true;
        CEopened = true;
        openFromMenu = false;
    }

    public virtual void Close()
    {
        CEopened = false;
        if (openFromMenu) SceneController.instance.SetScene(Scene.MainMenu);
    }

    public virtual void btnBack()
    {
    }

    public virtual void MorphClick(CEMorph ob)
    {
        bgMusic.inst.play("item_window");
        ob.Delete();
    }
    /// <summary>
    /// Returns the number that follows the level-name prefix, ignoring case, so the prefix followed
    /// by 7 gives 7. A name without the prefix, an empty or non-numeric suffix, or any exception
    /// yields 0, which callers treat as "no level".
    /// </summary>
    public virtual int GetLevelIndexByName(string s)
    {
        int i = 0;
        try
        {
            bool b = s.ToUpper().StartsWith(MapController.instance.seLevelName.ToUpper());
            if (b) i = Int32.Parse(s.Substring(MapController.instance.seLevelName.Length));
            else return 0;
        }
        catch (Exception)
        {
            return 0;
        }
        return i;
    }
    public virtual void BookClick(CEBook ob)
    {
        int i = GameController.instance.LevelNum;
        bgMusic.inst.play("item_window");
        // LevelNum -1 means a non-standard level name: the book is removed and nothing is
        // recorded, and Delete also skips the flag because index is not above 0.
        if (i == -1)
        {
            Debug.Log("не стандартное имя уровня, объект не будет отмечен в коллекции");
            ob.Delete();
        }
        else
        {
            // Uses slot level minus one; CEBook.Delete then sets the same flag again.
            CollectObjects[i-1] = true;
            ob.Delete();
        }
    }
    /// <summary>
    /// Same flow as BookClick, but the flag is recorded in CollectThird.
    /// </summary>
    public virtual void ThirdClick(CEThird ob)
    {
        int i = GameController.instance.LevelNum;
        bgMusic.inst.play("item_window");
        if (i == -1)
        {
            Debug.Log("не стандартное имя уровня, объект не будет отмечен в коллекции");
            ob.Delete();
        }
        else
        {
            CollectThird[i-1] = true;
            ob.Delete();
        }
    }

    public virtual void PickupGold(int i)
    {
        int j = GetLevelIndexByName(GameController.instance.LevelName);
        // Gold on levels whose name does not parse is not recorded.
        if (j == 0) return;
        // Each entry is a (level, gold index) pair. If the pair already exists the call does
        // nothing, so repeated pickups leave a single entry.
        foreach (Vector2 v in Gold) if (v.x == j && v.y == i) return;
        Gold = (Vector2[]) RuntimeServices.AddArrays(typeof(Vector2), Gold, new[] {new Vector2(j, i)});
    }

    /// <summary>
    /// Uses the same lookup as PickupGold: it returns false for an unparsable level name or a pair
    /// that was never recorded.
    /// </summary>
    public virtual bool IsGoldPicked(int i)
    {
        int j = GetLevelIndexByName(GameController.instance.LevelName);
        if (j == 0) return false;
        foreach (Vector2 v in Gold) if (v.x == j && v.y == i) return true;
        return false;
    }

    /// <summary>
    /// Page is a step (+1 or -1) added to the current spread, not a target. Spread p shows objects
    /// page(2p+1) and page(2p+2), each only if its number is at most 9, so spread 4 shows page9
    /// alone.
    /// </summary>
    public virtual IEnumerator SetPage(int Page, bool fast)
    {
        // While a transition runs, the alchemyAnim flag drops further calls, so rapid clicks are
        // ignored until the fade finishes.
        if (alchemyAnim) yield break;
        alchemyAnim = true;

        Text page = (Text) transform.FindChild("back/alchemy/page").GetComponent(typeof(Text));

        float tmr = 0;
        CanvasGroup page1from = alchemyPage * 2 + 1 <= 9 ? (CanvasGroup)transform.FindChild("back/alchemy/page" + (alchemyPage * 2 + 1)).GetComponent(typeof(CanvasGroup)) : null;
        CanvasGroup page2from = alchemyPage * 2 + 2 <= 9 ? (CanvasGroup)transform.FindChild("back/alchemy/page" + (alchemyPage * 2 + 2)).GetComponent(typeof(CanvasGroup)) : null;
        alchemyPage += Page;
        // The label counts spreads from 1.
        page.text = (alchemyPage + 1).ToString();
        CanvasGroup page1to = alchemyPage * 2 + 1 <= 9 ? (CanvasGroup)transform.FindChild("back/alchemy/page" + (alchemyPage * 2 + 1)).GetComponent(typeof(CanvasGroup)) : null;
        CanvasGroup page2to = alchemyPage * 2 + 2 <= 9 ? (CanvasGroup)transform.FindChild("back/alchemy/page" + (alchemyPage * 2 + 2)).GetComponent(typeof(CanvasGroup)) : null;

        // The buttons bound navigation to spreads 0–4.
        transform.FindChild("back/alchemy/buttons/btnPrev").active = alchemyPage > 0;
        transform.FindChild("back/alchemy/buttons/btnNext").active = alchemyPage < 4;

        // tmr grows by five per second, so the old pages fade out in about 0.2 s. The same timer
        // then counts back down to 0 to fade the new pages in.
        if (!fast) for (; tmr < 1; ) { tmr += Time.deltaTime * 5; if (page1from) page1from.alpha = 1 - tmr; if (page2from) page2from.alpha = 1 - tmr; yield return null; }

        if (page1from) page1from.active = false;
        if (page2from) page2from.active = false;
        if (page1to) page1to.active = true;
        if (page2to) page2to.active = true;

        // Alpha is 1 - tmr, so it rises to 1 as tmr falls back to 0.
        if (!fast) for (; tmr > 0; ) { tmr -= Time.deltaTime * 5; if (page1to) page1to.alpha = 1 - tmr; if (page2to) page2to.alpha = 1 - tmr; yield return null; }
        else { page1to.alpha = 1; page2to.alpha = 1; }

        alchemyAnim = false;
    }

    /// <summary>
    /// The direction comes from the clicked object's name, and any other name does nothing. A step
    /// that would leave the range 0–4 is ignored, for example btnNext on spread 4.
    /// </summary>
    public virtual void btnAlchemy(GameObject ob)
    {
        int i = 0;
        if (ob.name == "btnNext") i = 1;
        if (ob.name == "btnPrev") i = -1;
        if (i != 0 && alchemyPage + i >= 0 && alchemyPage + i <= 4) StartCoroutine(SetPage(i, false));
    }
    public virtual void Main()
    {
    }
}
