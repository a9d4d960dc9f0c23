/*
 * Runs and edits scripted cutscenes ("cinemations"), each a named list of timed events: fades,
 * camera moves, unit actions and dialogue lines. Show or the editor's Play button starts the Play
 * coroutine, which advances a clock and hands each event to PlayEvent once the clock passes its
 * start. HideUI and ShowUI slide the HUD panels out and back around playback when intros are
 * enabled, and the shared fading flag makes Play wait for them. windowEditor and its sub-editors
 * build events in four reusable buffers (camEv, uniEv, diaEv, fadEv), which are then added to or
 * replace entries on the active cutscene's timeline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CinemaController : MonoBehaviour {
    [System.NonSerialized]
    public static CinemaController instance;

    private string[] cinemaStrTypes = new string[] { "Fade", "Камера", "Юнит", "Диалог" };
    /// <summary>
    /// Index into cinemaStrTypes chosen in the editor's type grid; -1 means no type is chosen and
    /// the parameter panel stays empty.
    /// </summary>
    private int cinemaStrType = -1;
    private string[] unitStrTypes = new string[] { "Аэрин", "Работник", "Лекарь", "Грифон", "Мортесса", "Корабль", "Троль", "Орк", "Энт", "Жители", "Ети", "Герцог" };
    private string[] unitStrAnimTypes = new string[] { "стоять", "идти", "анимация", "поворот" };
    private string[] unitStrAnimAerinTypes = new string[] { "idle", "talk", "happy", "spell" };
    private string[] unitStrAnimSonyaTypes = new string[] { "idle", "talk", "happy", "spell" };
    private string[] unitStrAnimWorkerTypes = new string[] { "idle", "talk", "happy" };
    private string[] unitStrAnimMirtessaTypes = new string[] { "idle", "talk", "heal" };
    private string[] unitStrAnimGryphonTypes = new string[] { "idle", "landing", "attack" };
    private string[] unitStrAnimMortessTypes = new string[] { "idle", "hand", "laugh", "spell", "talk" };
    private string[] unitStrAnimShipTypes = new string[0];
    private string[] unitStrAnimTrollTypes = new string[] { "idle", "run" };
    private string[] unitStrAnimOrkTypes = new string[0];
    private string[] unitStrAnimAntTypes = new string[0];
    private string[] unitStrAnimCitizenTypes = new string[0];
    private string[] unitStrAnimYetiTypes = new string[] { "stay", "stone" };
    private string[] unitStrAnimDukeTypes = new string[] { "idle", "laugh", "fear", "corona", "talk" };
    private Rect windowRect = new Rect(300, 238, 1024, 530);
    /// <summary>
    /// Playback clock in seconds since the cutscene started, built from Time.deltaTime; also drives
    /// the editor's timeline slider.
    /// </summary>
    private float timePos;
    private bool cinemaPlaying;
    /// <summary>
    /// Set by the Stop button to end Play's loop early; Play clears it at start and sets it again
    /// when done.
    /// </summary>
    private bool cinemaStop;
    private bool cinemaPause;
    /// <summary>
    /// Every cutscene known to the controller; grown one slot at a time by NewCinema and AddCinema.
    /// </summary>
    public Cinemation[] cinemations = new Cinemation[0];
    /// <summary>
    /// Index of the cutscene being edited or played, or -1 when none is chosen.
    /// </summary>
    public int cinemationActive;
    /// <summary>
    /// Points at whichever of the four buffers below matches the chosen type, so the add and
    /// replace buttons work on one reference.
    /// </summary>
    private CinemaEvent actEv;
    private CinemaEvent camEv;
    private CinemaEvent uniEv;
    private CinemaEvent diaEv;
    private CinemaEvent fadEv;
    /// <summary>
    /// Index of the highlighted timeline entry in the active cutscene, or -1 when nothing is
    /// selected.
    /// </summary>
    private int cinemaSelected = -1;
    private int pickupPos;
    /// <summary>
    /// When true, Play and PlayEvent stop yielding between steps, so the rest of a cutscene runs
    /// within the current frame.
    /// </summary>
    private bool skip;
    /// <summary>
    /// True while HideUI or ShowUI is animating; Play waits on it before and after the event loop.
    /// </summary>
    private bool fading;

    public void Awake() {
        instance = this;
    }

    public void Start() {
        // No cutscene is active until Show, NewCinema or the editor picks one.
        cinemationActive = -1;
        // One buffer per event type, kept for the whole session and replaced by an existing event
        // when its row is clicked on the timeline.
        camEv = new CinemaEvent(cinemaTypes.cameraMove);
        uniEv = new CinemaEvent(cinemaTypes.unitMove);
        diaEv = new CinemaEvent(cinemaTypes.dialogue);
        fadEv = new CinemaEvent(cinemaTypes.fade);
        cinemaPlaying = false;
        cinemaPause = false;
        cinemaStop = true;
    }

    public void Load() {
    }

    public bool IsPlaying {
        get {
            // A paused cutscene counts as not playing.
            return cinemaPlaying && !cinemaPause;
        }
    }

    /// <summary>
    /// Calls the UpdateState callback on every building that is a UnitComponent and has a callback
    /// set; other buildings are skipped.
    /// </summary>
    public void UpdateUnitBuildings() {
        BuildingComponent[] buildings = BuildingsController.instance.Buildings;
        for (int i = 0; i < buildings.Length; i++) {
            if ((buildings[i] as UnitComponent) != null && buildings[i].UpdateState != null) {
                buildings[i].UpdateState.Invoke();
            }
        }
    }

    /// <summary>
    /// Appends an unnamed, empty cutscene and makes it the active one, ready to be named in the
    /// editor.
    /// </summary>
    public void NewCinema() {
        Cinemation cinemation = new Cinemation();
        cinemation.cinema = new UnityScript.Lang.Array();
        cinemation.name = string.Empty;
        System.Array.Resize(ref cinemations, cinemations.Length + 1);
        cinemations[cinemations.Length - 1] = cinemation;
        cinemationActive = cinemations.Length - 1;
    }

    /// <summary>
    /// Unlike NewCinema, leaves cinemationActive unchanged and returns the new cutscene so the
    /// caller can fill its event list.
    /// </summary>
    public Cinemation AddCinema(string name, int timeLength) {
        Cinemation cinemation = new Cinemation();
        cinemation.cinema = new UnityScript.Lang.Array();
        cinemation.name = name;
        cinemation.timeLength = timeLength;
        System.Array.Resize(ref cinemations, cinemations.Length + 1);
        cinemations[cinemations.Length - 1] = cinemation;
        return cinemation;
    }

    /// <summary>
    /// Resets playback flags and drops every cutscene, leaving no active index.
    /// </summary>
    public void Clear() {
        cinemaPlaying = false;
        cinemaPause = false;
        cinemaStop = true;
        cinemationActive = -1;
        cinemations = new Cinemation[0];
    }

    /// <summary>
    /// True when any cutscene's name exactly matches cmd.
    /// </summary>
    public bool IsThere(string cmd) {
        for (int i = 0; i < cinemations.Length; i++) {
            if (cinemations[i].name == cmd) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts the first cutscene named cmd that has not been viewed yet, and only when nothing is
    /// playing; Play marks it viewed, so each cutscene plays through Show at most once.
    /// </summary>
    public void Show(string cmd) {
        GameModes.Log(cmd);
        for (int i = 0; i < cinemations.Length; i++) {
            if (!cinemaPlaying && cinemations[i].name == cmd && !cinemations[i].view) {
                cinemationActive = i;
                StartCoroutine(Play());
                break;
            }
        }
    }

    public void OnGUI() {
    }

    /// <summary>
    /// Draws the cutscene editor: a header with name, delete, play/pause, stop and length, a type
    /// picker with its parameter panel and add/replace buttons, and the timeline rows.
    /// </summary>
    public void windowEditor() {
        if (cinemations.Length == 0) {
            GUILayout.Box("в текущем уровне нет созданных анимаций");
            return;
        }
        // An index left over from a deleted cutscene is cleared here before it is used.
        if (cinemations.Length <= cinemationActive) {
            cinemationActive = -1;
        }
        if (cinemationActive == -1) {
            GUILayout.Box("выберите анимацию");
            return;
        }

        GUILayout.BeginHorizontal();
        cinemations[cinemationActive].name = GUILayout.TextField(cinemations[cinemationActive].name, GUILayout.Width(350));
        GUILayout.Space(20);
        if (GUILayout.Button("Удалить", GUILayout.Width(70))) {
            // Rebuilds the array without the active entry; returning right away stops the rest of
            // the window from indexing the shortened array this frame, and the length check above
            // clears a stale index next frame.
            List<Cinemation> remaining = new List<Cinemation>();
            for (int i = 0; i < cinemations.Length; i++) {
                if (i != cinemationActive) {
                    remaining.Add(cinemations[i]);
                }
            }
            cinemations = remaining.ToArray();
            return;
        }

        GUILayout.FlexibleSpace();
        if (!cinemaPlaying) {
            if (GUILayout.Button("Play", GUILayout.Width(70))) {
                StartCoroutine(Play());
            }
        } else if (GUILayout.Button(!cinemaPause ? "Pause" : "Continue", GUILayout.Width(70))) {
            cinemaPause = !cinemaPause;
        }
        if (GUILayout.Button("Stop", GUILayout.Width(70))) {
            cinemaStop = true;
        }
        GUILayout.Space(10);
        // Length is typed in and parsed each frame; it sets the timeline scale and Play's end
        // time.
        cinemations[cinemationActive].timeLength = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextArea(cinemations[cinemationActive].timeLength.ToString(), GUILayout.Width(50)));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Добавить анимацию: ", GUILayout.Width(150));
        cinemaStrType = GUILayout.SelectionGrid(cinemaStrType, cinemaStrTypes, cinemaStrTypes.Length, GUILayout.Width(400));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical(GUILayout.Width(300));
        GUILayout.Box("параметры");
        // Picks the buffer for the chosen type; only unit and dialogue types draw a parameter
        // editor here.
        if (cinemaStrType == 0) {
            actEv = fadEv;
        } else if (cinemaStrType == 1) {
            actEv = camEv;
        } else if (cinemaStrType == 2) {
            uniEditor();
            actEv = uniEv;
        } else if (cinemaStrType == 3) {
            dialogueEditor();
            actEv = diaEv;
        }

        if (cinemaStrType != -1) {
            Color prevBackground = GUI.backgroundColor;
            GUI.backgroundColor = Color.green;
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("добавить")) {
                // The buffer is added to the timeline and the new last entry becomes the
                // selection.
                cinemations[cinemationActive].cinema.Add(actEv);
                cinemaSelected = cinemations[cinemationActive].cinema.length - 1;
            }
            // Clears a selection that points past the end after entries were removed.
            if (cinemations[cinemationActive].cinema.length <= cinemaSelected) {
                cinemaSelected = -1;
            }
            if (cinemaSelected > -1) {
                // Replace is offered only when the selected entry has the same type as the current
                // buffer, so an event cannot change type in place.
                if (((CinemaEvent)cinemations[cinemationActive].cinema[cinemaSelected]).type == actEv.type && GUILayout.Button("заменить")) {
                    cinemations[cinemationActive].cinema[cinemaSelected] = actEv;
                }
            }
            GUILayout.EndHorizontal();
            GUI.backgroundColor = prevBackground;
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical(GUILayout.Width(600));
        GUILayout.BeginHorizontal();
        GUILayout.Box("таймлайн");
        if (cinemaSelected > -1) {
            // Up and down swap the selected entry with its neighbour and move the selection with
            // it; the bounds checks hide up on the first row and down on the last.
            if (cinemaSelected > 0 && GUILayout.Button("up", GUILayout.Width(50))) {
                object moved = cinemations[cinemationActive].cinema[cinemaSelected];
                cinemations[cinemationActive].cinema[cinemaSelected] = cinemations[cinemationActive].cinema[cinemaSelected - 1];
                cinemations[cinemationActive].cinema[cinemaSelected - 1] = moved;
                cinemaSelected--;
            }
            if (cinemaSelected < cinemations[cinemationActive].cinema.length - 1 && GUILayout.Button("down", GUILayout.Width(50))) {
                object moved = cinemations[cinemationActive].cinema[cinemaSelected];
                cinemations[cinemationActive].cinema[cinemaSelected] = cinemations[cinemationActive].cinema[cinemaSelected + 1];
                cinemations[cinemationActive].cinema[cinemaSelected + 1] = moved;
                cinemaSelected++;
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Space(23);
        GUILayout.HorizontalSlider(timePos, 0, cinemations[cinemationActive].timeLength, GUILayout.Width(650));
        GUILayout.EndHorizontal();

        // Each row shows a select button, an indent and a box scaled to the cutscene length; with
        // timeLength 20, an event with start 5 and length 2 gets a 162.5 px indent and a 65 px
        // box.
        for (int h = 0; h < cinemations[cinemationActive].cinema.length; h++) {
            CinemaEvent ev = (CinemaEvent)cinemations[cinemationActive].cinema[h];
            GUILayout.BeginHorizontal();
            Color prevColor = GUI.backgroundColor;
            GUIStyle style = new GUIStyle(GUI.skin.button);
            if (cinemaSelected == h) {
                GUI.backgroundColor = Color.blue;
            }
            // Selecting a row loads that event into its type's buffer and switches the type grid,
            // so later edits and replace act on it.
            if (GUILayout.Button(".", style)) {
                cinemaSelected = h;
                if (ev.type == cinemaTypes.cameraMove) {
                    camEv = ev;
                    cinemaStrType = 1;
                } else if (ev.type == cinemaTypes.unitMove) {
                    uniEv = ev;
                    // Unit keys take the form name#index; when the key splits into exactly two
                    // parts, that building is selected in the level editor so uniEditor can read
                    // it back.
                    if (uniEv.unitType.IndexOf("#") > 0) {
                        string[] parts = uniEv.unitType.Split('#');
                        if (parts.Length == 2) {
                            string buildingName = parts[0];
                            int buildingIndex = UnityScript.Lang.UnityBuiltins.parseInt(parts[1]);
                            EditorController.instance.BuildingSelect(BuildingsController.instance.GetBuildingByIndex(buildingName, buildingIndex).gameObject);
                        }
                    }
                    cinemaStrType = 2;
                } else if (ev.type == cinemaTypes.dialogue) {
                    diaEv = ev;
                    cinemaStrType = 3;
                } else if (ev.type == cinemaTypes.fade) {
                    fadEv = ev;
                    cinemaStrType = 0;
                }
            }
            GUI.backgroundColor = prevColor;
            GUILayout.Space(650f / cinemations[cinemationActive].timeLength * ev.start);
            GUILayout.Box(ev.text(), GUILayout.Height(20), GUILayout.Width(650f / cinemations[cinemationActive].timeLength * ev.length));
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("x")) {
                // Removing an entry clears the selection, since the indices after it shift down by
                // one.
                cinemations[cinemationActive].cinema.RemoveAt(h);
                cinemaSelected = -1;
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    public void camEditor() {
        GUILayout.Box("камера");
    }

    public void Update() {
    }

    /// <summary>
    /// Edits the unit buffer for the building selected in the level editor; it needs waypoints to
    /// exist and the building to be both an ICinemaUnit and a BuildingComponent.
    /// </summary>
    public void uniEditor() {
        if (WayPointsController.instance.WayPoints.Length == 0) {
            GUILayout.Label("Нет путевых точек.\nСоздайте или загрузите уровень.");
            return;
        }
        ICinemaUnit unit = EditorController.instance.SelectedBuilding as ICinemaUnit;
        if (unit == null) {
            GUILayout.Box("юнит не подготовлен для анимации");
            return;
        }
        BuildingComponent building = unit as BuildingComponent;
        if (building == null) return;

        string prevUnitType = uniEv.unitType;
        // The key joins the building's name and its index in BuildingsController, e.g. a building
        // named Mill at index 3 gives Mill#3; PlayEvent splits it on # to find the building again.
        uniEv.unitType = building.building.Name + "#" + BuildingsController.instance.GetBuildingIndex(building);
        // Picking a different unit resets the action to stay with waypoints 0 and no animation, so
        // settings meant for the old unit are not carried over.
        if (prevUnitType != uniEv.unitType) {
            print("сменился юнит");
            uniEv.unitAnimType = unitAnimTypes.stay;
            uniEv.unitStartWP = 0;
            uniEv.unitEndWP = 0;
            uniEv.unitAnimation = -1;
        }
        GUILayout.Box(uniEv.unitType);
        GUILayout.Label("старт:");
        uniEv.start = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(uniEv.start.ToString()));

        GUILayout.BeginHorizontal();
        Color prevColor = GUI.backgroundColor;
        // The button for the current action is drawn blue; each button sets the action, and the
        // matching fields are drawn below.
        GUI.backgroundColor = uniEv.unitAnimType != unitAnimTypes.stay ? prevColor : Color.blue;
        if (GUILayout.Button("встать:")) uniEv.unitAnimType = unitAnimTypes.stay;
        GUI.backgroundColor = uniEv.unitAnimType != unitAnimTypes.go ? prevColor : Color.blue;
        if (GUILayout.Button("идти:")) uniEv.unitAnimType = unitAnimTypes.go;
        GUI.backgroundColor = uniEv.unitAnimType != unitAnimTypes.anim ? prevColor : Color.blue;
        if (GUILayout.Button("анимация:")) uniEv.unitAnimType = unitAnimTypes.anim;
        GUI.backgroundColor = prevColor;
        GUILayout.EndHorizontal();

        unitAnimTypes animType = uniEv.unitAnimType;
        // Stay takes one waypoint index, go takes a start and an end waypoint, and anim picks an
        // index from the unit's own state list.
        if (animType == unitAnimTypes.stay) {
            GUILayout.BeginHorizontal();
            GUILayout.Box("в:");
            uniEv.unitStartWP = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(uniEv.unitStartWP.ToString()));
            GUILayout.EndHorizontal();
        } else if (animType == unitAnimTypes.go) {
            GUILayout.BeginHorizontal();
            GUILayout.Box("из:");
            uniEv.unitStartWP = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(uniEv.unitStartWP.ToString()));
            GUILayout.Box("в:");
            uniEv.unitEndWP = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(uniEv.unitEndWP.ToString()));
            GUILayout.EndHorizontal();
        } else if (animType == unitAnimTypes.anim) {
            uniEv.unitAnimation = GUILayout.SelectionGrid(uniEv.unitAnimation, unit.GetStates(), 2);
            GUI.backgroundColor = prevColor;
        }

        // Units flagged as gameplay units also store how to run (gptype 0 or 1) and what to do
        // after the cutscene (gpback 0 to 3), which PlayEvent copies onto the unit.
        if (!Boo.Lang.Runtime.RuntimeServices.ToBool(unit.GameplayUnit)) return;
        prevColor = GUI.color;
        GUI.color = Color.yellow;
        GUILayout.Box("настройки игрового юнита");
        GUILayout.BeginHorizontal();
        GUILayout.Box("бежать как:");
        uniEv.gptype = GUILayout.Toolbar(uniEv.gptype, new string[] { "юнит", "дом" });
        GUILayout.EndHorizontal();
        GUILayout.Box("действие после катсцены:");
        uniEv.gpback = GUILayout.SelectionGrid(uniEv.gpback, new string[] { "продолжить", "вернуть и продолжить", "сброс", "вернуть и сброс" }, 2);
        GUI.color = prevColor;
    }

    /// <summary>
    /// Edits start and length of the fade buffer, both parsed from text fields each frame.
    /// </summary>
    public void fadeEditor() {
        GUILayout.Box("фэйд");
        GUILayout.Label("старт:");
        fadEv.start = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(fadEv.start.ToString()));
        GUILayout.Label("длительность:");
        fadEv.length = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(fadEv.length.ToString()));
    }

    /// <summary>
    /// Edits the dialogue buffer: start time, text, and the auto-switch toggle.
    /// </summary>
    public void dialogueEditor() {
        GUILayout.Box("диалог");
        GUILayout.Label("старт:");
        diaEv.start = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(diaEv.start.ToString()));
        GUILayout.Label("текст:");
        diaEv.dialogueText = GUILayout.TextField(diaEv.dialogueText);
        diaEv.dialogueAutoSwitch = GUILayout.Toggle(diaEv.dialogueAutoSwitch, "авто.переключение");
    }

    public IEnumerator Play() {
        // Only one playback runs at a time; a second call ends at once.
        if (cinemaPlaying) yield break;
        cinemaPlaying = true;
        skip = false;
        // With intros enabled the HUD slides out first, and the fading wait below holds playback
        // until that finishes.
        if (config.showIntro) StartCoroutine(HideUI());
        while (fading) yield return null;

        // Every ResDropped object in the scene is told to FastAway before the cutscene begins.
        ResDropped[] resdropped = (ResDropped[])Object.FindObjectsOfType(typeof(ResDropped));
        for (int i = 0; i < resdropped.Length; i++) {
            resdropped[i].FastAway();
        }
        // Extra step for one cutscene name on one level only: units are switched to idle.
        if (cinemations[cinemationActive].name == "stop" && GameController.instance.LevelName == "el7level3") {
            UnitsController.instance.IdleAnim();
        }
        cinemaStop = false;
        timePos = 0;

        CinemaEvent cinemaEvent;
        // Marking the cutscene viewed keeps Show from starting it again; every event's view flag
        // is cleared so each fires once in this run.
        cinemations[cinemationActive].view = true;
        for (int n = 0; n < cinemations[cinemationActive].cinema.length; n++) {
            cinemaEvent = (CinemaEvent)cinemations[cinemationActive].cinema[n];
            cinemaEvent.view = false;
            cinemations[cinemationActive].cinema[n] = cinemaEvent;
        }

        while (!cinemaStop && timePos < cinemations[cinemationActive].timeLength) {
            // Time advances only while no dialogue is open and playback is not paused, unless skip
            // forces it past both.
            if ((!Dialogue.instance.IsShown() && !cinemaPause) || skip) {
                timePos += Time.deltaTime;
                for (int n = 0; n < cinemations[cinemationActive].cinema.length; n++) {
                    cinemaEvent = (CinemaEvent)cinemations[cinemationActive].cinema[n];
                    // An event fires once, on the first step where the clock is past its start; an
                    // event starting at 0 fires on the first step.
                    if (!cinemaEvent.view && timePos > cinemaEvent.start) {
                        StartCoroutine(PlayEvent(cinemaEvent));
                        cinemaEvent.view = true;
                        cinemations[cinemationActive].cinema[n] = cinemaEvent;
                    }
                }
            }
            // Without skip this waits a frame per step; with skip the loop keeps adding the same
            // deltaTime until timeLength is reached, firing all remaining events at once.
            if (!skip) yield return null;
        }
        // One extra frame passes before the HUD comes back and the state is reset.
        yield return null;

        if (config.showIntro) StartCoroutine(ShowUI());
        while (fading) yield return null;
        // Reset to the stopped state so Show and the editor's Play button can start a cutscene
        // again.
        timePos = 0;
        cinemaPlaying = false;
        cinemaStop = true;
        cinemaPause = false;
    }

    /// <summary>
    /// Carries out one timeline event; Play starts it as its own coroutine, so events overlap
    /// freely.
    /// </summary>
    public IEnumerator PlayEvent(CinemaEvent @event) {
        float tmr = 0;
        if (@event.type == cinemaTypes.cameraMove) {
            // A camera event waits a frame, then, unless skipping, for any open dialogue, then
            // runs a 0 to 1 timer over event.length seconds; with length 2 and no pause it ends
            // after about 2 s, or earlier on Stop.
            yield return null;
            if (!skip) {
                while (Dialogue.instance.IsShown()) yield return null;
            }
            while (tmr < 1 && !cinemaStop) {
                if (!cinemaPause) tmr += Time.deltaTime / @event.length;
                if (!skip) yield return null;
            }
        } else if (@event.type == cinemaTypes.unitMove) {
            // The unit key is split back into building name and index; a malformed key, a missing
            // building or a non-cinema building ends the event with no effect.
            string[] buildingNameAndIndex = @event.unitType.Split('#');
            if (buildingNameAndIndex.Length != 2) yield break;
            string buildingName = buildingNameAndIndex[0];
            int buildingIndex = UnityScript.Lang.UnityBuiltins.parseInt(buildingNameAndIndex[1]);
            BuildingComponent building = BuildingsController.instance.GetBuildingByIndex(buildingName, buildingIndex);
            if (building == null) yield break;
            ICinemaUnit unit = building as ICinemaUnit;
            if (unit == null) yield break;
            // Gameplay settings are copied onto the unit before the action, so they apply to the
            // move that follows.
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(unit.GameplayUnit)) {
                unit.GameplayUnitType = @event.gptype;
                unit.GameplayUnitBack = @event.gpback;
            }
            unitAnimTypes animType = @event.unitAnimType;
            if (animType == unitAnimTypes.stay) {
                unit.Stay(WayPointsController.instance.GetByIndex(@event.unitStartWP));
            } else if (animType == unitAnimTypes.go) {
                // Run reports whether the unit can go between the two waypoints; a refusal is only
                // logged.
                if (!unit.Run(WayPointsController.instance.GetByIndex(@event.unitStartWP), WayPointsController.instance.GetByIndex(@event.unitEndWP))) {
                    print(unit + " - can not go.");
                }
            } else if (animType == unitAnimTypes.anim) {
                unit.SetState(@event.unitAnimation);
            } else {
                Debug.Log("no unit state in cinema");
            }
        } else if (@event.type == cinemaTypes.dialogue) {
            // Dialogue lines are dropped while skipping, so a skipped cutscene never opens a
            // dialogue.
            if (!skip) Dialogue.instance.CinemaShow(@event.dialogueText);
        }
    }

    /// <summary>
    /// Restores the HUD: switches back to level music, closes any dialogue, then eases each panel
    /// from its hidden to its shown position.
    /// </summary>
    public IEnumerator ShowUI() {
        fading = true;
        bgMusic.inst.stop("el2_dialogs_theme");
        CallSound.instance.PlayLevelMusic();
        Dialogue.instance.FastClose();
        Transform uiRoot = iUI.instance.transform;
        RectTransform panel_res = uiRoot.Find("root/upperPanel").GetComponent<RectTransform>();
        tk2dCameraAnchor panel_bonus = uiRoot.Find("root/bonuses").GetComponent<tk2dCameraAnchor>();
        RectTransform panel_tasks = uiRoot.Find("root/upperPanel/panel/tasksBar").GetComponent<RectTransform>();
        // The crafting panel moves only when it has a child; its first child is the one animated.
        RectTransform panel_craft = null;
        if (uiRoot.Find("root/CraftingPanel").childCount > 0) {
            panel_craft = uiRoot.Find("root/CraftingPanel").GetChild(0).GetComponent<RectTransform>();
        }
        float tmr = 0;
        // The timer grows by twice deltaTime, so the slide lasts about half a second; SmoothStep
        // eases each position between its two ends.
        while (tmr < 1) {
            tmr += Time.deltaTime * 2;

            Vector3 resPos = panel_res.anchoredPosition3D;
            resPos.y = Mathf.SmoothStep(55, -76, tmr);
            panel_res.anchoredPosition3D = resPos;

            Vector2 bonusOffset = panel_bonus.AnchorOffsetPixels;
            bonusOffset.x = Mathf.SmoothStep(50, -40, tmr);
            panel_bonus.AnchorOffsetPixels = bonusOffset;

            Vector3 tasksPos = panel_tasks.anchoredPosition3D;
            tasksPos.y = Mathf.SmoothStep(-880, -706, tmr);
            panel_tasks.anchoredPosition3D = tasksPos;

            if (panel_craft != null) {
                Vector3 craftPos = panel_craft.anchoredPosition3D;
                craftPos.y = Mathf.SmoothStep(120, 0, tmr);
                panel_craft.anchoredPosition3D = craftPos;
            }
            yield return null;
        }
        // Each HUD restore also adds one to this achievement counter.
        Achievements.instance.AchievementsInc("ach_Beginner", 1);
        // Clearing the flag lets Play finish resetting its state.
        fading = false;
    }

    /// <summary>
    /// Mirror of ShowUI: stops level music, starts the dialogue theme, and eases the same panels
    /// from their shown to their hidden positions over about half a second.
    /// </summary>
    public IEnumerator HideUI() {
        fading = true;
        CallSound.instance.StopLevelMusic();
        bgMusic.inst.play("el2_dialogs_theme", true);
        Transform uiRoot = iUI.instance.transform;
        RectTransform panel_res = uiRoot.Find("root/upperPanel").GetComponent<RectTransform>();
        tk2dCameraAnchor panel_bonus = uiRoot.Find("root/bonuses").GetComponent<tk2dCameraAnchor>();
        RectTransform panel_tasks = uiRoot.Find("root/upperPanel/panel/tasksBar").GetComponent<RectTransform>();
        RectTransform panel_craft = null;
        if (uiRoot.Find("root/CraftingPanel").childCount > 0) {
            panel_craft = uiRoot.Find("root/CraftingPanel").GetChild(0).GetComponent<RectTransform>();
        }
        float tmr = 0;
        while (tmr < 1) {
            tmr += Time.deltaTime * 2;

            Vector3 resPos = panel_res.anchoredPosition3D;
            resPos.y = Mathf.SmoothStep(-76, 55, tmr);
            panel_res.anchoredPosition3D = resPos;

            Vector2 bonusOffset = panel_bonus.AnchorOffsetPixels;
            bonusOffset.x = Mathf.SmoothStep(-40, 50, tmr);
            panel_bonus.AnchorOffsetPixels = bonusOffset;

            Vector3 tasksPos = panel_tasks.anchoredPosition3D;
            tasksPos.y = Mathf.SmoothStep(-706, -880, tmr);
            panel_tasks.anchoredPosition3D = tasksPos;

            if (panel_craft != null) {
                Vector3 craftPos = panel_craft.anchoredPosition3D;
                craftPos.y = Mathf.SmoothStep(0, 120, tmr);
                panel_craft.anchoredPosition3D = craftPos;
            }
            yield return null;
        }
        fading = false;
    }

    /// <summary>
    /// Sets the skip flag for the current playback; Play and PlayEvent read it and stop waiting
    /// between frames.
    /// </summary>
    public void Skip() {
        skip = true;
    }
}
