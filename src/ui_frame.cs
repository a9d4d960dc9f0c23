/*
 * Caches transforms when enabled: the "frame" child, its four corners, the sliced sprites of its
 * four edges, and the header, footer and content children. Update is empty and nothing here reads
 * width or height. GetComponent is called directly on each edge lookup, so frame/u, d, l and r
 * must exist.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ui_frame : MonoBehaviour
{
	public int width, height;
	Transform frame_ur, frame_ul, frame_dr, frame_dl;
	tk2dSlicedSprite frame_u, frame_d, frame_l, frame_r;
	Transform frame_header, frame_footer, frame_content;
	Transform frame;
	public void OnEnable()
	{
		frame = transform.FindChild("frame");
		frame_ur = transform.FindChild("frame/corner_ur");
		frame_ul = transform.FindChild("frame/corner_ul");
		frame_dr = transform.FindChild("frame/corner_dr");
		frame_dl = transform.FindChild("frame/corner_dl");
		frame_u = (tk2dSlicedSprite)transform.FindChild("frame/u").GetComponent(typeof(tk2dSlicedSprite));
		frame_d = (tk2dSlicedSprite)transform.FindChild("frame/d").GetComponent(typeof(tk2dSlicedSprite));
		frame_l = (tk2dSlicedSprite)transform.FindChild("frame/l").GetComponent(typeof(tk2dSlicedSprite));
		frame_r = (tk2dSlicedSprite)transform.FindChild("frame/r").GetComponent(typeof(tk2dSlicedSprite));
		
		frame_header = transform.FindChild("header");
		frame_footer = transform.FindChild("footer");
		frame_content = transform.FindChild("content");
	}
	public void Update()
	{
	}
}
