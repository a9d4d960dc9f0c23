/*
 * Works as a singleton that keeps an ordered stack of open ui_window objects and pauses units
 * while windows are open. windowStackAdd appends a window and pauses units unless the window is a
 * windowWinner. windowStackDel removes a window and unpauses units once the stack is empty.
 * windowStack returns the current count.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Linq;

public class ui_helper : MonoBehaviour 
{
	[NonSerialized]
	public static ui_helper instance;

    public Shader shader;
    public Shader shaderHL;
    public RenderTexture rtHL;
    public GameObject fadePrefab;
	public ui_window[] _windowStack = new ui_window[]{};

	public void Awake()
    {
		instance = this;
		
		shader = Shader.Find("GAME/2DBackfaceCulled");
		shaderHL = Shader.Find("tk2d/AdditiveVertexColor");

		_windowStack = new ui_window[]{};
    }

    public void windowStackAdd(ui_window wnd)
    {
        if (!wnd) return;
		
        // Nothing prevents the same window from being appended more than once.
        _windowStack = _windowStack.Concat(new ui_window[] { wnd }).ToArray();
		
		// The as-cast result is tested through UnityEngine.Object's bool conversion, which is true
		// only when wnd is a windowWinner.
		if (wnd as windowWinner) return;
        UnitsController.instance.PauseUnits();
    }

    public void windowStackDel(ui_window wnd)
    {
        if (!wnd) return;

        UnityScript.Lang.Array stack = new UnityScript.Lang.Array(_windowStack);
        stack.Remove(wnd);
        _windowStack = (ui_window[])stack.ToBuiltin(typeof(ui_window));

        // Units resume only when the last window is removed, not each time a window closes.
        if (_windowStack.Length == 0) UnitsController.instance.UnPauseUnits();
    }

	public int windowStack 
	{
		get 
		{
			return _windowStack.Length;
		}
	}
}
