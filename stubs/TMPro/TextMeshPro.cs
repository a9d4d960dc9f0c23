// Stand-in for TextMesh Pro's text components: TMP_Text, TextMeshProUGUI (on a canvas) and TextMeshPro (in
// the world). They keep their text and colour and draw nothing; their preferred size is the same plain
// estimate as UnityEngine.UI.Text's (rich-text tags are not counted), wrapped at the rect's width.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text = "";
		const int fontSize = 36;
		static readonly Regex tags = new Regex("<[^>]*>");

		// The text is measured when asked; nothing is to be rebuilt here.
		public void ForceMeshUpdate() { }
		TextGenerationSettings Settings(float width)
		{
			return new TextGenerationSettings { fontSize = fontSize, generationExtents = new Vector2(width, 0f), scaleFactor = 1f };
		}
		string Plain { get { return tags.Replace(text ?? "", ""); } }
		public float preferredWidth { get { return new TextGenerator().GetPreferredWidth(Plain, Settings(0f)); } }
		public float preferredHeight
		{
			get
			{
				var rt = rectTransform;
				return new TextGenerator().GetPreferredHeight(Plain, Settings((object)rt != null ? rt.rect.width : 0f));
			}
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }
}
