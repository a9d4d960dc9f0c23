using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public struct undoStruct
{
	public string name;
	public string collection;
	public WayPoint waypoint;
	public Vector2 pos;
}

[Serializable]
public class UndoController : MonoBehaviour
{
	[System.NonSerialized]
	public static UndoController instance;

	private List<undoStruct> myundoStruct;

	public UndoController(){
		myundoStruct = new List<undoStruct>();
	}

	public virtual void Awake()
	{
		instance = this;
		// The list is filled in the constructor, so clearing here only drops entries left from
		// before Awake.
		myundoStruct.Clear ();
	}

	public virtual void AddToStack(string name, WayPoint wp){
		//name Сущности, которой является привязанный элемент
		//collection к которой принадлежит добавленная сущность
		//waypoint добавляемого Building Element, если имеется
		//pos сохранение координат для Env Element
		undoStruct temp;
		temp.name = name;
		temp.collection = null;
		temp.waypoint = wp;
		temp.pos = Vector2.zero;
		myundoStruct.Add(temp);
	}

	public virtual void AddToStack(string name, string collection, Vector2 pos){
		//name Сущности, которой является привязанный элемент
		//collection к которой принадлежит добавленная сущность
		//waypoint добавляемого Building Element, если имеется
		//pos сохранение координат для Env Element
		undoStruct temp;
		temp.name = name;
		temp.collection = collection;
		temp.waypoint = null;
		temp.pos = pos;
		myundoStruct.Add(temp);
	}

	public virtual void RestoreFromStack ()
	{
		if (myundoStruct.Count > 0) {
			undoStruct restoreStruct;
			restoreStruct = myundoStruct.Last ();
			// Popping happens before re-creation, so a failed add still consumes the entry.
			myundoStruct.RemoveAt (myundoStruct.Count - 1);
			// The waypoint decides the entry kind: only the building overload stores a non-null
			// waypoint, so a building added with a null waypoint falls into the scenery branch.
			if (restoreStruct.waypoint != null) {
				BuildingComponent newBuild = BuildingsController.instance.Add (restoreStruct.name);
				if (newBuild) {
					EditorController.instance.AddDragBuilding (newBuild);
					// The attachment is set after handing the building to the editor, so dragging
					// starts from the restored point.
					newBuild.ConnectedPoint = restoreStruct.waypoint;
				} else {
					Debug.LogWarning ("Здание \"" + restoreStruct.name + "\" не было добавлено");
				}

			} else {
				// An entry with no waypoint and a zero position is popped but re-creates nothing,
				// so a scenery item removed at exactly the origin is lost from the history.
				if (restoreStruct.pos != Vector2.zero) {
					EnvComponent newEnv = EnvController.instance.Add (restoreStruct.name, restoreStruct.collection);
					if (newEnv) {
						EditorController.instance.AddDragEnv (newEnv);
						newEnv.Pos = restoreStruct.pos;
					} else {
						Debug.LogWarning ("Элемент окреужения не был добавлен");
					}
				}
			}

		}
	}
}
