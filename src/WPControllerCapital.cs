/*
 * Finds routes over the waypoint graph, using distances between waypoint positions as edge costs.
 * GetShortestPath keeps each node's running cost, predecessor and done flag in its vertex field.
 * It relaxes the neighbours of every node in the current frontier, round by round, until nothing
 * is left to revisit, then walks the predecessors back from the target. GetRandomPosition picks
 * one waypoint at random.
 */
using UnityEngine;
using UnityScript.Lang;

///Методы, определяющие поведение алгоритмов поиска кротчайшего пути
[System.Serializable]
public class WPControllerCapital : MonoBehaviour
{
        [System.NonSerialized]
        ///Синглтон. Контроллер пути
        public static WPControllerCapital instance;

        public WayPoint[] shortestPath;

        public virtual void Awake()
    {
        instance = this;
    }

    ///Возвращает случайную позицию
    public virtual WayPoint GetRandomPosition(WayPoint[] WayPoints)
    {
        // The random fraction is scaled to an index, so with 4 waypoints a value of 0.6 gives
        // index 2.
        return WayPoints[(int)(UnityEngine.Random.value * WayPoints.Length)];
    }

    ///Возвращает самый короткий путь
    public virtual WayPoint[] GetShortestPath(WayPoint[] WayPoints, WayPoint wp1, WayPoint wp2)
    {
        tk2dTextMesh comp = null;
        int i;
        int j;
        UnityScript.Lang.Array uncheckedWPs = new UnityScript.Lang.Array();
        for (i = 0; i < WayPoints.Length; i++)
        {
            WayPoints[i].vertex.cost = Mathf.Infinity;
            WayPoints[i].vertex.previous = null;
            WayPoints[i].vertex.done = false;
            // wp1 is seeded with cost 0 only when it is in the array; otherwise the frontier stays
            // empty and the search does nothing.
            if (WayPoints[i] == wp1)
            {
                WayPoints[i].vertex.cost = 0;
                uncheckedWPs.Add((System.Object)WayPoints[i]);
            }
        }

        UnityScript.Lang.Array recheckWPs = new UnityScript.Lang.Array();
        UnityScript.Lang.Array checkedWPs = new UnityScript.Lang.Array();
        WayPoint wp0, wp;
        float dis;
        while (uncheckedWPs.Count > 0)
        {
            checkedWPs.Clear();
            recheckWPs.Clear();
            foreach (WayPoint _wp in uncheckedWPs)
            {
                wp0 = _wp;
                for (j = 0; j < wp0.ConnectedWayPoints.Length; j++)
                {
                    wp = wp0.ConnectedWayPoints[j];
                    if (wp != null)
                    {
                        dis = Vector2.Distance(wp0.Pos, wp.Pos);

                        // An improvement updates the neighbour's cost and predecessor and queues
                        // it. A non-improving neighbour is still queued unless it is already done.
                        if (wp.vertex.cost > (wp0.vertex.cost + dis))
                        {
                            wp.vertex.cost = wp0.vertex.cost + dis;
                            wp.vertex.previous = wp0;
                        }
                        else if (wp.vertex.done)
                        {
                            continue;
                        }
                        recheckWPs.Add((object)wp);
                    }
                }


                wp0.vertex.done = true;
                checkedWPs.Add((object)wp0);
            }
            foreach (WayPoint _wp_ in checkedWPs)
            {
                wp0 = _wp_;
                // Nodes processed in this round leave the frontier, and the neighbours collected
                // above join it for the next round.
                uncheckedWPs.Remove(wp0);
            }

            foreach (WayPoint _wp_ in recheckWPs)
            {
                wp0 = _wp_;
                uncheckedWPs.Add(wp0);
            }
        }
        recheckWPs.Clear();

        UnityScript.Lang.Array path1 = new UnityScript.Lang.Array();
        wp0 = wp2;
        // With A–B 3, B–C 4 and A–C 10, C first gets cost 10 from A and then 7 via B, so the walk
        // back yields C, B, A, reversed to A, B, C.
        while (wp0 != null)
        {
            path1.Add((wp0));
            wp0 = wp0.vertex.previous;
        }
        path1.Reverse();

        // An unreachable target, or wp1 equal to wp2, leaves only one node in the walk, which
        // yields an empty array.
        return path1.Count >= 2 ? (WayPoint[])path1.ToBuiltin(typeof(WayPoint)) : new WayPoint[] { };
    }



}
