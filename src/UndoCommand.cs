/*
 * Serializable int-backed enum of four undo commands, numbered 0 to 3.
 */
using System;

[Serializable()]
public enum UndoCommand : int
{
    buildingDelete,
    envDelete,
    buildingSettingsChanged,
    envSettingsChanged,
}
