// Stand-in for Unity UI's Text with the layout text measures src asks of it (GetGenerationSettings,
// cachedTextGeneratorForLayout, TextGenerator, TextGenerationSettings). Nothing is drawn; a text's size is
// estimated plainly: each character is about half the font size wide, and lines wrap at the rect's width.
using System;

namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		TextGenerator _layoutGenerator;

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents, scaleFactor = 1f };
		}
		public TextGenerator cachedTextGeneratorForLayout { get { return _layoutGenerator ?? (_layoutGenerator = new TextGenerator()); } }
		public float preferredHeight
		{
			get
			{
				var rt = rectTransform;
				return cachedTextGeneratorForLayout.GetPreferredHeight(text, GetGenerationSettings(new Vector2((object)rt != null ? rt.rect.width : 0f, 0f)));
			}
		}
	}

	public struct TextGenerationSettings
	{
		public int fontSize;
		public Vector2 generationExtents;
		public float scaleFactor;
	}

	public class TextGenerator
	{
		internal static float CharWidth(int fontSize) { return fontSize * 0.5f; }
		internal static float LineHeight(int fontSize) { return fontSize * 1.15f; }
		static float Scale(TextGenerationSettings s) { return s.scaleFactor == 0 ? 1f : s.scaleFactor; }

		// The widest line, unwrapped.
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			int longest = 0;
			foreach (var line in (str ?? "").Split('\n')) longest = Math.Max(longest, line.Length);
			return longest * CharWidth(settings.fontSize) * Scale(settings);
		}

		// The lines' height once wrapped at the extents' width (no wrap when the width is 0).
		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			float cw = CharWidth(settings.fontSize) * Scale(settings);
			int perLine = settings.generationExtents.x > 0 && cw > 0 ? Math.Max(1, (int)(settings.generationExtents.x / cw)) : int.MaxValue;
			int lines = 0;
			foreach (var line in (str ?? "").Split('\n'))
			{
				int n = 1, used = 0;
				foreach (var word in line.Split(' '))
				{
					int len = word.Length + (used > 0 ? 1 : 0);
					if (used > 0 && used + len > perLine) { n++; used = word.Length; }
					else used += len;
					while (used > perLine) { n++; used -= perLine; }
				}
				lines += n;
			}
			return lines * LineHeight(settings.fontSize) * Scale(settings);
		}
	}
}
