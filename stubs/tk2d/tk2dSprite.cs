// Stand-in for 2D Toolkit's sprites (global namespace, as 2D Toolkit is): tk2dBaseSprite, tk2dSprite,
// tk2dSlicedSprite and the sprite collection they draw from. They keep colour, size and collection and draw
// nothing; tk2dSprite.CreateFromTexture really makes the sprite's object and a collection object for it.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	internal Texture[] textures = new Texture[0];
}

// The size a collection's sprites are made at; ForTk2dCamera is pixel-perfect for a tk2dCamera.
public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForTk2dCamera() { return new tk2dSpriteCollectionSize(); }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public tk2dSpriteCollectionData Collection;

	// As the component's required renderer, a sprite brings a MeshRenderer along.
	void Awake() { if (!GetComponent<Renderer>()) gameObject.AddComponent<MeshRenderer>(); }
}

public class tk2dSprite : tk2dBaseSprite
{
	// Makes a new object with a sprite of that region of the texture, in a collection of its own.
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		var data = new GameObject("SpriteFromTexture").AddComponent<tk2dSpriteCollectionData>();
		data.textures = new[] { texture };
		var go = new GameObject("Sprite");
		var spr = go.AddComponent<tk2dSprite>();
		spr.Collection = data;
		return go;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}
