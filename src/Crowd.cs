/*
 * Walks a crowd model along the shortest waypoint path from its connected point to the waypoint
 * whose index is stored in out, then sets Level to 1. Run starts the _run coroutine. Each frame,
 * _run moves a distance along the path, finds the segment that holds it, places the model there
 * and eases its yaw toward that segment's heading. SetAttribute and GetAttributes read and write
 * out under the key "out". _print has an empty body, so its debug output goes nowhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Crowd : BuildingComponent
{
	/// <summary>
	/// Index of the target waypoint; it is -1 until SetAttribute sets it.
	/// </summary>
	public int @out;

	public Crowd()
	{
		@out = -1;
	}

	public override void Init()
	{
		base.Init();
	}

	public virtual void _print(object s)
	{
	}

	public virtual void Run()
	{
		StartCoroutine_Auto(_run());
	}

	public virtual IEnumerator _run()
	{
		WayPoint wp = WayPointsController.instance.GetByIndex(@out);
		if (wp == null)
		{
			MonoBehaviour.print("** no way point");
			yield break;
		}
		WayPoint[] path = WayPointsController.instance.GetShortestPath(ConnectedPoint, wp);
		// At least two points are needed for one segment to walk.
		if (path.Length < 2)
		{
			MonoBehaviour.print("** no path");
			yield break;
		}
		float length = 0f;
		int n = 1;
		for (; n < path.Length; n++)
			length += Vector3.Distance(path[n].Pos, path[n - 1].Pos);
		Transform model = ob3D;
		float pos = 0f;
		WayPoint segmentFrom = null;
		WayPoint segmentTo = null;
		((Animator)GetComponentInChildren(typeof(Animator))).Play("Walk");
		_print(path.Length);
		_print(path[path.Length - 1].Index);
		while (true)
		{
			// Moves 80 units per second, clamped to the total length; the loop ends when the clamp
			// reaches exactly the end.
			pos += Time.deltaTime * 80f;
			pos = Mathf.Clamp(pos, 0f, length);
			_print(pos);
			if (pos == length)
			{
				_print("end");
				break;
			}
			Vector2 p1 = default(Vector2);
			Vector2 p2 = default(Vector2);
			float l = 0f;
			for (n = 1; n < path.Length; l += Vector2.Distance(path[n].Pos, path[n - 1].Pos), n++)
			{
				// Picks the segment where pos lies strictly inside it; l grows only when the loop
				// continues, so on break it holds the distance to the segment's start. For
				// segments of 100 and 50 with pos 120, the second matches with l=100, so dt=20 and
				// t=0.4. If pos lands exactly on a joint, nothing matches, p1 and p2 stay zero and
				// the walk stops below.
				if (!(pos <= l) && !(pos >= l + Vector2.Distance(path[n].Pos, path[n - 1].Pos)))
				{
					segmentFrom = path[n - 1];
					segmentTo = path[n];
					p1 = path[n - 1].Pos;
					p2 = path[n].Pos;
					break;
				}
			}
			if (p1 == p2)
			{
				_print("p1==p2");
				break;
			}
			float dt = pos - l;
			model.position = (Vector3)Vector2.Lerp(p1, p2, dt / Vector2.Distance(p1, p2));
			Vector3 localPos = model.localPosition;
			localPos.z = 90f;
			model.localPosition = localPos;
			float a1 = model.localEulerAngles.y;
			float a2 = axiTools.Angle(p1, p2);
			// If the angles are more than 180 apart, the larger one loses 360 so the lerp turns
			// the short way: 350 and 10 become -10 and 10.
			if (!(Mathf.Abs(a1 - a2) <= 180f))
			{
				if (a1 == Mathf.Max(a1, a2))
				{
					a1 -= 360f;
				}
				else
				{
					a2 -= 360f;
				}
			}
			// The easing depends on frame rate: at 0.016 s per frame the yaw moves 16% of the way
			// to the target.
			float ang = Mathf.Lerp(a1, a2, Time.deltaTime * 10f);
			model.localEulerAngles = new Vector3(0f, ang, 0f);
			yield return null;
		}
		_print(@out);
		// Both the end-of-path and the p1==p2 exits reach this line.
		Level = 1;
	}

	public override void FastLevelChange()
	{
	}

	public override void AnimLevelChange(int from)
	{
	}

	/// <summary>
	/// Returns true only for the key "out"; other keys leave the state unchanged.
	/// </summary>
	public override bool SetAttribute(string k, string v)
	{
		bool result = true;
		if (k == "out")
			@out = UnityBuiltins.parseInt(v);
		else
			result = false;
		return result;
	}

	public override Dictionary<string, string> GetAttributes()
	{
		Dictionary<string, string> Att = new Dictionary<string, string>();
		Att["out"] = @out.ToString();
		return Att;
	}
}
