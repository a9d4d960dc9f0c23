/*
 * Keeps a registry of every spawned unit and manages that list: it creates units from prefabs,
 * destroys them by owner building and type, and answers queries about them. Units enter the
 * private array only through AddUnit, and every removal builds a new array without the removed
 * units and destroys their GameObjects. CanRun(building) looks at units of the type the building
 * needs and puts the nearest reachable one in a free state into CanRunUnit, also setting BusyUnit
 * and the waypoint controller's broken path. The static instance is set in Awake, and the class
 * also drives group animation states, animator pausing and the idle-worker count shown in the UI.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[Serializable]
public class UnitsController : MonoBehaviour {

	[NonSerialized]
	public static UnitsController instance;

	/// <summary>
	/// Registry of live units, in the order they were added; code in this class always replaces it
	/// with a new array and never edits it in place.
	/// </summary>
	Unit[] _units;
	Unit _canRunUnit;
	Unit _busyUnit;
	Unit[] _canRunUnits;
	/// <summary>
	/// Set by HappyAnim once the win animation has started, and cleared by Clear.
	/// </summary>
	bool _animHappy;
	/// <summary>
	/// Starts with an empty array so the loops and Concat calls never see null before the first
	/// unit is added.
	/// </summary>
	public UnitsController()
	{
		_units = new Unit[0];
	}

	public virtual void Awake()
	{
		instance = this;
	}
	/// <summary>
	/// Destroys all units and resets the win flag, leaving an empty registry.
	/// </summary>
	public virtual void Clear()
	{
		DelUnits();
		AnimHappy = false;
	}
	/// <summary>
	/// Only Worker units are counted. A worker counts as idle in Idle or Wait, or in GoBack while
	/// carrying nothing; for example, one Idle worker, one GoBack worker holding {0,0,2,0,0,0} and
	/// one Wait worker report 2 idle out of 3.
	/// </summary>
	public virtual void CalculateWorkers()
	{
		var units = 0;
		var idleworkers = 0;
		Worker w;
		foreach (var ui in _units)
		{
			w = ui as Worker;
			if(w)
			{
				// SequenceEqual against new int[6] is true only when Resources has exactly six
				// slots and all of them are zero.
				if(w.CurrentState == Worker.State.Idle || (w.CurrentState == Worker.State.GoBack && w.Resources.SequenceEqual(new int[6])) || w.CurrentState == Worker.State.Wait) 
					idleworkers++;
				units++;
			}
		}
		iUI.instance.UpdateWorkerInformation(idleworkers, units);	
	}
	/// <summary>
	/// Returns x = number of workers of this type and y = how many of them are StuckWithRes; types
	/// without a Worker component give (0,0).
	/// </summary>
	public virtual Vector2 GetStuckUnits(UnitType ut)
	{
		var units = 0;
		var stuck = 0;
		Worker w;
		foreach (var ui in _units)
		{
			if (ui.unitType != ut) continue;
			w = ui as Worker;
			if(w)
			{			
				if(w.CurrentState == Worker.State.StuckWithRes)
					stuck++;	
			 	units++;
			}
		}
	    return new Vector2(units,stuck);
	}
	/// <summary>
	/// Asks every worker in either stuck state to try again, whether or not it carries resources.
	/// </summary>
	public virtual void CheckReturnForStuckUnits()
	{
		Worker w;
		foreach (var ui in _units)
		{
			w = ui as Worker;
			if(w)
			{
				if(w.CurrentState == Worker.State.StuckWithRes ||
				   w.CurrentState == Worker.State.StuckWithoutRes)
					w.UnStuck();
			}
		}
	}

	/// <summary>
	/// Builds the result one Concat at a time, which keeps registry order but copies the array once
	/// for each match.
	/// </summary>
	public virtual Unit[] GetAllUnits(UnitType ut)
	{
		Unit[] u = new Unit[0];
		foreach (var ui in _units)
			if (ui.unitType == ut) u = u.Concat(new Unit[] { ui }).ToArray();
		return u;
	}
	/// <summary>
	/// Filters by owner building only, so units of any type belonging to that building are
	/// returned.
	/// </summary>
	public virtual Unit[] Units(BuildingComponent own)
	{
		Unit[] u = new Unit[0];
		foreach (var ui in _units)
			if (ui.ownbuilding == own) u = u.Concat(new Unit[] { ui }).ToArray();
		return u;
	}
	/// <summary>
	/// Returns the internal array itself; because it is replaced rather than edited, a reference a
	/// caller keeps still shows the old contents after later additions or deletions.
	/// </summary>
	public virtual Unit[] AllUnits { get { return _units; } }
	public virtual void UpdateUnits()
	{
		foreach (var ui in _units)
		{
			ui.UpdatePosition();
		}
	}
	/// <summary>
	/// Shrinking is done by deleting every unit of this owner and type and creating count fresh
	/// ones, and in that case the result is empty; growing adds only the difference and returns
	/// just the new units. With 2 current and count 5, three are added and returned; with 4 current
	/// and count 1, four are destroyed and one is created.
	/// </summary>
	public virtual Unit[] SetUnits(UnitType ut, BuildingComponent own, int count)
	{
		Unit[] addendunits = new Unit[0];
		int l;
		var countcurrent = GetUnits(own, ut).Length;
		if(count < countcurrent)
		{
			DelUnits(own, ut);
			for(l = 0; l < count; l++) AddUnit(ut, own);
		}
		else
		{
			if(count > countcurrent)
			{
				for(l = countcurrent; l < count; l++) addendunits = addendunits.Concat(new Unit[] { AddUnit(ut,own) }).ToArray();
			}
		}
		// Runs after any change so the UI worker counts follow the new population.
		CalculateWorkers();
		return addendunits;
	}
	public virtual Unit AddUnit(UnitType ut, BuildingComponent own)
	{
	// The prefab path is "Models/Units/" plus the enum name, with "_suit" appended when suits are
	// on; if no suited prefab exists, the plain one is loaded.
	var suits = iUI.instance.Suits ? "_suit" : string.Empty;
	GameObject g = Resources.Load("Models/Units/" + ut + suits, typeof(GameObject)) as GameObject;
	if (!g) g = Resources.Load("Models/Units/" + ut, typeof(GameObject)) as GameObject;
	g = (GameObject)Instantiate(g);
	g.name = ut.ToString();
	// New units are parented under /Level/Units in the scene.
	Radical.SetParent(g.transform, GameObject.Find("/Level/Units"));
		Type ns;
		// Picks the behaviour component class that matches the unit type.
		switch(ut)
		{
			case UnitType.worker: ns = typeof(Worker); break;
			case UnitType.aerin: ns = typeof(Aerin); break;
			case UnitType.sonya: ns = typeof(Sonya); break;
			case UnitType.griffin: ns = typeof(Griffin); break;
			case UnitType.tillian: ns = typeof(Tillian); break;
			case UnitType.golem: ns = typeof(Golem); break;
			case UnitType.fawn: ns = typeof(Fawn); break;
			case UnitType.mortessa: ns = typeof(Mortessa); break;
			case UnitType.witcher: ns = typeof(Witcher); break;
			default: ns = null; break;
		}		
		var unit  = g.AddComponent(ns) as Unit;		
		unit.unitType = ut;
		unit.ownbuilding = own;
		// Init runs after unitType and ownbuilding are set, so it can read them.
		unit.Init();
		// Appending here is what makes the unit visible to every query and to the bulk state
		// methods.
		_units = _units.Concat(new Unit[] { unit }).ToArray();
		return unit;		
	}
	/// <summary>
	/// Keeps every unit except the given one; a unit that is not in the registry causes no
	/// destruction and leaves the list unchanged.
	/// </summary>
	public virtual void DelUnit(Unit unitToDelete)
	{
		Unit[] ti = new Unit[0];
		foreach (var unit in _units)
		{
			if(unit == unitToDelete)
			{
				Destroy(unit.gameObject);
			}
			else
				ti = ti.Concat(new Unit[] { unit }).ToArray();
		}
		_units = ti;
	}
	public virtual void DelUnits()
	{
		foreach (var unit in _units)
		{
			Destroy(unit.gameObject);
		}
		_units = new Unit[0];
	}
	/// <summary>
	/// A unit is removed only when both the owner and the type match; all others are copied into
	/// the new array.
	/// </summary>
	public virtual void DelUnits(BuildingComponent own, UnitType ut)
	{
		Unit[] ti = new Unit[0];
		foreach (var unit in _units)
		{
			if(unit.ownbuilding == own && unit.unitType == ut)
				Destroy(unit.gameObject);
			else
				ti = ti.Concat(new Unit[] { unit }).ToArray();
		}
		_units = ti;
	}
	public virtual void DelUnits(BuildingComponent own)
	{
		Unit[] ti = new Unit[0];
		foreach (var unit in _units)
		{
			if(unit.ownbuilding == own)
				Destroy(unit.gameObject);
			else
				ti = ti.Concat(new Unit[] { unit }).ToArray();
		}
		_units = ti;
	}
	/// <summary>
	/// Used by SetUnits to count what an owner already has of a type.
	/// </summary>
	public virtual Unit[] GetUnits(BuildingComponent own, UnitType ut)
	{
		Unit[] ti = new Unit[0];
		foreach (var unit in _units)
		{
			if(unit.ownbuilding == own && unit.unitType == ut)
				ti = ti.Concat(new Unit[] { unit }).ToArray();
		}
		return ti;
	}
	/// <summary>
	/// Meaningful only after CanRun(building) has run, which resets it and then fills it.
	/// </summary>
	public virtual Unit CanRunUnit
	{
	get{ return _canRunUnit;}
	}
	public virtual Unit BusyUnit
	{
	get{ return _busyUnit;}
	}
	/// <summary>
	/// Returns the whole-number path length from unit u to the building's connected waypoint, or -1
	/// if the building has no waypoint, u is the wrong type, no route is found, or u is not free.
	/// </summary>
	public virtual int CanRun(BuildingComponent b, Unit u)
	{
		WayPoint curpoint = null;
		WayPoint connectedpoint = b.ConnectedPoint;
		int distance = 0;
		if(connectedpoint == null) return -1;
		bool found = false;		
		if(u.unitType != b.Unit) return -1;
		// A unit with no owner building has no current waypoint, so null is passed on as the path
		// start.
		if(u.ownbuilding) curpoint = u.CurrentPosition;
		if(curpoint == connectedpoint) found = true;
		WayPoint[] paths = WayPointsController.instance.GetShortestPath(curpoint, connectedpoint);
		// A path of two or more waypoints counts as a route. Standing on the target also counts,
		// with distance left at 0 unless a longer path is returned.
		if(paths.Length > 1) 
		{
		found = true;
		// The float length is cut to an int, so a length of 12.7 gives 12.
		distance = (int)Distance(paths);
		}
	// Free means Idle, GoBack or Wait; workers in GoBack count only when they carry nothing.
	bool test = false;
	switch(b.Unit)
	{
		case UnitType.worker:
		var w = u as Worker;
		if(w)
		{
			if(w.CurrentState == Worker.State.Idle || (w.CurrentState == Worker.State.GoBack && w.Resources.SequenceEqual(new int[6])) || w.CurrentState == Worker.State.Wait) 
				test = true;
		}

		break;
		case UnitType.aerin:
		var a = u as Aerin;
		if(a)
		{
			if(a.CurrentState == Aerin.State.Idle || a.CurrentState == Aerin.State.GoBack || a.CurrentState == Aerin.State.Wait) 
				test = true;
		}
		break;
		case UnitType.sonya:
		var s = u as Sonya;
		if(s)
		{
			if(s.CurrentState == Sonya.State.Idle || s.CurrentState == Sonya.State.GoBack || s.CurrentState == Sonya.State.Wait) 
				test = true;
		}
		break;
		case UnitType.griffin:
		var g = u as Griffin;
		if(g)
		{
			if(g.CurrentState == Griffin.State.Idle || g.CurrentState == Griffin.State.GoBack || g.CurrentState == Griffin.State.Wait) 
				test = true;
		}
		break;
		case UnitType.tillian:
		var t = u as Tillian;
		if(t)
		{
			if(t.CurrentState == Tillian.State.Idle || t.CurrentState == Tillian.State.GoBack || t.CurrentState == Tillian.State.Wait ) 
				test = true;
		}
		break;
		case UnitType.golem:
		var go = u as Golem;
		if(go)
		{
			if(go.CurrentState == Golem.State.Idle || go.CurrentState == Golem.State.GoBack || go.CurrentState == Golem.State.Wait ) 
				test = true;
		}
		break;
		case UnitType.fawn:
		var f = u as Fawn;
		if(f)
		{
			if(f.CurrentState == Fawn.State.Idle || f.CurrentState == Fawn.State.GoBack || f.CurrentState == Fawn.State.Wait ) 
				test = true;
		}
		break;
		case UnitType.mortessa:
		var m = u as Mortessa;
		if(m)
		{
			if(m.CurrentState == Mortessa.State.Idle || m.CurrentState == Mortessa.State.GoBack || m.CurrentState == Mortessa.State.Wait ) 
				test = true;
		}
		break;
		case UnitType.witcher:
		var wr = u as Witcher;
		if(wr)
		{
			if(wr.CurrentState == Witcher.State.Idle || wr.CurrentState == Witcher.State.GoBack || wr.CurrentState == Witcher.State.Wait ) 
				test = true;
		}
		break;
	}
	// Both a route and a free state are needed; either one alone gives -1.
	if(found && test) return distance;
	return -1;
	
	}
	/// <summary>
	/// Returns whether any eligible unit can reach the building, sets CanRunUnit to the nearest
	/// free one, and stores the shortest broken path among unreachable units for the waypoint
	/// controller.
	/// </summary>
	public virtual bool CanRun(BuildingComponent b)
	{
		_canRunUnit = null;
		_busyUnit = null;
		WayPoint curpoint = null;
		WayPoint connectedpoint = b.ConnectedPoint;
		if(connectedpoint == null) return false;
		bool found = false;
		Unit[] canrununits = new Unit[0];
		float[] distances = new float[0];
		Worker w = null;
		WayPoint[] brpath;
		// Starting value for the broken-path search; a broken path this long or longer is never
		// stored.
		float min_distance = 10000;
		bool noEligibleUnit = true;
		WayPointsController.instance.broken_path = new WayPoint[0];
		// Skips units of other types, frozen units and workers stuck with resources; the rest are
		// candidates.
		for(var x = 0 ; x < _units.Length ; x++)
		{
		Unit u = _units[x];
		if(u.unitType != b.Unit) continue;
		if(u.Freeze == true) continue;
		w = u as Worker;
			if(w)
			{
				if(w.CurrentState == Worker.State.StuckWithRes) continue;
			}
		// Set for the first unit that passes the filters, even if that unit turns out to be
		// unreachable.
		noEligibleUnit = false;
		curpoint = u.ownbuilding ? u.CurrentPosition : null;
		// A unit already standing on the target waypoint is added with distance 0.
		if(curpoint == connectedpoint) 
		{
		canrununits = canrununits.Concat(new Unit[] { u }).ToArray();
		distances = distances.Concat(new float[] { 0 }).ToArray();
		found = true;
		}
		WayPoint[] paths = WayPointsController.instance.GetShortestPath(curpoint, connectedpoint);
		if(paths.Length > 1) 
		{
		canrununits = canrununits.Concat(new Unit[] { u }).ToArray();
		distances = distances.Concat(new float[] { Distance(paths) }).ToArray();
		found = true;
		}
		else if(u.ownbuilding)
		{
		if(u.ownbuilding.ConnectedPoint == null) Debug.LogWarning("здание не привязано");
		// For an owned unit with no full route, the broken path from its building's waypoint is
		// measured, and the shortest is kept. With broken paths of lengths 40 and 25, broken_path
		// ends up holding the 25 one.
		brpath = WayPointsController.instance.GetBrokenPath(u.ownbuilding.ConnectedPoint, connectedpoint);
		float tmp = Distance(brpath);
		if ( min_distance > tmp )
			{
				WayPointsController.instance.broken_path = brpath;
				min_distance = tmp;
			}
		}
		}
		// No unit passed the filters, so found is still false here and CanRunUnit stays null.
		if(noEligibleUnit) return found;
		float dist;
		if(canrununits.Length > 0)
		{
		// Seed only; it is overwritten when the first free candidate is found.
		dist = distances[0];
		for(var z = 0 ; z < canrununits.Length ; z++)
		{
		Unit un = canrununits[z];
		bool test = false;
		switch(b.Unit)
		{
			case UnitType.worker:
			w = un as Worker;
			if(w)
			{
				// Unlike the single-unit overload, a worker that is StuckWithoutRes is also
				// accepted here.
				if(w.CurrentState == Worker.State.Idle || (w.CurrentState == Worker.State.GoBack && w.Resources.SequenceEqual(new int[6])) || w.CurrentState == Worker.State.Wait || w.CurrentState == Worker.State.StuckWithoutRes) 
				test = true;
			}
			break;
			case UnitType.aerin:
			var a = un as Aerin;
			if(a)
			{
				if(a.CurrentState == Aerin.State.Idle || a.CurrentState == Aerin.State.GoBack || a.CurrentState == Aerin.State.Wait) 
					test = true;
			}
			break;
			case UnitType.sonya:
			var s = un as Sonya;
			if(s)
			{
				if(s.CurrentState == Sonya.State.Idle || s.CurrentState == Sonya.State.GoBack || s.CurrentState == Sonya.State.Wait ) 
					test = true;
			}
			break;
			case UnitType.griffin:
			var g = un as Griffin;
			if(g)
			{
				if(g.CurrentState == Griffin.State.Idle || g.CurrentState == Griffin.State.GoBack || g.CurrentState == Griffin.State.Wait) 
					test = true;
			}
			break;
			case UnitType.mortessa:
			var m = un as Mortessa;
			if(m)
			{
				if(m.CurrentState == Mortessa.State.Idle || m.CurrentState == Mortessa.State.GoBack || m.CurrentState == Mortessa.State.Wait) 
					test = true;
			}
			break;
			// For Tillian, Golem and Fawn, a reachable but busy unit is stored in BusyUnit; if
			// there are several, the last one in order is kept.
			case UnitType.tillian:
			var t = un as Tillian;
			if(t)
			{
				if(t.CurrentState == Tillian.State.Idle || t.CurrentState == Tillian.State.GoBack || t.CurrentState == Tillian.State.Wait ) 
					test = true;
				else
					_busyUnit = t;			
			}
			break;
			case UnitType.golem:
			var go = un as Golem;
			if(go)
			{
				if(go.CurrentState == Golem.State.Idle || go.CurrentState == Golem.State.GoBack || go.CurrentState == Golem.State.Wait ) 
					test = true;
				else
					_busyUnit = go;			
			}
			break;
			case UnitType.fawn:
			var f = un as Fawn;
			if(f)
			{
				if(f.CurrentState == Fawn.State.Idle || f.CurrentState == Fawn.State.GoBack || f.CurrentState == Fawn.State.Wait ) 
					test = true;
				else
					_busyUnit = f;			
			}
			break;
			case UnitType.witcher:
			var wr = un as Witcher;
			if(wr)
			{
				if(wr.CurrentState == Witcher.State.Idle || wr.CurrentState == Witcher.State.GoBack || wr.CurrentState == Witcher.State.Wait ) 
					test = true;
			}
			break;
		}
		// Keeps the free candidate with the smallest distance, and the earlier one wins ties; with
		// distances [30, 12, 12] all free, index 1 is chosen.
		if(test)
			{
				if(!_canRunUnit)
				{
					_canRunUnit = w ? w : un;
					dist = distances[z];
				}
				else
				{
					if(dist > distances[z])
					{
						_canRunUnit = w ? w : un;
						dist = distances[z];						
					}
				}
			}
		}
		}
	// True means at least one unit has a route, even if all of them are busy; callers can tell
	// that case apart by CanRunUnit being null.
	return found;
	}
	/// <summary>
	/// Adds up the 2D lengths of consecutive segments, and gives 0 for zero or one waypoint; for
	/// (0,0),(3,4),(3,10) the result is 5 + 6 = 11.
	/// </summary>
	public virtual float Distance(WayPoint[] p)
	{
		float distance = 0;
		for(int i = 1 ; i < p.Length ; i++){
		distance += Vector2.Distance(p[i-1].Pos,p[i].Pos);
		}
		return distance;
	}
	public virtual bool AnimHappy
	{
		set{ _animHappy = value; }
		get{ return _animHappy;  }
	}
	/// <summary>
	/// Switches music, puts every unit into its happy state (griffins go to Idle) and turns it,
	/// sets AnimHappy, waits about three seconds, then starts the win sequence.
	/// </summary>
	public virtual IEnumerator HappyAnim()
	{
		CallSound.instance.StopLevelMusic();
		bgMusic.inst.play("winer");
		foreach (Unit u in _units)
		{
		var w = u as Worker;
		var a = u as Aerin;
		var s = u as Sonya;
		var g = u as Griffin;
		var t = u as Tillian;
		var go = u as Golem;
		var f = u as Fawn;
		var m = u as Mortessa;
		var wr = u as Witcher;
		if(w) w.CurrentState = Worker.State.Happy;
		else
		if(a) a.CurrentState = Aerin.State.Happy;
		else
		if(s) s.CurrentState = Sonya.State.Happy;
		else
		if(g) g.CurrentState = Griffin.State.Idle;
		else
		if(t) t.CurrentState = Tillian.State.Happy;
		else
		if(go) go.CurrentState = Golem.State.Happy;
		else
		if(f) f.CurrentState = Fawn.State.Happy;
		else
		if(m) m.CurrentState = Mortessa.State.Happy;
		else
		if(wr) wr.CurrentState = Witcher.State.Happy;
		u.Rotate(-1,180,1);
		}
		AnimHappy = true;
		float tmr = 0;
		// Counts scaled deltaTime, so the wait stalls while the time scale is zero.
		while(tmr < 3)
		{
			tmr += Time.deltaTime;
			yield return null;
		}
		// The win coroutine runs on this controller, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine_Auto(GameController.instance.Win());
	}
	/// <summary>
	/// Puts every known unit type back into its Idle state in one pass.
	/// </summary>
	public virtual void IdleAnim()
	{
		foreach (Unit u in _units)
		{
		var w = u as Worker;
		var a = u as Aerin;
		var s = u as Sonya;
		var g = u as Griffin;
		var t = u as Tillian;
		var go = u as Golem;
		var f = u as Fawn;
		var m = u as Mortessa;
		var wr = u as Witcher;
		if(w) w.CurrentState = Worker.State.Idle;
		else
		if(a) a.CurrentState = Aerin.State.Idle;
		else
		if(s) s.CurrentState = Sonya.State.Idle;
		else
		if(g) g.CurrentState = Griffin.State.Idle;
		else
		if(t) t.CurrentState = Tillian.State.Idle;
		else
		if(go) go.CurrentState = Golem.State.Idle;
		else
		if(f) f.CurrentState = Fawn.State.Idle;
		else
		if(m) m.CurrentState = Mortessa.State.Idle;
		else
		if(wr) wr.CurrentState = Witcher.State.Idle;
		}
	}
	/// <summary>
	/// Calls OnDisable directly on each non-worker unit component; workers are left alone.
	/// </summary>
	public virtual void turnOFFBonusParticles()
	{
		foreach (Unit u in _units)
		{
		var a = u as Aerin;
		var s = u as Sonya;
		var g = u as Griffin;
		var t = u as Tillian;
		var go = u as Golem;
		var f = u as Fawn;
		var m = u as Mortessa;
		var wr = u as Witcher;
		if(a) a.OnDisable();
		else
		if(g) g.OnDisable();
		else
		if(s) s.OnDisable();
		else
		if(t) t.OnDisable();
		else
		if(go) go.OnDisable();
		if(f) f.OnDisable();
		else
		if(m) m.OnDisable();
		else
		if(wr) wr.OnDisable();
		}
	}
	/// <summary>
	/// Compares the text with the state enum names of the unit's class, case-sensitively, and casts
	/// the matching position to the enum. That position equals the value only when the states are
	/// numbered 0, 1, 2 and so on with no gaps. Returns false if nothing matches or the unit's
	/// class is not handled.
	/// </summary>
	public virtual bool SetUnitState(Unit u, string unitstate) 
	{
int i = 0;
var worker = u as Worker;
if(worker)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Worker.State)))
{
if(s == unitstate) {
worker.CurrentState = (Worker.State)i;
return true;
}
i++;
}
}
var aerin = u as Aerin;
if(aerin)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Aerin.State)))
{
if(s == unitstate) {
aerin.CurrentState = (Aerin.State)i;
return true;
}
i++;
}
}
var sonya = u as Sonya;
if(sonya)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Sonya.State)))
{
if(s == unitstate) {
sonya.CurrentState = (Sonya.State)i;
return true;
}
i++;
}
}
var fawn = u as Fawn;
if(fawn)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Fawn.State)))
{
if(s == unitstate) {
fawn.CurrentState = (Fawn.State)i;
return true;
}
i++;
}
}
var tillian = u as Tillian;
if(tillian)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Tillian.State)))
{
if(s == unitstate) {
tillian.CurrentState = (Tillian.State)i;
return true;
}
i++;
}
}
var griffin = u as Griffin;
if(griffin)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Griffin.State)))
{
if(s == unitstate) {
griffin.CurrentState = (Griffin.State)i;
return true;
}
i++;
}
}
var golem = u as Golem;
if(golem)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Golem.State)))
{
if(s == unitstate) {
golem.CurrentState = (Golem.State)i;
return true;
}
i++;
}
}
var mortessa = u as Mortessa;
if(mortessa)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Mortessa.State)))
{
if(s == unitstate) {
mortessa.CurrentState = (Mortessa.State)i;
return true;
}
i++;
}
}
var witcher = u as Witcher;
if(witcher)
{
i = 0;
foreach (string s in Enum.GetNames(typeof(Witcher.State)))
{
if(s == unitstate) {
witcher.CurrentState = (Witcher.State)i;
return true;
}
i++;
}
}
return false;
	}
	/// <summary>
	/// Forwards to the Run of the first class the unit casts to, and returns false if none matches.
	/// </summary>
	public virtual bool Run(Unit u, BuildingComponent b, bool work)
	{
		var worker = u as Worker;
		if(worker)
		{
			worker.Run(b,work);
			return true;
		}
		var aerin = u as Aerin;
		if(aerin)
		{
			aerin.Run(b,work);
			return true;
		}
		var sonya = u as Sonya;
		if(sonya)
		{
			sonya.Run(b,work);
			return true;
		}
		var fawn = u as Fawn;
		if(fawn)
		{
			fawn.Run(b,work);
			return true;
		}
		var tillian = u as Tillian;
		if(tillian)
		{
			tillian.Run(b,work);
			return true;
		}
		var griffin = u as Griffin;
		if(griffin)
		{
			griffin.Run(b,work);
			return true;
		}
		var golem = u as Golem;
		if(golem)
		{
			golem.Run(b,work);
			return true;
		}
		var mortessa = u as Mortessa;
		if(mortessa)
		{
			mortessa.Run(b,work);
			return true;
		}
		var witcher = u as Witcher;
		if(witcher)
		{
			witcher.Run(b,work);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Freezes every animator under each unit, including inactive children, by setting speed to 0.
	/// </summary>
	public virtual void PauseUnits()
	{
	foreach (Unit u in _units)
	{
	foreach (Animator a in u.GetComponentsInChildren<Animator>(true))
	{
	a.speed = 0;
	}
	}
	}
	/// <summary>
	/// Sets speed back to exactly 1, so any other speed an animator had before the pause is not
	/// restored.
	/// </summary>
	public virtual void UnPauseUnits()
	{
	foreach (Unit u in _units)
	{
	foreach (Animator a in u.GetComponentsInChildren<Animator>(true))
	{
	a.speed = 1;
	}
	}
	}
}
