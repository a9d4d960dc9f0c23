/*
 * Renders a sprite's texture through its renderer's material into a render texture, reads the
 * pixels back into a Texture2D and saves them as a PNG at a fixed path. Ticking DoBake in the
 * Inspector runs one bake on the next Update, and the flag is cleared first so it runs only once.
 */
using System;
using UnityEngine;
using System.IO;

[System.Serializable]
public class BG2Tex : MonoBehaviour 
{
	public bool DoBake;
	public SpriteRenderer r;
	
	public void Update()
	{
		if(DoBake)
		{
			DoBake = false;
			Bake();
		}
	}
	
	public void Bake()
	{
		// With no renderer assigned, it uses the logo sprite found under the menu controller's
		// back/art/logo child.
		if(!r)
		r = (SpriteRenderer)MenuController.instance.transform.FindChild("back/art/logo").GetComponent(typeof(SpriteRenderer));
		bakeTexture();
	}
	
	public void bakeTexture()
	{
		RenderTexture rt = new RenderTexture(r.sprite.texture.width, r.sprite.texture.height, 0);
		rt.name = "Baked Texture";
		
		Material mat = r.renderer.material;
		print(mat);
		Graphics.Blit(r.sprite.texture, rt, mat);
		
		Texture2D texture = new Texture2D(r.sprite.texture.width, r.sprite.texture.height);
		texture.ReadPixels(new Rect(0, 0, r.sprite.texture.width, r.sprite.texture.height), 0, 0, false);
		texture.Apply();
		
		byte[] bytes = texture.EncodeToPNG();
		FileStream file = File.Open("z:\\Works" + ".png", FileMode.Create);
		BinaryWriter binary = new BinaryWriter(file);
		binary.Write(bytes);
		file.Close();
	}
	
	public void Main()
	{
	}
}
