/*
 * Picks a cursor texture and pointer offset for each cursor state, and either hands it to the
 * hardware cursor or draws it itself in OnGUI. Awake stores the singleton and looks up two tk2d
 * cameras, which the static position helpers read, so those helpers depend on Awake having run.
 * Setting ActiveCursor chooses the texture and offset. UpdateSettings turns the texture size,
 * alignment, pointer position and offset into a draw rect and a rotation pivot. OnGUI draws the
 * texture while config.CustomCursor is on and the pointer is inside the screen, rotating the
 * hammer by the angle AnimHammer animates.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class cursor : MonoBehaviour
{
	[NonSerialized]
public static cursor instance;
	public Texture2D texture_arrow_software;
	public Texture2D texture_hammer_software;
	public Texture2D texture_hand_software;
	public Texture2D texture_aerin_software;
	public Texture2D texture_tillian_software;
	public Texture2D texture_gryphon_software;
	public Texture2D texture_mortessa_software;
	public Texture2D texture_golem_software;
	public Texture2D texture_lense_software;
	public Texture2D texture_sonya_software;
	public Texture2D texture_fawn_software;
	public Texture2D texture_arrow;
	public Texture2D texture_hammer;
	public Texture2D texture_hand;
	public Texture2D texture_aerin;
	public Texture2D texture_tillian;
	public Texture2D texture_gryphon;
	public Texture2D texture_mortessa;
	public Texture2D texture_golem;
	public Texture2D texture_lense;
	public Texture2D texture_sonya;
	public Texture2D texture_fawn;
	public Texture2D texture;
	public float angle;
	public Vector2 size;
	public Vector2 relativePosition;
	public Vector2 _pos;
	public Rect rect;
	public Vector2 pivot;
	public Vector2 offset;
	public BuildingComponent eventSender;
	public AlignmentScreenpoint ScreenpointToAlign;
	private Transform hammer;
	private bool hammer_anim;
	private Transform _cursors;
	private CursorState _activeCursor;
	[NonSerialized]
public static tk2dCamera cam;
	[NonSerialized]
public static tk2dCamera cam_main;
	public cursor()
	{
		_pos = new Vector2((float)0, (float)0);
		ScreenpointToAlign = AlignmentScreenpoint.TopLeft;
		_activeCursor = CursorState.arrow;
	}

	/// <summary>
	/// Shifts the mouse position by the gap between screen size and UI camera resolution, e.g.
	/// screen 1280x720 and resolution 1024x768 give a=256, b=-48, so mouse (300,100) returns
	/// (44,148).
	/// </summary>
	public static Vector2 pos()
	{
		{
			float a = Screen.width - cam.resolution.x;
			float b = Screen.height - cam.resolution.y;
			return new Vector2(Input.mousePosition.x - a, Input.mousePosition.y - b);
		}
	}

	/// <summary>
	/// Returns the mouse position projected into world space through the main camera.
	/// </summary>
	public static Vector2 pos_main()
	{
		{
			float a = Screen.width - cam_main.resolution.x;
			float b = Screen.height - cam_main.resolution.y;
			return (Vector2)cam_main.camera.ScreenToWorldPoint(Input.mousePosition);
		}
	}

	public static Vector2 screen()
	{
		return new Vector2(cam.resolution.x, cam.resolution.y);
	}

	public static Vector2 screenOffset()
	{
		return cam.ScreenOffset;
	}

	public virtual void Awake()
	{
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = -1;
		// Set in Awake so other scripts can reach the cursor from their own Start.
		instance = this;
		hammer = transform.FindChild("cursors/hammer");
		// cam is the UI camera behind pos, screen and screenOffset; cam_main serves pos_main.
		cam = (tk2dCamera)GameObject.Find("2D/cam_ui").GetComponent(typeof(tk2dCamera));
		cam_main = (tk2dCamera)GameObject.Find("2D/cam_main").GetComponent(typeof(tk2dCamera));
	}

	public virtual void Start()
	{
		_cursors = transform.GetChild(0);
		UpdateSettings();
	}

	public virtual CursorState ActiveCursor
	{
		get
		{
			return _activeCursor;
		}
		set
		{
			// The setter resets the hammer tilt. Any state without a branch below keeps the
			// previous texture and offset.
			angle = 0;
			// Once the game has ended, every assignment is forced to the arrow.
			if (GameController.instance.gameEnd)
			{
				_activeCursor = CursorState.arrow;
			}
			else
			{
				_activeCursor = value;
			}
			if (_activeCursor == CursorState.arrow)
			{
				// With CustomCursor off the software textures are used; each offset shifts the
				// drawn texture so its tip sits on the pointer.
				texture = (!config.CustomCursor) ? texture_arrow_software : texture_arrow;
				offset = new Vector2((float)-4, (float)-4);
			}
			else if (_activeCursor == CursorState.hammer)
			{
				texture = (!config.CustomCursor) ? texture_hammer_software : texture_hammer;
				offset = new Vector2((float)-17, (float)-12);
				// Starts the swing on every assignment of hammer; the hammer_anim flag inside
				// AnimHammer stops a second loop from running.
				StartCoroutine_Auto(AnimHammer());
			}
			else if (_activeCursor == CursorState.hand)
			{
				texture = (!config.CustomCursor) ? texture_hand_software : texture_hand;
				offset = new Vector2((float)-15, (float)-11);
			}
			else if (_activeCursor == CursorState.lense)
			{
				texture = (!config.CustomCursor) ? texture_lense_software : texture_lense;
				offset = new Vector2((float)-15, (float)-11);
			}
			else if (_activeCursor == CursorState.aerin)
			{
				texture = (!config.CustomCursor) ? texture_aerin_software : texture_aerin;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.tillian)
			{
				texture = (!config.CustomCursor) ? texture_tillian_software : texture_tillian;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.gryphon)
			{
				texture = (!config.CustomCursor) ? texture_gryphon_software : texture_gryphon;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.mortessa)
			{
				texture = (!config.CustomCursor) ? texture_mortessa_software : texture_mortessa;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.golem)
			{
				texture = (!config.CustomCursor) ? texture_golem_software : texture_golem;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.sonya)
			{
				texture = (!config.CustomCursor) ? texture_sonya_software : texture_sonya;
				offset = new Vector2((float)-32, (float)-2);
			}
			else if (_activeCursor == CursorState.fawn)
			{
				texture = (!config.CustomCursor) ? texture_fawn_software : texture_fawn;
				offset = new Vector2((float)-32, (float)-2);
			}
			// With CustomCursor on, the hardware cursor is reset to the default because OnGUI
			// draws the texture. Otherwise the texture becomes the hardware cursor with its
			// hotspot at the top-left corner, so offset is not applied there.
			if (config.CustomCursor)
			{
				Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
			}
			else
			{
				Cursor.SetCursor(texture, Vector2.zero, CursorMode.Auto);
			}
		}
	}

	/// <summary>
	/// Reassigns the current state to rerun the setter, reloading the texture after
	/// config.CustomCursor changes.
	/// </summary>
	public virtual void UpdateCursor()
	{
		ActiveCursor = _activeCursor;
	}

	public virtual IEnumerator AnimHammer()
	{
		if (!hammer_anim)
		{
		    hammer_anim = true;
		    while (ActiveCursor == CursorState.hammer)
		    {
		        // frac(2t) runs 0 to 1 every half second, so sin(0..π) gives a swing from 0 to -30
		        // degrees and back; at t=0.25 the angle is -30. Real time keeps it moving
		        // regardless of time scale.
		        angle = -Mathf.Sin(Time.realtimeSinceStartup * 2 % 1 * Mathf.PI) * 30;
		        yield return null;
		    }
		    hammer_anim = false;
		}
	}

	public virtual void UpdateSettings()
	{
		// Needs texture to be set before it runs, including the call from Start.
		size = new Vector2((float)texture.width, (float)texture.height);
		Vector2 a = new Vector2((float)0, (float)0);
		{
			// Anchor inside the texture's own size, e.g. BottomRight on a 32x32 texture gives
			// (32,32).
			AlignmentScreenpoint alignment = ScreenpointToAlign;
			if (alignment == AlignmentScreenpoint.TopLeft)
			{
				a = new Vector2((float)0, (float)0);
			}
			else if (alignment == AlignmentScreenpoint.TopMiddle)
			{
				a = new Vector2(size.x / 2, (float)0);
			}
			else if (alignment == AlignmentScreenpoint.TopRight)
			{
				a = new Vector2(size.x, (float)0);
			}
			else if (alignment == AlignmentScreenpoint.LeftMiddle)
			{
				a = new Vector2((float)0, size.y / 2);
			}
			else if (alignment == AlignmentScreenpoint.RightMiddle)
			{
				a = new Vector2(size.x, size.y / 2);
			}
			else if (alignment == AlignmentScreenpoint.BottomLeft)
			{
				a = new Vector2((float)0, size.y);
			}
			else if (alignment == AlignmentScreenpoint.BottomMiddle)
			{
				a = new Vector2(size.x / 2, size.y);
			}
			else if (alignment == AlignmentScreenpoint.BottomRight)
			{
				a = new Vector2(size.x, size.y);
			}
		}
		// Example: TopLeft, pointer (100,50) and the arrow offset (-4,-4) put the rect at (96,46).
		_pos = a + relativePosition + offset;
		rect = new Rect(_pos.x, _pos.y, size.x, size.y);
		// The rect centre is the pivot the hammer rotates around.
		pivot = new Vector2(rect.xMin + rect.width * 0.5f, rect.yMin + rect.height * 0.5f);
	}

	public virtual void OnGUI()
	{
		cam.forceResolutionInEditor = false;
		cam_main.forceResolutionInEditor = false;
		if (GameController.instance.gameEnd)
		{
			ActiveCursor = CursorState.arrow;
		}
		// The system cursor is shown when CustomCursor is off, or when the pointer lies outside
		// the screen, so it is never hidden off-window.
		bool visible = !config.CustomCursor;
		if (!visible)
		{
			visible = Input.mousePosition.y < 0;
			if (!visible)
			{
				visible = Input.mousePosition.y > Screen.height;
			}
			if (!visible)
			{
				visible = Input.mousePosition.x < 0;
			}
			if (!visible)
			{
				visible = Input.mousePosition.x > Screen.width;
			}
		}
		Screen.showCursor = visible;
		if (!Screen.showCursor)
		{
			// Uses the GUI event position, whose y grows downward, matching GUI.DrawTexture
			// coordinates.
			relativePosition = new Vector2(Event.current.mousePosition.x, Event.current.mousePosition.y);
			UpdateSettings();
			if (ActiveCursor == CursorState.hammer)
			{
				// Saves and restores GUI.matrix so the rotation affects only the hammer draw;
				// negating the angle turns it by 0 to 30 degrees.
				Matrix4x4 matrix = GUI.matrix;
				GUIUtility.RotateAroundPivot(-angle, pivot);
				GUI.DrawTexture(rect, texture);
				GUI.matrix = matrix;
			}
			else
			{
				GUI.DrawTexture(rect, texture);
			}
		}
	}
	[Serializable]
	public enum AlignmentScreenpoint
	{
		TopLeft,
		TopMiddle,
		TopRight,
		LeftMiddle,
		RightMiddle,
		BottomLeft,
		BottomMiddle,
		BottomRight,
	}
}
