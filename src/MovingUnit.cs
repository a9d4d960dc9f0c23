/*
 * Drives a unit along a loop of waypoints, one frame at a time. It plugs into its
 * BuildingComponent by handing over updateState and Delete in Start. The Move coroutine builds the
 * route from editor-set waypoint indices; each frame updateState then steps toward the current
 * point, turns the model and blends its depth. On arrival Reach idles for the pause, then resumes
 * "Run". Freeze parks a walking unit and resumes it when released. The route is saved and loaded
 * as attributes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;

[System.Serializable]
public class MovingUnit : MonoBehaviour, ICinemaUnit {
	private enum BeforeFreezeState {
		Walk,
		Work,
		Idle
	};

	private BeforeFreezeState PreviousState = BeforeFreezeState.Idle;
	private bool _freeze;
	public float speed = 50;
	public string[] UnitStates;
	public string unitState;
	public WayPoint[] path = new WayPoint[0];
	/// <summary>
	/// Waypoint indices set in the editor or by SetAttribute; Move resolves them into path.
	/// </summary>
	private int[] movingPoins = new int[0];

	private int pause = 3;

	/// <summary>
	/// One-based index into path: the target is path[_currentPoint - 1].
	/// </summary>
	private int _currentPoint;

	private bool updatingPosition; 

	private Unit gameplayunit;
	private BuildingComponent bc;
	private System.Action prevUpdateState;
	public virtual void Awake () {
		bc = GetComponent (typeof(BuildingComponent)) as BuildingComponent;
	}
	public virtual void Start () {
		// Overrides the inspector speed, and both UnitStates and speed are set after Move starts;
		// the coroutine's first step waits one frame.
		speed = 250;
		StartCoroutine (Move ());
		bc.UpdateState = updateState;
		bc.Delete = Delete;
		// SetState picks by index from this list, so 0 is "Undefined", 1 "Idle" and 2 "Run".
		UnitStates = new[] {
			"Undefined",
			"Idle",
			"Run"
		};
	}
	public virtual object GameplayUnit {
		[Boo.Lang.DuckTyped()]
		get {
			return gameplayunit;
		}
		set {
			gameplayunit = value as Unit;
		}
	}
	public virtual int currentPoint {
		get {
			return _currentPoint;
		}
		set {
			_currentPoint = value;
		}
	}
	public virtual string CurrentState { get { 
			return unitState; 
		} set {
			// Repeated values are ignored, so the animation is not restarted every frame.
			if (unitState == value) return;
			Animator anim = GetComponentInChildren (typeof(Animator)) as Animator;
			unitState = value;
			if (anim) {
				if (unitState == "Idle") {
					// Random.Range on ints excludes the top, so the clip is Idle_1 to Idle_4.
					string s = "Idle_" + Random.Range (1, 5);
					anim.Play (s);
				} else if (unitState == "Run") {
					anim.Play ("Walk");
				}
			}
		}
	}
	public virtual IEnumerator Move () {
		yield return null;
		foreach (int i in movingPoins)
			this.path = this.path.Concat (new[] { WayPointsController.instance.GetByIndex (i) }).ToArray ();
		if (this.path.Length > 0) {
			this.currentPoint = 1;//first
			this.CurrentState = "Run";
		}
	}
	public virtual void updateState () {
		bool ns = true; //noState
		// A chained handler, when set, runs before any movement logic.
		if (prevUpdateState != null) prevUpdateState ();
		// Movement is paused while the editor is active, unless a cinema sequence is playing.
		if (!GameModes.instance.EditorDisabled && EditorController.instance && EditorController.instance.Active && !CinemaController.instance.IsPlaying) return;
		if (this.CurrentState != "Run") return; // if reach than state goes Idle		
		// Freezing mid-walk records Walk so that RestorePreviousState can resume; the state
		// becomes Idle, so later frames stop at the "Run" check until unfrozen.
		if (Freeze) { PreviousState = BeforeFreezeState.Walk; this.CurrentState = "Idle"; } 
		if (Freeze == ns) return;		
		if (this.currentPoint <= this.path.Length) {
			this.currentPoint = (this.currentPoint != 0) ? this.currentPoint : 1;

			// dist is measured from the point being moved: the gameplay unit if one is set and
			// GameplayUnitType is not 1, otherwise the building component.
			float dist = Vector2.Distance(this.path[currentPoint - 1].Pos, 
			                              (RuntimeServices.ToBool(GameplayUnit) && !RuntimeServices.EqualityOperator(GameplayUnitType, 1))?gameplayunit.Pos:bc.Pos);
			// В первую очередь изменяется позиция.
			if (!RuntimeServices.ToBool(GameplayUnit) || RuntimeServices.EqualityOperator(GameplayUnitType, 1))
				bc.Pos = Vector2.MoveTowards(bc.Pos, this.path [this.currentPoint - 1].Pos, Time.deltaTime * this.speed); else
				gameplayunit.Pos = Vector2.MoveTowards (gameplayunit.Pos, this.path [this.currentPoint - 1].Pos, Time.deltaTime * this.speed);

				Vector2 prev = Vector2.zero;
				Vector2 cur = Vector2.zero;
				int a = 0;
				int b = 0;
				float angleA = 0;
				float angleB = 0;
				try {
					// prev is the previous waypoint, or path[0] while heading to point 1 or 2; any
					// exception leaves the zero defaults.
					prev = path [this.currentPoint - 1 <= 1?0:this.currentPoint - 2].Pos;
					cur = path [this.currentPoint - 1].Pos;
					a = -path [this.currentPoint - 1 <= 1?0:this.currentPoint - 2].Order;
					b = -path [this.currentPoint - 1].Order;
					angleA = bc.ob3D.localEulerAngles.y;
					angleB = axiTools.Angle (prev, cur);
				} catch (System.Exception) {
				}
				// -180 and 180 mean almost the same angle, so bring both angles into one range before lerping
				if (!(Mathf.Abs (angleA - angleB) <= 180)) {
					// Example: angleA 170 and angleB -170 differ by 340, so angleA becomes -190
					// and the lerp covers 20 degrees.
					if (angleA == Mathf.Max(angleA, angleB)) {
						angleA -= 360;
					} else {
						angleB -= 360;
					}
				}

				// Moving a tenth of the gap per 1/100 s of frame time eases the model toward the
				// heading rather than snapping it.
				float gd = Mathf.Lerp(angleA,angleB,Time.deltaTime*10);
				bc.Angle3D = gd;
		
				float length = Vector2.Distance(prev,cur);
				if (!RuntimeServices.ToBool(GameplayUnit) || RuntimeServices.EqualityOperator(GameplayUnitType, 1)) {
					// Depth blends from the previous point's negated Order to the current one's as
					// the unit closes in: with length 100 and dist 25 the factor is 0.75; a zero
					// length uses the target depth.
					float zT = Mathf.Lerp(a,b,(length!=0?1-dist/length:1));
					Vector3 v = transform.localPosition;
					transform.localPosition = v = new Vector3(v.x,v.y,zT);
				} else {
					float zT = Mathf.Lerp(a,b,(length!=0?1-dist/length:1));
					Vector3 v = gameplayunit.transform.localPosition;
					gameplayunit.transform.localPosition = v = new Vector3(v.x,v.y,zT);
				}
				// Остальное после, так как если единица не достигла цели, чего-то там случится.

			if (!(dist > 1)) {
					// Within one unit of the target, the waypoint is recorded as the unit's
					// position and the index moves on.
					if (!RuntimeServices.ToBool(GameplayUnit) || RuntimeServices.EqualityOperator(GameplayUnitType, 1)) bc.ConnectedPoint = this.path [this.currentPoint - 1]; else
													gameplayunit.CurrentPosition = this.path [this.currentPoint - 1];
				this.currentPoint = this.currentPoint + 1;
				
				// After the increment, currentPoint - 2 is the point just reached.
				StartCoroutine (Reach (this.path [this.currentPoint - 2]));
			}
		}
	} 

	public virtual IEnumerator Rotate(int from,int to,float speed) {
		int a, x;
		Vector3 v = transform.localPosition;
		// Resets the local z depth to 0 before turning.
		transform.localPosition = v = new Vector3(v.x,v.y,x = a = 0);
		// -1 means start from the model's current yaw.
		if (from == -1) from = (int)bc.ob3D.localEulerAngles.y;
		float tmr = 0;

		// speed here is the coroutine argument: the turn takes about 1/speed seconds.
		while(tmr < 1) {
			tmr += Time.deltaTime * speed;
			bc.ob3D.localEulerAngles = Vector3.Lerp(new Vector3(0, from, 0), new Vector3(0, to, 0), tmr);
			yield return null;
		}
	}
	
	public virtual ReachableType GetReachable() {
		// An idle unit reports YesIfSource; every other state reports YesIfDestination.
		return ((CurrentState == "Idle")?ReachableType.YesIfSource:ReachableType.YesIfDestination);
	}

	public virtual IEnumerator Reach (WayPoint wp) {
		// Past the last point the route wraps: with 3 points, reaching point 3 makes currentPoint
		// 4, reset to 1.
		if (this.currentPoint > this.path.Length) {//if it's finish
			this.currentPoint = 1;
		}
		this.CurrentState = "Idle";
		while (Freeze)
			yield return null;
		yield return new WaitForSeconds (this.pause);
		// The unit stays Idle if its building component is waiting for something.
		if (bc.WaitingFor == null)
			this.CurrentState = "Run";
	}
	public virtual void Stay(WayPoint wp) {
		if (!RuntimeServices.ToBool(GameplayUnit) || RuntimeServices.EqualityOperator(GameplayUnitType, 1)) bc.ConnectedPoint = wp; else
			gameplayunit.CurrentPosition = wp;
	}
	public virtual bool Run(WayPoint to) {
		// path is replaced even when the move fails; more than one point is needed, as one point
		// means the unit is already there.
		this.path = WayPointsController.instance.GetShortestPath(bc.ConnectedPoint, to);
		if (this.path.Length > 1) {
			this.currentPoint = 1;
			
			this.CurrentState = "Run";
			return true;
		}
		return false;
	}

	public virtual bool Run(WayPoint from, WayPoint to) {
		// Places the unit at from first, so the path starts where it stands.
		Stay (from);
		this.path = WayPointsController.instance.GetShortestPath(from, to);
		if (this.path.Length > 1) {
			this.currentPoint = 1;
			
			this.CurrentState = "Run";
			return true;
		}
		return false;
	}
	
	public virtual string[] GetStates() {
		return UnitStates;
	}
	public virtual void SetState(int state) {
		for (int i = 0; i < UnitStates.Length; i++) {
			// An out-of-range index changes nothing.
			if (i == state) this.CurrentState = UnitStates[i];
		}
	}
	public virtual int Delete() {
		return 0;
	}
	public virtual void editor() {
		GUILayout.Label("Точки по которым перемещать юнит");
		// New entries start at waypoint index 0.
		if (GUILayout.Button("+")) movingPoins = movingPoins.Concat(new[] { 0 }).ToArray();
		GUILayout.BeginVertical();
		if (movingPoins.Length > 0) {
			int[] points = movingPoins;
			for (int i = 0; i < points.Length; i++) {
				GUILayout.BeginHorizontal();
				// points is the same array as movingPoins until a removal replaces it, so edits
				// write straight into the route.
				points[i] = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(points[i].ToString(), GUILayout.Width(30)));
				if (GUILayout.Button("-", GUILayout.Width(30))) {
					UnityScript.Lang.Array list = movingPoins;
					// Removes by value, not by position.
					list.Remove(points[i]);
					movingPoins = (int[])list.ToBuiltin(typeof(int));
				}
				GUILayout.EndHorizontal();
			}
		}
		GUILayout.EndVertical();
		GUILayout.Label("Пауза в каждой точке");
		pause = UnityScript.Lang.UnityBuiltins.parseInt(GUILayout.TextField(pause.ToString(), GUILayout.Width(30)));
	}
	public virtual bool SetAttribute(string k, string v) {
		bool f = true;
		switch (k) {
			case "movingPoins":
			// Parses a '*'-separated list such as "3*5*7"; empty segments are skipped, so "" gives
			// no points.
			movingPoins = v.Split(new[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => UnityScript.Lang.UnityBuiltins.parseInt(s)).ToArray();
			break;
			case "pause":
			pause = UnityScript.Lang.UnityBuiltins.parseInt(v);
			break;
			default:
			// Unknown keys are reported as not handled.
			f = false;
			break;
		}
		return f;
	}
	public virtual Dictionary<string, string> GetAttributes() {
		Dictionary<string, string> d = new Dictionary<string,string> ();
		string m = string.Empty;
		for (int i = 0; i < movingPoins.Length; i++) {
			// The separator goes only between entries: [3,5,7] gives "3*5*7", the format
			// SetAttribute reads.
			m += ((m != string.Empty)?"*":string.Empty) + movingPoins[i].ToString();
		}
		d["movingPoins"] = m;
		d["pause"] = pause.ToString();
		return d;
	}
	public virtual bool Freeze { get { return _freeze;
		}
		set {
			_freeze = value;
			// Unfreezing resumes the state saved when the freeze began.
			if (value == false) RestorePreviousState();
		}
	}
	public virtual void RestorePreviousState() {
		switch (PreviousState) {
		case BeforeFreezeState.Walk:
				// Only a unit frozen mid-walk resumes running; the marker then resets to Idle.
				this.CurrentState = "Run";		
				break;
			}
		PreviousState = BeforeFreezeState.Idle;
	}

	public virtual object GameplayUnitType {
		[Boo.Lang.DuckTyped()]
		get {
			// No type or back-reference is kept: getters give null and setters do nothing.
			return null;
		}
		set {
		}
	}

	public virtual object GameplayUnitBack {
		[Boo.Lang.DuckTyped()]
		get {
			return null;
		}
		set {
		}
	}
}
