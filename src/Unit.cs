/*
 * Walks a unit along a waypoint path on a 2D plane, turns its model toward the direction of
 * travel, and on arrival hands it to a building's work cycle. Run(BuildingComponent, bool) gets a
 * shortest path from WayPointsController, reserves a free work point and sets walkState to walk.
 * UpdatePosition moves the unit by Time.deltaTime on each call through the walk, workpoint and
 * work states, ending in Reach. Reach either shows a cloud through iUI or starts the AnimWork
 * coroutine, which counts work time and then releases the unit. Freeze records whether the unit
 * was walking or working, so that clearing it replays the matching animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class Unit : MonoBehaviour {
	
	#region freeze state
	/// <summary>
	/// Idle means there is nothing to restore when Freeze is cleared.
	/// </summary>
	enum BeforeFreezeState { Walk, Work, Idle }
	/// <summary>
	/// Only moves away from Idle while it is Idle, so each freeze records the first state seen;
	/// RestorePreviousState sets it back to Idle.
	/// </summary>
	BeforeFreezeState PreviousState = BeforeFreezeState.Idle;
	#endregion

	/// <summary>
	/// Logical plane position; the Pos setter copies it into the transform.
	/// </summary>
	Vector2 _pos = Vector2.zero;
	public float speed;
	public Animator animator;
	/// <summary>
	/// wait does nothing, walk follows path, workpoint circles the target building toward
	/// workP.angle, and work lasts one UpdatePosition call that ends in Reach.
	/// </summary>
	public enum WalkState {wait, walk, work, workpoint}
	public WalkState walkState = WalkState.wait;
	public WayPoint[] path = new WayPoint[0];
	WayPoint _previousPosition;
	WayPoint _currentPosition;
	WayPoint _targetPosition;
	BuildingComponent _targetBuilding;
	Transform _model;
	Transform _shadow;
	/// <summary>
	/// Index into path of the waypoint being walked toward; Run sets it to 1 because path[0] is the
	/// start.
	/// </summary>
	int currentPoint = -1;
	float _workProgress;
	BuildingComponent _ownbuilding;
	
	/// <summary>
	/// Keyed by WayPoint.Index; a callback runs when the unit starts at or reaches that waypoint.
	/// </summary>
	Dictionary<int,System.Action>pointListeners;
	
	public virtual void Init () {}
			
	bool _freeze;
	public UnitType unitType = UnitType.worker;
	public bool OutControl;
	ParticleSystem _speedup_fx;
	
	/// <summary>
	/// Angle in degrees around the target building while in workpoint state.
	/// </summary>
	public float aa;
	public WorkPoint workP;
	public bool circleMove;
	
	public virtual void Awake () {

		_speedup_fx = transform.FindChild("speed").GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		// Once reparented, the effect no longer follows the unit, so the Pos setter moves it by
		// hand and OnDestroy destroys it explicitly.
		if (_speedup_fx) _speedup_fx.transform.SetParent(transform.parent);
		
		animator = GetComponentInChildren(typeof(Animator)) as Animator;
		if (!animator) Debug.Log("Animator юнитане найден");
	}
	

	public virtual ParticleSystem SpeedupFX {get{return _speedup_fx;}}

	public virtual void OnDisable() {
		if (SpeedupFX && SpeedupFX.isPlaying) SpeedupFX.Stop();
	}
	
	public virtual BuildingComponent ownbuilding {
		get{return _ownbuilding;}
		set{_ownbuilding = value;}
	}
	
	/// <summary>
	/// Child lookups are cached after the first successful find.
	/// </summary>
	public virtual Transform Model {
		get {
			if (!_model) _model = transform.FindChild("ModelHolder");
			return _model;
		}
	}
	public virtual Transform Shadow {
		get {
			if (!_shadow) _shadow = transform.FindChild("shadow");
			return _shadow;
		}
	}
	
	/// <summary>
	/// Falls back to the current waypoint until the unit has changed waypoint once.
	/// </summary>
	public virtual WayPoint PreviousPosition {get{return _previousPosition == null?_currentPosition:_previousPosition;}}
	public virtual WayPoint CurrentPosition {
		get {return _currentPosition;}
		set {
			// Assigning the same waypoint again leaves the previous one untouched.
			if (value != _currentPosition) _previousPosition = _currentPosition;
			_currentPosition = value;
		}
	}
	public virtual float WorkProgress {
		get {return _workProgress;}
		set {_workProgress = value;}
	}
	
	public virtual WayPoint TargetPosition {
		get {return _targetPosition;}
		set {_targetPosition = value;}
	}

	public virtual void Rotate(int from, int to, float speed ) {
		StartCoroutine(Rotate(from, to, speed, null));
	}
	/// <summary>
	/// tmr grows by speed per second, so speed 2 turns in about half a second; Vector3.Lerp clamps
	/// t, so the last frame lands exactly on to. A from of -1 starts at the current yaw.
	/// </summary>
	public virtual IEnumerator Rotate(int from, int to, float speed, System.Action f) {
		OutControl = true;
		if (from == -1) from = (int)Model.localEulerAngles.y;
		float tmr = 0;
		while (tmr < 1) {
			tmr+=Time.deltaTime*speed;
			Model.localEulerAngles = Vector3.Lerp(new Vector3(0, from,0), new Vector3(0, to,0), tmr);
			yield return null;
		}
		if (f != null) f();
	}
	/// <summary>
	/// Builds e.g. "3, &lt;null&gt;, 7" from the waypoint indexes.
	/// </summary>
	public virtual string WPToString(WayPoint[] wps) {
		string str = string.Empty;

		foreach (WayPoint wp in wps) 
		{	
			str += ((str != string.Empty)? ", ": string.Empty) + (wp == null ? "<null>": wp.Index.ToString());
		}
		return str;
	}
	
	/// <summary>
	/// The value is cast straight to int, so a boxed non-int throws InvalidCastException.
	/// </summary>
	public virtual object CurrentPoint {set{currentPoint = (int)value;}}
	
	public virtual void UpdatePosition () {

		// While frozen, a walking unit is recorded as Walk once, shown idle, and not moved.
		if (Freeze) {
			if (PreviousState == BeforeFreezeState.Idle && (walkState == WalkState.walk || walkState == WalkState.workpoint))
				PreviousState = BeforeFreezeState.Walk;
			UnitsController.instance.SetUnitState(this, "Idle");
			return;

		} else if (transform.localScale != Vector3.one) {
			if (SpeedupFX && SpeedupFX.isPlaying) SpeedupFX.Stop();
			return;
		}
		if (iUI.instance.ActiveCloud) return;


		// 2 counts as outside the building, so the ellipse arrival below only fires when the test
		// is actually computed.
		int ellipseTest = 2;
		int l = 0;
				
		try {
			// Distance to the waypoint being approached, truncated to int; if currentPoint is out
			// of range the exception is swallowed and l stays 0.
			l = (int)Vector2.Distance(path[currentPoint].Pos, Pos);
		} catch (System.Exception) {
			
		}
		
		// Haste doubles both walking speed and the angular speed around a building.
		bool h = BonusController.instance.IsActiveBonus(BonusType.haste);
	
		switch (walkState) {
		case WalkState.wait:		
			return;
		case WalkState.walk:
			
			if (currentPoint  < path.Length) {
				
				Pos = Vector2. MoveTowards(Pos, path[currentPoint].Pos, Time.deltaTime*speed*(!h?1:2));
				
				#region check to inside
				// Only on the last segment: the ellipse sum (dx/ex)² + (dy/ey)² truncates to 0
				// only when it is below 1, i.e. inside. With extents (4,2) and offset (2,1): 4/16
				// + 1/4 = 0.5, so ellipseTest is 0.
				if (_targetBuilding && currentPoint == path.Length-1) {
					var pos2 = _targetBuilding.PosBuilding + (Vector2)_targetBuilding.Bounds.center;
					
					float p1 = Pos.x-pos2.x;
					float p2 = Pos.y-pos2.y;
					float sz1 = _targetBuilding.Bounds.extents.x;
					float sz2 = _targetBuilding.Bounds.extents.y ;
					float sq1 = sz1 * sz1;
					float sq2 = sz2 * sz2;
					ellipseTest = (int)(p1 * p1 / sq1 * 1 + p2 * p2 / sq2 * 1);	
				}
				#endregion
				
				#region speedup fx crontrol
				if (SpeedupFX) {
					if (h && !SpeedupFX.isPlaying) {
						SpeedupFX.Play();
						SpeedupFX.enableEmission = true;
					} else
					if (!h && SpeedupFX.isPlaying) {
						SpeedupFX.Stop();
						SpeedupFX.enableEmission = false;
					}
				}
				#endregion

				// unit view angle 
				if (currentPoint > 0) {
					try {
						var ppp = path[currentPoint-1].Pos;
						var pp = path[currentPoint-0].Pos;
						float a1 = Model.localEulerAngles.y;
						float a2 = axiTools.Angle(ppp, pp);
						// Wraps across 0/360 so the turn takes the short way: a1 = 350, a2 = 10
						// differ by 340, a1 becomes -10 and the model turns 20 degrees.
						if (Mathf.Abs(a1-a2)>180) 
							if (a1==Mathf.Max(a1,a2)) a1-= 360; 
							else a2 -= 360;	
						float angle = Mathf.Lerp(a1, a2, Time.deltaTime*10);
						Vector3 v = Model.localEulerAngles;
						v.y = angle;
						Model.localEulerAngles = v;
					} catch (System.Exception exx) {
						Debug.Log(string.Format("{0} - {1} - {2}", path.Length, currentPoint, exx));
						Debug.Break();
					}
				}
				// A truncated distance of at most 1 means the unit is under 2 units from the
				// waypoint.
				if (l <= 1) {
					CurrentPosition = path[currentPoint];
					
					if (pointListeners != null && pointListeners.ContainsKey(CurrentPosition.Index))
						pointListeners[CurrentPosition.Index]();
										
					// Past the last waypoint there is no next target, so TargetPosition is
					// cleared.
					currentPoint++;
					if (currentPoint >= path.Length) 
						TargetPosition = null;
				} 
			} 
			// Arrival has two triggers: the path index ran past the last waypoint, or the ellipse
			// test above put the unit inside the target building's bounds (ellipseTest < 1) before the
			// final waypoint was reached.
			if (currentPoint > path.Length-1 || ellipseTest < 1) {
				// On arrival the unit is snapped logically to the last waypoint and that
				// waypoint's callback runs.
				CurrentPosition = path[path.Length-1];
				
				if (pointListeners != null && pointListeners.ContainsKey(CurrentPosition.Index))
					pointListeners[CurrentPosition.Index]();
				
				if (ellipseTest < 1) { 
					// если здание квадратное, мы должны остановиться на его пути
					TargetPosition = null;
					// With a reserved work point the unit starts at its own angle around the
					// building centre, lowered by 360 if above workP.angle so that aa climbs up to
					// it.
					if (workP != null) {
						aa = axiTools.Angle(_targetBuilding.PosBuilding+(Vector2)_targetBuilding.Bounds.center, Pos);
						if (aa > workP.angle) aa-=360;
						walkState = WalkState.workpoint;
						return;
					}
				}
				walkState = WalkState.work;
			}
			break;
		case WalkState.work:
			// Switching to wait before Reach keeps Reach from running again on the next call.
			walkState = WalkState.wait;		
			Reach(_targetBuilding);
			break;
		case WalkState.workpoint:
			if (aa >= workP.angle) {
				walkState = WalkState.work;
			} else {
				float w = _targetBuilding.Bounds.extents.x;
				float h1 = _targetBuilding.Bounds.extents.y;
				// The angle step scales with speed squared over a term built from the extents w
				// and h1, doubled under haste.
				aa+=Time.deltaTime*(speed*speed/(4*((Mathf.PI*w*h1+(w-h1))/(w+h1))))*(!h?1:2);
				// Points on the ellipse are sin/cos of aa scaled by the extents around the
				// building's Pos; the model faces aa + 90 degrees, along the circling direction.
				Pos = _targetBuilding.Pos + new Vector2(Mathf.Sin(aa*Mathf.PI/180)*w, Mathf.Cos(aa*Mathf.PI/180)*h1);
				float a = aa+90;
				Vector3 euler = Model.localEulerAngles;
				euler.y = a;
				Model.localEulerAngles = euler;
			}			
			break;
		}
	}

	public virtual void Reach(BuildingComponent b) {

		// The path is cleared even when b is null.
		path = new WayPoint[0];
		
		if (!b) return;
		
		UnitStack.instance.DelStackInfo(b);
		
		b.UnitReached(this);
		
		// A cloud with Period 0 waits on the UI instead of starting work right away.
		if (b.building.LevelParams[b.Level].cloud != null && b.building.LevelParams[b.Level].cloud.Period == 0) {
			iUI.instance.ShowCloud(b, this); 
		} else
			StartWork(b);
	}
	public virtual void StartWork(BuildingComponent b) {
		// Work animation only starts if the building accepts the unit.
		if (b.UnitStartWork(this)) {
			StartCoroutine(AnimWork(b));
		}
	}
	/// <summary>
	/// WorkProgress runs 0 to 1 over the level's Time; with the speedup_x4 bonus a Time of 10 ends
	/// after 2.5 s. The timer stops while paused or frozen, and the loop ends early once the
	/// building is Blocked.
	/// </summary>
	public virtual IEnumerator AnimWork(BuildingComponent b) {
		_workProgress = 0;
		#region prgress bar
		if (!b.Blocked && b.building.LevelParams[b.Level].Time > 0) {
			StartCoroutine(iUI.instance.ShowProgress(b, this));
		}
		#endregion
		float tmr = 0;

		while (!b.Blocked && tmr < b.building.LevelParams[b.Level].Time) {
			if (!Freeze) {
			if (!GameController.instance.gamePaused) tmr += Time.deltaTime*(!BonusController.instance.IsActiveBonus(BonusType.speedup_x4)?1:4);
				_workProgress = tmr / b.building.LevelParams[b.Level].Time;
			} else {
				if (PreviousState == BeforeFreezeState.Idle) {
					PreviousState = BeforeFreezeState.Work;
					UnitsController.instance.SetUnitState(this, "Idle");
				}
			} 
			yield return null;
		}
		
		// DoNotReturnAfterWork releases the building and idles the unit instead of calling
		// StopWork.
		if (!(b.building.LevelParams[b.Level].DoNotReturnAfterWork)) StopWork(b); else {
			b.UnitStopWork(this);
			UnitsController.instance.SetUnitState(this, "Idle");
		}
	}
	public virtual void StopWork(BuildingComponent b) {
		// Only non-Worker units trigger the resource-fly animation for b.Give.
		if (!(this is Worker)) UIAnim.instance.ResourceFly(b.Give, b, true);
		b.UnitStopWork(this);
	}

	public virtual Vector2 Pos {
		get{return _pos;} 
		set{
			_pos = value;
			transform.position = new Vector3((float)_pos.x, transform.position.y, transform.position.z);
			transform.position = new Vector3(transform.position.x, (float)_pos.y, transform.position.z);
			// Local z follows y times 10, so depth tracks vertical position.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, (float)_pos.y*10);
			if (SpeedupFX) SpeedupFX.transform.position = transform.position;
		} 
	}

	public virtual bool Run(BuildingComponent b) {
		// Calls the version with work false; this overload returns false whatever happens.
		Run(b, false);
		return false;

	}
	
	public virtual bool Run(BuildingComponent b, bool work) {
		
		// Needs a building, a current waypoint and the building's connection point.
		if (!b || CurrentPosition == null || b.ConnectedPoint == null) {
			print("-");
			return false;
		}

					
		WayPoint[] p = null;
		// Already at the building's connection point with no target: the unit is set to GoBack for
		// its subclass and reaches the building without walking.
		if (CurrentPosition == b.ConnectedPoint && TargetPosition == null) {
			_targetBuilding = b;
 			
 			if (work) b.WaitingFor = this;

			Worker w = this as Worker;
			Aerin a = this as Aerin;
			Sonya s = this as Sonya;
			Griffin g = this as Griffin;
			Mortessa m = this as Mortessa;
			Golem l = this as Golem;
			Witcher t = this as Witcher;
			
			if (w) w.CurrentState = Worker.State.GoBack; else
			if (a) a.CurrentState = Aerin.State.GoBack; else
			if (s) s.CurrentState = Sonya.State.GoBack; else
			if (g) g.CurrentState = Griffin.State.GoBack; else
			if (m) m.CurrentState = Mortessa.State.GoBack; else
			if (l) l.CurrentState = Golem.State.GoBack; else
			if (t) t.CurrentState = Witcher.State.GoBack;
			
			Reach(b);
		
			return false;
		}  

		TargetPosition = b.ConnectedPoint;
		
		// Mid-walk, the route starts from the waypoint last passed, path[currentPoint-1].
		if (this.path.Length > 0) p = WayPointsController.instance.GetShortestPath(this.path[currentPoint-1], b.ConnectedPoint);
			else {
				p = WayPointsController.instance.GetShortestPath(CurrentPosition, b.ConnectedPoint);
				
			}
		
		
		// An empty path while away from the building means no route; nothing changes except
		// TargetPosition.
		if (p.Length == 0 && CurrentPosition != b.ConnectedPoint) { 
			TargetPosition = null;
			return false; 
		}
		workP = null;
		// Reserves the first work point with no WaitingFor; if none is free, workP stays null and
		// arrival goes straight to work.
		WorkPoint[] wps = b.building.LevelParams[b.Level].WorkPoints;
		if (wps.Length > 0) {
			foreach (WorkPoint m in wps) {
				if (!m.WaitingFor) {
					m.WaitingFor = this;
					workP = m;
					break;
				}
			}
		}

		_targetBuilding = b;
		if (this.path.Length > 0) {
			#region workcategory
			if (p.Length < 1 && this.path[currentPoint-1] == b.ConnectedPoint) {
				UnitsController.instance.SetUnitState(this, "Idle");
				p = WayPointsController.instance.GetShortestPath(this.path[1], b.ConnectedPoint);
				this.path = p;
			}
			#endregion
			
			if (p[1] == TargetPosition) this.path = p; else this.path = p;
			// When replanning mid-walk the unit restarts from the new path's first two waypoints,
			// so the path must hold at least two.
			CurrentPosition = this.path[0];
			TargetPosition = this.path[1];
		} else this.path =p;
		
		currentPoint = 1;			
		if (work) {
			b.WaitingFor = this;
			UnitStack.instance.AddStackNow(b);
		}
		walkState = WalkState.walk;
		
		// Copies into fresh arrays element by element, so path no longer refers to the array
		// GetShortestPath returned.
		var aa = this.path;
		this.path = new WayPoint[0];
		for (int i = 0; i < aa.Length; i++) {
			WayPoint[] next = new WayPoint[this.path.Length + 1];
			this.path.CopyTo(next, 0);
			next[this.path.Length] = aa[i];
			this.path = next;
		}
		// Fires the callback for the start waypoint.
		UnitStartWalk();
		return true;
	}

	public virtual void UnitStartWalk() {
		if (pointListeners != null && pointListeners.ContainsKey(CurrentPosition.Index))
			pointListeners[CurrentPosition.Index]();
	}
	public virtual BuildingComponent TargetBuilding {
		get{return _targetBuilding;}
		set{_targetBuilding = value;}
	}
	
	/// <summary>
	/// Sum of segment lengths; 0 for fewer than two waypoints.
	/// </summary>
	public virtual float GetPathLength(WayPoint[] wps) {
		float f = 0;
		for (int i = 1; i<wps.Length; i++) {
			f += Vector2.Distance(wps[i-1].Pos, wps[i].Pos);
		}
		return f;
	}
	
	public virtual void OnDestroy() {
		Destroy(_speedup_fx.gameObject);
	}
	
	public virtual void ListenPoint(int i, System.Action f) {
		if (pointListeners == null) pointListeners = new Dictionary<int, System.Action>();
		// One callback per index; a later call replaces the earlier one.
		pointListeners[i] = f;
	}
	
	/// <summary>
	/// Null when there is no path, currentPoint is unset, or the unit is on the last segment.
	/// </summary>
	public virtual WayPoint GetNextPoint() {
		if (this.path.Length == 0 || currentPoint < 0 || currentPoint >= this.path.Length - 1)
			return null;
		return this.path[currentPoint];
	}

	public virtual  bool Run(WayPoint from, WayPoint to) {
		OutControl = true;
		// Moves without a target building, so arrival ends in work with no building and Reach
		// returns early.
		path = WayPointsController.instance.GetShortestPath(from, to);
		if (path.Length > 1) {
			
			TargetBuilding = null;
			walkState = Unit.WalkState.walk;
			
			CurrentPoint = 1;
			#region run anim
			try {
				animator.Play("Run");
			} catch (System.Exception) {
			}
			#endregion
			return true;
		} else return false;
	}

	public virtual  bool Run(WayPoint to) {
		OutControl = true;
		// Same as the two-waypoint form but starts at CurrentPosition and plays no animation.
		path = WayPointsController.instance.GetShortestPath(CurrentPosition, to);
		if (path.Length > 1) {
			TargetBuilding = null;
			walkState = Unit.WalkState.walk;
			
			CurrentPoint = 1;
			return true;
		} else return false;
	}


	public virtual bool  Anim(string anim) {
		OutControl = true;
		animator.Play(anim);
		return false;
	}

	public virtual bool Freeze {
		get {return _freeze;}
		// Only clearing the flag replays the recorded state.
		set {_freeze = value; if (!value) RestorePreviousState();}
	}
	
	public virtual void RestorePreviousState() {
		string an = string.Empty;
		switch (PreviousState) {
			case BeforeFreezeState.Work:
				// Work replays the target building level's UnitAnim, so _targetBuilding must still
				// be set.
				an = _targetBuilding.building.LevelParams[_targetBuilding.Level].UnitAnim;
				UnitsController.instance.SetUnitState(this, an);
				break;
			case BeforeFreezeState.Walk:
				UnitsController.instance.SetUnitState(this, "Run");
				break;
		}
		PreviousState = BeforeFreezeState.Idle;
	}

}
