/*
 * Drives a button that also works in edit mode. It hooks the clickable down and up callbacks to
 * scale itself to 0.9 and back. It fades an optional "hl" highlight while the pointer is over it
 * and plays a button sound on Click. OnEnable caches the frame and the optional children. SetSize
 * calls OnEnable again and then lays them out for the current width at a fixed height of 54.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ui_button : MonoBehaviour 
{
	public int width;
	int height = 54;
	
	tk2dSlicedSprite frame;
	BoxCollider boxcollider;
	
	tk2dSlicedSprite _tophl_for_rt;
	 
	Transform _l;
	Transform _r;
	
	tk2dSlicedSprite hl;
	float alfa;
	
	clickable cl;
	
	// Use this for initialization
	public void Start ()
	{
		cl = (clickable)GetComponent(typeof(clickable));
		if (cl)
		{
			// The lambdas ignore the GameObject argument that clickable passes.
			cl.OnDown = go => btnDown();
			cl.OnUp = go => btnUp();
		}
	}
	
	public void btnDown()
	{
		transform.localScale = new Vector3(0.9f, 0.9f, 1);
	}
	
	public void btnUp()
	{ 
		transform.localScale = new Vector3(1, 1, 1);
	}

	public void OnEnable () 
	{
		Transform t = null;
		
		frame = (tk2dSlicedSprite)transform.FindChild("frame").GetComponent(typeof(tk2dSlicedSprite));
		boxcollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		
		t = transform.FindChild("_tophl_for_rt");
		if (t) _tophl_for_rt = (tk2dSlicedSprite)t.GetComponent(typeof(tk2dSlicedSprite));
		
		t = transform.FindChild("left");
		if (t) _l = t;
		t = transform.FindChild("right");
		if (t) _r = t;
		
		// The highlight starts fully transparent every time the button is enabled.
		alfa = 0;
		t = transform.FindChild("hl");
		if (t)
		{
			hl = (tk2dSlicedSprite)t.GetComponent(typeof(tk2dSlicedSprite));
			Color c = hl.color;
			c.a = 0;
			hl.color = c;
		}
	}
	
	public void Click()
	{
		if (cl) cl.MouseOver = false;
		bgMusic.inst.play("button");
	}

	public void Update()
	{
		if (!hl) return;

		if (cl && cl.MouseOver)
			alfa += Time2.deltaTime * 2;
		else
			alfa -= Time2.deltaTime * 2;
		alfa = Mathf.Clamp(alfa, 0, 1);
		if (hl.color.a != alfa)
        {
			Color c = hl.color;
			c.a = alfa;
			hl.color = c;
        }
	}
	
	public void SetSize()
	{
		OnEnable();
		
		// This is integer division, so a width of 101 puts the side caps at -50 and 50.
		int w = width/2;
		frame.dimensions = new Vector2(width, height);
		
		// The highlight is 70 units wider than the button and has its own fixed height of 51.
		if (hl) hl.dimensions = new Vector2((float)width + 70, 51f);
		
		if (boxcollider)
			boxcollider.size = new Vector2(width, height);
		
		if (_l)
		{
			Vector3 lp = _l.localPosition;
			lp.x = -w;
			_l.localPosition = lp;
		}
		if (_r)
		{
			Vector3 rp = _r.localPosition;
			rp.x = w;
			_r.localPosition = rp;
		}
		if (_tophl_for_rt)
			_tophl_for_rt.dimensions = new Vector2(width, height);
		
	}
}
