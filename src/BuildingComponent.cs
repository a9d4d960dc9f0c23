/*
 * Drives one placed building on the map from its scene children and its Building configuration,
 * which is loaded on first use and indexed by the current level. Init finds the optional skin
 * roots, per-level children and "_colliders" boxes, wires pointer hooks and creates repair and
 * upgrade icons, then LateInit places the building. Pos, Angle, Distance and Invert together
 * compute the world position and depth, and they are mirrored between a BuildingPlace and the
 * buildings it holds. Unit callbacks (UnitReached, UnitStartWork, UnitStopWork) consume items,
 * grant rewards and raise Level. Level changes switch the active level child, cross-fade sprites
 * and refresh messages, icons and info text. GetInfo and GetInfoShort build localized header and
 * description strings by expanding {key} and %token placeholders.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;

using System.Collections;

using System;

using Boo.Lang.Runtime;
using UnityScript.Lang;
using Array = System.Array;

[Serializable]
public class BuildingComponent : MonoBehaviour  {

	/// <summary>
	/// Editor marker object; AddCircle creates it and the Pos setter keeps it at the anchor point
	/// _pos.
	/// </summary>
	public GameObject circle;
	/// <summary>
	/// Offset from the building's position to the top centre of its highest collider, measured in
	/// SetupLevelColliders; the info, icon and progress positions all add it to transform.position.
	/// </summary>
	private Vector2 _infoPos = Vector2.zero;
	private int _order;
	private int _angle;
	private int _distance;
	private Vector2 _pos = Vector2.zero;
	private bool _invert;
	private int _level;
	/// <summary>
	/// Upper level cap: -1 means no cap below Levels - 1.
	/// </summary>
	private int _level_max = -1;
	/// <summary>
	/// One entry per configured level, taken from children named "Level0", "Level1" and so on under
	/// the active skin root; an entry is null when that child is missing.
	/// </summary>
	private Transform[] _levels_transform = new Transform[0];
	private BoxCollider[] _colliders;
	private Transform inv;
	private Transform _ob3D;
	private int _angle3D;
	private Transform _iconUpgradePos;
	private Transform _iconRepairPos;
	private Transform _cloudPos;
	private WayPoint _connectedPoint;
	public IconRepair Repair;
	public IconUpgrade Upgrade;
	public Transform _blocked;
	/// <summary>
	/// Appended after the worker count in info text and returned for the %workers token.
	/// </summary>
	private string workerSprite = "<sprite=0>";
	private Unit _waitingFor;
	private Bounds _bounds;
	private BuildingPlace _buildingPlace;
	/// <summary>
	/// Seconds until UpdateCloud shows the next cloud.
	/// </summary>
	private float _cloudTimer;
	public delegate void voidDelegate();
	public CompilerGenerated.xn UpdateState;
	public CompilerGenerated.xn UpdateLevel;
	public delegate int delDelegate();
	public delDelegate Delete;
	public voidDelegate OwnEditor;
	private AutoAnim autoAnim;
	public voidDelegate AfterRunUnit;
	public voidDelegate OnOwnCloseUI;
	private Transform ownui;
	/// <summary>
	/// Whether the "UI" child panel is currently open; ShowUI keeps it in step with that panel's
	/// active state.
	/// </summary>
	private bool ownuishown;
	private GameObject _overUIbtn;
	private GiveItem _selectedItem;
	private BuildingComponent _selectedBuilding;
	private ExchangeResource _selectedResource;
	private string _config;
	private string _realname;
	private Transform[] _skins;
	/// <summary>
	/// -1 until the Skin setter picks one, so the first assignment of 0 in Init is not skipped as
	/// unchanged.
	/// </summary>
	private int _skin = -1;
	/// <summary>
	/// Transform searched for level children and colliders: the active skin, or the building itself
	/// when it has no "_skins" child.
	/// </summary>
	private Transform _skinRoot;
	public delegate void InfoProgressDelegate(Slider slider);
	public CompilerGenerated.xp InfoProgressHook;
	private Building _building;
	private UnitComponent unitComponent;
	private HideOut _hideOutComponent;
	private bool _levelChanged;
	private bool _unitReached;
	/// <summary>
	/// Order matters: the skin or level setup must come before the icons because InfoPos depends on
	/// the _infoPos that SetupLevelColliders measures, and LateInit runs last so Pos, messages and
	/// Goto see the final setup.
	/// </summary>
	public virtual void Init() {

		inv = transform.FindChild("invisible");

		ownui = transform.FindChild("UI");
		if (ownui) OwnUIInit();


		_skin = -1;
		_skinRoot = transform.FindChild("_skins");
		if (_skinRoot) {
			_skins = new Transform[0];

			// Every direct child of "_skins" becomes one skin, in hierarchy order.
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(_skinRoot);
			while (enumerator.MoveNext()) {
				object rawUi = enumerator.Current;
				if (!(rawUi is Transform)) rawUi = RuntimeServices.Coerce(rawUi, typeof(Transform));
				Transform ui = (Transform) rawUi;
				_skins = (Transform[]) RuntimeServices.AddArrays(typeof(Transform), _skins, new Transform[]{ui});
				UnityRuntimeServices.Update(enumerator, ui);
			}
			// Goes through the Skin setter, which also builds level transforms and colliders for
			// that skin, so the else branch's setup is not repeated here.
			if (_skins.Length > 0) Skin = 0;
		}
		else {
			_skinRoot = transform;
			SetupLevelTransforms();
			SetupLevelColliders();
		}


		// The icon is placed at the collider top, then pushed to local z -50 so it draws in front
		// of the building sprites.
		if (BuildingsController.instance.IsRepaired(this)) {
			Transform _repair = ((GameObject) UnityEngine.Object.Instantiate(global::Res.instance.prefabIconRepair)).transform;
			_repair.SetParent(transform);
			_repair.position = InfoPos;
			Vector3 repairPos = _repair.localPosition;
			repairPos.z = -50;
			_repair.localPosition = repairPos;
			Repair = (IconRepair) _repair.GetComponent(typeof(IconRepair));
		}
		if (BuildingsController.instance.IsUpgraded(this)) {
			Transform _upgrade = ((GameObject) UnityEngine.Object.Instantiate(global::Res.instance.prefabIconUpgrade)).transform;
			_upgrade.SetParent(transform);
			_upgrade.position = InfoPos;
			Vector3 upgradePos = _upgrade.localPosition;
			upgradePos.z = -50;
			_upgrade.localPosition = upgradePos;
			Upgrade = (IconUpgrade) _upgrade.GetComponent(typeof(IconUpgrade));
		}
		autoAnim = (AutoAnim) GetComponent(typeof(AutoAnim));

		unitComponent = (UnitComponent) GetComponent(typeof(UnitComponent));

		LateInit();
	}
	/// <summary>
	/// Each button gets a new EventTrigger whose click, enter and exit entries route to
	/// UIButtonClick, UIButtonIn and UIButtonOut; btn is declared inside the loop, so each lambda
	/// captures its own button.
	/// </summary>
	public virtual void OwnUIInit() {
		Component[] btns = ownui.GetComponentsInChildren(typeof(Button),true);
		
		int i = 0;
		int Length = btns.Length;
		for (; i < Length; i++) {
			GameObject btn = ((Button) btns[i]).gameObject;

			EventTrigger.Entry ptrDwn =  new EventTrigger.Entry();
			ptrDwn.eventID = EventTriggerType.PointerClick;
			ptrDwn.callback.AddListener(data => UIButtonClick(btn));

			EventTrigger.Entry ptrIn =  new EventTrigger.Entry();
			ptrIn.eventID = EventTriggerType.PointerEnter;
			ptrIn.callback.AddListener(data => UIButtonIn(btn));

			EventTrigger.Entry ptrOut =  new EventTrigger.Entry();
			ptrOut.eventID = EventTriggerType.PointerExit;
			ptrOut.callback.AddListener(data => UIButtonOut(btn));

			EventTrigger trigger = (EventTrigger) btn.AddComponent(typeof(EventTrigger));
			
			// Assigning a new list drops any entries the trigger already had, leaving exactly
			// these three.
			trigger.delegates = new System.Collections.Generic.List<EventTrigger.Entry>();
			
			trigger.delegates.Add(ptrDwn);
			trigger.delegates.Add(ptrIn);
			trigger.delegates.Add(ptrOut);
		}
	}
	/// <summary>
	/// True only during the frame in which Level changed; ResetLevelChanged clears it one frame
	/// later.
	/// </summary>
	public virtual bool levelChanged { get { return _levelChanged; } }
	public virtual bool unitReached {
		get {
			// Reading this clears it, so each UnitReached call is reported to one reader only.
			bool result = _unitReached;
			_unitReached = false;
			return result;
		}
	}
	public virtual string config {
		get { return _config; }
		set {
			if (_config == value) return;
			_config = value;
		}
	}
	public virtual string realname {
		get { return _realname; }
		set {
			if (_realname == value) return;
			_realname = value;
		}
	}
	/// <summary>
	/// Refuses to swap in a config while another one is already active, detected by the object name
	/// differing from realname; it logs a warning and returns instead.
	/// </summary>
	public virtual void SetFakeConfig(string conf) {
		if (realname != this.name) {
			Debug.LogWarning("не правильная попытка загрузить конфиг (поверх конфига)");
			return;
		}
		this.config = conf;
		// The object name doubles as the config key, so renaming here is what makes
		// ReloadBuildingConfig load the replacement.
		this.name = this.config;
		building.Name = this.name;
		_building = XmlController.instance.ReloadBuildingConfig(this.name, _building);
	}
	/// <summary>
	/// Undoes SetFakeConfig by restoring realname as the object name and reloading its config.
	/// </summary>
	public virtual void SetRealConfig() {
		this.name = realname;
		building.Name = this.name;
		this.config = null;
		_building = XmlController.instance.ReloadBuildingConfig(this.name, _building);
	}
	public virtual Transform ob3D { get { return _ob3D; } }
	/// <summary>
	/// Shows only the chosen skin child, then rebuilds level transforms and colliders from it and
	/// reapplies the current level.
	/// </summary>
	public virtual int Skin {
		get { return _skin; }
		set {
			if (_skin == value) return;
			if (value < _skins.Length) _skin = value;
			int i = 0;
			for (; i < _skins.Length; i++) _skins[i].gameObject.SetActive(_skin == i);
			_skinRoot = _skins[_skin];
			SetupLevelTransforms();
			SetupLevelColliders();
			FastLevelChange();
			if (EditorController.instance.Active) EditorController.instance.AddDragBuilding(this);
		}
	}
	public virtual Transform[] Skins {
		get { return _skins; }
	}

	/// <summary>
	/// Rebuilds the per-level array with exactly building.Levels entries, so a missing "LevelN"
	/// child leaves a null slot rather than shifting later levels.
	/// </summary>
	public virtual void SetupLevelTransforms() {
		if (building != null) {
			_levels_transform = new Transform[0];
			int i = 0;
			for (; i < building.Levels; i++) _levels_transform = (Transform[]) RuntimeServices.AddArrays(typeof(Transform), _levels_transform, new Transform[]{_skinRoot.FindChild("Level" + i)});
		}
	}
	/// <summary>
	/// Collects only boxes whose parent is named "_colliders", makes each one a fixed,
	/// non-draggable click target, and raises _infoPos to the highest box top above it.
	/// </summary>
	public virtual void SetupLevelColliders() {

		_colliders = new BoxCollider[0];
		// Local position is zeroed while measuring, so _infoPos and _bounds come out relative to
		// the parent; the position is restored below before returning.
		Vector3 pos = transform.localPosition;
		transform.localPosition = Vector3.zero;
		int i = 0;
		Component[] rawCl = _skinRoot.GetComponentsInChildren(typeof(BoxCollider),true);
		int Length = rawCl.Length;
		for (; i < Length; i++) {
			BoxCollider cl = (BoxCollider) rawCl[i];
			if (cl.transform.parent.name != "_colliders") continue;
			_colliders = (BoxCollider[]) RuntimeServices.AddArrays(typeof(BoxCollider), _colliders, new BoxCollider[]{cl});
			dragable _drag = (dragable) cl.gameObject.GetComponent(typeof(dragable));
			if (!_drag) _drag = (dragable) cl.gameObject.AddComponent(typeof(dragable));
			
			_drag.freezed = true;
			_drag.dragDisable = true;
			
			_drag.OnClick = ob => BuildingClick(ob);
			_drag.OnIn = a => BuildingIn(a);
			_drag.OnOut = a2 => BuildingOut(a2);


			// Top centre of this box: bounds centre plus the half-height taken from extents.y.
			Vector3 center = cl.bounds.center+(Vector3)new Vector2(0, cl.extents.y);
			if (!(center.y <= _infoPos.y)) _infoPos = center;
		}
		_bounds = ((BoxCollider) _skinRoot.FindChild("_colliders/c0").GetComponent(typeof(BoxCollider))).bounds;
		_ob3D = _skinRoot.FindChild("ModelHolder");
		_cloudPos = _skinRoot.FindChild("CloudPos");
		_iconUpgradePos = _skinRoot.FindChild("_iconUpgrade");
		_iconRepairPos = _skinRoot.FindChild("_iconRepair");
		transform.localPosition = pos;
		// Reapplies the stored 3D yaw to the new skin's model holder, since a skin switch supplies
		// a different "ModelHolder".
		if (_ob3D) {
			Vector3 euler = _ob3D.localEulerAngles;
			euler.y = _angle3D;
			_ob3D.localEulerAngles = euler;
		}
	}
	public virtual BoxCollider[] Colliders { get { return _colliders; } }
	/// <summary>
	/// Reads as true while the block icon object exists.
	/// </summary>
	public virtual bool Blocked {
		get { return _blocked; }
		set {
			if ((bool) _blocked == value) return;
			Component[] rdrs = GetComponentsInChildren(typeof(SpriteRenderer),true);
			SpriteRenderer rdr = null;
			if (value) {
				_blocked = ((GameObject) UnityEngine.Object.Instantiate(global::Res.instance.prefabIconBlock)).transform;
				_blocked.SetParent(transform);
				// The block icon sits at the top centre of the first collider, then moves to local
				// z -50 to draw in front.
				_blocked.position = ((Collider) Colliders[0]).bounds.center+(Vector3)new Vector2(0, Colliders[0].extents.y);
				Vector3 blockedPos = _blocked.localPosition;
				blockedPos.z = -50;
				_blocked.localPosition = blockedPos;
				
				IEnumerator enumerator = rdrs.GetEnumerator();
				while (enumerator.MoveNext()) {
					object rawUi0 = enumerator.Current;
					if (!(rawUi0 is SpriteRenderer)) rawUi0 = RuntimeServices.Coerce(rawUi0, typeof(SpriteRenderer));
					rdr = (SpriteRenderer) rawUi0;
					// Only sprites tinted exactly white (any alpha) are greyed, so sprites with
					// their own colours keep them; unblocking below turns exactly 0.5 grey back to
					// white.
					if (rdr.color == new Color(1, 1, 1, rdr.color.a)) rdr.color = new Color(0.5f, 0.5f, 0.5f, rdr.color.a);
				}
			}
			else {
				UnityEngine.Object.Destroy(_blocked.gameObject);
				_blocked = null;
				StartCoroutine_Auto(iUI.instance.AnimBulk(transform, 0.2f, 5));

				IEnumerator enumerator2 = rdrs.GetEnumerator();
				while (enumerator2.MoveNext()) {
					object rawUi1 = enumerator2.Current;
					if (!(rawUi1 is SpriteRenderer)) rawUi1 = RuntimeServices.Coerce(rawUi1, typeof(SpriteRenderer));
					rdr = (SpriteRenderer) rawUi1;
					if (rdr.color == new Color(0.5f, 0.5f, 0.5f, rdr.color.a)) rdr.color = new Color(1, 1, 1, rdr.color.a);
				}
			}
			// Both icons depend on Blocked, so they are refreshed after every change.
			UpdateIconRepair();
			UpdateIconUpgrade();
		}
	}
	public virtual void Start() {

	}
	public virtual void Awake() {

	}
	public virtual Building LoadBuildingConfig() {
		return XmlController.instance.LoadBuildingConfig(this.name);
	}
	/// <summary>
	/// Lazily loaded from XML by object name; the setter and config reloads replace it.
	/// </summary>
	public virtual Building building {
		get {
			if (_building == null) _building = LoadBuildingConfig();
			return _building;
		}
		set {
			_building = value;
		}
	}
	public virtual Bounds Bounds {
		get { return _bounds; }
	}
	public virtual BuildingPlace buildingPlace {
		get { return _buildingPlace; }
		set { _buildingPlace = value; }
	}
	public virtual GiveItem selectedItem {
		get { return _selectedItem; }
		set { _selectedItem = value; }
	}
	public virtual BuildingComponent selectedBuilding {
		get { return _selectedBuilding; }
		set { _selectedBuilding = value; }
	}
	public virtual ExchangeResource selectedResource {
		get { return _selectedResource; }
		set { _selectedResource = value; }
	}
	/// <summary>
	/// Always (0, 0, -1): one unit from the origin toward (0, 0, -5).
	/// </summary>
	public virtual Vector3 StackPosition() {
		return Vector3.MoveTowards(Vector3.zero,new Vector3( 0, 0, -5), 1);
	}
	/// <summary>
	/// Anchor _pos plus an offset of _distance along _angle degrees, rounded to whole units; Invert
	/// mirrors the x part. Example: _pos (100, 50), _angle 90, _distance 10 gives (110, 50), or
	/// (90, 50) when inverted.
	/// </summary>
	public virtual Vector2 PosBuilding {
		get {
			return new Vector2( _pos.x+Mathf.Round(Mathf.Sin(_angle*3.1415927f/180)*_distance*(!_invert ? 1 : -1)), _pos.y+Mathf.Round(Mathf.Cos(_angle*3.1415927f/180)*_distance));
		}
	}
	public virtual Vector2 Pos {
		get { return _pos; }
		set {
			_pos = value;

			// Same offset as PosBuilding, applied to the transform's x and y.
			float iso = _pos.x + Mathf.Round(Mathf.Sin(_angle*3.1415927f/180)*_distance*(!_invert ? 1 : -1));
			transform.position = new Vector3(iso, transform.position.y, transform.position.z) ;
			transform.position = new Vector3(transform.position.x, _pos.y + Mathf.Round(Mathf.Cos(_angle*3.1415927f/180)*_distance), transform.position.z) ;
			
			// Depth follows the world y, so buildings lower on screen get a smaller z; ScreenZ
			// example: order 3, y 50 gives -3 + 500 = 497.
			float zz = ScreenZ(transform.position.y);
			Vector3 localPos = transform.localPosition;
			localPos.z = zz;
			transform.localPosition = localPos;
			
			// A building place pushes its geometry to every building it holds; each child's
			// buildingPlace is cleared while it is updated so the child's own setter does not push
			// back into this place.
			BuildingPlace bp = this as BuildingPlace;
			
			if (bp) {
				int i = 0;
				BuildingComponent[] bcs2 = bp.buildingsComponent;
				int Length = bcs2.Length;
				for (; i < Length; i++) {
					bcs2[i].buildingPlace = null;
					bcs2[i].Angle = Angle;
					bcs2[i].Distance = Distance;
					bcs2[i].Invert = Invert;
					bcs2[i].Pos = Pos;
					bcs2[i].buildingPlace = bp;
				}
			}
			// A held building pushes its geometry up to its place, whose list is emptied meanwhile
			// so the place's own Angle, Distance and Invert setters do not recurse into the
			// children; the list is then restored and the other children updated.
			if (buildingPlace) {
				BuildingComponent[] bcs = buildingPlace.buildingsComponent;
				buildingPlace.buildingsComponent = new BuildingComponent[0];
				((BuildingComponent)buildingPlace).Angle = Angle;
				((BuildingComponent)buildingPlace).Distance = Distance;
				((BuildingComponent)buildingPlace).Invert = Invert;
				buildingPlace.buildingsComponent = bcs;
				int i1 = 0;
				BuildingComponent[] bcs1 = buildingPlace.buildingsComponent;
				int Length1 = bcs1.Length;
				for (; i1 < Length1; i1++) if (bcs1[i1] && bcs1[i1] != this) {
					bcs1[i1].buildingPlace = null;
					bcs1[i1].Angle = Angle;
					bcs1[i1].Distance = Distance;
					bcs1[i1].Invert = Invert;
					bcs1[i1].buildingPlace = buildingPlace;
				}
			}
			if (!circle) return;

			// Offset opposite to the building offset, divided by the building scale, so the marker
			// sits at the anchor _pos inside the scaled hierarchy.
			circle.transform.localPosition = new Vector3( (Mathf.Sin(_angle*3.1415927f/180)*-_distance) / this.transform.localScale.x ,  (Mathf.Cos(_angle*3.1415927f/180)*-_distance) / this.transform.localScale.y, 0 );

			// The marker is kept just in front of, by 0.4, the z of the camera object that
			// clickManager holds.
			float zz2 = clickManager.instance.c.transform.position.z + 0.4f;
			Vector3 circlePos = circle.transform.position;
			circlePos.z = zz2;
			circle.transform.position = circlePos;
		}
	}
	public virtual Vector2 IconUpgradePos {
		// Uses the "_iconUpgrade" child when the skin has one, otherwise the collider top;
		// IconRepairPos and CloudPos follow the same rule.
		get { return _iconUpgradePos ? (Vector2)_iconUpgradePos.position : (Vector2)(transform.position+(Vector3)_infoPos); }
	}
	public virtual Vector2 IconRepairPos {
		get { return _iconRepairPos ? (Vector2)_iconRepairPos.position : (Vector2)(transform.position+(Vector3)_infoPos); }
	}
	public virtual Vector2 CloudPos {
		get { return _cloudPos ? (Vector2)_cloudPos.position : (Vector2)(transform.position+(Vector3)_infoPos); }
	}
	/// <summary>
	/// Returns zero when the game object is gone; if reading the transform throws, it logs a
	/// warning and returns zero instead.
	/// </summary>
	public virtual Vector2 InfoPos {
		get {
			if (!gameObject) return Vector2.zero;
			Vector2 infoPos = Vector2.zero;
			try {
				infoPos = (Vector2)(transform.position+(Vector3)_infoPos);
			}
			catch (Exception) {
				print(string.Format("Warinng - {0}, {1}", transform, _infoPos));
			}
			return infoPos;
		}
	}
	public virtual Vector2 ProgressPos {
		// 40 units above the collider top, where the auto-decrease progress panel is placed.
		get { return (Vector2)(transform.position+(Vector3)_infoPos+(Vector3)new Vector2(0, 40)); }
	}
	public virtual float PosZ {
		get { return transform.position.z; }
	}
	/// <summary>
	/// A connected waypoint's Order replaces the building's own order, so buildings on a waypoint
	/// sort with it.
	/// </summary>
	public virtual float ScreenZ(float y) {
		return -(_connectedPoint == null ? _order : _connectedPoint.Order)+y*10;
	}
	public virtual int Angle {
		get { return _angle; }
		set {
			// Each geometry setter ignores unchanged values and reassigns Pos to reapply position,
			// depth and the place links.
			if (_angle == value) return;
			_angle = value;
			Pos = _pos;
		}
	}
	public virtual float Angle3D {
		// -1 when there is no "ModelHolder"; the setter does nothing then.
		get { return _ob3D ? (float)_angle3D : -1f; }
		set {
			if (!_ob3D) return;
			if (value == _angle3D) return;
			_angle3D = (int)value;
			Vector3 euler = _ob3D.localEulerAngles;
			euler.y = _angle3D;
			_ob3D.localEulerAngles = euler;
		}
	}
	public virtual int Distance {
		get { return _distance; }
		set {
			if (_distance == value) return;
			_distance = value;
			Pos = _pos;
		}
	}
	public virtual bool Invert {
		get { return _invert; }
		set {
			if (_invert == value) return;
			_invert = value;
			// Scale magnitude is kept and only its sign flipped, so repeated toggles never change
			// the size.
			float scl = Mathf.Abs(this.transform.localScale.x);
			
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(transform);
			while (enumerator.MoveNext()) {
				object rawTr = enumerator.Current;
				if (!(rawTr is Transform)) rawTr = RuntimeServices.Coerce(rawTr, typeof(Transform));
				Transform tr = (Transform) rawTr;
				
				Transform lvlInfo = null;
				// Any direct child with a "levelInfo" child gets that child's x scale set to -1
				// when inverted, cancelling the parent's flip so it is not mirrored.
				if (tr.GetChildCount() > 0) {
					lvlInfo = tr.FindChild("levelInfo");
					UnityRuntimeServices.Update(enumerator, tr);
				}
				if (lvlInfo) {
					Vector3 infoScale = lvlInfo.transform.localScale;
					infoScale.x = !_invert ? 1 : -1;
					lvlInfo.transform.localScale = infoScale;
				}
			}
			
			Vector3 scale = this.transform.localScale;
			scale.x = scl * (!_invert ? 1 : -1);
			this.transform.localScale = scale;
			
			Pos = _pos;
		}
	}
	/// <summary>
	/// Clamped to 0..Levels-1, or 0..LevelMax when a cap is set. Example: Levels 4, LevelMax -1
	/// allows 0..3; LevelMax 1 allows 0..1.
	/// </summary>
	public virtual int Level {
		get { return _level; }
		set {
			if (_level == value) return;
			int oldLevel = _level;
			_level = Mathf.Clamp(value, 0, LevelMax < 0 ? Levels - 1 : LevelMax);
			// FastLevelChange switches level children at once; AnimLevelChange then reactivates
			// the old one to cross-fade, and only outside the editor on an active object.
			FastLevelChange();
			if (!EditorController.instance.Active && gameObject.activeSelf) AnimLevelChange(oldLevel);
			if (UpdateLevel != null) UpdateLevel();
			
			EventAutoAnim(AutoAnimEventType.updateLevel);
			SetupMessage();
			if (!EditorController.instance.Active && unitComponent && building.LevelParams[Level].Goto != -1) Goto();
			
			// Each level change into an auto-decreasing level starts its own timer.
			if (building.LevelParams[Level].AutoDecreaseLevel) StartCoroutine_Auto(AutoDecreaseLevelTimer());

			if (isHideOut && HideOutComponent == null) CreateHideOut();
			iUI.instance.UpdateInfo();
			_levelChanged = true;
			// levelChanged stays true for one frame, until this coroutine clears it.
			StartCoroutine_Auto(ResetLevelChanged());
		}
	}
	/// <summary>
	/// Shows a progress panel that drains over the configured seconds, then drops one level and
	/// reports a building upgrade state. Example: time "10" gives fill 0.5 after 5 seconds; at
	/// level 0 nothing is lowered.
	/// </summary>
	public virtual System.Collections.IEnumerator AutoDecreaseLevelTimer()
	{
		if (EditorController.instance.Active) yield break;
		float tmrFrom = 0;
		float tmrTo = UnityBuiltins.parseFloat(building.LevelParams[Level].AutoDecreaseLevelTime);

		var progressPanel = ((GameObject) UnityEngine.Object.Instantiate(global::Res.instance.prefabProgressPanel)).gameObject;
        progressPanel.name = "autoDecreaseLevelPanel";
		progressPanel.transform.SetParent(iUI.instance.iconroot);
		progressPanel.transform.position = ProgressPos;
		int pp = 0;
		var locPos = progressPanel.transform.localPosition;
		locPos.z = pp;
		progressPanel.transform.localPosition = locPos;
		iUI.instance.AddProgressPanel(progressPanel);
		StartCoroutine_Auto(iUI.instance.IconIn(progressPanel.transform));
		var img = (Image) progressPanel.transform.FindChild("fill").GetComponent(typeof(Image));
		while (tmrFrom < tmrTo)
		{
			tmrFrom += Time.deltaTime;
			img.fillAmount = 1 - (tmrFrom/tmrTo);
			yield return null;
		}
		if(Level > 0) {
			// Setting Level here may start another timer if the lower level also auto-decreases.
			Level = Level - 1;
			global::GameController.instance.UpdateGameState(GameState.buildingupgrade, this);
		}
		iUI.instance.RemoveProgressPanel(progressPanel);
	}
	public virtual void EventAutoAnim(AutoAnimEventType @event) {
		if (autoAnim) {
			autoAnim.prepareAnimatedObjects();
			autoAnim.AnimPlay(_level, @event);
		}
	}
	/// <summary>
	/// Activates the child for _level and deactivates the others; null slots are skipped without
	/// advancing the index, so with children [L0, null, L2] and _level 1, L2 becomes active.
	/// </summary>
	public virtual void FastLevelChange() {
		// set the active level
		if (_levels_transform == null) return;

		if (RuntimeServices.op_Equality((Array) _levels_transform, (Array) new object[0])) return;

		int index = 0;
		int i = 0;
		Transform[] t = _levels_transform;
		int Length = t.Length;
		for (; i < Length; i++) {
			if (!t[i]) continue;
			t[i].gameObject.SetActive(_level == index);
			index++;
		}
	}
	/// <summary>
	/// Outside game end, a rise in level plays the upgrade sound and animation, while a drop from a
	/// level with AutoDecreaseLevel plays only the animation; the fade runs in every case.
	/// </summary>
	public virtual void AnimLevelChange(int from) {
		if (!GameController.instance.gameEnd) if (from < Level) {
			CallSound.buildingUpgrade(this);
			
			UIAnim.instance.AnimUpgrade(this);
		}
		else if (building.LevelParams[from].AutoDecreaseLevel) UIAnim.instance.AnimUpgrade(this);
		
		StartCoroutine_Auto(FadeAnim(from));
	}
	/// <summary>
	/// Over about one second, sprites of the old level fade from alpha 1 to 0 while the new level's
	/// fade from 0 to 1; SpriteRenderer and tk2dSprite are handled alike, and the old level is
	/// deactivated at the end.
	/// </summary>
	public virtual System.Collections.IEnumerator FadeAnim(int from)
	{
		if (_levels_transform == null) yield break;

		if (RuntimeServices.op_Equality((Array) _levels_transform, (Array) new object[0])) yield break;					//мимо
		
		float t;
		int i = from;
		int i2 = Level;
		if (i == (i2)) yield break;				//мимо
		try {
			// FastLevelChange has already hidden the old level, so it is shown again for the fade;
			// an out-of-range level only logs an error here.
			_levels_transform[i].gameObject.SetActive(true);				//актив от
		}
		catch (Exception) {
			Debug.LogError(string.Format("{0} hasen\' level - {1} > {2}", building.Name, i.ToString(), i2.ToString()));
		}


		Component[] rdrsFrom;
		Component[] rdrsTo;
		if (_levels_transform[i]) rdrsFrom = _levels_transform[i].GetComponentsInChildren(typeof(SpriteRenderer),true);
		else rdrsFrom = new Component[]{};
		if (_levels_transform[i2]) rdrsTo = _levels_transform[i2].GetComponentsInChildren(typeof(SpriteRenderer),true);
		else rdrsTo = new Component[]{};


		Component[] sprFrom;
		Component[] sprTo;
		if (_levels_transform[i]) sprFrom = _levels_transform[i].GetComponentsInChildren(typeof(tk2dSprite),true);
		else sprFrom = new Component[]{};
		if (_levels_transform[i2]) sprTo = _levels_transform[i2].GetComponentsInChildren(typeof(tk2dSprite),true);
		else sprTo = new Component[]{};
		SpriteRenderer rdr = null;
		tk2dSprite spr = null;


		t = 0;
		while (t < 1) {
			t += Time.deltaTime;
			
			IEnumerator enumerator = rdrsFrom.GetEnumerator();
			while (enumerator.MoveNext()) {
				object rawUi0 = enumerator.Current;
				if (!(rawUi0 is SpriteRenderer)) rawUi0 = RuntimeServices.Coerce(rawUi0, typeof(SpriteRenderer));
				rdr = (SpriteRenderer) rawUi0;
				Color color = rdr.color;
				color.a = 1 - t;
				rdr.color = color;
			}
			
			IEnumerator enumerator2 = rdrsTo.GetEnumerator();
			while (enumerator2.MoveNext()) {
				object rawUi1 = enumerator2.Current;
				if (!(rawUi1 is SpriteRenderer)) rawUi1 = RuntimeServices.Coerce(rawUi1, typeof(SpriteRenderer));
				rdr = (SpriteRenderer) rawUi1;
				Color color = rdr.color;
				color.a = t;
				rdr.color = color;
			}
			
			IEnumerator enumerator3 = sprFrom.GetEnumerator();
			while (enumerator3.MoveNext()) {
				object rawUi2 = enumerator3.Current;
				if (!(rawUi2 is tk2dSprite)) rawUi2 = RuntimeServices.Coerce(rawUi2, typeof(tk2dSprite));
				spr = (tk2dSprite) rawUi2;
				Color color = spr.color;
				color.a = 1 - t;
				spr.color = color;
			}
			
			IEnumerator enumerator4 = sprTo.GetEnumerator();
			while (enumerator4.MoveNext()) {
				object rawUi3 = enumerator4.Current;
				if (!(rawUi3 is tk2dSprite)) rawUi3 = RuntimeServices.Coerce(rawUi3, typeof(tk2dSprite));
				spr = (tk2dSprite) rawUi3;
				Color color = spr.color;
				color.a = t;
				spr.color = color;
			}
			
			yield return null;
		}
		
		_levels_transform[i].gameObject.SetActive(false);			//деактив от
	}
	public virtual int Levels {
		get { return building.Levels; }
	}
	/// <summary>
	/// Clamped to -1..Levels-2, so a set cap always leaves at least the last level out of reach;
	/// e.g. Levels 4 allows a cap of at most 2. The current Level is clamped again to the new
	/// range.
	/// </summary>
	public virtual int LevelMax {
		get { return _level_max; }
		set {
			if (_level_max == value) return;
			_level_max = Mathf.Clamp(value, -1, Levels - 2);
			Level = Mathf.Clamp(Level, 0, LevelMax < 0 ? Levels - 1 : LevelMax);
		}
	}
	public virtual Unit WaitingFor {
		get { return _waitingFor; }
		set { _waitingFor = value; }
	}
	public virtual void AddCircle() {
		if (circle) return;
		// The marker prefab is loaded from Resources at "Editor/tempCP" and put under the skin's
		// "_colliders"; Pos is reassigned to place it.
		GameObject circlePrefab = (GameObject) Resources.Load("Editor/tempCP", typeof(GameObject));
		circle = (GameObject) Instantiate(circlePrefab);
		circle.name = "circle";
		circle.transform.SetParent(_skinRoot.FindChild("_colliders"));
		Pos = _pos;
	}
	public virtual void DelCircle() {
		if (circle) {
			Destroy(circle);
			circle = null;
		}
	}
	/// <summary>
	/// Connecting snaps the building anchor to the waypoint position; disconnecting leaves the
	/// position unchanged.
	/// </summary>
	public virtual WayPoint ConnectedPoint {
		get { return _connectedPoint; }
		set {
			_connectedPoint = value;
			if (_connectedPoint == null) OnWayPointDisconnect();
			else {
				OnWayPointConnect();
				Pos = _connectedPoint.Pos;
			}
		}
	}
	public virtual void OnWayPointConnect() {
		
	}
	public virtual void OnWayPointDisconnect() {
		
	}
	public virtual void OnBuildingDel() {
		BuildingsController.instance.DelAnim(this);
	}
	/// <summary>
	/// Null whenever the own UI is closed, even if a button was hovered last.
	/// </summary>
	public virtual GameObject overUIbtn {
		get {
			if (!ShowUI) return null;
			return _overUIbtn;
		}
		set { _overUIbtn = value; }
	}
	/// <summary>
	/// Hover is ignored for buttons whose "inact" child is active or whose Button is not
	/// interactable; otherwise the cursor becomes an arrow and the info panel shows for this
	/// button.
	/// </summary>
	public virtual void UIButtonIn(GameObject btn) {

		if (btn.transform.FindChild("inact").gameObject.activeSelf) return;
		if (!((Selectable) btn.GetComponent(typeof(Button))).interactable) return;

		cursor.instance.eventSender = null;
		cursor.instance.ActiveCursor = CursorState.arrow;
		overUIbtn = btn;
		InfoPanel.inst.Show(this, btn.transform);
		
		StartCoroutine_Auto(ButtonHoverIn(btn));
	}
	/// <summary>
	/// The scale z of 1.1 marks this animation as the owner; ButtonHoverOut sets 1.2, which ends
	/// this loop, and the reverse holds as well, so the latest hover wins. Scale and highlight
	/// alpha ease toward 1.2 and 0.5 within half a second.
	/// </summary>
	private IEnumerator ButtonHoverIn(GameObject btn) {
		var hl = (Image) btn.transform.FindChild("hl").GetComponent(typeof(Image));
		float tmr = 0;
		float dstScale = 1.1f;
		Vector3 oldScale = btn.transform.localScale;
		oldScale.z = dstScale;
		btn.transform.localScale = oldScale;
		while (tmr < 1 && btn.transform.localScale.z == 1.1f) {
			tmr += Time.deltaTime*2;
			var scale = Mathf.Lerp(btn.transform.localScale.x, 1.2f, tmr);
			btn.transform.localScale = new Vector3(scale, scale, btn.transform.localScale.z);
			float oldA = Mathf.Lerp(hl.color.a, 0.5f, tmr);
			Color oldHLColor = hl.color;
			oldHLColor.a = oldA;
			hl.color = oldHLColor;
			yield return null;
		}
	}
	public virtual void UIButtonOut(GameObject btn) {
		
		if (btn.transform.FindChild("inact").gameObject.activeSelf) return;
		if (!((Selectable) btn.GetComponent(typeof(Button))).interactable) return;
		
		cursor.instance.ActiveCursor = CursorState.arrow;
		overUIbtn = null;
		InfoPanel.inst.Hide();
		
		StartCoroutine_Auto(ButtonHoverOut(btn));
	}
	/// <summary>
	/// Mirror of ButtonHoverIn: marks z 1.2 and eases the scale back to 1 and the highlight alpha
	/// to 0.
	/// </summary>
	private IEnumerator ButtonHoverOut(GameObject btn) {
		var hl = (Image) btn.transform.FindChild("hl").GetComponent(typeof(Image));
		float tmr = 0;
		float dstScale = 1.2f;
		Vector3 oldScale = btn.transform.localScale;
		oldScale.z = dstScale;
		btn.transform.localScale = oldScale;
		while (tmr < 1 && btn.transform.localScale.z == 1.2f) {
			tmr += Time.deltaTime*2;
			var scale = Mathf.Lerp(btn.transform.localScale.x, 1, tmr);
			btn.transform.localScale = new Vector3(scale, scale, btn.transform.localScale.z);
			float oldA = Mathf.Lerp(hl.color.a, 0, tmr);
			Color oldHLColor = hl.color;
			oldHLColor.a = oldA;
			hl.color = oldHLColor;
			yield return null;
		}
	}
	public virtual void UIButtonClick(GameObject btn) {
	}
	/// <summary>
	/// A building in hide-out mode with a hide-out component handles its own clicks; otherwise the
	/// click goes to GameController.
	/// </summary>
	public virtual bool BuildingClick(GameObject ob) {
		if (HideOutComponent != null && isHideOut) return HideOutComponent.BuildingClick();
		else return GameController.instance.BuildingClick(this);
	}
	/// <summary>
	/// If this building was just left by the pointer, for example when it moves between two of its
	/// colliders, the pending exit is cancelled and no new enter is reported.
	/// </summary>
	public virtual void BuildingIn(GameObject ob) {
		if (BuildingsController.instance.mouseout == this) BuildingsController.instance.mouseout = null;
		else {
			if (BuildingsController.instance.mouseout) GameController.instance.BuildingOut(BuildingsController.instance.mouseout);
			BuildingsController.instance.mouseout = null;
			BuildingsController.instance.mousein = this;
			GameController.instance.BuildingIn(this);
		}
	}
	/// <summary>
	/// The exit is deferred one frame so that an enter on the same building in between can cancel
	/// it.
	/// </summary>
	public virtual void BuildingOut(GameObject ob) {
		BuildingsController.instance.mouseout = this;
		StartCoroutine_Auto(_BuildingOut(ob));
	}
	public virtual System.Collections.IEnumerator _BuildingOut(GameObject ob)
	{
		yield return null;
		if (BuildingsController.instance.mouseout != this) yield break;
		if (BuildingsController.instance.mousein == this) BuildingsController.instance.mousein = null;
		BuildingsController.instance.mouseout = null;
		// While this building's place panel is open, only the highlight is removed and no exit is
		// reported.
		if (buildingPlace && UIPanel_buildingPlace.instance.IsBPShown == buildingPlace) {HighLightOff();yield break;}
		if (InfoPanel.inst.waiting) yield break;
		GameController.instance.BuildingOut(this);
	}
	public virtual string GetInfoHeader() {
		return RuntimeServices.op_Addition(building.Name, "_header");
	}
	public virtual string GetInfoDesc() {
		// Localization key: building name, "_level" and the level number.
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(building.Name, "_level"), (object)Level);
	}
	/// <summary>
	/// Expands one %token of the description for the current level; unknown tokens are logged and
	/// become "?".
	/// </summary>
	public virtual string GetInfoDescValue(string val) {
		ItemParam ip = null;
		string a = val;
		if (a == "%cost") {
			return iUI.instance.ResourcesToString(building.LevelParams[Level].Cost);
		}
		else {
			if (a == "%give") {
				return iUI.instance.ResourcesToString(building.LevelParams[Level].Give);
			}
			else {
				if (a == "%item") {
					return RuntimeServices.op_Addition("!", building.LevelParams[Level].Item);
				}
				else {
					if (a == "%itemNeed") {
						// Entries are separated by ';' and empty ones skipped; each becomes count,
						// "!" and item id, with the count left out when it is 0 or less, e.g.
						// count 3 and id wood gives "3!wood".
						string[] itNs = building.LevelParams[Level].ItemNeed.Split(new char[]{";"[0]});
						string itN = string.Empty;
						Item it = null;
						int i = 0;
						int Length = itNs.Length;
						for (; i < Length; i++) {
							if (itNs[i] == string.Empty) continue;

							ip = new ItemParam(itNs[i]);
							it = Inventory.instance.Get(ip.id);
							itN = RuntimeServices.op_Addition(itN, RuntimeServices.op_Addition(RuntimeServices.op_Addition(ip.count <= 0 ? string.Empty : ip.count.ToString(), "!"), ip.id));
						}
						return itN;
					}
					else {
						if (a == "%itemGive") {
							// CostType 0 and 1 show an item ("!" plus id), 2 shows the item's cost
							// as resources; any other type falls back to the ItemNeed count.
							if (selectedItem.CostType== 0) return RuntimeServices.op_Addition("!", new ItemParam(selectedItem.Name).id);
							else {
								if (selectedItem.CostType== 2) return iUI.instance.ResourcesToString(selectedItem.Cost);
							}
							if (selectedItem.CostType== 1) return RuntimeServices.op_Addition("!", new ItemParam(selectedItem.CostItem).id);

							return new ItemParam(building.LevelParams[Level].ItemNeed).count.ToString();
						}
						else {
							if (a == "%itemCost"){
								// Swapped against %itemGive: type 0 shows resources and type 2
								// shows the item itself.
								if (selectedItem.CostType== 0) return iUI.instance.ResourcesToString(selectedItem.Cost);
								else {
									if (selectedItem.CostType== 1) return RuntimeServices.op_Addition("!", new ItemParam(selectedItem.CostItem).id);
									else {
										if (selectedItem.CostType== 2) return RuntimeServices.op_Addition("!", new ItemParam(selectedItem.Name).id);
									}
								}

								return new ItemParam(building.LevelParams[Level].ItemNeed).count.ToString();
							}
							else {
								if (a == "%itemCount"){
									return new ItemParam(building.LevelParams[Level].ItemNeed).count.ToString();
								}
								else {
									if (a == "%workers") return workerSprite;
									else {
										Debug.Log(RuntimeServices.op_Addition("Неизвестный параметр: ", val));
										return "?";
									}
								}								
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Builds [header, description]; over a building place, unless the pointer is on a UI panel
	/// button, the short form is used. Missing keys return "BAD KEY", which is replaced by the
	/// building name or a generated description.
	/// </summary>
	public virtual string[] GetInfo() {
		if (buildingPlace && !iUI.instance.MouseAtUIPanelButton) return GetInfoShort();
		string headT = LanguageManager_js.GetText(GetInfoHeader());
		string descT = GetInfoDesc() != string.Empty ? LanguageManager_js.GetText(GetInfoDesc()) : string.Empty;
		if (headT == "BAD KEY") headT = building.Name;
		// For a missing description key: an inaccessible level says so; a delete level shows
		// "delete: %cost", or nothing when all six costs are zero; any other level shows "upgrade:
		// %cost".
		if (descT == "BAD KEY") if (!building.LevelParams[Level].Accessible) descT = LanguageManager_js.GetText("UI.notaccessible");
		else if (building.LevelParams[Level].Delete) if (RuntimeServices.op_Equality((Array) building.LevelParams[Level].Cost, (Array) new int[]{0,0,0,0,0,0})) descT = string.Empty;
		else descT = "delete: %cost";
		else descT = "upgrade: %cost";
		

		// With give items and a selected item, CostType 0 or 2 replaces the text with the
		// GiveItem1 line, while type 1 appends the GiveItem2 line.
		if (building.LevelParams[Level].GiveItems != null && building.LevelParams[Level].GiveItems.Length > 0 && selectedItem != null) if ((selectedItem.CostType == 0) || (selectedItem.CostType == 2)) descT = RuntimeServices.op_Addition(RuntimeServices.op_Addition(" ", Environment.NewLine), LanguageManager_js.GetText("GiveItem1"));
		else if (selectedItem.CostType == 1) descT = RuntimeServices.op_Addition(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition(" ", Environment.NewLine), LanguageManager_js.GetText("GiveItem2")));
		if (building.LevelParams[Level].GiveItems == null) descT = string.Empty;
		// When the level has resource exchanges, the selected exchange's take and give fill %r1
		// and %r2, or the ExchangeTo text is used if the description is empty; with no exchange
		// selected the description is cleared.
		if (((Array) building.LevelParams[Level].ExchangeResources).Length > 0 ) if (selectedResource != null) if (descT == string.Empty) descT = LanguageManager_js.GetText("ExchangeTo").Replace("%r1", iUI.instance.ResourcesToString(selectedResource.Take)).Replace("%r2", iUI.instance.ResourcesToString(selectedResource.Give));
		else descT = descT.Replace("%r1", iUI.instance.ResourcesToString(selectedResource.Take)).Replace("%r2", iUI.instance.ResourcesToString(selectedResource.Give));
		else descT = string.Empty;

		// Each {key} is replaced by its localized text, repeating from the start so keys exposed
		// by a translation are also expanded.
		Match m = Regex.Match(descT, "(?<=\\{).+?(?=\\})");
		while (m.Value != string.Empty) {
			descT = Regex.Replace(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition("(\\{)", m.Value), "(\\})"), LanguageManager_js.GetText(m.Value));
			m = Regex.Match(descT, "(?<=\\{).+?(?=\\})");
		}
		// Each %token, running to the next space, is replaced through GetInfoDescValue; a null
		// result becomes "NULL".
		Match m2 = Regex.Match(descT, "%[^ ]+");
		while (m2.Value != string.Empty) {
			string t = GetInfoDescValue(m2.Value);
			if (t == null) t = "NULL";
			descT = descT.Replace(m2.Value, t);
			m2 = Regex.Match(descT, "%[^ ]+");
		}
		descT = descT.Trim();

		// Unless a unit is already on its way, a missing-resources line in bold red is appended,
		// listing what is lacking for Cost.
		if (!WaitingFor && !iUI.instance.IsEnaughResources(Cost)) {
			string str = iUI.instance.ResourcesToString(iUI.instance.HowMuchNoResources(Cost));
			descT = RuntimeServices.op_Addition(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n<b><color=#ff4444>", LanguageManager_js.GetText("Messages.moreresources")), "</color>"), str), "</b>"));
		}
		descT = iUI.instance.ReplaceImageInText(descT);

		WorkPoint[] wPs = building.LevelParams[Level].WorkPoints;
		if (wPs.Length > 0) descT = RuntimeServices.op_Addition(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Environment.NewLine, LanguageManager_js.GetText("REQUIRE")), ": "), (object) wPs.Length), workerSprite));

		return new string[]{headT, descT};
	}
	/// <summary>
	/// Like GetInfo but without item, exchange and shortage handling; if the text contains "{GEN}",
	/// everything before it is cut off.
	/// </summary>
	public virtual string[] GetInfoShort() {
		string headT = LanguageManager_js.GetText(GetInfoHeader());
		string descT = GetInfoDesc() != string.Empty ? LanguageManager_js.GetText(GetInfoDesc()) : string.Empty;
		if (descT.IndexOf("{GEN}") > -1) descT = descT.Substring(descT.IndexOf("{GEN}"));
		if (headT == "BAD KEY") headT = building.Name;
		if (descT == "BAD KEY") if (!building.LevelParams[Level].Accessible) descT = LanguageManager_js.GetText("UI.notaccessible");
		else if (building.LevelParams[Level].Delete) if (RuntimeServices.op_Equality((Array) building.LevelParams[Level].Cost, (Array) new int[]{0,0,0,0,0,0})) descT = string.Empty;
		else descT = "delete: %cost";
		else descT = "upgrade: %cost";
		Match desc1 = Regex.Match(descT, "(?<=\\{).+?(?=\\})");
		while (desc1.Value != string.Empty) {
			descT = Regex.Replace(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition("(\\{)", desc1.Value), "(\\})"), LanguageManager_js.GetText(desc1.Value));
			desc1 = Regex.Match(descT, "(?<=\\{).+?(?=\\})");
		}
		Match desc2 = Regex.Match(descT, "%[^ ]+");


		while (desc2.Value != string.Empty) {
			descT = descT.Replace(desc2.Value, GetInfoDescValue(desc2.Value));
			desc2 = Regex.Match(descT, "%[^ ]+");

		}
		descT = iUI.instance.ReplaceImageInText(descT);

		WorkPoint[] wPs = building.LevelParams[Level].WorkPoints;
		if (wPs.Length > 0) descT = RuntimeServices.op_Addition(descT, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Environment.NewLine, LanguageManager_js.GetText("REQUIRE")), ": "), (object) wPs.Length), workerSprite));

		return new string[]{headT, descT};
	}
	public virtual System.Collections.IEnumerator updateProgressAnim(Slider slider)
	{
		yield break;
	}
	/// <summary>
	/// True only for an accessible level below the cap: with LevelMax &gt;= 0 it needs Level &lt;
	/// LevelMax, with LevelMax -1 it needs Level &lt; Levels.
	/// </summary>
	public virtual bool isAccessible {
		get {
			bool accessible = building.LevelParams[Level].Accessible;

			if(accessible) {
				accessible = LevelMax >= 0;
				if(accessible) {
					accessible = Level < LevelMax;
				}
				if(!accessible) {
					accessible = LevelMax == -1;
					if(accessible) {
						accessible = Level < Levels;
					}
				}
			}
			return accessible;
		}
	}
	public virtual UnitType Unit {
		get {
			return building.LevelParams[Level].Unit;
		}
	}
	/// <summary>
	/// If the current level names no unit, the next level's unit is used while an upgrade is
	/// possible, else the previous level's.
	/// </summary>
	public virtual UnitType StackUnit {
		get {
			UnitType unit = building.LevelParams[Level].Unit;
			if (unit == UnitType.unknown && Levels > 1) if (LevelMax >= 0 && Level < LevelMax || LevelMax == -1 && Level < Levels - 1) unit = building.LevelParams[Level + 1].Unit;
			else if (Level > 0) unit = building.LevelParams[Level - 1].Unit;
			return unit;
		}
	}
	/// <summary>
	/// Priority: a selected item with CostType 0, then the selected building's current level cost,
	/// then the selected exchange's Take, then this level's own cost.
	/// </summary>
	public virtual int[] Cost {
		get {
			return selectedItem != null && selectedItem.CostType == 0 ? selectedItem.Cost : (selectedBuilding ? selectedBuilding.building.LevelParams[selectedBuilding.Level].Cost : (selectedResource == null ? building.LevelParams[Level].Cost : selectedResource.Take));
		}
	}
	/// <summary>
	/// A selected item with CostType 2 gives its Cost, else the selected exchange's Give, else this
	/// level's Give.
	/// </summary>
	public virtual int[] Give {
		get {
			return selectedItem != null && selectedItem.CostType == 2 ? selectedItem.Cost : (selectedResource == null ? building.LevelParams[Level].Give : selectedResource.Give);
		}
	}
	public virtual bool SetAttribute(string k, string v) {
		return false;
	}
	public virtual Dictionary<string,string> GetAttributes() {
		return null;
	}
	public virtual void UnitIn(Unit u) {

	}
	public virtual void UnitOut(Unit u) {
		
	}
	public virtual Transform OwnUI {
		get { return ownui; }
	}
	/// <summary>
	/// Opening resets every Animator's scale and refreshes button states, moves the panel under the
	/// UI root and registers this building as the one with open UI; closing moves it back under the
	/// building.
	/// </summary>
	public virtual bool ShowUI {
		get { return ownui && ownuishown; }
		set {
			if (!ownui) return;
			
			foreach (Component btnC in ownui.GetComponentsInChildren(typeof(Animator),true))
			{
				((Animator) btnC).transform.localScale = Vector3.one;
				if (value) UpdateButtonState(((Animator) btnC).gameObject);
			}
			
			ownui.gameObject.SetActive(value);
			ownuishown = value;
			BuildingsController.instance.OwnUI = !ownuishown ? null : this;
			ownui.SetParent( ownuishown ? iUI.instance.root : transform);
			
			// Taking the info panel's sibling index puts this panel just before it, so the info
			// panel still draws on top.
			ownui.SetSiblingIndex(InfoPanel.inst.transform.GetSiblingIndex());
			InfoPanel.inst.Hide();
		}
	}
	public virtual void UpdateButtonState(GameObject button) {
		
	}
	public virtual void CloudHide(Unit u) {
		
		// Clears the flag in the shared level config, so SetupMessage will remove the message.
		building.LevelParams[Level].Message = false;
	}
	/// <summary>
	/// Counts work points whose worker is still running; items are consumed when there are no work
	/// points, only one, or exactly one fewer running than there are points. The unitreached state
	/// is sent and unitReached set in every case.
	/// </summary>
	public virtual void UnitReached(Unit unit) {
		int oc = 0;
		WorkPoint[] wPs = building.LevelParams[Level].WorkPoints;
		
		if (wPs.Length > 0) {
			int i0 = 0;
			WorkPoint[] wPs0 = wPs;
			int Length = wPs0.Length;
			for (; i0 < Length; i0++) if (((Worker)wPs0[i0].WaitingFor).CurrentState == Worker.State.Run) oc++;
		}
		if (wPs.Length == 0 || oc == wPs.Length - 1 || wPs.Length == 1) {
			string nd = building.LevelParams[Level].ItemNeed;

			if (!string.IsNullOrEmpty(nd)) Inventory.instance.Del(nd);

			if (selectedItem != null && selectedItem.CostType == 1) Inventory.instance.Del(selectedItem.CostItem);
			else if (selectedItem != null && selectedItem.CostType == 2) Inventory.instance.Del(selectedItem.Name);

		}
		global::GameController.instance.UpdateGameState(GameState.unitreached, unit, this);
		_unitReached = true;
	}
	/// <summary>
	/// In hide-out mode the unit is handed to the hide-out and false tells the caller no work
	/// starts.
	/// </summary>
	public virtual bool UnitStartWork(Unit unit) {
		if (HideOutComponent != null && isHideOut) {HideOutComponent.UnitReached(unit); return false;}
		EventAutoAnim(AutoAnimEventType.unitStartWork);
		return true;
	}
	/// <summary>
	/// Frees this unit's work point and returns until every point is free; then, unless blocked,
	/// hands out item rewards and either deletes the building or raises its level.
	/// </summary>
	public virtual void UnitStopWork(Unit unit) {
		if (HideOutComponent != null && isHideOut) HideOutComponent.UnitStopWork(unit);
		else {
			WaitingFor = null;
			
			var wPs = building.LevelParams[Level].WorkPoints;
			if (wPs.Length > 0) {
				int allFinished = 0;
				WorkPoint[] wPs1 = wPs;
				int Length = wPs1.Length;
				for (int i1 = 0; i1 < Length; i1++) if (wPs1[i1].WaitingFor == null) allFinished++;
				else if (wPs1[i1].WaitingFor == unit) {
					wPs1[i1].WaitingFor = null;
					allFinished++;
				}
				if (allFinished < wPs.Length) return;
			}

			if (Blocked) return;

			EventAutoAnim(AutoAnimEventType.unitStopWork);
			
			if (selectedItem != null) {
				if (selectedItem.CostType == 0) {
					ItemParam itPar = Inventory.instance.GetItemParam(selectedItem.Name);
					int i = 0;
					// One flying item per counted unit of the item, and at least one.
					for (; i < (itPar.count <= 0 ? 1 : itPar.count); i++) UIAnim.instance.ItemFly(selectedItem.Name, this);
				}
				else if (selectedItem.CostType == 2) GameController.instance.DropResources(selectedItem.Cost, this);
				building.LevelParams[Level].DelGiveItem(selectedItem);
				selectedItem = null;
				// After giving a selected item, the level only advances once the level has no
				// give-item list left.
				if(building.LevelParams[Level].GiveItems != null) return;
			}
			if (!string.IsNullOrEmpty(building.LevelParams[Level].Item)) UIAnim.instance.ItemFly(building.LevelParams[Level].Item, this);

			
			if (building.LevelParams[Level].Delete) { 
				bgMusic.inst.playforce("end_blocker_remove");
				BuildingsController.instance.Del(this, true);
			}
			else {
				Level = Level + 1;	//buildings upgrade
				global::GameController.instance.UpdateGameState(GameState.buildingupgrade, this);
			}

			global::GameController.instance.UpdateGameState(GameState.unitfinished, unit, this);
		}
	}
	/// <summary>
	/// Without a game manager everything counts as reachable.
	/// </summary>
	public virtual ReachableType GetReachable() {
		if (!GameController.instance.gameManager) return ReachableType.reachable;
		return GameController.instance.gameManager.GetReachable(this);
	}
	public virtual void LateInit() {
		Animator anim = (Animator) GetComponentInChildren(typeof(Animator));
		if (anim) {
			AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
			// Starts the idle clip at a random phase so identical buildings do not animate in
			// sync.
			if (stateInfo.IsName("Idle")) anim.Play("Idle", -1, UnityEngine.Random.value);
			if (stateInfo.IsName("idle")) anim.Play("idle", -1, UnityEngine.Random.value);
		}

		// Reassigning Pos applies position, depth and place links now that the skin and colliders
		// exist.
		Pos = _pos;
		SetupMessage();
		if (unitComponent && building.LevelParams[Level].Goto != (-1)) Goto();
		if (isHideOut && HideOutComponent == null) CreateHideOut();
	}
	public virtual void Goto() {
		if (!unitComponent) return;
		StartCoroutine_Auto(RunUnit(WayPointsController.instance.GetByIndex(building.LevelParams[Level].Goto), building.LevelParams[Level].GotoForced));
	}
	/// <summary>
	/// Only if the unit accepts the run does it wait, forcing a state update each frame until it
	/// leaves "Run", then call AfterRunUnit and play the run-end animation.
	/// </summary>
	public virtual System.Collections.IEnumerator RunUnit(WayPoint wp, bool forced)
	{
		if (unitComponent.Run(wp, forced))
		{
			while (unitComponent.CurrentState == "Run")
			{
				unitComponent.ForcedUpdateState();
				yield return null;
			}
			if (AfterRunUnit != null) AfterRunUnit();
			EventAutoAnim(AutoAnimEventType.unitRunEnd);
		}
	}
	/// <summary>
	/// Counts down by the frame's deltaTime and, once expired, shows a cloud and restarts from the
	/// level's cloud period.
	/// </summary>
	public virtual void UpdateCloud() {
		if (_cloudTimer > 0) _cloudTimer -= Time.deltaTime;
		else {
			_cloudTimer = building.LevelParams[Level].cloud.Period;
			iUI.instance.ShowCloud(this, false);
		}
	}
	public virtual void DisableCloud() {
		iUI.instance.CloseCloud(this);
		building.LevelParams[Level].cloud = null;
	}
	public virtual void UpdateIconRepair() {
		// A building place shows its repair icon always, active when any held building's cost is
		// affordable; other buildings show it only at level 0, unblocked and with no unit on the
		// way.
		BuildingPlace b = this as BuildingPlace;
		if (b) {
			bool a = false;
			int i2 = 0;
			BuildingComponent[] bs = b.buildingsComponent;
			int Length = bs.Length;
			for (; i2 < Length; i2++) if (iUI.instance.IsEnaughResources(bs[i2].Cost)) {
				a = true;
				break;
			}
			Repair.Show = true;
			Repair.Active = a;
		}
		else {
			Repair.Show = Level == 0 && Blocked == false && WaitingFor == null;
			Repair.Active = Repair.Show && iUI.instance.IsEnaughResources(Cost);
		}
	}
	public virtual void UpdateIconUpgrade() {
		// A Main may upgrade from level 0, other buildings only from level 1 and when not blocked;
		// all need room below the cap, no waiting unit, an accessible level and enough resources.
		Main m = this as Main;
		if (m) {
			Upgrade.Show = Level >= 0 && ((LevelMax == -1) || (Level < LevelMax)) && WaitingFor == null && building.LevelParams[Level].Accessible
				&& iUI.instance.IsEnaughResources(Cost);
		}
		else {
			Upgrade.Show = Level > 0 && (Blocked == false) && ((LevelMax == -1) || (Level < LevelMax)) && WaitingFor == null && building.LevelParams[Level].Accessible
				&& iUI.instance.IsEnaughResources(Cost);
		}
	}
	public virtual void OnDestroy() {
		UnitsController.instance.DelUnits(this);
	}
	public virtual void OnEditorEnable() {
		if (inv) inv.gameObject.SetActive(true);
	}
	public virtual void OnEditorDisable() {
		if (inv) inv.gameObject.SetActive(false);
	}
	public virtual void SetupMessage() {
		if (building.LevelParams[Level].Message) UIAnim.instance.MessageAdd(this);
		else UIAnim.instance.MessageDel(this);
	}
	public virtual void UpdateMessage() {
		UIAnim.instance.MessageUpdate(this);
	}
	/// <summary>
	/// Places the "!Message" child at the given local offset with z -10, in front of the building.
	/// </summary>
	public virtual void MessagePos(Vector2 value) {
		transform.FindChild("!Message").localPosition = (Vector3)(Vector2.zero+value);
		Vector3 messagePos = transform.FindChild("!Message").localPosition;
		messagePos.z = -10;
		transform.FindChild("!Message").localPosition = messagePos;
	}
	public virtual string Action {
		get { return building.LevelParams[Level].Action; }
		set { building.LevelParams[Level].Action = value; }
	}
	public virtual void HighLightOn() {
		iUI.instance.HighLightOn(this.gameObject);
	}
	public virtual void HighLightOff() {
		iUI.instance.HighLightOff(this.gameObject);
	}
	public virtual HideOut HideOutComponent {
		get { return _hideOutComponent; }
	}
	public virtual void CreateHideOut() {
		_hideOutComponent = new HideOut(this);
	}
	public virtual bool isHideOut {
		get { return building.LevelParams[Level].HideOut; }
		set { building.LevelParams[Level].HideOut = value; }
	}
	public virtual void _localCourutine(UnitType unitType) {
		StartCoroutine_Auto(localCourutine(unitType));
	}
	/// <summary>
	/// Releases matching hide-out units one every 0.1 seconds; UnitType.unknown matches every unit.
	/// </summary>
	public virtual System.Collections.IEnumerator localCourutine(UnitType unitType)
	{
		int i = 0;
		Unit[] us = HideOutComponent.UnitToRelease;
		int Length = us.Length;
		for (; i < Length; i++) if (unitType == UnitType.unknown || us[i].unitType == unitType)
		{
			HideOutComponent.ReleaseUnit(us[i]);
			yield return new WaitForSeconds(0.1f);
		}
	}
	IEnumerator ResetLevelChanged () {
		yield return null;
		_levelChanged = false;
	}
}
