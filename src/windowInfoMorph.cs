/*
 * Shows an info window with two panels under window/content/up. Show displays the morph panel.
 * ShowCollectables derives a number from the current level name and shows the collectables panel
 * with one of five images picked from that number. Both lock clicks to this window, and Hide
 * releases the lock.
 */
using System;
using UnityScript.Lang;
[System.Serializable]
public class windowInfoMorph : ui_window
{
    [System.NonSerialized]
    public static  windowInfoMorph instance;

    public  override  void  Awake()
    {
        base.Awake();
        instance = this;
    }

    public  virtual  void  Show( int index )
    {
        clickManager.instance.Lock(this.transform);
        ((UnityEngine.Component) transform.FindChild("window/content/up/morph")).gameObject.SetActive( true );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables")).gameObject.SetActive( false );
        base.Show();
    }

    public  virtual  void  ShowCollectables()
    {
        int _morph = 0;
        bool _used = default(bool);
        bool _isCE = default(bool);
        // Names starting "el4level" give the digits after 8 characters, and "el4celevel" the
        // digits after 10; any exception leaves _morph at 0 with the prefix flags as already set.
        try{
            _used = GameController.instance.LevelName.StartsWith("el4level");
            _isCE = GameController.instance.LevelName.StartsWith("el4celevel");
            if( _used ) _morph = UnityBuiltins.parseInt(GameController.instance.LevelName.Substring(8)); else if( _isCE ) _morph = UnityBuiltins.parseInt(GameController.instance.LevelName.Substring(10));
        } catch( Exception ) {
        }
        // Names with the "el4celevel" prefix are offset by 40, and each image covers ten indices
        // through (_index-1)/10: "el4level23" gives 23 and img3, "el4celevel5" gives 45 and img5;
        // index 0 truncates to img1, and above 50 no image is active.
        int _index = (!_isCE?0:40) + _morph;
        clickManager.instance.Lock(this.transform);
        ((UnityEngine.Component) transform.FindChild("window/content/up/morph")).gameObject.SetActive( false );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables")).gameObject.SetActive( true );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables/img1")).gameObject.SetActive( (_index-1)/10 == 0 );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables/img2")).gameObject.SetActive( (_index-1)/10 == 1 );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables/img3")).gameObject.SetActive( (_index-1)/10 == 2 );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables/img4")).gameObject.SetActive( (_index-1)/10 == 3 );
        ((UnityEngine.Component) transform.FindChild("window/content/up/collectables/img5")).gameObject.SetActive( (_index-1)/10 == 4 );
        base.Show();
    }

    public  override  void  Hide()
    {
        clickManager.instance.Unlock();
        base.Hide();
    }

    public  virtual  void  Ok()
    {
        Hide();
    }
}
