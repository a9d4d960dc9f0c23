/*
 * Keeps the level's waypoints as an undirected graph, editing it with add, delete, connect and
 * disconnect operations that each raise PathModifed so the gizmo drawing rebuilds its cached edge
 * list. Buildings point at one waypoint each, and a building whose current level is not
 * walkthrough makes that waypoint impassable. Two searches share the scratch vertex fields stored
 * on every waypoint: GetShortestPath honours blocked waypoints unless forced, while GetBrokenPath
 * ignores them. A route placed in broken_path is then shown by DrawBrokenPath as a chain of
 * spawned markers, with blockMesh marking where the route first meets a blocked waypoint. The mesh
 * helpers build quads coloured by the same blockMesh split.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class WayPointsController : MonoBehaviour
{
	[NonSerialized]
	public static WayPointsController instance;

	/// <summary>
	/// Dirty flag: set by every graph edit and cleared only by GetRoadPath, so OnDrawGizmos1
	/// rebuilds roadPath just when something changed.
	/// </summary>
	public bool PathModifed;

	public WayPoint[] WayPoints;

	public Edge[] roadPath;

	public WayPoint[] shortestPath;

	public Mesh mesh;

	public Material mat;

	/// <summary>
	/// Split index for red and green: DrawBrokenPath sets it to a marker index (-1 when nothing
	/// blocks) and AddLine compares vertex indices against it.
	/// </summary>
	public int blockMesh;

	/// <summary>
	/// Guard that stops DrawBrokenPath from running twice at once; ClearPath and ResetPath also
	/// lower it.
	/// </summary>
	private bool BrokenPathShow;

	private WayPoint[] _broken_path;

	private Transform _root;

	/// <summary>
	/// Frontier list reused by GetShortestPath and cleared at the start of each call.
	/// </summary>
	private Array stack;

	private WayPoint resetWP1;

	private WayPoint resetWP2;

	public WayPointsController()
	{
		_broken_path = new WayPoint[0];
		stack = new Array();
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnEnable()
	{
		StartCoroutine_Auto(AnimLine());
	}

	public virtual WayPoint[] broken_path
	{
		get
		{
			return _broken_path;
		}
		set
		{
			_broken_path = value;
		}
	}

	public virtual float Angle(Vector2 pos2, Vector2 pos1)
	{
		// Converts to degrees and shifts by 180, so the result is a heading of the vector from
		// pos2 to pos1. Example: pos2=(0,0), pos1=(0,1) gives -0*57.3+180 = 180; pos1=(1,0) gives
		// -90+180 = 90.
		return (0f - Mathf.Atan2(pos1.x - pos2.x, pos1.y - pos2.y)) * 57.29578f + 180f;
	}

	public virtual void Clear()
	{
		for (int num = 0; num < WayPoints.Length; num++)
		{
			// Only the circle objects are destroyed; the links stored on the waypoints are left as
			// they are.
			if (WayPoints[num].circle)
			{
				UnityEngine.Object.Destroy(WayPoints[num].circle);
			}
		}
		PathModifed = true;
		WayPoints = new WayPoint[0];
	}

	public virtual WayPoint Add()
	{
		// GetNextIndex hands out the lowest free index, so indices freed by Del are reused.
		WayPoint wayPoint = new WayPoint(GetNextIndex());
		WayPoints = (WayPoint[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(WayPoint), WayPoints, new WayPoint[1] { wayPoint });
		PathModifed = true;
		return wayPoint;
	}

	public virtual void Del(WayPoint wp)
	{
		if (wp == null)
		{
			return;
		}
		// Removing every link first means no neighbour keeps a reference to the deleted waypoint
		// in its ConnectedWayPoints.
		for (int num = 0; num < WayPoints.Length; num++)
		{
			if (Connected(wp, WayPoints[num]))
			{
				Disconnect(wp, WayPoints[num]);
			}
		}
		if (wp.circle)
		{
			wp.DelCircle();
		}
		Array array = (Array)WayPoints;
		array.Remove(wp);
		WayPoints = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
		PathModifed = true;
	}

	public virtual int GetNextIndex()
	{
		// Looks for the smallest non-negative integer that no waypoint uses, restarting the scan
		// each time a match is found. Example: indices {0,1,3} give 0 taken, 1 taken, then 2 is
		// free, so 2 is returned.
		int num = 0;
		bool flag = false;
		while (!flag)
		{
			flag = true;
			for (int num2 = 0; num2 < WayPoints.Length; num2++)
			{
				if (WayPoints[num2].Index != num)
				{
					continue;
				}
				flag = false;
				num++;
				break;
			}
		}
		return num;
	}

	public virtual WayPoint GetWayPointByCircle(GameObject t)
	{
		for (int num = 0; num < WayPoints.Length; num++)
		{
			if (WayPoints[num].circle == t)
			{
				return WayPoints[num];
			}
		}
		return null;
	}

	public virtual WayPoint GetNearestInRange(WayPoint wayPoint, float range)
	{
		if (WayPoints.Length == 0)
		{
			return null;
		}
		Vector2 pos = wayPoint.Pos;
		WayPoint wayPoint2 = null;
		for (int num = 0; num < WayPoints.Length; num++)
		{
			// The query waypoint itself is skipped so it never returns itself.
			if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(WayPoints[num], wayPoint))
			{
				continue;
			}
			// A point exactly at range counts, and because the comparison below is not a strict
			// greater-than, a later point at equal distance replaces an earlier one.
			if (!(Vector2.Distance(WayPoints[num].Pos, pos) > range))
			{
				if (wayPoint2 == null)
				{
					wayPoint2 = WayPoints[num];
				}
				else if (!(Vector3.Distance(WayPoints[num].Pos, pos) > Vector3.Distance(wayPoint2.Pos, pos)))
				{
					wayPoint2 = WayPoints[num];
				}
			}
		}
		return wayPoint2;
	}

	public virtual WayPoint GetNearestInRange(Vector3 pos, float range)
	{
		if (WayPoints.Length == 0)
		{
			return null;
		}
		WayPoint wayPoint = null;
		for (int num = 0; num < WayPoints.Length; num++)
		{
			// The Vector2 distance drops pos.z for the range test.
			if (!(Vector2.Distance(WayPoints[num].Pos, pos) > range))
			{
				if (wayPoint == null)
				{
					wayPoint = WayPoints[num];
				}
				else if (!(Vector3.Distance(WayPoints[num].Pos, pos) > Vector3.Distance(wayPoint.Pos, pos)))
				{
					wayPoint = WayPoints[num];
				}
			}
		}
		return wayPoint;
	}

	public virtual WayPoint GetByIndex(int idx)
	{
		for (int num = 0; num < WayPoints.Length; num++)
		{
			if (WayPoints[num].Index == idx)
			{
				return WayPoints[num];
			}
		}
		return null;
	}

	public virtual bool Connected(WayPoint wp1, WayPoint wp2)
	{
		bool flag = false;
		bool flag2 = false;
		// Each side's list is checked separately, because a link is only valid when both waypoints
		// list each other.
		foreach (WayPoint wayPoint in wp2.ConnectedWayPoints)
		{
			if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wp1, wayPoint))
			{
				flag = true;
				break;
			}
		}
		foreach (WayPoint wayPoint in wp1.ConnectedWayPoints)
		{
			if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wp2, wayPoint))
			{
				flag2 = true;
				break;
			}
		}
		if (flag && flag2)
		{
			return true;
		}
		if (!flag && !flag2)
		{
			return false;
		}
		// A link present on only one side is logged and treated as not connected.
		UnityEngine.Debug.LogWarning(global::Boo.Lang.Runtime.RuntimeServices.op_Addition(global::Boo.Lang.Runtime.RuntimeServices.op_Addition(global::Boo.Lang.Runtime.RuntimeServices.op_Addition("Соеденины не обоюдно: wp1=", flag), ", wp2="), flag2));
		return false;
	}

	public virtual bool Connect(WayPoint wp1, WayPoint wp2)
	{
		if (wp1 == null || wp2 == null)
		{
			return false;
		}
		// Returns false without changing anything when the link already exists, so a link never
		// appears twice in a list.
		if (Connected(wp1, wp2))
		{
			UnityEngine.Debug.LogWarning("Уже соеденины");
			return false;
		}
		// Adds each waypoint to the other's list, keeping links symmetric as Connected expects.
		Array array = (Array)wp1.ConnectedWayPoints;
		array.Add(wp2);
		wp1.ConnectedWayPoints = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
		array = (Array)wp2.ConnectedWayPoints;
		array.Add(wp1);
		wp2.ConnectedWayPoints = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
		PathModifed = true;
		return true;
	}

	public virtual bool Disconnect(WayPoint wp1, WayPoint wp2)
	{
		if (wp1 == null || wp2 == null)
		{
			return false;
		}
		if (!Connected(wp1, wp2))
		{
			UnityEngine.Debug.LogWarning("Уже отсоеденины");
			return false;
		}
		Array array = (Array)wp1.ConnectedWayPoints;
		array.Remove(wp2);
		wp1.ConnectedWayPoints = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
		array = (Array)wp2.ConnectedWayPoints;
		array.Remove(wp1);
		wp2.ConnectedWayPoints = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
		PathModifed = true;
		return true;
	}

	public virtual void Connect(WayPoint wp, BuildingComponent b)
	{
		// A building holds a single waypoint, so connecting it replaces any earlier one.
		b.ConnectedPoint = wp;
	}

	public virtual void Disconnect(WayPoint wp, BuildingComponent b)
	{
		b.ConnectedPoint = null;
	}

	public virtual bool Connected(WayPoint wp, BuildingComponent b)
	{
		return global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(b.ConnectedPoint, wp);
	}

	/// <summary>
	/// Scans BuildingsController.instance.Buildings for buildings attached to wp; returns null
	/// rather than an empty array when there are none, so callers must check for null.
	/// </summary>
	public virtual BuildingComponent[] Connected(WayPoint wp)
	{
		if (wp == null)
		{
			return null;
		}
		BuildingComponent[] array = null;
		BuildingComponent[] buildings = BuildingsController.instance.Buildings;
		for (int num = 0; num < buildings.Length; num++)
		{
			BuildingComponent buildingComponent = buildings[num];
			if (!global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(buildingComponent.ConnectedPoint, wp))
			{
				continue;
			}
			if (array == null)
			{
				array = new BuildingComponent[0];
			}
			array = (BuildingComponent[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(BuildingComponent), array, new BuildingComponent[1] { buildingComponent });
		}
		return array;
	}

	public virtual void OnDrawGizmos1()
	{
		// Draws only if the current camera renders this object's layer, an EditorController
		// exists, and either the editor is inactive with ShowGizmoPath on or active with
		// EditWayPoints on.
		if ((UnityEngine.Camera.current.cullingMask & (1 << gameObject.layer)) != 0 && (bool)EditorController.instance && ((!EditorController.instance.Active && EditorController.instance.ShowGizmoPath) || (EditorController.instance.Active && EditorController.instance.EditWayPoints)))
		{
			if (PathModifed)
			{
				roadPath = GetRoadPath();
			}
			DrawPath(roadPath, Color.white);
		}
	}

	public virtual Edge[] GetRoadPath()
	{
		// Edge is used as a value type here: the same edge variable is refilled and its current
		// value appended each time.
		Edge[] array = new Edge[0];
		Edge edge = default(Edge);
		Edge edge2 = default(Edge);
		for (int i = 0; i < WayPoints.Length; i++)
		{
			edge.from = WayPoints[i];
			// A waypoint with no links still gets an entry with a null end; DrawPath later skips
			// those.
			if (WayPoints[i].ConnectedWayPoints.Length == 0)
			{
				edge.to = null;
				if (!axiTools.Contains((Array)array, edge))
				{
					array = (Edge[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Edge), array, new Edge[1] { edge });
				}
				continue;
			}
			for (int j = 0; j < WayPoints[i].ConnectedWayPoints.Length; j++)
			{
				if (WayPoints[i].ConnectedWayPoints[j] != null)
				{
					edge.to = WayPoints[i].ConnectedWayPoints[j];
					edge2.from = edge.to;
					edge2.to = edge.from;
					// A link is stored in only one direction: for A–B, A→B is added while visiting
					// A, and B→A is rejected while visiting B.
					if (!axiTools.Contains((Array)array, edge) && !axiTools.Contains((Array)array, edge2))
					{
						array = (Edge[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Edge), array, new Edge[1] { edge });
					}
				}
			}
		}
		PathModifed = false;
		return array;
	}

	public virtual void DrawPath(Edge[] edges, Color color)
	{
		Line[] array = new Line[0];
		for (int i = 0; i < edges.Length; i++)
		{
			Line line = default(Line);
			line.from = edges[i].from.Pos;
			if (edges[i].to != null)
			{
				line.to = edges[i].to.Pos;
				array = (Line[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Line), array, new Line[1] { line });
			}
		}
		lines.instance.lineMaterial.SetPass(0);
		// Lines are drawn in the space of the WayPoints child under the Level root.
		GL.MultMatrix(root.FindChild("WayPoints").localToWorldMatrix);
		GL.Begin(GL.LINES);
		GL.Color(color);
		foreach (Line line2 in array)
		{
			GL.Vertex(line2.from);
			GL.Vertex(line2.to);
		}
		GL.End();
	}

	/// <summary>
	/// Draws consecutive waypoints as a polyline, in the space of the Level root itself rather than
	/// its WayPoints child.
	/// </summary>
	public virtual void __DrawPath(WayPoint[] wps, Color color)
	{
		Line[] array = new Line[0];
		for (int i = 0; i < wps.Length - 1; i++)
		{
			Line line = default(Line);
			line.from = wps[i].Pos;
			line.to = wps[i + 1].Pos;
			array = (Line[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Line), array, new Line[1] { line });
		}
		lines.instance.lineMaterial.SetPass(0);
		GL.MultMatrix(root.localToWorldMatrix);
		GL.Begin(GL.LINES);
		GL.Color(color);
		foreach (Line line2 in array)
		{
			GL.Vertex(line2.from);
			GL.Vertex(line2.to);
		}
		GL.End();
	}

	public virtual WayPoint[] GetShortestPath(WayPoint wp1, WayPoint wp2)
	{
		return GetShortestPath(wp1, wp2, forced: false);
	}

	public virtual WayPoint[] GetShortestPath(WayPoint wp1, WayPoint wp2, bool forced)
	{
		// Every search resets cost, previous and done on all waypoints, so a later search
		// overwrites an earlier one's results; only the returned array survives.
		stack.Clear();
		for (int num = 0; num < WayPoints.Length; num++)
		{
			WayPoints[num].vertex.cost = float.PositiveInfinity;
			WayPoints[num].vertex.previous = null;
			WayPoints[num].vertex.done = false;
			if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(WayPoints[num], wp1))
			{
				WayPoints[num].vertex.cost = 0;
				stack.Add(WayPoints[num]);
			}
		}
		Array array = new Array();
		Array array2 = new Array();
		// Expands wave by wave: each frontier node relaxes its neighbours by straight-line
		// distance, and the next frontier is every neighbour whose cost dropped or that is not yet
		// done. The loop ends when a pass queues nothing.
		while (stack.Count > 0)
		{
			array2.Clear();
			array.Clear();
			foreach (WayPoint wayPoint in stack)
			{
				for (int num = 0; num < wayPoint.ConnectedWayPoints.Length; num++)
				{
					WayPoint wayPoint2 = wayPoint.ConnectedWayPoints[num];
					if (wayPoint2 == null)
					{
						continue;
					}
					// Blocked waypoints are skipped unless forced, but the start and end waypoints
					// are always allowed, so a route may begin or end at a building.
					if (!global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wayPoint2, wp1) && !global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wayPoint2, wp2) && !forced && !WayPointCanCross(wayPoint2))
					{
						continue;
					}
					float num2 = Vector2.Distance(wayPoint.Pos, wayPoint2.Pos);
					if (!(wayPoint2.vertex.cost <= wayPoint.vertex.cost + num2))
					{
						wayPoint2.vertex.cost = wayPoint.vertex.cost + num2;
						wayPoint2.vertex.previous = wayPoint;
					}
					else if (wayPoint2.vertex.done)
					{
						continue;
					}
					array.Add(wayPoint2);
				}
				wayPoint.vertex.done = true;
				array2.Add(wayPoint);
			}
			foreach (WayPoint wayPoint3 in array2)
			{
				stack.Remove(wayPoint3);
			}
			foreach (WayPoint wayPoint3 in array)
			{
				stack.Add(wayPoint3);
			}
		}
		array.Clear();
		WayPoint wayPoint4 = wp2;
		// Walks previous links back from wp2 and then reverses the result to give start-to-end
		// order.
		while (!global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wayPoint4, null))
		{
			array.Add(wayPoint4);
			wayPoint4 = wayPoint4.vertex.previous;
		}
		array.Reverse();
		// Fewer than two points means wp2 was unreachable (only wp2 itself is collected) or wp1
		// equals wp2; both return an empty array.
		return (array.Count >= 2) ? ((WayPoint[])array.ToBuiltin(typeof(WayPoint))) : new WayPoint[0];
	}

	public virtual bool WayPointCanCross(WayPoint wp)
	{
		BuildingComponent[] array = Connected(wp);
		bool result = true;
		if (array != null)
		{
			for (int num = 0; num < array.Length; num++)
			{
				BuildingComponent buildingComponent = array[num];
				// A destroyed building is ignored. A "WorkerHouse" whose Level is not 0 never
				// blocks; any other building blocks when its current level's Walkthrough is false.
				if ((bool)buildingComponent && (!(buildingComponent.name == "WorkerHouse") || (buildingComponent.name == "WorkerHouse" && buildingComponent.Level == 0)) && !buildingComponent.building.LevelParams[buildingComponent.Level].Walkthrough)
				{
					result = false;
				}
			}
		}
		return result;
	}

	public virtual WayPoint[] GetBrokenPath(WayPoint wp1, WayPoint wp2)
	{
		// Same search as GetShortestPath but without the WayPointCanCross test, so it finds the
		// route even through blocked waypoints. The endpoints are also kept in resetWP1/resetWP2.
		resetWP1 = wp1;
		resetWP2 = wp2;
		Array open = new Array();
		for (int num = 0; num < WayPoints.Length; num++)
		{
			WayPoints[num].vertex.cost = float.PositiveInfinity;
			WayPoints[num].vertex.previous = null;
			WayPoints[num].vertex.done = false;
			if (global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(WayPoints[num], wp1))
			{
				WayPoints[num].vertex.cost = 0;
				open.Add(WayPoints[num]);
			}
		}
		Array array = new Array();
		Array array2 = new Array();
		while (open.Count > 0)
		{
			array2.Clear();
			array.Clear();
			foreach (WayPoint wayPoint in open)
			{
				for (int num = 0; num < wayPoint.ConnectedWayPoints.Length; num++)
				{
					WayPoint wayPoint2 = wayPoint.ConnectedWayPoints[num];
					if (wayPoint2 == null)
					{
						continue;
					}
					float num2 = Vector2.Distance(wayPoint.Pos, wayPoint2.Pos);
					if (!(wayPoint2.vertex.cost <= wayPoint.vertex.cost + num2))
					{
						wayPoint2.vertex.cost = wayPoint.vertex.cost + num2;
						wayPoint2.vertex.previous = wayPoint;
					}
					else if (wayPoint2.vertex.done)
					{
						continue;
					}
					array.Add(wayPoint2);
				}
				wayPoint.vertex.done = true;
				array2.Add(wayPoint);
			}
			foreach (WayPoint wayPoint3 in array2)
			{
				open.Remove(wayPoint3);
			}
			foreach (WayPoint wayPoint3 in array)
			{
				open.Add(wayPoint3);
			}
		}
		array.Clear();
		WayPoint wayPoint4 = wp2;
		while (!global::Boo.Lang.Runtime.RuntimeServices.EqualityOperator(wayPoint4, null))
		{
			array.Add(wayPoint4);
			wayPoint4 = wayPoint4.vertex.previous;
		}
		array.Reverse();
		WayPoint[] result;
		if (array.Count < 2)
		{
			result = new WayPoint[0];
		}
		else
		{
			WayPoint[] array3 = (WayPoint[])array.ToBuiltin(typeof(WayPoint));
			result = array3;
		}
		return result;
	}

	public virtual IEnumerator DrawBrokenPath()
	{
		if (BrokenPathShow)
		{
			yield break;
		}
		BrokenPathShow = true;
		// Reads broken_path once, so the path must be assigned before starting this coroutine.
		WayPoint[] path = broken_path;
		Vector2[] points = new Vector2[0];
		blockMesh = -1;
		float rest = 0f;
		for (int i = 1; i < path.Length; i++)
		{
			Vector2 from = path[i - 1].Pos;
			Vector2 to = path[i].Pos;
			float angle = Angle(from, to) * 3.1415927f / 180f;
			Vector2 offset = default(Vector2);
			float distance = Vector2.Distance(from, to);
			int step = 50;
			float d = rest;
			// Places a point every 50 units along the segment, using the Angle heading converted
			// to radians so that the offset points from `from` toward `to`.
			while (d <= distance)
			{
				offset = new Vector2(Mathf.Sin(angle) * d, (0f - Mathf.Cos(angle)) * d);
				points = (Vector2[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Vector2), points, new Vector2[1] { from + offset });
				d += step;
			}
			// The leftover distance is carried into the next segment so spacing stays 50 across
			// corners. Example: a 120-unit segment gets points at 0, 50 and 100; d ends at 150, so
			// the next segment starts at 30.
			rest = d - distance;
			if (blockMesh == -1 && !WayPointCanCross(path[i]))
			{
				// Records the last point placed before reaching the first blocked waypoint; the
				// first blocked one found wins.
				blockMesh = points.Length - 1;
			}
		}
		for (int i = 0; i < points.Length; i++)
		{
			Transform marker = ((GameObject)UnityEngine.Object.Instantiate(global::Res.instance.prefabPath)).transform;
			marker.position = points[i];
			Vector3 position = marker.position;
			// Pushes each marker to z = -100 after placing it at the 2D point.
			position.z = -100;
			marker.position = position;
			// Markers whose index is past blockMesh get their red child shown and green hidden.
			if (blockMesh < i)
			{
				marker.FindChild("root/red").active = true;
				marker.FindChild("root/green").active = false;
			}
			// One marker appears every 0.01 seconds; the guard is lowered only after a further
			// one-second pause.
			yield return new WaitForSeconds(0.01f);
		}
		yield return new WaitForSeconds(1f);
		BrokenPathShow = false;
	}

	public virtual void ClearPath()
	{
		// Replaces the mesh with an empty one, so the next AddLine starts from zero vertices.
		mesh = new Mesh();
		BrokenPathShow = false;
	}

	public virtual void ResetPath()
	{
		BrokenPathShow = false;
	}

	public virtual void Draw()
	{
		Graphics.DrawMesh(mesh, transform.localToWorldMatrix, mat, 0);
	}

	public virtual IEnumerator AnimLine()
	{
		yield break;
	}

	public virtual Vector3[] MakeQuad(Vector3 s, Vector3 e, float w)
	{
		w /= 2f;
		Vector3[] array = new Vector3[4];
		// The side direction is perpendicular to the segment within the plane through s, e and the
		// origin; if s and e are parallel the cross product is zero and the quad collapses onto
		// the segment.
		Vector3 lhs = Vector3.Cross(s, e);
		Vector3 rhs = Vector3.Cross(lhs, e - s);
		rhs.Normalize();
		// Corners are stored in this transform's local space in the order start+side, start-side,
		// end+side, end-side, which is the order AddLine's triangles expect.
		array[0] = transform.InverseTransformPoint(s + rhs * w);
		array[1] = transform.InverseTransformPoint(s + rhs * (0f - w));
		array[2] = transform.InverseTransformPoint(e + rhs * w);
		array[3] = transform.InverseTransformPoint(e + rhs * (0f - w));
		return array;
	}

	public virtual void AddLine(Mesh m, Vector3[] quad, bool tmp)
	{
		int num = m.vertices.Length;
		Vector3[] array = m.vertices;
		// With tmp set, the last quad is overwritten instead of a new one being added, unless the
		// mesh is still empty.
		if (!tmp || num == 0)
		{
			array = resizeVertices(array, 4);
		}
		else
		{
			num -= 4;
		}
		array[num] = quad[0];
		array[num + 1] = quad[1];
		array[num + 2] = quad[2];
		array[num + 3] = quad[3];
		int num2 = m.triangles.Length;
		int[] array2 = m.triangles;
		if (!tmp || num2 == 0)
		{
			array2 = resizeTraingles(array2, 6);
		}
		else
		{
			num2 -= 6;
		}
		// Two triangles (n, n+1, n+2) and (n+1, n+3, n+2) cover the quad from MakeQuad's corner
		// order.
		array2[num2] = num;
		array2[num2 + 1] = num + 1;
		array2[num2 + 2] = num + 2;
		array2[num2 + 3] = num + 1;
		array2[num2 + 4] = num + 3;
		array2[num2 + 5] = num + 2;
		// Vertices are assigned before triangles so that the new indices already point to existing
		// vertices.
		m.vertices = array;
		m.triangles = array2;
		Color[] array3 = new Color[array.Length];
		int num3 = 0;
		for (num3 = 0; num3 < array3.Length; num3++)
		{
			// Colours are recomputed for all vertices: those at index blockMesh or later are red,
			// earlier ones green.
			array3[num3] = ((num3 >= blockMesh) ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 1f, 0f, 1f));
		}
		m.colors = array3;
		Vector2[] array4 = new Vector2[0];
		// UVs are rebuilt for every quad with the same four corners, so each quad maps the whole
		// texture.
		for (int num4 = 0; num4 < array.Length; num4 += 4)
		{
			array4 = (Vector2[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Vector2), array4, new Vector2[1] { new Vector2(0f, 0f) });
			array4 = (Vector2[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Vector2), array4, new Vector2[1] { new Vector2(0f, 1f) });
			array4 = (Vector2[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Vector2), array4, new Vector2[1] { new Vector2(1f, 0f) });
			array4 = (Vector2[])global::Boo.Lang.Runtime.RuntimeServices.AddArrays(typeof(Vector2), array4, new Vector2[1] { new Vector2(1f, 1f) });
		}
		m.uv = array4;
	}

	public virtual Vector3[] resizeVertices(Vector3[] ovs, int ns)
	{
		// The new slots past the copied values keep their default zero values until the caller
		// fills them.
		Vector3[] array = new Vector3[ovs.Length + ns];
		for (int i = 0; i < ovs.Length; i++)
		{
			array[i] = ovs[i];
		}
		return array;
	}

	public virtual int[] resizeTraingles(int[] ovs, int ns)
	{
		int[] array = new int[ovs.Length + ns];
		for (int i = 0; i < ovs.Length; i++)
		{
			array[i] = ovs[i];
		}
		return array;
	}

	public virtual Transform root
	{
		get
		{
			// The Level lookup is cached, and repeated once the cached transform has been
			// destroyed, since Unity's object test then fails.
			if (!_root)
			{
				_root = GameObject.Find("/Level").transform;
			}
			return _root;
		}
	}
}
