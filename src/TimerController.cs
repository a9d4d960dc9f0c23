/*
 * Times a level against a limit that depends on difficulty, and holds the two star thresholds.
 * Awake publishes the instance, and Start calls Reset. Reset restores the limits and thresholds;
 * the star setters push their values to the UI. Each UpdateTimer call advances the elapsed time by
 * the frame delta, triggers the start and time-limit game events, plays a warning tune once, and
 * updates the timer bar. ContinueGame freezes the timer for the rest of the level.
 */
using System;
using UnityEngine;

[Serializable]
public class TimerController : MonoBehaviour {
    [NonSerialized]
    public static TimerController instance;

    private int _default_Star1 = 83;
    private int _default_Star2 = 65;

    private int _timeLimit_Medium;
    private int _timeLimit_Hard;

    private float _timeCurrent;

    private int _star1;
    private int _star2;

    private bool _gameContinue;

    private bool hurryup;

    /// <summary>
    /// Only the fields are set here. Reset later goes through the setters so the UI shows the
    /// values.
    /// </summary>
    public TimerController() {
        _star1 = _default_Star1;
        _star2 = _default_Star2;
    }

    public void Awake() {
        instance = this;
    }

    public void Start() {
        Reset();
    }

    public int default_Star1 {
        get { return _default_Star1; }
    }

    public int default_Star2 {
        get { return _default_Star2; }
    }

    public void Reset() {
        // The limits are in seconds: 300 for medium and 180 for hard.
        TimeLimit_Medium = 5*60;
        TimeLimit_Hard   = 3 * 60;

        Star1 = default_Star1;
        Star2 = default_Star2;

        hurryup = false;
        _timeCurrent = 0;
        _gameContinue = false;
    }

    public int TimeLimit {
        get { 
            // 0 - easy, 1 - medium, 2 - hard
            switch (iUI.instance.Difficult) {
                // Easy and any unknown difficulty give 0, meaning no limit.
                case 0: return 0;
                case 1: return _timeLimit_Medium;
                case 2: return _timeLimit_Hard;
            }

            return 0;
        }
    }

    public int TimeLimit_Medium {
        get { return _timeLimit_Medium; }
        set { _timeLimit_Medium = value; }
    }

    public int TimeLimit_Hard {
        get { return _timeLimit_Hard; }
        set { _timeLimit_Hard = value; }
    }

    public float TimeCurrent {
        get { return _timeCurrent; }
        set { _timeCurrent = value; }
    }

    public int Star1 {
        get { return _star1; }
        set {
            _star1 = value; 
            iUI.instance.SetUIStar1(_star1);
        }
    }

    public int Star2 {
        get { return _star2; }
        set {
            _star2 = value; 
            iUI.instance.SetUIStar2(_star2);
        }
    }

    public void UpdateTimer() {
        // While the freeze bonus is active, the call does nothing, not even the start check.
        if (BonusController.instance.IsActiveBonus(BonusType.freeze_time)) return;

        // Elapsed time is 0 only after Reset, so this normally signals the game start on the first
        // update.
        if (_timeCurrent == 0) {
            GameController.instance.UpdateGameState(GameState.start);
        }

        if (iUI.instance.Difficult == 0 || iUI.instance.Difficult == -1 || _gameContinue) {
            // Easy, difficulty -1 or a continued game pins the time at 1. This skips the limit and
            // stops the start event from firing again.
            _timeCurrent = 1;
        } else {
            if (_timeCurrent >= TimeLimit) {
                GameController.instance.TimeLimit();
            } else {
                _timeCurrent += Time.deltaTime;
            }

            // The tune plays once, when less than 10 seconds remain; with a 180-second limit that
            // is past 170 seconds.
            if (TimeLimit - _timeCurrent < 10 && !hurryup) {
                bgMusic.inst.play("hurryup"); 
                hurryup = true;
            }

            // The bar gets the fraction used, for example 90 of 180 seconds gives 0.5.
            iUI.instance.SetUITimer(_timeCurrent / TimeLimit);
        }
    }

    public void ContinueGame() {
        _gameContinue = true;
        GameController.instance.ContinueGame = false;
    }

    public bool GameContinue {
        get { return _gameContinue; }
    }
}
