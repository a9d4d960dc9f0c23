/*
 * Keeps, for each unit type, a queue of buildings waiting for a unit, and shows a marker child
 * above each queued building. Add checks items, duplicates, queue length and blocked paths before
 * it appends a building and creates a "stackNext" marker. RunFreeUnitWork sends queued buildings
 * that can be reached to units, removes them from the queue and turns their marker into
 * "stackNow". Sort recolours and relabels the markers. The single instance is published in Awake,
 * and ver chooses between two display modes, 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class UnitStack : MonoBehaviour {
	[System.NonSerialized]
	public static UnitStack instance;
	
	/// <summary>
	/// Selects the display mode: 0 uses numbered markers that fade when unreachable, and 1 uses red
	/// or green markers with counts.
	/// </summary>
	public int ver = 0;
	
	/// <summary>
	/// Arrays are replaced by new copies on every add or remove, and their order is the queue order
	/// shown by Sort.
	/// </summary>
	Dictionary<UnitType, BuildingComponent[]> buildings = new Dictionary<UnitType, BuildingComponent[]>();
	/// <summary>
	/// Re-entry guard: it is set while RunFreeUnitWork runs and is cleared by c_RunFreeUnitWork at
	/// the end.
	/// </summary>
	bool _runFreeUnitWork;
	/// <summary>
	/// Running counts used by Sort in mode 1: x counts unreachable buildings and y counts reachable
	/// ones.
	/// </summary>
	Vector2 stackSize;
	
	public virtual void  Awake (){
		instance = this;
	}

	/// <summary>
	/// Dispatch happens inside the loop, but queue removal and marker changes are deferred to the
	/// later loops, so the dictionary is not changed while it is being enumerated.
	/// </summary>
	public virtual void  RunFreeUnitWork (){
		if (_runFreeUnitWork) //нельзя запускать часто. если стек пустой. выполнение этого метода прекратится быстро
			return;
		_runFreeUnitWork = true;
		
		//отсканируем на застрявшие типы клепов с ресурсами
		foreach (Unit ui in UnitsController.instance.AllUnits)
			Sort(ui.unitType);
		
		var inWork = new BuildingComponent[0];
		var sorted = new UnitType[0];
		foreach (KeyValuePair<UnitType, BuildingComponent[]> ue in buildings) {
			foreach ( BuildingComponent ut in ue.Value )
				if (ut.WaitingFor) continue; //клеп занят или в пути
				else {
				ReachableType ReachableType = GameController.instance.TryReach(ut);
				switch (ReachableType) {
				case ReachableType.reachable:
					GameController.instance.DelResources(ut);
					if (ut.StackUnit == UnitType.worker)
						if (GameController.instance.WorkUnits.Length>0) {
							GameController.instance.workUnitsSort(ut.building.LevelParams[ut.Level].WorkPoints.Length);
							foreach (Unit ux in GameController.instance.WorkUnits)
								ux.Run(ut, true);
						}
						else {
							var w = UnitsController.instance.CanRunUnit as Worker;
							w.Run(ut, true);
						}
					else
						UnitsController.instance.CanRunUnit.Run(ut, true);
					
					// AddArrays returns a new array with ut appended, and this array pattern is
					// used throughout the class.
					inWork = (BuildingComponent[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)inWork, (System.Array)new BuildingComponent[]{ut});
					if (!(sorted.Contains(ut.StackUnit)))
						sorted = (UnitType[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(UnitType), (System.Array)sorted, (System.Array)new UnitType[]{ut.StackUnit});
					break;
				}
			}
		}

		//удалим из стека и перерисуем
		foreach (BuildingComponent ut in inWork) {
			// Del is called without delstack, so in mode 1 the existing marker survives and is
			// renamed to stackNow below, while mode 0 destroys it and creates a fresh one.
			Del(ut);
			
			//обнова видмости если в работе (красный - зеленный)
			var w = ut.WaitingFor as Worker;
			var ar = ut.WaitingFor as Aerin;
			var son = ut.WaitingFor as Sonya;
			var gr = ut.WaitingFor as Griffin;
			var golem = ut.WaitingFor as Golem;
			var faw = ut.WaitingFor as Fawn;
			// A marker changes only once the assigned unit is actually running.
			if (w && w.CurrentState == Worker.State.Run || ar && ar.CurrentState==Aerin.State.Run || son && son.CurrentState==Sonya.State.Run || gr && gr.CurrentState==Griffin.State.Run || golem && golem.CurrentState==Golem.State.Run || faw && faw.CurrentState==Fawn.State.Run)
				if (ver == 0)
					AddStackNow(ut);
				else
				if (ver == 1)
					ChangeStackNextToNow(ut);
		}
		
		//отсортируем заново
		foreach (UnitType ut in sorted)
			Sort(ut);
		c_RunFreeUnitWork();
	}

	public virtual void  c_RunFreeUnitWork (){
		_runFreeUnitWork = false;
	}

	public virtual void  Reset (){
		buildings.Clear();
		stackSize = Vector2.zero;
	}

	public virtual bool InStack(BuildingComponent b){
		// Only the array stored under the building's own StackUnit is matched, so a building filed
		// under another key is reported as absent.
		if (b.StackUnit == UnitType.unknown)
			return (false);
		foreach ( KeyValuePair<UnitType, BuildingComponent[]> ue in buildings) 
			foreach ( BuildingComponent ut in ue.Value){
			if ( ue.Key == b.StackUnit && (ut == b) ) {
				return (true);
			}
		}
		return (false);
	}		

	public virtual void  Add ( BuildingComponent b) {
		Add(b, false);
	}
	
	public virtual bool Add (BuildingComponent b, bool delayed) {
		// ItemNeed holds entries separated by ';', each parsed as an ItemParam. If the inventory
		// lacks any of them, nothing is queued and false is returned.
		if (b.building.LevelParams[b.Level].ItemNeed != string.Empty) {
			//проверим достаточно ли их для выполнения quest для данного строения
			var v = b.building.LevelParams[b.Level].ItemNeed.Split(';');
			bool eno = true;
			foreach (string ut in v) {
				if (ut == string.Empty) continue;
				
				ItemParam item = new ItemParam(ut);
				Item take = Inventory.instance.Get(item.id);
				if (take == null || (take != null && take.count < item.count)) eno = false;
			}
			//не хватает. Создавать задание не нужно
			if (!eno)
				return false;
		}
		
		// A building that is already queued is not added again, and the call returns false.
		if (InStack(b))
			Debug.LogWarning("already in stack : "+b.building.Name);
		else {
			
			#region если не отложенная
			// A call that is not delayed may skip the path check. In mode 0, a queue already
			// holding 5 or more entries takes the building only if a free unit can run it now, and
			// then it gets a stackNow marker straight away. In mode 1, the building is always
			// appended with a stackNow marker.
			if (!delayed)
				//в зависимости от версии показа стека
				if (ver == 0) {
					//1. если очередь больше 4 - выходим
					if (buildings.ContainsKey(b.StackUnit))
					if (buildings[b.StackUnit].Length>4) {
						//если есть свободный рабочий для выполнения задания - добавляем
						if ( UnitsController.instance.CanRun(b) && UnitsController.instance.CanRunUnit) {
							if (!buildings.ContainsKey(b.StackUnit)) buildings[b.StackUnit] = new BuildingComponent[0];
							buildings[b.StackUnit] = (BuildingComponent[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)buildings[b.StackUnit], (System.Array)new BuildingComponent[]{b});
							
							AddStackNow(b);
							return true;
						}
						InfoPanel.inst.Showing(b, null, new string[] {"опа!", "нет доступных рабочих и очередь переполнена"});
					}
				} else
				if (ver == 1) {
					if (!buildings.ContainsKey(b.StackUnit)) buildings[b.StackUnit] = new BuildingComponent[0];
					buildings[b.StackUnit] = (BuildingComponent[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)buildings[b.StackUnit], (System.Array)new BuildingComponent[]{b});
					
					AddStackNow(b);
					return true;
				}
			#endregion
			
			#region если очередь больше нормы
			// A full queue in mode 0 refuses delayed calls, as well as calls that are not delayed
			// and found no free unit.
			if (ver == 0)
				if (buildings.ContainsKey(b.StackUnit))
					if (buildings[b.StackUnit].Length>4) {
						return false;
					}
			#endregion
				
			
			#region если задание не дотягивается до клепа (сплошная полоса)
			BuildingComponent bcheck = null;
			// While the global reach result is nopath, the broken path is walked past its first
			// waypoint. If b sits on it, the walk stops and b is queued. Otherwise the last
			// building connected to a waypoint must be walkthrough, served or queued; if not, a
			// hint is shown there and b is refused.
			if (GameController.instance.reachableType == ReachableType.nopath)
				foreach (WayPoint ut in WayPointsController.instance.broken_path) {
					if (ut == WayPointsController.instance.broken_path[0]) continue;
					BuildingComponent[] ubs = WayPointsController.instance.Connected(ut);
					if (ubs == null || ubs.Length == 0) continue;
					bcheck = null;
				    bool cancel = false;
					foreach (BuildingComponent ub in ubs) {
						bcheck = ub as BuildingComponent;
						if (bcheck==b) { cancel = true; break; }
					}
					if (cancel) break;
					if (bcheck.building.LevelParams[bcheck.Level].Walkthrough)
						continue;
					if (bcheck.WaitingFor)
						continue;
					
					//stack for this first
					if (!InStack(bcheck)) {
						StackHint(bcheck);
						return false;
					}
				}
			#endregion
			
			// Creates the queue for this unit type on first use.
			if (!buildings.ContainsKey(b.StackUnit)) buildings[b.StackUnit] = new BuildingComponent[0];
			buildings[b.StackUnit] = (BuildingComponent[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)buildings[b.StackUnit], (System.Array)new BuildingComponent[]{b});
			
			if (ver == 0)
				AddStackNext(b, delayed);
			else
			if (ver == 1) {
				AddStackNext(b, delayed);
				Sort(b.StackUnit);
			}
			return true;
		}
		return false;
	}

	public virtual bool Del (BuildingComponent b) {
		Del(b, false);
		return false;
	}
	
	/// <summary>
	/// Removes every copy of b from the first queue that holds it. Markers are destroyed only in
	/// mode 0 or when delstack is set, and that queue is then relabelled. The method returns right
	/// after replacing the entry, so the enumeration never resumes after the change.
	/// </summary>
	public virtual bool Del (BuildingComponent b, bool delstack) {
		foreach ( KeyValuePair<UnitType, BuildingComponent[]> ue in buildings) {
			foreach ( BuildingComponent ut in ue.Value){
				if ( ut == b ) {
					BuildingComponent[] u = buildings[ue.Key];
					BuildingComponent[] newS = new BuildingComponent[0];
					
					//remove from array
					for (int i=0; i<u.Length; i++){
						if (u[i] == b) {
							if (ver == 0 || delstack)
								DelStackInfo(b);
						}
						else newS = (BuildingComponent[])(object)Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), (System.Array)newS, (System.Array)new BuildingComponent[]{u[i]});
					}
					
					//save array
					buildings[ue.Key] = newS;
					//sort texts
					Sort(ue.Key);
					return (true);
				}
			}
		}
		
		return false;
	}

	public virtual void  ChangeStackNextToNow ( BuildingComponent b) {
		var pos = b.transform.FindChild("stackNow");
		// A building already showing stackNow is left alone.
		if (pos) return;
		
		pos = b.transform.FindChild("stackNext");
		pos.name = "stackNow";
		StartCoroutine( iUI.instance.AnimBulk(pos, 0.2f, 5) );		
		
		pos.FindChild("root/red").active = false;
		pos.FindChild("root/green").active = true;
		var txt = (TextMesh)pos.FindChild("root/txt").GetComponent(typeof(TextMesh));
		txt.text = string.Empty;
	}
	
	public virtual void  AddStackNow ( BuildingComponent b) {
		// In mode 1, an existing stackNext marker also blocks a second marker.
		if (b.transform.FindChild("stackNow")) return;
		if (ver == 1)
			if (b.transform.FindChild("stackNext")) return;
		var newInfo = (GameObject)Instantiate((ver==0)?Res.instance.prefabStackNow:Res.instance.prefabStackNext_new);
		newInfo.name = "stackNow";
		var pos = newInfo.transform;
		pos.SetParent(b.transform);
		StartCoroutine( iUI.instance.AnimBulk(pos, 0.2f, 5) );
		pos.localPosition = b.StackPosition();
		axiTools.SetLayerRecursivelyWithIcons(pos.gameObject, LayerMask.NameToLayer("UI"));
		
		if (ver == 1) {
			pos.FindChild("root/red").active = false;
			pos.FindChild("root/green").active = true;
			Sort(b.StackUnit);
		}
	}

	public virtual void  AddStackNext ( BuildingComponent b,   bool delayed) {
		bgMusic.inst.play("queue");		
		var newInfo = (GameObject)Instantiate((ver==0)?Res.instance.prefabStackNext:Res.instance.prefabStackNext_new);
		// Delayed entries in mode 0 are drawn at half opacity, inactive sprites included.
		if (delayed && ver==0)
			foreach (Component ub in newInfo.GetComponentsInChildren(typeof(SpriteRenderer), true)) {
				var x = (SpriteRenderer)ub;
				var ut = x.color;
				ut.a = 0.5f;
				x.color = ut;
			}
		
		newInfo.name = "stackNext";
		var pos = newInfo.transform;
		pos.SetParent(b.transform);
		StartCoroutine( iUI.instance.AnimBulk(pos, 0.2f, 5) );		
		pos.localPosition = b.StackPosition();
		axiTools.SetLayerRecursivelyWithIcons(pos.gameObject, LayerMask.NameToLayer("UI"));
		
		if (ver == 1) {
			pos.FindChild("root/red").active = delayed;
			pos.FindChild("root/green").active = !delayed;
		}
	}

	public virtual void  StackHint ( BuildingComponent b) {
		var newInfo = (GameObject)Instantiate(Res.instance.prefabStackHint);
		newInfo.name = "stackHint";
		var pos = newInfo.transform;
		pos.SetParent(b.transform);
		pos.localPosition = b.StackPosition();
		axiTools.SetLayerRecursivelyWithIcons(pos.gameObject, LayerMask.NameToLayer("UI"));
		// The hint marker is temporary and removes itself after half a second.
		Destroy(newInfo,0.5f);	
	}
	
	public virtual void  DelStackInfo ( BuildingComponent b) { 
		if (!b) return;
		var pos = b.transform.FindChild("stackNow");
		// Mode 0 destroys the marker at once, so a FindChild call right after this no longer sees
		// it.
		if (pos)
			if (ver == 0)
				DestroyImmediate(pos.gameObject);
			else
			if (ver == 1) {
				((Animator)pos.transform.GetComponent(typeof(Animator))).Play("hide");
				Destroy(pos.gameObject, 0.3f);
				// The renamed marker still fades out through its "hide" animation but is no longer
				// found by name, so a new marker can be added during the fade.
				pos.name+="!";
			}
		pos = b.transform.FindChild("stackNext");
		if (pos)
			if (ver == 0)
				DestroyImmediate(pos.gameObject);
			else
			if (ver == 1) {
				((Animator)pos.transform.GetComponent(typeof(Animator))).Play("hide");
				Destroy(pos.gameObject, 0.3f);
				pos.name+="!";
				b.selectedResource = null;
			}
		
		
	}

	public virtual void  Sort(UnitType unit){
		if (!(buildings.ContainsKey(unit))) return;
		var u = buildings[unit];
		// Position number shown on mode-0 markers, starting at 1 in queue order.
		int n = 1;
		// Counts restart on every call, so they only cover this unit type.
		stackSize = Vector2.zero;
		if (Input.GetKey(KeyCode.RightShift))
			print(string.Format("{0} - {1}", u.Length, unit));
		foreach (BuildingComponent ut in u){
			ReachableType ReachableType = GameController.instance.TryReach(ut);
			// The reachable result and each no-unit result listed here count as reachable. Any
			// other result, such as nopath, counts as unreachable.
			bool reachable = (ReachableType==ReachableType.reachable || ReachableType==ReachableType.noworkers || ReachableType==ReachableType.noaerin || ReachableType==ReachableType.nosonya || ReachableType==ReachableType.nogriffin || ReachableType==ReachableType.notillian || ReachableType==ReachableType.nomortessa || ReachableType==ReachableType.nogolem || ReachableType==ReachableType.nofawn);
			
			//for 2 version
			var pos = ut.transform.FindChild("stackNext");
			var nowpos = ut.transform.FindChild("stackNow");
			if (pos) {
				if (ver == 0)
					foreach (Component c in pos.GetComponentsInChildren(typeof(SpriteRenderer), true)) {
						var x = (SpriteRenderer)c;
						var ux=x.color; 
						ux.a = reachable?1:0.5f;
						x.color = ux;
					}
				else
				if (ver == 1) {
					pos.FindChild("root/red").active = !reachable;
					pos.FindChild("root/green").active = reachable;
					stackSize.x += reachable?0:1;
					stackSize.y += !reachable?0:1;
				}
			} else
				if (nowpos)
				if (ver == 1) {
					stackSize.y += !reachable?0:1;
				}
			
			//for all versions
			Transform pos2 = null;
			if (pos)
				pos2 = pos.transform.FindChild((ver==0)?"txt":"root/txt");
				else
				if (nowpos)
				pos2 = nowpos.transform.FindChild((ver==0)?"txt":"root/txt");
			if (pos2) {
				if (ver == 0) {
					var up = (TextMesh)pos2.GetComponent(typeof(TextMesh));
					up.text = (n++).ToString();
				} else
				if (ver == 1) {
					// Labels show running counts. For a queue of A (nopath), B (noworkers) and C
					// (reachable), A shows "1" as the first unreachable entry, B shows "1" as the
					// first reachable one, and C shows nothing because its result is exactly
					// reachable.
					var txtr = (stackSize.x<=0)?string.Empty:stackSize.x.ToString();
					var txta = (ReachableType != ReachableType.reachable)?((stackSize.y<=0)?string.Empty:stackSize.y.ToString()):string.Empty;
					((TextMesh)pos2.GetComponent(typeof(TextMesh))).text = reachable?txta:txtr;
					if (Input.GetKey(KeyCode.RightShift))
						print(string.Format("{0} - {1} - {2}", ut.building.Name, ReachableType, stackSize));
				}
			}
			else 
				Debug.LogWarning("Builidnig in stack. But without info : ");
		}
	}

	/// <summary>
	/// Markers that already exist keep the prefab of the mode that created them.
	/// </summary>
	public virtual void  SetVersion ( int idx ){
		ver = idx;
	}

	public virtual void  Main (){}
}
