/*
 * Base for units that walk along waypoint paths. Run gets a shortest path from the waypoint
 * controller, sets currentPoint to 1 and sets the state to Run. Each state update then moves an
 * object toward path[currentPoint - 1], turns the 3D model toward it, and advances on arrival. The
 * moved object is this component, unless a gameplay unit is attached with a type other than 1.
 * Reaching the last point sets Idle and checks a REACHED task event. Subclasses override
 * CurrentState to play animations and fill UnitStates for SetState.
 */
using System;
using Boo.Lang;
using UnityEngine;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class UnitComponent : BuildingComponent, ICinemaUnit
{
    public float speed;
    /// <summary>
    /// State names indexed by SetState. Subclasses fill this in Start.
    /// </summary>
    public string[] UnitStates;
    public string unitState;
    public WayPoint[] path;
    /// <summary>
    /// One-based index of the waypoint being approached, so the target is path[currentPoint - 1].
    /// </summary>
    int _currentPoint;
    bool updatingPosition;
    /// <summary>
    /// When set and gptype is not 1, this unit is moved and repositioned instead of the component.
    /// </summary>
    Unit gameplayunit;
    int gptype = -1;
    /// <summary>
    /// GameplayUnitBack stores this value, but no movement code here reads it.
    /// </summary>
    int gpback = -1;

    public UnitComponent()
    {
        speed = 50;
        path = new WayPoint[0];
    }

    public override void Start()
    {
        base.Start();
        // Puts updateState in the base class's UpdateState slot.
        UpdateState = updateState;
    }

    public virtual object GameplayUnit
    {
        [DuckTyped]
        get
        {
            return this.gameplayunit;
        }
        set
        {
            // Takes a Unit directly and coerces any other value through the Boo runtime.
            this.gameplayunit = (Unit)(value as Unit ?? Runtime.RuntimeServices.Coerce(value, typeof(Unit)));
        }
    }

    public virtual object GameplayUnitType
    {
        [DuckTyped]
        get
        {
            return this.gptype;
        }
        set
        {
            this.gptype = Runtime.RuntimeServices.UnboxInt32(value);
        }
    }

    public virtual object GameplayUnitBack
    {
        [DuckTyped]
        get
        {
            return this.gpback;
        }
        set
        {
            this.gpback = Runtime.RuntimeServices.UnboxInt32(value);
        }
    }

    public virtual int currentPoint
    {
        get
        {
            return this._currentPoint;
        }
        set
        {
            this._currentPoint = value;
        }
    }

    /// <summary>
    /// The base setter ignores assignments, so only subclasses that override it ever change
    /// unitState.
    /// </summary>
    public virtual string CurrentState
    {
        get
        {
            return unitState;
        }
        set
        {
        }
    }

    public virtual void updateState()
    {
        // Movement is skipped while the editor is not disabled, exists and is active, unless a
        // cinema sequence is playing.
        if (!GameModes.instance.EditorDisabled && EditorController.instance && EditorController.instance.Active && !CinemaController.instance.IsPlaying)
            return;
        ForcedUpdateState();
    }

    public virtual void ForcedUpdateState()
    {

        // Only the Run state moves anything.
        if (CurrentState != "Run")
            return;

        // After the last point is passed, currentPoint is path.Length + 1, for example 4 for three
        // points, so movement stops.
        if (currentPoint <= path.Length)
        {
            // A currentPoint of 0 is treated as 1.
            currentPoint = ((currentPoint != 0) ? currentPoint : 1);

            // Distance is measured from the moved object to the target before this frame's step,
            // so arrival is seen one update after getting within range.
            var distance = Vector2.Distance(this.path[currentPoint - 1].Pos, !(!Runtime.RuntimeServices.ToBool(GameplayUnit) || Runtime.RuntimeServices.EqualityOperator(GameplayUnitType, 1)) ? this.gameplayunit.Pos : Pos);

            if (!Runtime.RuntimeServices.ToBool(GameplayUnit) || Runtime.RuntimeServices.EqualityOperator(GameplayUnitType, 1))
                Pos = Vector2.MoveTowards(Pos, this.path[currentPoint - 1].Pos, Time.deltaTime * speed);
            else
                gameplayunit.Pos = Vector2.MoveTowards(gameplayunit.Pos, this.path[currentPoint - 1].Pos, Time.deltaTime * speed);


            if (ob3D)
            {
                Vector2 d1 = default (Vector2), d2 = default (Vector2);
                int dn1, dn2;
                float t1 = default (float), t2 = default (float);
                try
                {
                    // The previous point, or the first point at the start, and the target give the
                    // heading angle.
                    d1 = this.path[currentPoint > 1 ? currentPoint - 2 : 0].Pos;
                    d2 = this.path[currentPoint - 1].Pos;
                    dn1 = -this.path[currentPoint > 1 ? currentPoint - 2 : 0].Order;
                    dn2 = -this.path[currentPoint - 1].Order;
                    t1 = ob3D.localEulerAngles.y;
                    t2 = axiTools.Angle(d1, d2);
                }
                catch (Exception e)
                {
                    // Logs the path length and the error. The angle values then keep their
                    // defaults.
                    Debug.Log(String.Format("{0} - {1}", path.Length, e));
                }

                // Unwraps the angles so the turn takes the short way. For example, 350 and 10
                // differ by 340, so 350 becomes -10.
                if (Mathf.Abs(t1 - t2) > 180)
                {
                    if (t1 == Mathf.Max(t1, t2))
                        t1 -= 360;
                    else
                        t2 -= 360;
                }


                // Covers a fraction deltaTime * 10 of the gap each frame instead of snapping to
                // the new angle.
                var t = Mathf.Lerp(t1, t2, Time.deltaTime * 10);
                Angle3D = t;

                float d = Vector2.Distance(d1, d2);
            }

            // Within one unit counts as arrival. The point becomes the connected or current
            // position, currentPoint advances, and Reach gets the point just reached, for example
            // path[0] when currentPoint goes from 1 to 2.
            if (distance <= 1)
            {
                if (!Runtime.RuntimeServices.ToBool(GameplayUnit) || Runtime.RuntimeServices.EqualityOperator(GameplayUnitType, 1))
                    ConnectedPoint = this.path[currentPoint - 1];
                else
                    gameplayunit.CurrentPosition = this.path[currentPoint - 1];
                currentPoint++;
                StartCoroutine_Auto(Reach(this.path[currentPoint - 2]));
            }

        }
    }

    /// <summary>
    /// Sets local z to 0, then lerps the model's y angle from "from" (or its current y when from is
    /// -1) to "to". With a speed of 2 this takes about half a second.
    /// </summary>
    public virtual System.Collections.IEnumerator Rotate(int from, int to, float speed)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        if (from == -1)
            from = (int)ob3D.localEulerAngles.y;
        float tmr = 0;
        while (tmr < 1)
        {
            tmr += Time.deltaTime*speed;
            ob3D.localEulerAngles = Vector3.Lerp(new Vector3(0, from, 0), new Vector3(0, to, 0), tmr);
            yield return null;
        }
    }

    public virtual System.Collections.IEnumerator Reach(WayPoint wp)
    {
        // Only the final waypoint ends the run. The state goes to Idle and the building name,
        // ":REACHED:" and the point index are checked as a task event.
        if (Runtime.RuntimeServices.EqualityOperator(wp, this.path[this.path.Length - 1]))
        {
            CurrentState = "Idle";
            if (TasksController.instance.CheckEvent(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(building.Name, ":REACHED:"), wp.Index.ToString())))
            {
            }
        }
        // Has no yield, so all work happens when the method is called.
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    public virtual void Stay(WayPoint wp)
    {

        // Places the moved object at wp without walking, using the same gameplay-unit rule as
        // movement.
        if (!Runtime.RuntimeServices.ToBool(GameplayUnit) || Runtime.RuntimeServices.EqualityOperator(GameplayUnitType, 1))
            ConnectedPoint = wp;
        else
            gameplayunit.CurrentPosition = wp;
    }

    public virtual Boolean Run(WayPoint to)
    {
        // Returns false whether or not a path was found.
        Run(to, false);
        return false;
    }

    public virtual Boolean Run(WayPoint to, Boolean forced)
    {
        this.path = WayPointsController.instance.GetShortestPath(this.ConnectedPoint, to, forced);
        bool flag;
        // A path needs a start and a destination. With fewer than two points the state stays as it
        // was and the method returns false.
        if (this.path.Length > 1)
        {

            currentPoint = 1;
            CurrentState = "Run";
            flag = true;
        }
        else
        {
            flag = false;
        }
        return flag;
    }
    public virtual Boolean Run(WayPoint from, WayPoint to)
    {
        // Places the object on "from" first, so the connected point matches the path start.
        Stay(from);
        this.path = WayPointsController.instance.GetShortestPath(from, to);
        bool flag;
        if (this.path.Length > 1)
        {

            currentPoint = 1;
            CurrentState = "Run";
            flag = true;
        }
        else
        {
            flag = false;
        }
        return flag;
    }

    public virtual string[] GetStates()
    {
        return UnitStates;
    }

    public virtual void SetState(int state)
    {
        // An index outside UnitStates leaves the state unchanged.
        for (int i = 0; i < UnitStates.Length; i++)
        {
            if (i == state)
                CurrentState = UnitStates[i];
        }
    }

}
