/*
 * Shows one objective as a row in the tasks bar and marks the buildings it refers to. The
 * constructor clones the row prefab under the tasks panel. It then sets the localized label, adds
 * the counter suffix, hides the row when a hidden building is given, and positions it through
 * TasksController. Last, it sets check to false. The text and counter setters rebuild the label
 * from the language key. The check setter toggles the row's mark child and adds a task icon above
 * each matching building.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Task {
    private string _task_building;
    private string _task_condition;
    private string _task_text;
    private bool _task_check = false;
    private GameObject _go;

    private string _hidden_task_building;
    private string _hidden_task_condition;

    private int _task_counter;

    public Task(string building, string condition, string text, int counter, string hiddenbuilding, string hiddencondition) {
        _task_building = building;
        _task_condition = condition;
        _task_text = text;

        _go = (GameObject)GameObject.Instantiate(Res.instance.prefabTask);
        _go.transform.SetParent(iUI.instance.transform.FindChild("root/upperPanel/panel/tasksBar/tasks"));
        _go.transform.localScale = new Vector3(1, 1, 1);

        Text text1 = _go.GetComponent(typeof(Text)) as Text;
        string taskText = LanguageManager_js.GetText(_task_text);
        text1.text = taskText;

        _hidden_task_building = hiddenbuilding;
        _hidden_task_condition = hiddencondition;

        _task_counter = counter;

        // A positive counter adds a suffix, so a counter of 3 gives "label (3)". Zero or a
        // negative counter leaves the label bare.
        if (_task_counter > 0) {
            text1.text = text1.text + " " + "(" + _task_counter + ")";
        }

        // Any hidden building other than the empty string, null included, starts the row inactive.
        if (_hidden_task_building != String.Empty) {
            _go.SetActive(false);
        }

        // The row is placed only after its final text is set, so the line layout measures the full
        // label.
        _go.transform.localPosition = (Vector3)TasksController.instance.CurrentLine(text1);

        // This goes through the setter rather than the field, so building icons are placed during
        // construction.
        check = false;
    }

    public string building {
        get {
            // Any name that starts with "NeutralDruidsAltar" collapses to that prefix, so variants
            // of it match buildings named exactly that.
            return _task_building.IndexOf("NeutralDruidsAltar") == 0 ? "NeutralDruidsAltar" : _task_building;
        }
    }

    public string condition {
        get { return _task_condition; }
        set {
            if (value == _task_condition) return;
            _task_condition = value;
        }
    }

    public string hiddenTaskBuilding {
        get { return _hidden_task_building; }
        set {
            if (value == _hidden_task_building) return;
            _hidden_task_building = value;
        }
    }

    public string hiddenTaskCondition {
        get { return _hidden_task_condition; }
        set {
            if (value == _hidden_task_condition) return;
            _hidden_task_condition = value;
        }
    }

    public string text {
        get { return _task_text; }
        set {
            if (value == _task_text) return;
            _task_text = value;

            Text text1 = _go.GetComponent(typeof(Text)) as Text;
            text1.text = LanguageManager_js.GetText(_task_text);

            TasksController.instance.Rearange();
        }
    }

    /// <summary>
    /// Returns the label as shown, counter suffix included, not the language key.
    /// </summary>
    public string description {
        get {
            return ((UnityEngine.UI.Text)this._go.GetComponent(typeof(UnityEngine.UI.Text))).text;
        }
    }

    public int counter {
        get { return _task_counter; }
        set {
            if (value == _task_counter) return;
            _task_counter = value;

            // The label is rebuilt from the key every time, so a change from 2 to 1 gives "label
            // (1)" instead of stacking suffixes.
            Text text1 = _go.GetComponent(typeof(Text)) as Text;
            text1.text = LanguageManager_js.GetText(_task_text);
            if (_task_counter > 0) {
                text1.text = text1.text + " " + "(" + _task_counter + ")";
            } else
                text1.text = text1.text;
        }
    }

    public bool check {
        get { return _task_check; }
        set {
            _task_check = value;

            // The first child of the row is shown while the task is checked and hidden otherwise.
            _go.transform.GetChild(0).gameObject.SetActive(_task_check);

            for (int i = 0; i < BuildingsController.instance.Buildings.Length; i++) {
                BuildingComponent ui = BuildingsController.instance.Buildings[i];

                bool listedForPickup = false;
                Boo.Lang.Builtins.print(building);

                // For PICKUP tasks the condition names an item, and every building in its list
                // counts as a match, compared without regard to case.
                if (building == "PICKUP") {
                    string[] buildings = windowItemMulty.instance.GetBuildings(condition);
                    for (int x = 0; x < buildings.Length; x++) {
                        if (ui.building.Name.ToUpper() == buildings[x].ToUpper())
                            listedForPickup = true;
                    }
                }

                if (building == ui.building.Name || listedForPickup) {
                    Transform icons = ui.transform.FindChild("icons");
                    // The icons holder is created on demand at the building's info point. Its z is
                    // set while it has no parent, so it is a world value, and SetParent keeps that
                    // world position.
                    if (!icons) {
                        icons = new GameObject("icons").transform;
                        icons.position = (Vector3)ui.InfoPos;
                        Vector3 localPos = icons.localPosition;
                        localPos.z = -120;
                        icons.localPosition = localPos;
                        icons.SetParent(ui.transform);
                    }

                    Transform task = icons.FindChild("TaskIcon");

                    // An icon is added only while the task is unchecked and none exists yet, so
                    // repeated calls never duplicate it.
                    if (!value) {
                        if (!task) {
                            task = ((GameObject)GameObject.Instantiate(Res.instance.prefabTaskIcon)).transform;
                            task.name = "TaskIcon";
                            task.SetParent(icons);
                            task.localPosition = Vector3.zero;

                            TasksController.instance.AnimTaskIcon(task.GetChild(0));
                        }
                    }
                }
            }
        }
    }

    public GameObject go {
        get { return _go; }
    }
}
