/*
 * Keeps the running score shown in the HUD and a saved table of per-player records. Add turns a
 * building's name into points, adds them to the session total, updates the label and sets the
 * change flag. Records are "name:points" strings. Load reads them from scores.txt in the
 * application data folder, or uses a built-in list if reading fails. AddScore credits the active
 * user, UserList returns the records ordered by points, and Save writes them back one per line.
 * Start must run before Add, because Add writes to the label that Start looks up.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class ScoreController : MonoBehaviour
{
    [NonSerialized]
    public static ScoreController instance;

    /// <summary>
    /// Session total read through Score; Reset sets it to zero but leaves the HUD label showing the
    /// old number until the next Add.
    /// </summary>
    private int _scores = 0;
    private Text txtScores;
    /// <summary>
    /// Index into records of the active user's entry; it stays -1 until SetCurrentRecord has run.
    /// </summary>
    private int current = -1;
    private bool hasChanges = false;
    /// <summary>
    /// Each entry is parsed at its first colon: the text before it is the player name and the text
    /// after it is the points.
    /// </summary>
    public string[] records;

    public virtual void Awake()
    {
        instance = this;
    }

    public virtual void Start()
    {
        // Both labels are found by path under the iUI root, so renaming or moving those objects in
        // the hierarchy breaks this lookup.
        txtScores = (Text)((Component)((Component)iUI.instance).transform.FindChild("root/upperPanel/panel/panelsArt/leftPanelMini/scores")).GetComponent(typeof (Text));
        txtScores.text = "0";
        ((Text)((Component)((Component)iUI.instance).transform.FindChild("root/upperPanel/panel/panelsArt/leftPanelMini/txt")).GetComponent(typeof (Text))).text = LanguageManager_js.GetText("UI.scores") + ":";
    }

    public virtual void Reset()
    {
        _scores = 0;
    }

    public virtual int Score
    {
        get
        {
            return _scores;
        }
    }

    public virtual void Add(BuildingComponent b)
    {
        // Names missing from the chain below leave sc at 0, but the label is still rewritten and
        // HasChanges is still set.
        int sc = 0;
        // Comparisons are exact and case-sensitive, so only the listed spellings score, for
        // example both "worker_house" and "WorkerHouse".
        string name = b.building.Name;
        if (name == "air") sc = 100;
        else if (name == "Arch") sc = 150;
        else if (name == "bar") sc = 150;
        else if (name == "Barn") sc = 150;
        else if (name == "Beast") sc = 150;
        else if (name == "BigBeast") sc = 250;
        else if (name == "BigBridge") sc = 250;
        else if (name == "BigCrystall") sc = 250;
        else if (name == "BigRock") sc = 250;
        else if (name == "bob") sc = 150;
        else if (name == "bobo") sc = 150;
        else if (name == "Bridge") sc = 150;
        else if (name == "BuildingPlace") sc = 150;
        else if (name == "crowd") sc = 150;
        else if (name == "crystal") sc = 150;
        else if (name == "crystal_res") sc = 150;
        else if (name == "CrystBlock") sc = 150;
        else if (name == "energy") sc = 100;
        else if (name == "Farm") sc = 150;
        else if (name == "fire") sc = 100;
        else if (name == "FOOD") sc = 50;
        else if (name == "GhostArtist") sc = 150;
        else if (name == "GhostDiary") sc = 150;
        else if (name == "GhostDog") sc = 150;
        else if (name == "glass") sc = 100;
        else if (name == "GriffinPlace") sc = 150;
        else if (name == "ground") sc = 100;
        else if (name == "hayStack") sc = 150;
        else if (name == "HealerHouse") sc = 150;
        else if (name == "Ice") sc = 100;
        else if (name == "Jin") sc = 150;
        else if (name == "Kotelok") sc = 150;
        else if (name == "l04_hut") sc = 150;
        else if (name == "L04_river_bett") sc = 150;
        else if (name == "L04BigRock") sc = 150;
        else if (name == "L05_oldman") sc = 150;
        else if (name == "L06_field") sc = 150;
        else if (name == "L06_kotel") sc = 150;
        else if (name == "L07_cage") sc = 150;
        else if (name == "L07_gate") sc = 150;
        else if (name == "L08_Altar") sc = 150;
        else if (name == "L08_BrokenTower") sc = 150;
        else if (name == "L08_seal") sc = 150;
        else if (name == "L09_tornBush") sc = 150;
        else if (name == "L10_dam") sc = 150;
        else if (name == "L12_placeForAerin") sc = 150;
        else if (name == "lava") sc = 100;
        else if (name == "magicBook") sc = 100;
        else if (name == "Main") sc = 150;
        else if (name == "metalBridge") sc = 150;
        else if (name == "Mine") sc = 150;
        else if (name == "oil") sc = 100;
        else if (name == "ore") sc = 100;
        else if (name == "OreMine") sc = 150;
        else if (name == "Pit") sc = 150;
        else if (name == "PitWithBone") sc = 150;
        else if (name == "PitWithTrainToy") sc = 150;
        else if (name == "pizza") sc = 100;
        else if (name == "resCrystal") sc = 50;
        else if (name == "ResGen") sc = 70;
        else if (name == "restree") sc = 50;
        else if (name == "resWater") sc = 50;
        else if (name == "rock") sc = 100;
        else if (name == "sand") sc = 100;
        else if (name == "Sawmill") sc = 150;
        else if (name == "seeds") sc = 100;
        else if (name == "Smithy") sc = 150;
        else if (name == "SpiderWeb") sc = 150;
        else if (name == "Swamp") sc = 150;
        else if (name == "tempBuilding") sc = 150;
        else if (name == "TestItem") sc = 150;
        else if (name == "Tillian") sc = 150;
        else if (name == "TillianHouse") sc = 150;
        else if (name == "treeblock") sc = 150;
        else if (name == "water") sc = 100;
        else if (name == "watertower") sc = 70;
        else if (name == "Well") sc = 150;
        else if (name == "woodblock") sc = 150;
        else if (name == "worker_house") sc = 150;
        else if (name == "WorkerHouse") sc = 150;
        // Example: a total of 100 plus a "Bridge" worth 150 gives 250, which is then shown as the
        // text "250".
        _scores += sc;
        txtScores.text = _scores.ToString();
        HasChanges = true;
    }

    public virtual void CreateFirstList()
    {
        // Ten seeded entries in the same "name:points" format; Load falls back to this list when
        // the file cannot be read.
        records = new string[] {"Rebecca:1928764", "Daisy:1458344", "Robert:1101456", "Max:967456", "Samuel:765034", "Stephen:568391", "Kimberly:486924", "Anna:163075", "Benny:15547", "Kelly:7659"};
    }

    /// <summary>
    /// Finds the entry whose name part equals the active user's name and records its index; if no
    /// entry matches, it appends a new "name:0" entry for that user.
    /// </summary>
    public virtual void SetCurrentRecord()
    {
        for (int i = 0; i < records.Length; i++)
        {
            if ((records[i]).Substring(0, (records[i]).IndexOf(":")) == Players.instance.ActiveUser.name)
            {
                current = i;
                return;
            }
        }
        // AddArrays returns a new array with the new entry at the end, so current can point at the
        // last slot.
        records = (string[])RuntimeServices.AddArrays(typeof(string), records, new string[] {Players.instance.ActiveUser.name + ":" + 0});
        current = (records.Length - 1);
    }

    /// <summary>
    /// Rebuilds the whole entry from the user name and the parsed points plus inc, so an entry
    /// "player:300" with inc 50 becomes "player:350".
    /// </summary>
    public virtual void AddScore(int inc)
    {
        SetCurrentRecord();
        string dat = records[current];
        records[current] = Players.instance.ActiveUser.name + ":" + (UnityBuiltins.parseInt(dat.Substring(dat.IndexOf(":") + 1)) + inc).ToString();
    }

    public virtual string[] UserList()
    {
        // sorted and points are parallel copies, and records itself stays in its stored order.
        string[] sorted = new string[] {};
        int n;
        bool flag;
        int[] points = new int[] {};
        n = 0;
        while (n < records.Length)
        {
            string ss = (records[n]).Substring((records[n]).IndexOf(":") + 1);
            points = (int[])RuntimeServices.AddArrays(typeof(int), points, new int[] {UnityBuiltins.parseInt(ss)});
            sorted = (string[])RuntimeServices.AddArrays(typeof(string), sorted, new string[] {records[n]});
            n += 1;
        }
        // Bubble sort in descending order: each pass swaps neighbours whose points go up, and the
        // loop stops after a pass with no swaps. For example, [10, 30, 20] becomes [30, 20, 10] in
        // the first pass and the second pass confirms it. Equal scores are never swapped, so they
        // keep their stored order.
        while (true)
        {
            flag = false;
            n = 0;
            while (n < sorted.Length - 1)
            {
                if (points[n] < points[n + 1])
                {
                    int p = points[n + 1]
                    ;
                    points[n + 1] = points[n]
                    ;
                    points[n] = p;
                    // The string entry is swapped together with its points so both arrays stay
                    // aligned.
                    string s = sorted[n + 1]
                    ;
                    sorted[n + 1] = sorted[n]
                    ;
                    sorted[n] = s;
                    flag = true;
                }
                n++;
            }
            if (!flag)
            {
                break;
            }
        }
        return sorted;
    }

    public virtual void Load()
    {
        // The path is the application data folder, then companyName and productName folders, each
        // joined with LevelSerializer.slash.
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LevelSerializer.slash + LevelSerializer.companyName + LevelSerializer.slash + LevelSerializer.productName + LevelSerializer.slash;
        path.Replace("/", "\\");
        string fileName = path + "scores.txt";
        // Any exception while opening or reading, such as a missing file, replaces the records
        // with the seeded list.
        try
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
            string txt = sr.ReadToEnd();
            sr.Close();
            // Splitting on both '\n' and '\r' leaves an empty piece between the two characters of
            // each CRLF; the Empty check below drops those pieces and blank lines.
            string[] readscores = txt.Split(new char[] {"\n"[0], "\r"[0]});
            records = new string[] {};
            for (int n = 0; n < readscores.Length; n++)
            {
                string line = readscores[n];
                if (line == string.Empty) continue;
                records = (string[])RuntimeServices.AddArrays(typeof(string), records, new string[] {line});
            }
        }
        catch (Exception)
        {
            CreateFirstList();
        }
    }

    /// <summary>
    /// Overwrites scores.txt with one entry per line. There is no try block here, so an error
    /// opening the writer, for example a missing folder, reaches the caller.
    /// </summary>
    public virtual void Save()
    {
        string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + LevelSerializer.slash + LevelSerializer.companyName + LevelSerializer.slash + LevelSerializer.productName + LevelSerializer.slash;
        path.Replace("/", "\\");
        string fileName = path + "scores.txt";
        System.IO.StreamWriter sr = new System.IO.StreamWriter(fileName);
        for (int n = 0; n < records.Length; n++)
        {
            sr.WriteLine(records[n]);
        }
        sr.Close();
    }

    /// <summary>
    /// Add sets this flag to true; it is cleared only through this setter.
    /// </summary>
    public virtual bool HasChanges
    {
        get
        {
            return hasChanges;
        }
        set
        {
            hasChanges = value;
        }
    }
}
