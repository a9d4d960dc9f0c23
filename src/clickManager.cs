/*
 * Routes pointer events: each clickable forwards its Unity mouse callbacks here, and hover, press,
 * drag and click state live in shared fields such as MouseIn, CursorAt, msDownAt and _drag. A
 * stack of Lockers limits input to objects under the most recently locked transform, as checked by
 * CanPass. A drag starts only after the pointer moves more than FallOff pixels from the press
 * point. During a drag, hover changes are kept in inWhileDrag and replayed when it ends.
 */
using System;
using UnityEngine;

[Serializable]
[SerializeAll]
public class clickManager : MonoBehaviour
{
	[NonSerialized]
	public static clickManager instance;

	public Vector2 mousePosition;

	public GameObject clickFX;

	public GameObject msDownAt;

	public GameObject CursorAt;

	public GameObject ClickAt;

	public clickable MouseIn;

	public bool msDown;

	private clickable _MouseIn;

	public bool canupdate;

	public Transform[] Lockers;

	private Rect _panelRect;

	private GameObject _tmp;

	private Vector2 _c1Pos;

	private Vector2 _c2Pos;

	private int FallOff;

	private GameObject _nowObj;

	private GameObject _previousCursorAt;

	public tk2dCamera c;

	private Camera cUI;

	private tk2dTextMesh t;

	private GameObject _panel;

	private Transform lockParent;

	public clickable inWhileDrag;

	public CompilerGenerated.xv AfterClick;

	public dragable _drag;

	public Vector2 currentPosition;

	public clickManager()
	{
		canupdate = true;
		// Pixel distance a pressed pointer must travel before mouseDrag turns the press into a
		// drag.
		FallOff = 10;
	}

	/// <summary>
	/// Re-runs Start after deserialization to find the cameras again and clear Lockers.
	/// </summary>
	public virtual void OnDeserialized()
	{
		Start();
	}

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		c = (tk2dCamera)Camera.mainCamera.GetComponent(typeof(tk2dCamera));
		cUI = (Camera)transform.FindChild("cam_ui").GetComponent(typeof(Camera));
		Lockers = new Transform[0];
		float num = 0f;
		// Under Direct3D 9 both cameras are shifted to (0.5, -0.5); otherwise the offset is zero.
		if (SystemInfo.graphicsDeviceVersion.ToLower().StartsWith("direct3d 9"))
		{
			num = 0.5f;
		}
		c.transform.localPosition = new Vector3(num, -num, c.transform.localPosition.z);
		cUI.transform.localPosition = new Vector3(num, -num, -10000f);
	}

	public virtual void dragStart(GameObject ob, Vector2 p)
	{
		// A dragable marked dragDisable is dropped at once; an enabled one first gets its
		// clickable's OnUp with CursorAt, then BeginDrag at the press position p.
		_drag = (dragable)ob.GetComponent(typeof(dragable));
		if ((bool)_drag && _drag.dragDisable)
		{
			_drag = null;
		}
		else if ((bool)_drag && _drag.enabled)
		{
			CompilerGenerated.xv onUp = ((clickable)ob.GetComponent(typeof(clickable))).OnUp;
			if (onUp != null)
			{
				onUp(CursorAt);
			}
			_drag.BeginDrag(p);
		}
	}

	public virtual void dragEnd()
	{
		if ((bool)_drag && _drag.dragDisable)
		{
			return;
		}
		if ((bool)_drag && _drag.enabled)
		{
			_drag.EndDrag();
			// _drag is cleared before the replay because mouseOut and mouseIn only record
			// inWhileDrag while a drag is active.
			dragable dragged = _drag;
			_drag = null;
			if ((bool)inWhileDrag)
			{
				mouseOut((clickable)(Behaviour)dragged);
				mouseIn(inWhileDrag);
			}
		}
	}

	public virtual void Lock(Transform t)
	{
		UnityScript.Lang.Array array = Lockers;
		array.Add(t);
		Lockers = (Transform[])array.ToBuiltin(typeof(Transform));
		lockParent = t;
	}

	/// <summary>
	/// Pops the top locker and falls back to the one below, or to no lock; an empty stack stays
	/// unchanged.
	/// </summary>
	public virtual void Unlock()
	{
		if (Lockers.Length > 0)
		{
			UnityScript.Lang.Array array = Lockers;
			array.Remove(Lockers[Lockers.Length - 1]);
			Lockers = (Transform[])array.ToBuiltin(typeof(Transform));
		}
		if (Lockers.Length > 0)
		{
			lockParent = Lockers[Lockers.Length - 1];
		}
		else
		{
			lockParent = null;
		}
	}

	public virtual void mouseIn(clickable ob)
	{
		if (CanPass(ob.transform))
		{
			if ((bool)_drag)
			{
				inWhileDrag = ob;
			}
			else
			{
				if ((bool)MouseIn)
				{
					mouseOut(MouseIn);
				}
				MouseIn = ob;
				if (ob.enabled)
				{
					CursorAt = ob.gameObject;
					ob.MouseOver = true;
					if (ob.OnIn != null)
					{
						ob.OnIn(ob.gameObject);
					}
				}
			}
		}
	}

	public virtual void mouseOut(clickable ob)
	{
		if ((bool)_drag)
		{
			inWhileDrag = null;
			return;
		}
		MouseIn = null;
		if (ob.enabled)
		{
			ob.MouseOver = false;
			if (ob.OnOut != null)
			{
				ob.OnOut(ob.gameObject);
			}
		}
		CursorAt = null;
	}

	public virtual void mouseDown(clickable ob)
	{
		if (CanPass(ob.transform))
		{
			msDown = true;
			if (ob.OnDown != null)
			{
				ob.OnDown(ob.gameObject);
			}
			msDownAt = ob.gameObject;
			_c1Pos = (Vector2)Input.mousePosition;
			if (ob.isButton)
			{
				ob.MouseOver = true;
				ob.MouseDown = true;
			}
		}
	}

	public virtual void mouseUp(clickable ob)
	{
		if (CanPass(ob.transform))
		{
			msDown = false;
			ob.MouseDown = false;
			if (ob.OnUp != null)
			{
				ob.OnUp(ob.gameObject);
			}
			dragEnd();
			msDownAt = null;
		}
	}

	public virtual void mouseClick(clickable ob)
	{
		if ((bool)ob && ob.OnUp != null)
		{
			ob.OnUp(ob.gameObject);
		}
		// Ignores a click on an object named "null" when a different object is hovered.
		if ((bool)ob && ob != MouseIn && ob.name == "null" && MouseIn != null)
		{
			return;
		}
		if (!CanPass(ob.transform))
		{
			return;
		}
		if ((bool)_drag)
		{
			return;
		}
		// While the editor waits for a manipulator's point, the click only picks the way point nearest to it.
		if ((bool)EditorController.instance && EditorController.instance.SelectWayPointMode)
		{
			EditorController.instance.WayPointPick(ob.transform.position);
			return;
		}
		if (ob.OnClick != null)
		{
			ob.OnClick(ob.gameObject);
		}
		// delete destroys the object and skips AfterClick, ClickAt and the achievement and editor
		// updates; hide hides it and disables this component; deactivate turns its hierarchy off.
		if (ob.afterClick == doAfterClick.delete)
		{
			DestroyImmediate(ob.gameObject);
			return;
		}
		if (ob.afterClick == doAfterClick.hide)
		{
			axiTools.Hide(ob.gameObject);
			ob.enabled = false;
		}
		else if (ob.afterClick == doAfterClick.deactivate)
		{
			ob.gameObject.SetActiveRecursively(false);
		}
		if (AfterClick != null)
		{
			AfterClick(ob.gameObject);
		}
		ClickAt = ob.gameObject;
		if ((bool)Achievements.instance)
		{
			Achievements.instance.AchievementClick();
		}
		if ((bool)EditorController.instance)
		{
			EditorController.instance.SelectWayPointMode = false;
		}
	}

	public virtual void mouseDrag(clickable ob)
	{
		if (!CanPass(ob.transform))
		{
			return;
		}
		if (_drag != null)
		{
			return;
		}
		_c2Pos = (Vector2)Input.mousePosition;
		// Example: press at (100,100), pointer at (106,108); the distance is exactly 10, not above
		// FallOff, so no drag starts yet.
		if (!((_c1Pos - _c2Pos).magnitude <= (float)FallOff))
		{
			dragStart(ob.gameObject, _c1Pos);
		}
	}

	/// <summary>
	/// Walks t up its parents; passes when no lock is set or when lockParent is t or an ancestor of
	/// it.
	/// </summary>
	public virtual bool CanPass(Transform t)
	{
		bool result;
		if (!lockParent)
		{
			result = true;
		}
		else
		{
			while (t != null && t != lockParent)
			{
				t = t.parent;
			}
			result = t != null;
		}
		return result;
	}

	/// <summary>
	/// Off-screen pointers give null; otherwise keeps enabled colliders that pass CanPass on a
	/// layer the camera renders, and picks the lowest transform z, the first hit winning ties.
	/// </summary>
	public virtual GameObject MousePick(Camera cam)
	{
		GameObject result;
		if (Input.mousePosition.x < 0f || Input.mousePosition.x > (float)Screen.width || Input.mousePosition.y < 0f || !(Input.mousePosition.y <= (float)Screen.height))
		{
			result = null;
		}
		else
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			RaycastHit[] array = Physics.RaycastAll(ray);
			UnityScript.Lang.Array array2 = new UnityScript.Lang.Array();
			GameObject gameObject = null;
			for (int num = 0; num < array.Length; num++)
			{
				raycastHit = array[num];
				if (!raycastHit.collider.enabled)
				{
					continue;
				}
				if (!CanPass(raycastHit.transform))
				{
					continue;
				}
				if ((cam.cullingMask & 1 << (raycastHit.transform.gameObject.layer & 0x1F)) == 0)
				{
					continue;
				}
				gameObject = raycastHit.transform.gameObject;
				array2.Push(gameObject);
			}
			GameObject gameObject2 = null;
			if (array2.length > 0)
			{
				gameObject = array2[0] as GameObject;
				for (int i = 1; i < array2.length; i++)
				{
					gameObject2 = array2[i] as GameObject;
					if ((bool)gameObject2 && (bool)gameObject)
					{
						if (!(gameObject2.transform.position.z >= gameObject.transform.position.z))
						{
							gameObject = gameObject2;
						}
					}
				}
			}
			else
			{
				gameObject = null;
			}
			result = gameObject;
		}
		return result;
	}

	/// <summary>
	/// Each read overwrites currentPosition, so it reports movement since the previous read, not
	/// since the previous frame.
	/// </summary>
	public virtual bool Moved
	{
		get
		{
			bool flag = false;
			if (currentPosition != (Vector2)Input.mousePosition)
			{
				flag = true;
			}
			currentPosition = (Vector2)Input.mousePosition;
			return flag;
		}
	}
}
