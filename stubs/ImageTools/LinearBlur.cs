// Stand-in for the community script LinearBlur: a box blur of a texture's pixels, run in passes.
using UnityEngine;

public class LinearBlur
{
	// Blurs each pixel with its neighbours within radius, horizontally then vertically, iterations times.
	public Texture2D Blur(Texture2D image, int radius, int iterations)
	{
		Texture2D tex = image;
		for (int i = 0; i < iterations; i++)
		{
			tex = Pass(tex, radius, true);
			tex = Pass(tex, radius, false);
		}
		return tex;
	}

	static Texture2D Pass(Texture2D src, int radius, bool horizontal)
	{
		int w = src.width, h = src.height;
		Color[] from = src.GetPixels(), to = new Color[from.Length];
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				float r = 0, g = 0, b = 0, a = 0;
				int n = 0;
				for (int k = -radius; k <= radius; k++)
				{
					int xx = horizontal ? x + k : x, yy = horizontal ? y : y + k;
					if (xx < 0 || yy < 0 || xx >= w || yy >= h) continue;
					Color c = from[yy * w + xx];
					r += c.r; g += c.g; b += c.b; a += c.a; n++;
				}
				to[y * w + x] = new Color(r / n, g / n, b / n, a / n);
			}
		var result = new Texture2D(w, h);
		result.SetPixels(to);
		result.Apply();
		return result;
	}
}
