/*
 * Keeps a user's progress as serialized byte blobs, one per controller, and moves them between the
 * controllers and the active user's profile file. Save fills each blob from its controller's
 * object tree and then serializes this object's own tree, which carries the blobs, to the file.
 * Load reads that tree back, and AfterLoad feeds each non-empty blob to its controller. NewGame
 * empties the blobs and resets the controllers, and it is also the fallback when there is no file
 * or the file fails to load. Quitting outside the editor ends the process, in survey mode after
 * opening a link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Debug = UnityEngine.Debug;

[Serializable]
public class UserSettings : MonoBehaviour
{
        [NonSerialized]
        ///Синглтоныч - Контроллер профиля
        public static UserSettings instance;

        public byte[] MapProgress;

        public byte[] ShopProgress;

        public byte[] CEProgress;

        public byte[] CEMapProgress;

        public byte[] AchievementsProgress;

        public virtual void Awake()
    {
        instance = this;
    }

        public virtual void Start()
    {
        // Stored preferences are wiped at startup whenever EditorDisabled is set.
        if (GameModes.instance.EditorDisabled) PlayerPrefs.DeleteAll();
    }

        public virtual string slash
    {
        get
        {
            return "\\";
        }
    }

        public virtual void NewGame()
    {
        this.MapProgress = new byte[] { };

        this.ShopProgress = new byte[] { };

        this.CEProgress = new byte[] { };

        this.CEMapProgress = new byte[] { };

        this.AchievementsProgress = new byte[] { };

        // Сброс данных
        iUI.instance.Difficult = -1;
        MapController.instance.Reset();
        // Achievements resets in a coroutine, so that reset may finish after NewGame returns.
        StartCoroutine(Achievements.instance.Reset());
        if (GameModes.instance.CE) CEController.instance.Reset();
        if (ShopController.instance) ShopController.instance.Reset();
    }

    ///Загрузка
    public virtual void Load()
    {
        if (Players.instance.ActiveUser == null)
        {
            Debug.Log("пользователь не установлен");
            return;
        }
        bgMusic.inst.setVolMus();
        string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + slash + LevelSerializer.companyName + slash + LevelSerializer.productName + slash;
        profileFolder.Replace("/", "\\");
        // If the file exists it is loaded. If it does not exist, a fresh game is started and
        // AfterLoad runs on the empty blobs.
        if (File.Exists(profileFolder + Players.instance.ActiveUser.filename))
        {
            // A false result is treated as corrupt data: the user is told once the menu opens,
            // progress is reset, and HasChanges is forced on so that Save does not return early
            // and the reset state is written.
            if (LevelSerializer.LoadObjectTreeFromFile(Players.instance.ActiveUser.filename, new LevelSerializer.OnDeserialized(AfterLoad)) == false)
            {
                StartCoroutine(ShowNotification());
                NewGame();
                ScoreController.instance.HasChanges = true;
                Save();
            }
        }
        else
        {
            NewGame();
            AfterLoad();
        }
    }

    public virtual IEnumerator ShowNotification()
    {
        // Waits one frame at a time until the menu is open, so the notification is not shown
        // behind other screens.
        while (!MenuController.instance.MenuOpen)
        {
            yield return null;
        }
        iUI.instance.ShowNotification("UI.CorruptSaveData");
    }

    ///Сохранение
    public virtual void Save()
    {

        if (Players.instance.ActiveUser == null) return;
        // Nothing is written unless ScoreController reports changes, and a successful save clears
        // that flag again.
        if (!ScoreController.instance.HasChanges) return;
        if (Players.instance.ActiveUser.filename == string.Empty) return;


        // Отвечает два и более обьекта, меняется состояние внутри обьекта
        AchievementsProgress = LevelSerializer.SaveObjectTree(Achievements.instance.gameObject);

        // Отвечает два и более обьекта, меняется состояние внутри обьекта
        MapProgress = LevelSerializer.SaveObjectTree(MapController.instance.gameObject);

        if (ShopController.instance) ShopProgress = LevelSerializer.SaveObjectTree(ShopController.instance.gameObject);

        if (GameModes.instance.CE) CEProgress = LevelSerializer.SaveObjectTree(CEController.instance.gameObject);

        // This object's tree holds the blob fields, so they must be refilled above before this
        // line.
        LevelSerializer.SaveObjectTreeToFile(Players.instance.ActiveUser.filename, gameObject);

        ScoreController.instance.Save();
        ScoreController.instance.HasChanges = false;

    }

    ///Обработчики событий загрузки.
    public virtual void AfterLoad()
    {
        // Each blob is restored only when it holds data, so empty blobs after NewGame leave the
        // controllers in their reset state.
        if (ShopController.instance && ShopProgress != null && ShopProgress.Length != 0)
            LevelSerializer.LoadObjectTree(ShopProgress, OnDeserializedShop);

        if (AchievementsProgress != null && AchievementsProgress.Length != 0)
            LevelSerializer.LoadObjectTree(AchievementsProgress, OnDeserializedAchievements);

        // CheckChain runs either way: directly when there is no map data, or from
        // OnDeserializedMap after the map is restored.
        if (MapProgress != null && MapProgress.Length != 0)
            LevelSerializer.LoadObjectTree(MapProgress, OnDeserializedMap);
        else MenuController.instance.CheckChain();

        if (GameModes.instance.CE && CEProgress != null && CEProgress.Length != 0)
        {
            LevelSerializer.LoadObjectTree(CEProgress, OnDeserializedCE);
        }
        // Scores are loaded after the controllers' restore calls have been issued.
        ScoreController.instance.Load();
    }

    public virtual void OnDeserializedAchievements()
    {
    }

    public virtual void OnDeserializedMap()
    {
        MenuController.instance.CheckChain();
        MapController.instance.AfterLoad();
    }

    public virtual void OnDeserializedShop()
    {
    }

    public virtual void OnDeserializedCE()
    {
        if (GameModes.instance.CE) CEController.instance.OnDeserialized();
    }

    public virtual void OnDeserializedCEMap()
    {
    }

    // Выход
    public virtual void OnApplicationQuit()
    {
        // In the editor quitting is left alone: no preference wipe and no kill.
        if (Application.isEditor) return;
        if (!GameModes.instance.Survey)
        {
            if (GameModes.instance.EditorDisabled) PlayerPrefs.DeleteAll();
            Process.GetCurrentProcess().Kill();
        }
        else
        {
            //открыть в браузере ссылку из файла survey.txt
            try
            {
                // Only the first line of survey.txt in streaming assets is opened. Any exception
                // is swallowed so that the process is still ended below.
                StreamReader sr = new StreamReader(Application.streamingAssetsPath + "/survey.txt");
                string link = sr.ReadLine();
                sr.Close();
                Application.OpenURL(link);
            }
            catch (Exception) { }

            if (Application.isEditor == false)
            {
                if (GameModes.instance.EditorDisabled) PlayerPrefs.DeleteAll();
                Process.GetCurrentProcess().Kill();
            }
        }

    }
}
