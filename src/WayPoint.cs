using UnityEngine;

[System.Serializable]
public class WayPoint
{
	/// <summary>
	/// Index is also written into the circle marker's label text by AddCircle.
	/// </summary>
	public int Index;
	/// <summary>
	/// Fields marked NonSerialized hold runtime path data and connections that are not saved with
	/// the waypoint.
	/// </summary>
	[System.NonSerialized]
	public Vertex vertex;

	[System.NonSerialized]
	public int pathRadius;
	[System.NonSerialized]
	public bool pathBreak = false;
	[System.NonSerialized]
	public int pathDx;
	[System.NonSerialized]
	public int pathDy;

	[System.NonSerialized]
	public WayPoint[] ConnectedWayPoints;

	public GameObject circle;

	Vector2 _pos;
	int _order;
	public WayPoint(int i)
	{
		_pos = Vector2.zero;
		Index = i;
		ConnectedWayPoints = new WayPoint[0];
	}

	public virtual Vector2 Pos {
		get {
			return _pos;
		}
		// Assigning an equal value returns early, so the controller's PathModifed flag is raised
		// only on a real move.
		set {
			if (_pos == value)
				return;
			WayPointsController.instance.PathModifed = true;
			_pos = value;
			if(circle)
			{
				// World x and y are set to the new position, then local z is reset to 0 so the
				// marker stays on the controller's plane.
				Vector3 position = circle.transform.position;
				position.x = _pos.x;
				position.y = _pos.y;
				circle.transform.position = position;
				Vector3 localPosition = circle.transform.localPosition;
				localPosition.z = 0;
				circle.transform.localPosition = localPosition;
			}
			
		}
	}
	
	public virtual int Order {
		get {
			return _order;
		}
		// Unlike Pos, changing Order does not raise PathModifed; it only re-zeroes the marker's
		// local z.
		set {
			if (_order == value)
				return;
			_order = value;
			if(circle){
				Vector3 localPosition = circle.transform.localPosition;
				localPosition.z = 0;
				circle.transform.localPosition = localPosition;
			}
		}
	}
	public virtual void AddCircle()
	{
		// A second call logs a warning and keeps the existing marker.
		if(circle)
		{
			Debug.LogWarning("Точка уже была добавлена. Опттимизируйте код.");
			return;
		}
		GameObject orig = (GameObject)Resources.Load("Editor/tempWP", typeof(GameObject)) ;
		circle = (GameObject)Object.Instantiate(orig);
		circle.name = "circle";
		circle.transform.SetParent(WayPointsController.instance.transform);
		Vector3 localPosition = circle.transform.localPosition;
		localPosition.z = 0;
		circle.transform.localPosition = localPosition;
		WayPointsController.instance.PathModifed = true;
		Vector3 position = circle.transform.position;
		position.x = _pos.x;
		position.y = _pos.y;
		circle.transform.position = position;
		localPosition = circle.transform.localPosition;
		localPosition.z = 0;
		circle.transform.localPosition = localPosition;
		// The prefab's first child is expected to carry a TextMesh.
		TextMesh tm = (TextMesh)circle.transform.GetChild(0).GetComponent(typeof(TextMesh));
		tm.text = Index.ToString();

	}

	public virtual void DelCircle()
	{
		if(circle)
		{
			Object.Destroy(circle);
			// Clearing the reference lets a later AddCircle create a new marker.
			circle = null;
		}
	}
}

[System.Serializable]
public struct Edge
{
	public WayPoint from;
	public WayPoint to;
}
