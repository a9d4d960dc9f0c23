/*
 * Serializable int-backed enum of nine members, main as 0 through dropbox as 8.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable()]
public enum EditorState : int
{
    main,
    addbuilding,
    editbuilding,
    movebuilding,
    cutscenes,
    crafting,
    achievements,
    actions,
    dropbox,
}
