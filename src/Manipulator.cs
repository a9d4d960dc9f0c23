/*
 * Runs timed commands against buildings next to chosen waypoints and provides an in-game editor to
 * set them up. Each ManipulatedPoint pairs a waypoint index with a command string; the list and
 * its interval live in the owning building's current level params. In play, Update counts the
 * timer down, and ExecuteCommand runs one point per tick in round-robin order. It applies UP,
 * DOWN, LEVELn, DELETE, LOCK or UNLOCK to every building connected to that point's waypoint. In
 * the editor, Editor draws a row per point and writes edits back, while SelectedWayPoint stores a
 * clicked waypoint index into the row chosen for picking.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Holds a waypoint index and a command; index -1 means no waypoint, so ExecuteCommand finds no
/// buildings for the point.
/// </summary>
[Serializable]
public class ManipulatedPoint
{
    private int pointIndex;
    /// <summary>
    /// Either one of the names ExecuteCommand checks for or any other text, which matches no branch
    /// and changes nothing.
    /// </summary>
    private string pointCommand;

    public ManipulatedPoint(int pointIndex, string pointCommand)
    {
        this.pointIndex = pointIndex;
        this.pointCommand = pointCommand;
    }

    public virtual int PointIndex
    {
        get
        {
            return this.pointIndex;
        }
        set
        {
            this.pointIndex = value;
        }
    }

    public virtual string PointCommand
    {
        get
        {
            return this.pointCommand;
        }
        set
        {
            this.pointCommand = value;
        }
    }
}

[Serializable]
public class ManipulatorComponent : MonoBehaviour
{
    /// <summary>
    /// Working copy of the current level's list; Editor and Update reload it from the level params.
    /// </summary>
    private ManipulatedPoint[] manipulatedPoints;
    private string textToDisplay;
    private ManipulatedPoint manipulatedPoint;
    /// <summary>
    /// Row waiting for a waypoint click; it is drawn red in Editor and dropped by Update once pick
    /// mode ends.
    /// </summary>
    private ManipulatedPoint selectedWayPoint;
    /// <summary>
    /// Seconds left before the next command; reloaded from the level's ManipulatedTimer each time
    /// it runs out.
    /// </summary>
    private float timer;
    private int turnOffOnLevel;
    private BuildingComponent bc;
    /// <summary>
    /// Digit the LVL button writes; it cycles 1 to 5 and then 0, and the + button resets it to 0.
    /// </summary>
    private int buildingLevel;
    /// <summary>
    /// Index of the next point ExecuteCommand runs.
    /// </summary>
    private int iterator;

    public ManipulatorComponent()
    {
        this.manipulatedPoints = new ManipulatedPoint[0];
        this.textToDisplay = "Выбрать точку";
        this.timer = 10;
        this.turnOffOnLevel = -1;
    }

    public virtual void Start()
    {
        // Needs a BuildingComponent on the same object; the list and interval come from that
        // building's level at start.
        this.bc = (BuildingComponent)this.transform.GetComponent(typeof(BuildingComponent));
        this.manipulatedPoints = this.bc.building.LevelParams[this.bc.Level].ManipulatedPoints;
        this.timer = this.bc.building.LevelParams[this.bc.Level].ManipulatedTimer;
    }

    public virtual void Editor()
    {
        // Reloaded on every GUI pass so the rows match the current level's list.
        this.manipulatedPoints = this.bc.building.LevelParams[this.bc.Level].ManipulatedPoints;
        ManipulatedPoint manipulatedPoint;
        if (GUILayout.Button("+", new GUILayoutOption[0]))
        {
            this.buildingLevel = 0;
            // New rows start with no waypoint and a placeholder command that matches no branch in
            // ExecuteCommand.
            manipulatedPoint = new ManipulatedPoint(-1, "~");
            this.manipulatedPoints = (ManipulatedPoint[])RuntimeServices.AddArrays(typeof(ManipulatedPoint), this.manipulatedPoints, new ManipulatedPoint[]
            {
                manipulatedPoint
            });
        }
        Color backgroundColor = GUI.backgroundColor;
        GUILayout.BeginVertical(new GUILayoutOption[0]);
        // The interval field and the rows are drawn only when the list, including any row just
        // added, has points.
        if (0 < ((System.Array)this.manipulatedPoints).Length)
        {
            GUILayout.BeginHorizontal(new GUILayoutOption[0]);
            GUILayout.Label("Запускать события через ", new GUILayoutOption[]
            {
                GUILayout.Width(160)
            });
            // The interval is edited directly in the level params and copied into timer, so a new
            // value applies at once.
            this.bc.building.LevelParams[this.bc.Level].ManipulatedTimer = UnityBuiltins.parseFloat(GUILayout.TextField(this.bc.building.LevelParams[this.bc.Level].ManipulatedTimer.ToString(), new GUILayoutOption[]
            {
                GUILayout.Width(30)
            }));
            this.timer = this.bc.building.LevelParams[this.bc.Level].ManipulatedTimer;
            GUILayout.Label(" сек.", new GUILayoutOption[]
            {
                GUILayout.Width(30)
            });
            GUILayout.EndHorizontal();
            UnityScript.Lang.Array array;
            IEnumerator enumerator = this.manipulatedPoints.GetEnumerator();
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is ManipulatedPoint))
                {
                    current = RuntimeServices.Coerce(current, typeof(ManipulatedPoint));
                }
                manipulatedPoint = (ManipulatedPoint)current;
                GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                manipulatedPoint.PointIndex = UnityBuiltins.parseInt(GUILayout.TextField(manipulatedPoint.PointIndex.ToString(), new GUILayoutOption[]
                {
                    GUILayout.Width(30)
                }));
                GUI.backgroundColor = (RuntimeServices.EqualityOperator(this.selectedWayPoint, manipulatedPoint) ? Color.red : backgroundColor);
                this.textToDisplay = ((!EditorController.instance.SelectWayPointMode) ? "Выбрать точку" : "Кликните по точке!");
                if (GUILayout.Button(this.textToDisplay, new GUILayoutOption[]
                {
                    GUILayout.Width(130)
                }))
                {
                    // Pick mode is entered only if it is not already on, and the row is remembered
                    // for SelectedWayPoint.
                    if (!EditorController.instance.SelectWayPointMode)
                    {
                        EditorController.instance.SelectWayPointMode = true;
                        this.selectedWayPoint = manipulatedPoint;
                    }
                }
                GUILayout.Label(manipulatedPoint.PointCommand, new GUILayoutOption[]
                {
                    GUILayout.Width(60)
                });
                if (GUILayout.Button("↑", new GUILayoutOption[0]))
                {
                    manipulatedPoint.PointCommand = "UP";
                }
                if (GUILayout.Button("↓", new GUILayoutOption[0]))
                {
                    manipulatedPoint.PointCommand = "DOWN";
                }
                if (GUILayout.Button("LVL", new GUILayoutOption[0]))
                {
                    // Cycles 1, 2, 3, 4, 5, 0; ExecuteCommand reads only the last character of
                    // LEVELn, and every value here fits in one digit.
                    this.buildingLevel++;
                    if (5 < this.buildingLevel)
                    {
                        this.buildingLevel = 0;
                    }
                    manipulatedPoint.PointCommand = RuntimeServices.op_Addition("LEVEL", this.buildingLevel.ToString());
                }
                if (GUILayout.Button("DEL", new GUILayoutOption[0]))
                {
                    manipulatedPoint.PointCommand = "DELETE";
                }
                if (GUILayout.Button("LCK", new GUILayoutOption[0]))
                {
                    manipulatedPoint.PointCommand = "LOCK";
                }
                if (GUILayout.Button("UNLCK", new GUILayoutOption[0]))
                {
                    manipulatedPoint.PointCommand = "UNLOCK";
                }
                if (GUILayout.Button("-", new GUILayoutOption[]
                {
                    GUILayout.Width(30)
                }))
                {
                    // Removes the row by converting to a UnityScript Array and back to a builtin
                    // array.
                    array = (UnityScript.Lang.Array)(System.Array)this.manipulatedPoints;
                    array.Remove(manipulatedPoint);
                    this.manipulatedPoints = ((ManipulatedPoint[])array.ToBuiltin(typeof(ManipulatedPoint)));
                }
                GUI.backgroundColor = backgroundColor;
                GUILayout.EndHorizontal();
            }
            // Writes the edited list back to the level params so the building data keeps the
            // changes.
            this.bc.building.LevelParams[this.bc.Level].ManipulatedPoints = this.manipulatedPoints;
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Puts the clicked waypoint index into the row chosen by its select button, matched with
    /// RuntimeServices equality, then leaves pick mode.
    /// </summary>
    public virtual void SelectedWayPoint(int value)
    {
        ManipulatedPoint[] array = this.manipulatedPoints;
        foreach (ManipulatedPoint manipulatedPoint in array)
        {
            if (RuntimeServices.EqualityOperator(manipulatedPoint, this.selectedWayPoint))
            {
                manipulatedPoint.PointIndex = value;
            }
        }
        EditorController.instance.SelectWayPointMode = false;
    }

    public virtual void Update()
    {
        // In the editor no commands run; the chosen row is cleared once pick mode is off, which
        // removes its red highlight.
        if (null != EditorController.instance && EditorController.instance.Active)
        {
            if (!EditorController.instance.SelectWayPointMode)
            {
                this.selectedWayPoint = null;
            }
        }
        else
        {
            if (GameController.instance.gamePaused)
            {
                return;
            }
            // Commands run only while audio is not paused and the current level has points; the
            // list is refreshed every frame because the level may change.
            if (!AudioListener.pause && 0 < ((System.Array)this.bc.building.LevelParams[this.bc.Level].ManipulatedPoints).Length)
            {
                this.manipulatedPoints = this.bc.building.LevelParams[this.bc.Level].ManipulatedPoints;
                this.timer -= Time.deltaTime;
                // At zero or below, one command runs and the countdown restarts from the level's
                // interval, e.g. an interval of 10 gives one command every 10 seconds.
                if (!(this.timer > 0))
                {
                    this.timer = this.bc.building.LevelParams[this.bc.Level].ManipulatedTimer;
                    this.ExecuteCommand();
                }
            }
        }
    }

    /// <summary>
    /// Applies the point at iterator to every building connected to its waypoint, tells gameManager
    /// about each building it acted on, then moves iterator on.
    /// </summary>
    public virtual void ExecuteCommand()
    {
        // flag stays true, so the report at the end of the loop happens only where flag2 was set.
        bool flag = true;
        // iterator picks the next command in a round-robin. If the level's list became shorter
        // since the last run, this index restarts from the first command.
        if (((System.Array)this.manipulatedPoints).Length <= this.iterator)
        {
            this.iterator = 0;
        }
        int pointIndex = this.manipulatedPoints[this.iterator].PointIndex;
        string text = this.manipulatedPoints[this.iterator].PointCommand;
        int num = 0;
        BuildingComponent[] array = null;
        // Index -1 skips the lookup, so array stays null and the error branch runs.
        if (-1 < pointIndex)
        {
            array = WayPointsController.instance.Connected(WayPointsController.instance.GetByIndex(pointIndex));
        }
        if (null != array && 0 < ((System.Array)array).Length)
        {
            if (text.StartsWith("LEVEL"))
            {
                // Splits LEVELn into the command and its digit, e.g. LEVEL3 gives num 3 and text
                // LEVEL.
                num = UnityBuiltins.parseInt(text.Substring(text.Length - 1));
                text = text.Substring(0, text.Length - 1);
            }
            BuildingComponent[] array2 = array;
            for (int i = 0; i < ((System.Array)array2).Length; i++)
            {
                // Buildings with a buildingPlace are skipped with an error log; buildings with a
                // WaitingFor value are skipped without one.
                if (null != array2[i].buildingPlace)
                {
                    Debug.LogError("Взаимодействие со стройплощадкой проигнорировано");
                    continue;
                }
                if (null != array2[i].WaitingFor)
                {
                    continue;
                }
                Building building = array2[i].building;
                bool flag2 = false;
                string b = text;
                if (b == "UP")
                {
                    // Rises by one only while below building.Levels, e.g. with Levels 3 a building
                    // at level 3 stays there.
                    if (null != array2[i] && array2[i].Level < building.Levels)
                    {
                        flag2 = true;
                        // For one named level and object pair, the command counts as done without
                        // changing the level, so gameManager is still told.
                        if (GameController.instance.LevelName != "el8level35" || !(this.transform.name == "l35_monster"))
                        {
                            array2[i].Level = array2[i].Level + 1;
                            GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]
                            {
                                array2[i]
                            });
                        }
                    }
                }
                else if (b == "DOWN")
                {
                    if (null != array2[i] && 0 < array2[i].Level)
                    {
                        flag2 = true;
                        // Same pattern for two level and object pairs: the command counts as done
                        // but the level stays.
                        if (GameController.instance.LevelName != "el8level15" || !(this.transform.name == "l15_boss"))
                        {
                            if (GameController.instance.LevelName != "el8level45" || !(this.transform.name == "l45_boss"))
                            {
                                array2[i].Level = array2[i].Level - 1;
                                GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]
                                {
                                    array2[i]
                                });
                            }
                        }
                    }
                }
                else if (b == "DELETE")
                {
                    if (null != array2[i])
                    {
                        BuildingsController.instance.Del(array2[i], false);
                        flag2 = true;
                    }
                }
                else if (b == "LOCK")
                {
                    if (null != array2[i])
                    {
                        array2[i].Blocked = true;
                        flag2 = true;
                    }
                }
                else if (b == "UNLOCK")
                {
                    if (null != array2[i])
                    {
                        array2[i].Blocked = false;
                        flag2 = true;
                    }
                }
                else if (b == "LEVEL")
                {
                    // Sets the exact level when it does not exceed building.Levels; level 0 is
                    // allowed.
                    if (null != array2[i] && num <= building.Levels)
                    {
                        array2[i].Level = num;
                        GameController.instance.UpdateGameState(GameState.buildingupgrade, new BuildingComponent[]
                        {
                            array2[i]
                        });
                        flag2 = true;
                    }
                }
                if (null != GameController.instance.gameManager && flag2 == flag)
                {
                    GameController.instance.gameManager.ManipulatorExec(this.bc, array2[i]);
                }
            }
        }
        else
        {
            Debug.LogError("Автокоманда не была выполнена!!!");
        }
        // Moves on whether or not anything ran, wrapping to 0 past the end so the next tick starts
        // over from the first point.
        this.iterator++;
        if (((System.Array)this.manipulatedPoints).Length <= this.iterator)
        {
            this.iterator = 0;
        }
    }
}
