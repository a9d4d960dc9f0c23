/*
 * Base behaviour for a popup window that caches its child transforms by path, translates its
 * labels when play starts, and animates opening and closing with coroutines that scale, fade and
 * grow the frame. Show adds the window to ui_helper's stack and runs AnimShow, which can also
 * spawn a dark fade image behind it. Hide runs AnimHide, which deactivates the window, destroys
 * the fade, calls any stored callback and removes the window from the stack. setFrame is called on
 * every frame of the opening animation to resize the frame parts. CreateBlurTexture renders the
 * window alone through the UI camera into a screen-sized texture and shows it on a quad child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boo.Lang.Runtime;

[Serializable]
[ExecuteInEditMode]
public class ui_window : MonoBehaviour
{
	/// <summary>
	/// Filled by CreateBlurTexture with the pixels read back from the snapshot render target.
	/// </summary>
	public UnityEngine.Texture2D texture;
	/// <summary>
	/// Target size of the window: AnimShow grows the frame height from 20 up to height, and starts
	/// the window offset upward by height / 2.5.
	/// </summary>
	public int width;
	public int height;
	private RectTransform root;
	private RectTransform wnd;
	private RectTransform frame;
	private RectTransform decor;
	private RectTransform decor_header;
	private RectTransform content;
	private UnityEngine.Transform frame_footer;
	private UnityEngine.Transform frame_header;
	private tk2dSlicedSprite _tophl_for_rt;
	private UnityEngine.UI.Image window_fade = null;
	private Action func;
	private Action _fadeClick;
	/// <summary>
	/// AnimShow and AnimHide move this through opening, opened, closing and closed, and AnimHide
	/// checks it to abandon an interrupted close.
	/// </summary>
	private WindowState _windowState = WindowState.closed;
	private int cornerDist = 30;
	private int cornerSize = 60;
	private int verDelta = -8;
	private int horDelta = -8; // вертикальное и горизонтальное смещение ресурса в окне

	private UnityEngine.Transform _child0;

	// overridable
	public virtual void Awake()
	{
		// The casts throw if a found child has no RectTransform. The header and footer may be
		// missing because setFrame checks them, but the other parts are used without checks.
		this.root = (RectTransform)this.transform;
		this.wnd = (RectTransform)this.root.FindChild("window");
		this.frame = (RectTransform)this.wnd.FindChild("frame");
		this.decor = (RectTransform)this.frame.FindChild("decor");
		this.decor_header = (RectTransform)this.frame.FindChild("decor_header");
		this.frame_header = transform.FindChild("window/content/up");
		this.frame_footer = transform.FindChild("window/content/down");
		this.content = (RectTransform)transform.FindChild("window/content");
	}

    public virtual void Start()
    {
        // Start also runs in the editor because of ExecuteInEditMode, so this keeps the scene's
        // label keys from being replaced by translated text.
        if (!Application.isPlaying)
            return;
        // Passing true includes inactive children, so labels in hidden panels are translated too.
        Text[] labels = this.GetComponentsInChildren<Text>(true);
        for (int i = 0, j = labels.Length; i < j; ++i)
        {
            // windowProfiles skips only labels named "Label", while windowExtras skips every
            // label.
            if (this as windowProfiles && labels[i].name == "Label") //Label - for advanced profile window !
            {
                continue;
            }
			if (this as windowExtras) {
				continue;
			}
			if (iUI.instance.Language == Language_js.German)
            if ((labels[i].text == "UI.cancel") || (labels[i].text == "UI.select") || (labels[i].text == "UI.replaylevel" && labels[i].transform.parent.parent.name == "down"))
                labels[i].fontSize = 16; //for German
            labels[i].text = LanguageManager_js.GetText(labels[i].text);
        }
    }
	
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////

	public virtual Image windowfade
	{
		get { return window_fade; }
	}

	public virtual UnityEngine.Transform child0
	{
		get
		{
			// Unity's null check also treats a destroyed child as missing, so the first child is
			// fetched again.
			if( !_child0 )
				_child0 = this.transform.GetChild(0);
			return _child0;
		}
	}

	public virtual void OnEnable()
	{
		// This sprite is optional, and when it is found setFrame also resizes it.
		var rt = this.transform.FindChild("window/frame/_tophl_for_rt");
		if( rt )
			_tophl_for_rt = (tk2dSlicedSprite)rt.GetComponent(typeof(tk2dSlicedSprite));
	}

	public virtual void Update()
	{
		if( !child0.active ) { }
	}


	public virtual void setFrame( float w, float h, bool setCenter )
	{
		float halfH = h / 2;
		float half = (0) / 2;

		int upD = 0;

		// Root, window, frame and content take the exact size, and decor is 14 larger each way.
		// For example, w=400 and h=300 give a decor of 414x314 with the decor header at y=148.
		this.root.sizeDelta = new Vector2(w, h);
		this.wnd.sizeDelta = new Vector2(w, h);
		this.frame.sizeDelta = new Vector2(w, h);
		this.decor.sizeDelta = new Vector2(w + 14, h + 14);

		float y = h / 2 - 2;
		this.decor_header.localPosition = new Vector3(this.decor_header.localPosition.x, y, this.decor_header.localPosition.z);
		this.content.sizeDelta = new Vector2(w, h);

		if( _tophl_for_rt != null ) _tophl_for_rt.dimensions = new Vector2(w,h);
		// half and upD are zero, so the header sits at h/2 - 35 and the footer at -h/2. With h=300
		// that is 115 and -150.
		if (frame_header) frame_header.localPosition = new Vector3(0, half + halfH-upD-35, 0);
		if (frame_footer) frame_footer.localPosition = new Vector3(0, -halfH, 0);

	}
	public virtual WindowState windowState
	{
		get { return _windowState; }
	}
	public virtual object FadeClick
	{
		// Takes any object and coerces it through the Boo runtime when it is not already an
		// Action.
		set { _fadeClick = (Action)(value is Action ? value : RuntimeServices.Coerce(value, typeof(Action))); } // для того, чтобы обработать нажатие на собственно блэк-фейд для закрытия
	}

	public virtual void Show()
	{
		// ShowWithoutFade does not add the window to the stack, but AnimHide removes it from the
		// stack after any close.
		ui_helper.instance.windowStackAdd(this);
		StartCoroutine_Auto(AnimShow(true));
	}
	public virtual void ShowWithoutFade()
	{
		// An inactive windowTutorial gets its grandparent activated before the coroutine starts on
		// it.
		if (!this.gameObject.active && this.name == "windowTutorial")
			this.transform.parent.parent.active = true;
		StartCoroutine_Auto(AnimShow(false));
	}
	public virtual void Hide()
	{
		StartCoroutine_Auto(AnimHide());
		// func is assigned after the coroutine starts, but AnimHide reads it only after its loop,
		// which yields at least once.
		func = null;
	}
	public virtual void Hide(Action f)
	{
		StartCoroutine_Auto(AnimHide());
		func = f;
	}

	public virtual IEnumerator AnimShow(bool createFade)
	{
		OnWindowShowBegin();
		_windowState = WindowState.opening;

		OnWindowBecameActive();

		float tmr = 0;

		float time_begin = Time2.realtimeSinceStartup;
		CanvasGroup canvasGroup = wnd.GetComponent(typeof(CanvasGroup)) as CanvasGroup;

		wnd.active = true;
		canvasGroup.alpha = 0;

		// The fade is created once and reused while it exists. Putting it at the window's sibling
		// index moves the window one step later, so the fade draws behind it.
		if (createFade && !window_fade) {
			window_fade = (UnityEngine.UI.Image)((UnityEngine.GameObject)UnityEngine.Object.Instantiate(ui_helper.instance.fadePrefab)).GetComponent(typeof(UnityEngine.UI.Image));
			window_fade.transform.SetParent(transform.parent);
			window_fade.transform.SetSiblingIndex(transform.GetSiblingIndex());
			window_fade.transform.localPosition = new Vector2(0, 0);
		}

		while( tmr < 1 )
		{
			// The factor 3 makes the animation last about a third of a second of Time2 time.
			tmr = (Time2.realtimeSinceStartup - time_begin) * 3;
			// Sine easing sets the scale from 0.8 to 1 and the fade alpha up to 0.5. At tmr=0.5
			// the sine is 0.707, giving a scale of 0.941 and a fade alpha of 0.354.
			float sin = Mathf.Sin(Mathf.Clamp(tmr, 0, 1) * Mathf.PI / 2);
			float scale = 0.8f + sin * 0.2f;

			canvasGroup.alpha = tmr;
			if(window_fade) {
				Color fadeColor = window_fade.color;
				fadeColor.a = sin * 0.5f;
				window_fade.color = fadeColor;
			}

			root.localScale = new Vector3(scale, scale, 1);

			Vector3 pos = transform.localPosition;
			// The window slides down from height / 2.5 to 0, so a height of 300 starts it at 120.
			pos.y = Mathf.Lerp((height - 0) / 2.5f, 0, tmr);
			transform.localPosition = pos;

			setFrame(width, Mathf.Lerp(20, (float)height, tmr), false);

			yield return null;
		}

		_windowState = WindowState.opened;
		OnWindowShowEnd();
	}

	public virtual IEnumerator AnimHide()
	{
		OnWindowHideBegin();
		_windowState = WindowState.closing;
		_fadeClick = null;

		float time_begin = Time2.realtimeSinceStartup;
		float tmr = 0;

		CanvasGroup canvasGroup = wnd.GetComponent(typeof(CanvasGroup)) as CanvasGroup;

		while( tmr < 1 )
		{
			// If Show runs during a close, the state becomes opening and this exits, leaving the
			// fade, the callback and the stack entry in place.
			if( _windowState != WindowState.closing )
				yield break;

			// The factor 4 makes the close last about a quarter second: scale eases from 1 to 1.1
			// and the fade alpha from 0.5 to 0.
			tmr = (Time2.realtimeSinceStartup - time_begin) * 4;
			float scale = Mathf.SmoothStep(1, 1.1f, tmr);
			root.localScale = new Vector3(scale, scale, 1);

			canvasGroup.alpha = 1 - tmr;
			if( window_fade ) {
				Color fadeColor = window_fade.color;
				fadeColor.a = Mathf.SmoothStep(0.5f, 0, tmr);
				window_fade.color = fadeColor;
			}

			yield return null;
		}

		// Scale and alpha are reset so the hidden window is left at neutral values.
		wnd.active = false;
		root.localScale = Vector3.one;
		canvasGroup.alpha = 1;

		if( window_fade ) UnityEngine.Object.Destroy(window_fade.gameObject);

		_windowState = WindowState.closed;

		// The callback runs after the state is closed, before OnWindowHideEnd and before removal
		// from the stack.
		if (func != null)
			func();

		OnWindowHideEnd();
		ui_helper.instance.windowStackDel(this);
	}

	public virtual void OnWindowShowBegin()
	{
	}


	public virtual void OnWindowShowEnd()
	{
	}


	public virtual void OnWindowHideBegin()
	{
	}


	public virtual void OnWindowHideEnd()
	{
	}

	public virtual void OnWindowBecameActive()
	{
	}

	public virtual UnityEngine.GameObject CreateBlurTexture()
	{
		// Removes an earlier snapshot quad and its texture so that repeated calls do not pile them
		// up.
		var wnd = transform.FindChild("!rt!");
		if (wnd)
		{
			UnityEngine.Object.Destroy(wnd.gameObject.renderer.material.mainTexture);
			UnityEngine.Object.DestroyImmediate(wnd.gameObject);
		}

		Camera mainCam = GameObject.Find("2D/cam_ui").GetComponent(typeof(Camera)) as Camera;

		var go = new GameObject("!rt!");
		go.layer = LayerMask.NameToLayer("GUI");
		go.AddComponent(typeof(MeshFilter));
		go.AddComponent(typeof(MeshRenderer));
		axiTools.CreateMesh(go, Screen.width, Screen.height, 0,1);

		RenderTexture snapshotRenderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		snapshotRenderTexture.anisoLevel = 0;
		snapshotRenderTexture.filterMode = FilterMode.Bilinear;
		snapshotRenderTexture.useMipMap = false;
		snapshotRenderTexture.Create();

		var snapshotMaterial = new Material(ui_helper.instance.shader);
		snapshotMaterial.mainTexture = snapshotRenderTexture;
		go.renderer.material = snapshotMaterial;

		axiTools.SetColor(go, new UnityEngine.Color(1, 1, 1, 1));

		var pos = transform.localPosition;
		float camZPos = mainCam.transform.localPosition.z;
		int basePos = 300;

		// The window is moved to z=300 and the camera 50 in front of it at x=0, so the camera
		// frames the window alone against a colour clear.
		var v3 = transform.position;
		v3.z = basePos;
		transform.position = v3;

		mainCam.clearFlags = CameraClearFlags.Color;

		v3 = mainCam.transform.localPosition;
		v3.z = transform.position.z - 50;
		mainCam.transform.localPosition = v3;

		v3 = mainCam.transform.localPosition;
		v3.x = 0;
		mainCam.transform.localPosition = v3;

		mainCam.targetTexture = snapshotRenderTexture;

		transform.FindChild("window").active = true;

		mainCam.Render();

		texture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);

		// ReadPixels reads from RenderTexture.active, so the target must be set first. The
		// material then switches to the Texture2D so the render texture can be released.
		RenderTexture.active = snapshotRenderTexture;
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();

		snapshotMaterial.mainTexture = texture;
		go.renderer.material = snapshotMaterial;

		RenderTexture.active = null;

		transform.FindChild("window").active = false;

		mainCam.targetTexture = null;
		snapshotRenderTexture.Release();
		UnityEngine.Object.Destroy(snapshotRenderTexture);
		mainCam.clearFlags = CameraClearFlags.Depth;
		v3 = mainCam.transform.localPosition;
		v3.z = camZPos;
		mainCam.transform.localPosition = v3;

		this.transform.localPosition = pos;

		go.transform.parent = this.transform;
        // The quad is centred on the screen plus the cursor offset, then placed at local z=-10 in
        // front of the window.
        go.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) + cursor.screenOffset();

		v3 = go.transform.localPosition;
		v3.z = -10;
		go.transform.localPosition = v3;
		
		// The quad is returned fully transparent.
		axiTools.SetColor(go, new UnityEngine.Color(1, 1, 1, 0));
		return go;
	}

	public virtual void Main()
	{
	}

}
