/*
 * Drives a building that can walk along the waypoint graph to another building. Run is a
 * coroutine: it waits, finds the shortest waypoint path, then moves the ModelHolder child along
 * that path frame by frame while turning it toward the current segment. state is 1 during the walk
 * and 0 afterwards, and the walk ends by setting Level to 1. CheckBook, handed to the base class
 * in Init, hides the magicbook child only at level 2.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class hayStack : BuildingComponent
{
    /// <summary>
    /// Set to 1 once a usable path is found and back to 0 when the walk ends; an early exit before
    /// that leaves it unchanged.
    /// </summary>
    public int state;

    public override void Init()
    {
        base.Init();
        // Hands CheckBook to the base class as its UpdateLevel callback, after base.Init has run.
        UpdateLevel = CheckBook;
    }

    public virtual void CheckBook()
    {
        // Shows magicbook at every level except 2, e.g. level 1 or 3 shows it and level 2 hides
        // it.
        this.transform.FindChild("magicbook").active = !(base.Level == 2);
    }

    public virtual IEnumerator Run(BuildingComponent place)
    {
        base.DisableCloud();
        ((Animator)base.GetComponentInChildren(typeof(Animator))).Play("Sniff");
        yield return new WaitForSeconds(5);
        // place is checked only after the 5-second sniff, so a null target still hides the cloud
        // and plays the animation.
        if (null == place)
        {
            MonoBehaviour.print("** циклопу некуда идти");
            yield break;
        }
        WayPoint wp = place.ConnectedPoint;
        if (null == wp)
        {
            MonoBehaviour.print("** no way point");
            yield break;
        }
        WayPoint[] path = WayPointsController.instance.GetShortestPath(base.ConnectedPoint, wp);
        // A path of fewer than two points has no segment to walk, so the coroutine stops here.
        if (((System.Array)path).Length < 2)
        {
            MonoBehaviour.print("** no path");
            yield break;
        }
        this.state = 1;
        float num = 0;
        for (int i = 1; i < ((System.Array)path).Length; i++)
        {
            num += Vector3.Distance(path[i].Pos, path[i - 1].Pos);
        }
        Transform transform = this.transform.FindChild("ModelHolder");
        float num2 = 0;
        WayPoint segmentFrom = null;
        WayPoint segmentTo = null;
        ((Animator)base.GetComponentInChildren(typeof(Animator))).Play("Walk");
        while (true)
        {
            // Walked distance grows by 80 units per second and is capped at the total, so reaching
            // the end leaves the loop.
            num2 += Time.deltaTime * 80;
            num2 = Mathf.Clamp(num2, 0, num);
            if (num2 == num)
            {
                break;
            }
            Vector2 a = default(Vector2);
            Vector2 b = default(Vector2);
            float num3 = 0;
            // Finds the segment that strictly contains the walked distance; num3 ends as the path
            // length before it. If none is found, a and b stay equal zero vectors and the walk
            // stops below.
            for (int i = 1; i < ((System.Array)path).Length; num3 += Vector2.Distance(path[i].Pos, path[i - 1].Pos), i++)
            {
                if (!(num2 <= num3) && !(num2 >= num3 + Vector2.Distance(path[i].Pos, path[i - 1].Pos)))
                {
                    segmentFrom = path[i - 1];
                    segmentTo = path[i];
                    a = path[i - 1].Pos;
                    b = path[i].Pos;
                    break;
                }
            }
            if (a == b)
            {
                break;
            }
            // Distance into the current segment, e.g. 30 into a segment of length 60 puts the
            // model at its midpoint.
            float num4 = num2 - num3;
            transform.position = Vector2.Lerp(a, b, num4 / Vector2.Distance(a, b));
            Vector3 vector = transform.localPosition;
            // Setting position from a 2D vector puts z at 0, so local z is forced back to -90.
            vector.z = -90;
            transform.localPosition = vector;
            float num7 = transform.localEulerAngles.y;
            float num11 = axiTools.Angle(a, b);
            // Unwraps angles so the turn takes the short way: current 350 and target 10 differ by
            // 340, so 350 becomes -10 and the model turns 20 degrees instead of 340.
            if (Mathf.Abs(num7 - num11) > 180f)
            {
                if (num7 == Mathf.Max(num7, num11))
                {
                    num7 -= 360f;
                }
                else
                {
                    num11 -= 360f;
                }
            }
            float num9 = Mathf.Lerp(num7, num11, Time.deltaTime * 10);
            transform.localEulerAngles = new Vector3(0, num9, 0);
            yield return null;
        }
        ((Animator)base.GetComponentInChildren(typeof(Animator))).Play("Sit");
        this.state = 0;
        base.Level = 1;
    }

    public override void FastLevelChange()
    {
    }

    public override void AnimLevelChange(int from)
    {
    }
}
