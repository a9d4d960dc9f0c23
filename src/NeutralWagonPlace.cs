/*
 * A destination for the neutral wagon. It can be clicked only while the wagon is idle, not
 * waiting, standing at another point, and at the level that matches this place. Clicking a
 * reachable place runs the wagon there.
 */
using System;
using Boo.Lang;
using UnityEngine;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class NeutralWagonPlace : BuildingComponent
{
    public NeutralWagon _wagon;
    public WayPoint[] path;
    
    public tk2dSprite spr;

	public NeutralWagonPlace()
	{
	}

    public virtual NeutralWagon wagon
    {
        get
        {
            // Looks the wagon up through the buildings controller once and caches it.
            if (!_wagon)
                _wagon = (NeutralWagon)BuildingsController.instance.GetBuilding(typeof(NeutralWagon));
            return _wagon;
        }
    }

    public override ReachableType GetReachable()
    {
        var notR = ReachableType.notaccessable;
        
        if (!wagon) return notR;
        if (wagon.WaitingFor) return notR;
        if (wagon.state != 0) return notR;
        if (Runtime.RuntimeServices.EqualityOperator(wagon.ConnectedPoint, ConnectedPoint)) return notR;
        // Index plus 2 must equal the wagon level: index 0 matches level 2, index 1 level 3, and
        // index 2 level 4.
        if (wagon.IndexOfPlace(this) + 2 == wagon.Level)
        {
            path = WayPointsController.instance.GetShortestPath(wagon.ConnectedPoint, ConnectedPoint);
            // The path is kept in the field. Fewer than two points means there is no route.
            if (path.Length < 2) return ReachableType.nopath;
         
            return ReachableType.reachable;
        }

        return notR;

    }

    public override Boolean BuildingClick(GameObject ob)
	{
        if (GetReachable() == ReachableType.reachable)
        {
            wagon.Run(this);
            base.BuildingClick(ob);
        } 
        
		return false;
	}

}
