// Stand-in for Unity UI's Graphic (the base of Image, RawImage and Text) and Image and RawImage: they keep
// what is set on them (colour, material, sprite or texture, fill) and draw nothing.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public Material material;
		internal RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public class Image : Graphic
	{
		public enum FillMethod { Vertical, Radial360 }

		public Sprite sprite;
		public FillMethod fillMethod = FillMethod.Radial360;
		public int fillOrigin;
		public bool fillClockwise = true;
		float _fillAmount = 1f;
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }

		// Sizes the rect to the sprite's pixel size.
		public void SetNativeSize()
		{
			if (sprite == null) return;
			var rt = rectTransform;
			if ((object)rt != null) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}
}
