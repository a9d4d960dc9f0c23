/*
 * Keeps an environment object's position, draw order, scale, mirroring, tint and brightness in
 * fields and pushes each change onto the transform or sprite renderers. Setters return early when
 * the value is unchanged, then call SetScale or SetColor, which recompute from all the stored
 * fields. Objects with a "ModelHolder" or "Skins" child also keep a list of 3D model slots; one
 * slot at a time is filled from a Resources prefab, and that prefab sets the box collider's shape.
 * Awake sets the starting values the properties rely on.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class EnvComponent : MonoBehaviour {
	private Vector2 _pos = Vector2.zero;
	private int _order;
	private float _scale;
	private float _scalex;
	private float _scaley;
	private bool _invert;
	private float _color_r;
	private float _color_g;
	private float _color_b;
	private float _color_a;
	private float _light;
	private string _collectionname;
	private string _name;
	private SpriteRenderer _spr;
	private Vector2 _anchor;
	private Transform _ob3D;
	private Transform _skins;
	private int _angle3D;
	/// <summary>
	/// -1 means no model slot has been filled yet.
	/// </summary>
	private int _model = -1;
	private string[] _modelList = new string[0];
	private BoxCollider _collider;
	private Vector3 _initColliderCenter;
	private Vector3 _initColliderSize;

	public virtual void Awake() {
		// These are set directly, without SetScale, so the transform scale stays as it is until a
		// scale property changes.
		_scale = 1; _scalex = 1; _scaley = 1;
		// The fields start at zero, so each of these setters passes its equality check and
		// applies: Order moves z to -20, and Color and Light each run SetColor.
		Order = 20;
		Color = Color.white;
		Light = 1;

		_ob3D = transform.FindChild("ModelHolder");
		_skins = transform.FindChild("Skins");
		if (!_ob3D && !_skins) return;
		Transform ob3DTransform = !_ob3D?_skins:_ob3D;
		if (ob3DTransform.childCount==0) return;
		// Slot names come from the holder's children in order, so index 0 is the first child.
		foreach (Transform tr in ob3DTransform) _modelList = _modelList.Concat(new[] { tr.name }).ToArray();
		_collider = GetComponent<BoxCollider>();
		_initColliderCenter = _collider.center;
		_initColliderSize = _collider.size;
		Model = 0;

		// The collider is turned off when an editor controller exists but is not active.
		if (EditorController.instance && !EditorController.instance.Active) _collider.enabled = false;
	}

	public virtual Vector2 Pos {
		get {
			return _pos;
		}
		set {
			_pos = value;
			Vector3 position = transform.position;
			position.x = _pos.x;
			transform.position = position;
			position = transform.position;
			position.y = _pos.y;
			transform.position = position;
			Vector3 localPosition = transform.localPosition;
			// Depth follows height: local z becomes world y times 10, so Pos (2, 3) gives z 30 and
			// replaces the z set by Order.
			localPosition.z = transform.position.y * 10.0f;
			transform.localPosition = localPosition;
		}
	}

	public virtual string Collection {
		get {
			return _collectionname;
		}
		set {
			_collectionname = value;
		}
	}

	public virtual string Name {
		get {
			return _name;
		}
		set {
			_name = value;
		}
	}

	public virtual Transform ob3D {
		get {
			return !_ob3D?_skins:_ob3D;
		}
	}

	public virtual float Angle3D {
		get {
			return (!ob3D)?-1:_angle3D;
		}
		set {
			if (!ob3D) return;
			if (value==_angle3D) return;
			// The angle is stored in whole degrees, so 45.7 becomes 45.
			_angle3D = (int)value;
			Vector3 angles = ob3D.localEulerAngles;
			angles.y = _angle3D;
			ob3D.localEulerAngles = angles;
		}
	}

	public virtual int Model {
		get {
			return (ob3D)?_model:-1;
		}
		set {
			if (!ob3D) return;
			if (value==_model) return;
			// Empties the slot currently in use, or slot 0 when none has been chosen yet.
			Transform ob3DModel = ob3D.FindChild(_modelList[_model!=-1?_model:0]);
			if (ob3DModel.childCount>0) Destroy(ob3DModel.GetChild(0).gameObject);
			_model = value;
			ob3DModel = ob3D.FindChild(_modelList[_model]);
			GameObject prefab = Resources.Load("Models/Env3D/"+_modelList[_model], typeof(GameObject)) as GameObject;
			// When the prefab is missing, a message is logged, the index still changes and the new
			// slot stays empty.
			if (!prefab) GameModes.LogDev("3Д объект окружения не найден: "+_modelList[_model]); else {
				GameObject instance = Instantiate(prefab) as GameObject;
				// The scale is read before SetParent, which keeps world scale and so would change
				// the local scale, and it is restored afterwards.
				Vector3 scale = instance.transform.localScale;
				instance.transform.SetParent(ob3DModel);
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localEulerAngles = Vector3.zero;
				instance.transform.localScale = scale;
				BoxCollider collider = instance.GetComponent<BoxCollider>();
				if (collider) {
					_collider.center = collider.center;
					// The size takes x and y from the prefab's collider multiplied by its
					// transform scale, and z is fixed at 1.
					_collider.size = new Vector3(collider.size.x*collider.transform.localScale.x, collider.size.y*collider.transform.localScale.y, 1.0f);
				} else {
					_collider.center = _initColliderCenter;
					_collider.size = _initColliderSize;
				}

				SetColor();
			}
		}
	}

	public virtual string[] ModelList {
		get {
			return (ob3D)?_modelList:new string[0];
		}
	}

	public virtual SpriteRenderer spr {
		get {
			if (!_spr) _spr = GetComponent<SpriteRenderer>();
			return _spr;
		}
	}

	public virtual int Order {
		get {
			return _order;
		}
		set {
			if (_order==value) return;
			_order = value;
			Vector3 localPosition = transform.localPosition;
			localPosition.z = -_order;
			transform.localPosition = localPosition;
		}
	}

	public virtual float Scale {
		get {
			return _scale;
		}
		set {
			if (_scale==value) return;
			_scale = value;

			SetScale();
		}
	}

	public virtual float ScaleX {
		get {
			return _scalex;
		}
		set {
			if (_scalex==value) return;
			_scalex = value;

			SetScale();
		}
	}

	public virtual float ScaleY {
		get {
			return _scaley;
		}
		set {
			if (_scaley==value) return;
			_scaley = value;

			SetScale();
		}
	}

	public virtual bool Invert {
		get {
			return _invert;
		}
		set {
			if (_invert==value) return;
			_invert = value;

			SetScale();
		}
	}

	private void SetScale() {
		if (spr) {
			Vector3 scale = spr.transform.localScale;
			// Mirroring negates x only: Scale 2 and ScaleX 1.5 with Invert give x = -3.
			scale.x = _scalex*_scale*(!_invert?1:-1);
			spr.transform.localScale = scale;
			scale = spr.transform.localScale;
			scale.y = _scaley*_scale;
			spr.transform.localScale = scale;
		} else if (ob3D) {
			Vector3 scale = transform.localScale;
			scale.x = _scalex*_scale*(!_invert?1:-1);
			transform.localScale = scale;
			scale = transform.localScale;
			scale.y = _scaley*_scale;
			transform.localScale = scale;
			scale = transform.localScale;
			scale.z = _scale;
			transform.localScale = scale;
		} else if (this is EnvComplex) transform.GetChild(0).localScale = new Vector3(_scalex*_scale*(!_invert?1:-1), _scaley*_scale, 1); else {
			foreach (SpriteRenderer sprite in GetComponentsInChildren(typeof(SpriteRenderer),true)) {
				Vector3 scale = sprite.transform.localScale;
				scale.x = _scalex*_scale*(!_invert?1:-1);
				sprite.transform.localScale = scale;
				scale = sprite.transform.localScale;
				scale.y = _scaley*_scale;
				sprite.transform.localScale = scale;
			}
		}
	}

	public virtual float Light {
		get {
			return _light;
		}
		set {
			if (_light==value) return;
			_light = value;

			SetColor();
		}
	}

	public virtual Color Color {
		get {
			return new Color(_color_r, _color_g, _color_b, _color_a);
		}
		set {
			if (_color_r==value.r && _color_g==value.g && _color_b==value.b && _color_a==value.a) return;
			_color_r = value.r;
			_color_g = value.g;
			_color_b = value.b;
			_color_a = value.a;

			SetColor();
		}
	}

	private void SetColor() {
		// Light scales RGB but not alpha: colour (1, 0.5, 0, 1) with Light 0.5 gives (0.5, 0.25,
		// 0, 1).
		Color c = new Color(_color_r*_light, _color_g*_light, _color_b*_light, _color_a);

		foreach (SpriteRenderer spr in GetComponentsInChildren(typeof(SpriteRenderer),true)) spr.color = c;
	}

}
