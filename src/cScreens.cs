/*
 * Declares serializable int-backed enums for delete animations, auto-animation actions and
 * triggers, click outcomes, window and info-panel phases, pages, and reachability results. Each
 * value is its zero-based position, so ReachableType.reachable is 31, and adding a member before
 * it shifts that value.
 */
using System;

[Serializable()]
public enum DelAnimType : int { Fade, Bulk }

[Serializable()]
public enum AutoAnimDoType : int { animator, activator, fx, snd }

[Serializable()]
public enum AutoAnimEventType : int { updateLevel, unitReached, unitStartWork, unitStopWork, buildingClick, buildingIn, unitRunEnd }

[Serializable()]
public enum doAfterClick : int { delete, hide, deactivate, nothing }

/// <summary>
/// Because opened is 0, a WindowState field left at its default reads as opened rather than closed.
/// </summary>
[Serializable()]
public enum WindowState : int { opened, closed, opening, closing }

[Serializable()]
public enum Pages : int { Menu, Morph, Collectables, Alchemy, Guide, Wallpaper, Conceptart }

[Serializable()]
public enum InfoPanelState : int { waiting, showing, show, hiding, hide }

[Serializable()]
public enum ReachableType : int
{
    undefined,
    notaccessable,
    notready,
    buisy,
    noresouces,
    noitem,
    noworkers,
    noworkersstuck,
    nogriffin,
    notillian,
    nowitcher,
    noplacereadygriffin,
    noplacereadytillian,
    noplacereadygolem,
    nogolemabilityactive,
    nogolemabilityaccess,
    nogolempicketitem,
    nogolemupgraded,
    noaerin,
    nosonya,
    nogolem,
    nomortessa,
    nopath,
    notenoughunits,
    notenoughfreeunits,
    nofawn,
    blocked,
    YesIfSource,
    YesIfDestination,
    ConstructionSite,
    All_Spacetime,
    reachable,
}
