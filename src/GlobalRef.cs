/*
 * Declares shared serializable int-backed enums for game events, unit kinds, bonuses, sound
 * handling, scenes and cinematic steps, plus the ICinemaUnit interface. No member is given an
 * explicit value, so each takes its zero-based declaration position. Inserting or reordering a
 * member shifts every later value, and any stored integers would then map to different members.
 */
using System;

[Serializable()]
public enum GameState : int
{
    load,
    start,
    stop,
    unload,
    buildingdelete,
    buildingupgrade,
    unitidle,
    unitrun,
    unitback,
    unitreached,
    unitfinished,
    timelimit,
    itempickup,
    collectresources,
    itemcraftcollect,
    dialogevent,
    taskcomplete,
}

[Serializable()]
public enum UnitType : int
{
    aerin,
    sonya,
    worker,
    griffin,
    tillian,
    golem,
    mortessa,
    fawn,
    witcher,
    /// <summary>
    /// Because unknown and all come last, adding a unit kind anywhere above them changes both of
    /// their integer values.
    /// </summary>
    unknown,
    all,
}

[Serializable()]
public enum BonusType : int
{
    undefined,
    buildings_x2,
    freeze_time,
    haste,
    more_from_workers,
    more_workers,
    speedup_x4,
}

[Serializable()]
public enum BonusState : int
{
    undefined,
    inaccessible,
    paint,
    accessible,
    active,
}

[Serializable()]
public enum SoundType : int { Music, SFX, Voice }

[Serializable()]
public enum SoundInterruptType : int { DontCare, Interrupt, DontInterrupt, DontInterruptButInterruptOthers }

[Serializable()]
public enum Scene : int { undefined, MainMenu, Map, MapCE, Loading, Intro, Video, Level, Logo, CE, MoreGames, Shop, Survey, MG }

/// <summary>
/// A unit that cinematic steps can drive implements this: SetState takes an integer state,
/// GetStates returns strings, Stay takes one waypoint, and Run takes a destination or a start and a
/// destination and returns a bool.
/// </summary>
public interface ICinemaUnit
{
    void SetState(int state);
    string[] GetStates();
    void Stay(WayPoint wp);
    bool Run(WayPoint to);
    bool Run(WayPoint from, WayPoint to);
    object GameplayUnit
    {
        [Boo.Lang.DuckTyped]
        get;
        set;
    }
    object GameplayUnitType
    {
        [Boo.Lang.DuckTyped]
        get;
        set;
    }
    object GameplayUnitBack
    {
        [Boo.Lang.DuckTyped]
        get;
        set;
    }
}

[Serializable()]
public enum cinemaTypes : int { cameraMove, unitMove, dialogue, fade }

[Serializable()]
public enum unitAnimTypes : int { stay, go, anim, rotate }
