/*
 * Supplies default hooks for level state changes and building clicks or manipulation, all doing
 * nothing; subclasses override them, and reachability defaults to reachable for any building.
 */
using UnityEngine;

[System.Serializable]
public class GameManager : MonoBehaviour
{
    public GameManager()
    {
    }
    public virtual void UpdateGameState(string level, GameState gs, object[] param)
    {
    }

    public virtual ReachableType GetReachable(BuildingComponent b)
    {
        return ReachableType.reachable;
    }

    public virtual void ClickUndefined(BuildingComponent building)
    {
    }

    public virtual void InUndefined(BuildingComponent building)
    {
    }

    public virtual void ManipulatorExec(BuildingComponent mc, BuildingComponent b)
    {
    }
}
