/*
 * Keeps the level's list of placed building components and the list of Resources paths used to
 * spawn them, and drives their per-frame updates, removal animations and highlight effects. Awake
 * publishes the static instance and builds prefabLinks from the "links" text resource, plus one
 * "*"-prefixed entry for each XML config in StreamingAssets/Configs that no link already ends
 * with. Add matches a name against the last path segment of each link and loads that prefab; if
 * loading fails it reloads the links and retries once, then builds the object from its XML config,
 * and the result is parented under Root and appended to buildings. Del takes a building out of the
 * list and either destroys it at once or hands it to OnBuildingDel, while DelAnim picks a fade or
 * shrink coroutine that destroys the object when it finishes. The remaining methods filter the
 * list by runtime type, building name, level, item or resource.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

[System.Serializable]
public class BuildingsController : MonoBehaviour
{
    public Material SpriteDefaultMaterial;
    public Material SpriteHighlightMaterial;
    public AnimationCurve HighlightCurve;
    private Transform _root;
    /// <summary>
    /// Every component registered by Add and not yet removed by Del or Clear; each change builds a
    /// new array, so a caller holding the Buildings array keeps the old snapshot.
    /// </summary>
    private BuildingComponent[] buildings;
    /// <summary>
    /// Resources paths such as "Buildings/Farm"; entries made from XML configs start with "*",
    /// which Add strips in place before loading.
    /// </summary>
    private string[] prefabLinks;
    /// <summary>
    /// Buildings whose AnimBulk pulse is running, so a second pulse cannot start on top of one
    /// already playing.
    /// </summary>
    private BuildingComponent[] animBulks;
    /// <summary>
    /// Retry counter for Add: 0 means the one allowed reload-and-retry has not been used yet.
    /// </summary>
    private int AddCallStack;
    public BuildingComponent mousein;
    public BuildingComponent mouseout;
    private BuildingComponent ownui;

    [System.NonSerialized]
    public static BuildingsController instance;

    /// <summary>
    /// Starts all arrays empty so Clear, the lookups and Add can run before Awake loads the links.
    /// </summary>
    public BuildingsController()
    {
        buildings = new BuildingComponent[0];
        prefabLinks = new string[0];
        animBulks = new BuildingComponent[0];
    }

    public virtual void Awake()
    {
        instance = this;
        LoadPrefabLinks();
    }

    public virtual void OnApplicationQuit()
    {
        SavePrefabLinks();
    }

    public virtual void Start()
    {

    }

    public virtual Transform Root
    {
        get
        {
            // Found once by its absolute hierarchy path and cached; Unity's overloaded bool test
            // makes a destroyed root be looked up again.
            if( ! _root) _root = GameObject.Find("/Level/Buildings").transform;
            return _root;
        }
    }

    public virtual void Clear()
    {
        // Destroys the tracked objects, skipping entries already destroyed, without the Delete
        // veto or game-state notification that Del performs.
        foreach(BuildingComponent ui in buildings)
            if(ui) Destroy(ui.gameObject);
        
        buildings = new BuildingComponent[0];
    }

    public virtual BuildingComponent[] Buildings
    {
        get { return buildings; }
    }

    public virtual void UpdateBuildings()
    {
        foreach(BuildingComponent ui in Buildings)
        {
            if(ui.UpdateState != null) ui.UpdateState(); //update building state
            // Level indexes LevelParams directly; the cloud icon is refreshed only when the
            // current level defines a cloud with a positive Period.
            if(ui.building.LevelParams[ui.Level].cloud!=null && ui.building.LevelParams[ui.Level].cloud.Period>0) ui.UpdateCloud(); //update cloud icon
        }
    }

    public virtual BuildingComponent Add(string name)
    {
        return Add(name,null);
    }

    /// <summary>
    /// Returns null, after a warning, when no link matches name or loading throws; otherwise the
    /// new component is registered and initialised.
    /// </summary>
    public virtual BuildingComponent Add(string name, string config)
    {
        BuildingComponent building = null;

        for(int g = 0; g < prefabLinks.Length; g++)
        {
            string sprefab = prefabLinks[g];
            if(sprefab == string.Empty) continue;
            
            // Compares only the last path segment, so "*Buildings/Farm" and "Buildings/Farm" both
            // match the name "Farm".
            string link = sprefab;
            int p = link.LastIndexOf("/");
            if(p != -1) link = link.Substring(p+1);
            
            // b is 0 for a plain link and 1 for a "*" config link; a link whose folder is not
            // Buildings/ never matches here.
            int b = sprefab.IndexOf("Buildings/");
            if(name == link && (b == 0||b == 1))
            {
                // The stored entry loses its "*" for good, so later calls load it as a plain path
                // until RefreshPrefabLinks rebuilds the list.
                if(b == 1) prefabLinks[g] = prefabLinks[g].Substring(1);
                
                try
                {
                    // Resources.Load returns null for a path with no prefab, which is the usual
                    // case for config-only links.
                    GameObject ob = Resources.Load(prefabLinks[g], typeof(GameObject)) as GameObject;
                    if(ob) building = ((GameObject)Instantiate(ob)).GetComponent(typeof(BuildingComponent)) as BuildingComponent;
                    else //buildings prefab not found
                    {
                        RefreshPrefabLinks();
                        // The first failure sets the counter to 1 and recurses; a second failure
                        // takes the else branch, builds from the config and resets the counter to
                        // 0.
                        if(AddCallStack == 0)
                        {
                            AddCallStack++;
                            // This call passes the config on, so the config argument of the original
                            // call is carried into the retry.
                            return Add(name, config); //refresh links and try load again (to dirty prefab links refresh)
                        }
                        else //prefab still not found, create from config
                        {
                            building = AddFromConfig(name);
                            AddCallStack = 0;
                            break; //went to end of function after foreach
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    print(ex);
                }
                // Only the first link whose name matches is tried, whether or not it loaded.
                break;
            }
        }

        if(! building)
        {
            Debug.LogWarning( "Здание " + name + " не найдено");
            return null;
        }
        
        building.config = config;
        building.realname = name;
        // realname keeps the lookup name, while the GameObject is named after config when one is
        // given.
        building.name = string.IsNullOrEmpty(config) ? name : config;
        building.transform.SetParent(Root);
        buildings = buildings.Concat(new BuildingComponent[]{building}).ToArray();

        // Init runs after parenting and registration, so during Init the building already appears
        // in Buildings.
        building.Init();

        return building;
    }

    /// <summary>
    /// Loads the named config through XmlController, falls back to a prototype box image when
    /// imagepath is empty, and lets EditorController build the object; the result is null if that
    /// object has no BuildingComponent.
    /// </summary>
    public virtual BuildingComponent AddFromConfig(string name)
    {
        Building bl = XmlController.instance.LoadBuildingConfig(name);
        if(bl.imagepath == string.Empty) bl.imagepath = "Art/BuildingsPrototype/boxes/b1";
            
        GameObject ob = EditorController.instance.CreateBuilding(bl, bl.imagepath);
        ob.name = name;
        return ob.GetComponent(typeof(BuildingComponent)) as BuildingComponent;
    }

    /// <summary>
    /// A Delete callback returning 1 vetoes removal; otherwise the circle, list entry and
    /// active-building reference are cleared before the game state is told, then the object is
    /// destroyed or handed over for animation.
    /// </summary>
    public virtual void Del(BuildingComponent building, bool anim)
    {
        if(building.Delete != null)
        {
            int res = building.Delete();
            if(res == 1) return; //not allow delete
        }

        if(building.circle) building.DelCircle();
        
        UnityScript.Lang.Array buildings = new UnityScript.Lang.Array((Object[])this.buildings);
        buildings.Remove(building);
        this.buildings = (BuildingComponent[])buildings.ToBuiltin(typeof(BuildingComponent));

        if(GameController.instance.activeBuilding == building) GameController.instance.activeBuilding = null;

        GameController.instance.UpdateGameState(GameState.buildingdelete,building);

        if(! anim) Destroy(building.gameObject);
        else
        {
            // With anim set, colliders are disabled so the building can no longer be clicked while
            // it animates out.
            foreach(Collider sprite in building.GetComponentsInChildren(typeof(Collider)))
                sprite.enabled = false;
            
            building.OnBuildingDel();
        }
    }

    /// <summary>
    /// Resource pickups shrink with the Bulk animation; every other name fades.
    /// </summary>
    public virtual DelAnimType SelectDelAnim(BuildingComponent building)
    {
        switch(building.building.Name)
        {
            default :
                return DelAnimType.Fade;
            
            case "FOOD":
            case "restree":
            case "resWater":
            case "resCrystal":
            case "Coin":
            case "fstone":
                return DelAnimType.Bulk;
        }
    }

    public virtual void DelAnim(BuildingComponent building)
    {
        DelAnimType at = SelectDelAnim(building);

        switch(at)
        {
            case DelAnimType.Bulk: StartCoroutine(DelAnimBulk(building)); break;
            case DelAnimType.Fade: StartCoroutine(DelAnimFade(building)); break;
        }
    }

    /// <summary>
    /// tmr advances by frame time, so the fade lasts about one second; at 60 fps that is about 60
    /// frames, with alpha 1 - tmr stepping down by roughly 0.017 per frame.
    /// </summary>
    public virtual IEnumerator DelAnimFade(BuildingComponent building)
    {
        DelFX(building);

        Component[] scs = building.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
        Component[] mrs;
        
        // Mesh renderers are faded only for 3D buildings; skinned meshes and sprites are always
        // included.
        if(building.ob3D) mrs = building.GetComponentsInChildren(typeof(MeshRenderer));
        else mrs = new Component[0];
        
        Component[] sprs = building.GetComponentsInChildren(typeof(tk2dSprite));
        Component[] sprs2 = building.GetComponentsInChildren(typeof(SpriteRenderer));
        float tmr = 0;

        while(tmr < 1)
        {
            tmr += Time.deltaTime;

            // Materials with a _Cutoff property get 1 - tmr written to _Cutoff instead of their
            // colour alpha; reading .material gives each renderer its own material instance.
            if(scs.Length > 0)
                foreach(SkinnedMeshRenderer sc in scs)
                    if(sc.material.HasProperty("_Cutoff")) sc.material.SetFloat("_Cutoff", 1 - tmr);
                    else
                    {
                        float a;
                        Color color = sc.material.color;
                        color.a = a = 1 - tmr;
                        sc.material.color = color;
                    }
            
            if(mrs.Length>0)
                foreach(MeshRenderer mr in mrs)
                    if(mr.material.HasProperty("_Cutoff")) mr.material.SetFloat("_Cutoff", 1 - tmr);
                    else
                        if(mr.material.HasProperty("_Color"))
                        {
                            float a;
                            Color color = mr.material.color;
                            color.a = a = 1 - tmr;
                            mr.material.color = color;
                        };

            if(sprs.Length>0)
                foreach(tk2dSprite sc in sprs)
                {
                    float a;
                    Color color = sc.color;
                    color.a = a = 1 - tmr;
                    sc.color = color;
                }
            
            if(sprs2.Length>0)
                foreach(SpriteRenderer sc in sprs2)
                {
                    float a;
                    Color color = sc.color;
                    color.a = a = 1 - tmr;
                    sc.color = color;
                }
            
            yield return null;
        }

        // On the last frame tmr can pass 1, so alpha may end slightly below zero before the object
        // is destroyed.
        Destroy(building.gameObject);
    }

    /// <summary>
    /// Only these four names spawn the pickup effect and sound; the effect is placed at PosBuilding
    /// and destroyed after two seconds.
    /// </summary>
    public virtual void DelFX(BuildingComponent b)
    {
        GameObject ob = null;

        switch (b.building.Name)
        {
            case "FOOD":
            case "restree":
            case "resWater":
            case "woodblock":
                ob = Res.instance.SFX_PickupResource;
                bgMusic.inst.play("pickupres");
                break;
        }

        if(ob)
        {
            Transform obp = ((GameObject)Instantiate(ob)).transform;
            obp.position = b.PosBuilding;
            Destroy(obp.gameObject, 2);
        }
    }

    /// <summary>
    /// Runs four times faster than the fade, so about a quarter second. At tmr 0.5 the target is
    /// half scale times (1 + 2·sin(π/2)) = 1.5× the original and the lerp lands at 1.25×; at tmr 1
    /// the sine term is near zero, so it ends near half size.
    /// </summary>
    public virtual IEnumerator DelAnimBulk(BuildingComponent building)
    {
        DelFX(building);

        Transform t = building.transform;
        float tmr = 0;
        Vector3 s1 = t.localScale;
        Vector3 s2 = t.localScale/2;
        Component[] sprs = building.transform.GetComponentsInChildren(typeof(SpriteRenderer));

        while(tmr < 1)
        {
            tmr += Time.deltaTime * 4;
            // The transform is checked each frame in case the object was destroyed by other code
            // mid-animation.
            if(t) t.localScale = Vector3.Lerp(s1, s2 * (1 + Mathf.Sin(tmr * 3.1415927f) * 2), tmr);
            
            foreach(SpriteRenderer spr in sprs)
                if(spr)
                {
                    float a;
                    Color color = spr.color;
                    color.a = a = 1 - tmr;
                    spr.color = color;
                }

            yield return null;
        }

        Destroy(building.gameObject);
    }

    /// <summary>
    /// Ordinal among buildings of exactly the same runtime type, or -1 if b is not registered; for
    /// types [A, B, A] the second A returns 1.
    /// </summary>
    public virtual int GetBuildingIndex(BuildingComponent b)
    {
        int ind = 0;
        foreach(BuildingComponent b2 in Buildings)
        {
            if(b2.GetType() == b.GetType())
            {
                if(b2 == b) return ind;
                ind++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Like GetBuildingIndex, but the count also requires the same building name.
    /// </summary>
    public virtual int GetBuildingIndex2(BuildingComponent b)
    {
        int ind = 0;
        foreach(BuildingComponent b2 in Buildings)
        {
            if(b2.GetType() == b.GetType() && b2.building.Name == b.building.Name)
            {
                if(b2 == b) return ind;
                ind++;
            }
        }
        return -1;
    }

    /// <summary>
    /// Counts by building name only, not by runtime type, so it pairs with GetBuildingIndex2 only
    /// when each name belongs to a single type.
    /// </summary>
    public virtual BuildingComponent GetBuildingByIndex(string b, int i)
    {
        int ind = 0;
        foreach(BuildingComponent b2 in Buildings)
        {
            if(b2.building.Name == b)
            {
                if(ind == i) return b2;
                ind++;
            }
        }
        return null;
    }

    public virtual BuildingComponent GetBuilding(string name, int pos)
    {
        BuildingComponent[] buildings = new BuildingComponent[0];
        foreach(BuildingComponent ui in Buildings)
            if(ui.building.Name == name) buildings = buildings.Concat(new BuildingComponent[]{ui}).ToArray();
        

        // An out-of-range pos, including a negative one, prints a message and returns null.
        if(pos >= 0 && pos < buildings.Length) return buildings[pos];

        print("building \"" + name + "\" not found");
        return null;
    }

    /// <summary>
    /// Exact type match; subclasses of b are not returned.
    /// </summary>
    public virtual BuildingComponent GetBuilding(System.Type b)
    {
        foreach(BuildingComponent ui in Buildings)
            if(ui.GetType() == b) return ui;
        return null;
    }

    public virtual BuildingComponent[] GetBuildings(System.Type b, int level)
    {
        BuildingComponent[] l = new BuildingComponent[0];
        
        foreach(BuildingComponent ui in Buildings)
            if(ui.GetType() == b && ui.Level == level) l = l.Concat(new BuildingComponent[]{ui}).ToArray();
        
        return l;
    }

    public virtual BuildingComponent[] GetBuildings(string b, int level)
    {
        BuildingComponent[] l = new BuildingComponent[0];
        
        foreach(BuildingComponent ui in Buildings)
            if(ui.building.Name == b && ui.Level == level) l = l.Concat(new BuildingComponent[]{ui}).ToArray();
        
        return l;
    }

    /// <summary>
    /// Returns the first building that can dig item id i or give it after digging.
    /// </summary>
    public virtual BuildingComponent GetBuildingByItem(string i)
    {
        foreach(BuildingComponent bc in Buildings)
        {
            int itemlevel = 0;
            for(int i2 = 0; i2 < bc.building.LevelParams.Length; i2++)
            {
                string irec = bc.building.LevelParams[i2].Item;
                // itemlevel counts only params with an Item, so the check starts at the Level-th
                // non-empty entry; with Level 2 and Items at params 0 to 2, only param 2 and later
                // are tested.
                if(irec == string.Empty) { continue; }

                if(bc.Level > itemlevel++) { continue; }

                //what building can dig
                if(new ItemParam(irec).id == i) return bc;
                
                //what building could give after diging
                foreach(GiveItem ig in bc.building.LevelParams[bc.Level].GiveItems)
                    if(new ItemParam(ig.Name).id == i) return bc;
            }
        }
        return null;
    }

    /// <summary>
    /// Both res and Give are read at indexes 0 to 5; a building is included when any slot is
    /// positive in both, e.g. res {0,3,0,0,0,0} matches Give {0,1,0,0,0,0}.
    /// </summary>
    public virtual BuildingComponent[] GetBuildingsByRes(int[] res)
    {
        BuildingComponent[] l = new BuildingComponent[0];

        foreach(BuildingComponent bc in Buildings)
        {
            int ind = 0;
            int[] r = bc.Give;
            // A Give of six zeros is skipped; an array of any other length never equals the
            // six-zero array, so it is not skipped here.
            if(r == null || r.SequenceEqual(new int[6])) { continue; } //zero array
            
            if(		(res[0] > 0 && r[0] > 0)
                || (res[1] > 0 && r[1] > 0)
                || (res[2] > 0 && r[2] > 0)
                || (res[3] > 0 && r[3] > 0)
                || (res[4] > 0 && r[4] > 0)
                || (res[5] > 0 && r[5] > 0)
            )
                l = l.Concat(new BuildingComponent[]{bc}).ToArray();
        }

        return l;
    }
    
    public virtual int CountOf(BuildingComponent b)
    {
        int ind = 0;
        foreach(BuildingComponent b2 in Buildings)
            if(b2.building.Name == b.building.Name) ind++;
        return ind;
    }

    public virtual int CountOf(string b)
    {
        int ind = 0;
        foreach(BuildingComponent b2 in Buildings)
            if(b2.building.Name == b) ind++;
        return ind;
    }

    /// <summary>
    /// b takes part in the comparison too; true when every building of b's name has exactly b's
    /// Level.
    /// </summary>
    public virtual bool AllBuildingSameLevel(BuildingComponent b)
    {
        bool same = true;
        foreach(BuildingComponent b2 in Buildings)
            if(b2.building.Name == b.building.Name)
            {
                if(b.Level == b2.Level) continue;
                same = false;
            }
            
        return same;
    }

    /// <summary>
    /// True when no building of b's name is below b's level, i.e. b is at the lowest level present.
    /// </summary>
    public virtual bool AllBuildingSameOrAboveLevel(BuildingComponent b)
    {
        bool same = true;
        foreach(BuildingComponent b2 in Buildings)
            if(b2.building.Name == b.building.Name)
            {
                if(b.Level <= b2.Level) continue;
                same = false;
            }

        return same;
    }
    
    public virtual void SavePrefabLinks()
    {
    }

    public virtual void LoadPrefabLinks()
    {
        TextAsset ta = Resources.Load("links", typeof(TextAsset)) as TextAsset;
        // For "\r\n" the "\r" alternative matches first and "\n" then splits again, leaving an
        // empty piece that the loop below drops.
        var lines = Regex.Split (ta.text, "\n|\r|\r\n");
        prefabLinks = new string[0];

        foreach(string s in lines)
            if(s != string.Empty)
                prefabLinks = prefabLinks.Concat(new string[]{s}).ToArray();

        DirectoryInfo dir = new DirectoryInfo(Application.streamingAssetsPath+"/Configs/");
        FileInfo[] infos = dir.GetFiles ();

        foreach(FileInfo f in infos)
        {
            // Replace removes every occurrence of the extension text, not only the trailing one.
            string name = f.Name.Replace(f.Extension, string.Empty);
            
            if(f.Extension == ".xml")
            {
                bool isset = false;
                foreach(string s in prefabLinks)
                    if(s.EndsWith("/" + name))
                        isset = true;
                
                // A config gets a link only when no existing link ends with "/" plus its file
                // name; "tempBuilding" is always excluded.
                if(! isset && name != "tempBuilding")
                    AddConfigLink(f);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch, so "*" prefixes stripped by Add come back.
    /// </summary>
    public virtual void RefreshPrefabLinks()
    {
        SavePrefabLinks();
        LoadPrefabLinks();
    }

    /// <summary>
    /// Appends without checking for duplicates.
    /// </summary>
    public virtual void AddPrefabLink(string s)
    {
        prefabLinks = prefabLinks.Concat(new string[]{s}).ToArray();
    }

    public virtual void AddConfigLink(FileInfo file)
    {
        XmlDocument xDoc = new XmlDocument ();
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        xDoc.XmlResolver = null;
        
        try
        {
            xDoc.Load(file.FullName); 	
        }
        catch(XmlException ex)
        {
            // A malformed file is logged and adds no link.
            Debug.LogWarning(ex);
            return;
        }
        
        XmlNode root = xDoc.SelectSingleNode("config");
        string path = "Buildings/";
        
        //check folder in config
        XmlNode att = root.SelectSingleNode("building").Attributes.GetNamedItem("category");
        // The category is concatenated as given, so "Buildings/" with name "Farm" gives
        // "*Buildings/Farm", while a category without a trailing slash runs straight into the
        // name.
        if(att != null) path = att.Value;
        
        prefabLinks = prefabLinks.Concat(new string[]{
            string.Format(
                "*{0}{1}",
                path,
                root.SelectSingleNode("building").Attributes.GetNamedItem("name").Value
            )
        }).ToArray();
    }

    public virtual void AddConfigLink(string s)
    {
        print(s);
        prefabLinks = prefabLinks.Concat(new string[]{"*" + s}).ToArray();
    }

    public virtual string[] PrefabLinks
    {
        get { return prefabLinks; }
    }
    
    public virtual void AnimBulk(BuildingComponent b)
    {
        // Starts the pulse with the error sound.
        StartCoroutine(AnimBulk(b,true));
    }

    public virtual IEnumerator AnimBulk(BuildingComponent b, bool snd)
    {
        // Names listed in DontBulk never pulse, and a building already pulsing is not restarted.
        if(DontBulk(b)) yield break;
        
        float sc = 0.5f;
        
        if(axiTools.Contains((UnityScript.Lang.Array)this.animBulks, b)) yield break;

        if(snd) bgMusic.inst.playforce("block_error", 2);

        this.animBulks = this.animBulks.Concat(new BuildingComponent[]{b}).ToArray();

        float tmr = 0;
        Transform t = b.transform;
        Vector3 scale = t.localScale;
        
        while(tmr < 1)
        {
            tmr += Time.deltaTime * 5;
            // Five times frame speed gives about 0.2 s; the sine peaks at tmr 0.5 with 0.2 × 0.5 =
            // 0.1 added, i.e. 1.1× the starting scale.
            t.localScale = scale + scale * Mathf.Sin(tmr * 3.1415927f) * 0.2f * sc;
            yield return null;
        }

        // Restores the exact starting scale, since the last frame's sine value is not exactly
        // zero.
        t.localScale = scale;
        
        UnityScript.Lang.Array animBulks = new UnityScript.Lang.Array((Object[])this.animBulks);
        animBulks.Remove(b);
        this.animBulks = (BuildingComponent[])animBulks.ToBuiltin(typeof(BuildingComponent));
    }

    public virtual bool DontBulk(BuildingComponent b)
    {
        bool res = false;
        
        switch(b.building.Name)
        {
            case "hayStack":
                res = true;
                break;

            case "TillianHouse":
                // TillianHouse skips the pulse only at level 1.
                if(b.Level == 1) res = true;
                break;
        }
        
        return res;
    }

    public virtual bool IsRepaired(BuildingComponent b)
    {
        bool res = false;

        switch(b.building.Name)
        {
            case "Farm":
            case "Sawmill":
            case "Well":
            case "Mine":
            case "WorkerHouse":
            case "GriffinPlace":
            case "Smithy":
            case "TillianHouse":
            case "Laboratory":
            case "House":
            case "BuildingPlace":
                res = true;
                break;
        }
        
        return res;
    }

    public virtual bool IsUpgraded(BuildingComponent b)
    {
        bool res = false;
        
        switch(b.building.Name)
        {
            case "Main":
            case "Farm":
            case "Sawmill":
            case "Well":
            case "Mine":
            case "Laboratory":
            case "House":
            case "WorkerHouse":
                res = true;
                break;
        }
        
        return res;
        
    }

    public virtual void UpdateIcons()
    {
        foreach(BuildingComponent ui in Buildings)
        {
            // Repair and Upgrade flags decide which icons each building refreshes.
            if(ui.Repair) ui.UpdateIconRepair();
            if(ui.Upgrade) ui.UpdateIconUpgrade();
        }
    }

    /// <summary>
    /// Swaps the materials of every child SpriteRenderer; with hl false it stops there, otherwise
    /// it drives _TintColor from HighlightCurve for 1.2 s and then starts a new coroutine that
    /// restores the default material.
    /// </summary>
    public virtual IEnumerator HighlightObject(GameObject ob, bool hl)
    {
        SpriteRenderer spr = null;
        Component[] sprs = ob.GetComponentsInChildren(typeof(SpriteRenderer));
        
        foreach(SpriteRenderer spr_ in sprs)
        {
            spr = spr_;
            spr_.material = (!hl) ? SpriteDefaultMaterial : SpriteHighlightMaterial;
        }
        
        if(!hl) yield break;
        
        float color = default(float);
        float tmr = 0;

        while(tmr < 1.2f)
        {
            tmr += Time.deltaTime;
            color = HighlightCurve.Evaluate(tmr);
            
            foreach(SpriteRenderer spr_ in sprs)
            {
                spr = spr_;
                if(spr) spr.material.SetColor("_TintColor", new Color(color,color,color,0.5f));
            }

            yield return null;
        }

        _HighlightObject(ob, false);
    }

    /// <summary>
    /// Starts HighlightObject as a coroutine, so HighlightObject can end by scheduling its own
    /// restore.
    /// </summary>
    public virtual void _HighlightObject(GameObject ob, bool hl)
    {
        StartCoroutine(HighlightObject(ob, hl));
    }

    public virtual void HighlightObject2(GameObject ob, bool hl)
    {
        SpriteRenderer spr = null;
        Component[] sprs = ob.GetComponentsInChildren(typeof(SpriteRenderer));

        foreach(SpriteRenderer spr_ in sprs)
        {
            spr = spr_;
            if(! spr) continue;
            // Material.ToString begins with the material name, so only sprites using a
            // default-named material switch to highlight and only highlight-named ones switch
            // back; other materials stay untouched.
            if(hl && (spr.material.ToString().IndexOf("Sprites-Default")==0 || spr.material.ToString().IndexOf("ObjectsDefault")==0)
                || !hl && spr.material.ToString().IndexOf("ObjectsHighlight")==0)
            {
                spr.material = (!hl) ? SpriteDefaultMaterial : SpriteHighlightMaterial;
                // The tint is a fixed 0.7 grey, unlike the animated tint in HighlightObject.
                if(hl) spr.material.SetColor("_TintColor", new Color(0.7f,0.7f,0.7f,1));
            }
        }
    }

    public virtual IEnumerator HighlightMain()
    {
        while(CinemaController.instance.IsPlaying) yield return null;
        
        // Waits until no cinematic is playing, then enables the Animator on the "anim" child of
        // the first Main building, if there is one.
        BuildingComponent b = GetBuilding(typeof(Main));
        
        if(! b) yield break;
        
        ((Animator)b.transform.FindChild("anim").GetComponent(typeof(Animator))).enabled = true;
    }

    public virtual BuildingComponent OwnUI
    {
        get { return ownui; }
        set { ownui = value; }
    }

    public virtual IEnumerator CloseBuildingUI()
    {
        // Waits one frame before hiding the owned UI and calling every OnOwnCloseUI callback.
        yield return null;
        
        if(ownui) ownui.ShowUI = false;

        foreach(BuildingComponent bc in Buildings)
            if(bc.OnOwnCloseUI != null) bc.OnOwnCloseUI();
    }
}
