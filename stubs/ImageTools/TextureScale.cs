// Stand-in for the community script TextureScale: resizes a texture in place with bilinear filtering.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] src = tex.GetPixels();
		int w = tex.width, h = tex.height;
		var dst = new Color[newWidth * newHeight];
		float rx = newWidth > 1 ? (w - 1f) / (newWidth - 1f) : 0, ry = newHeight > 1 ? (h - 1f) / (newHeight - 1f) : 0;
		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * ry;
			int y0 = (int)fy, y1 = Mathf.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * rx;
				int x0 = (int)fx, x1 = Mathf.Min(x0 + 1, w - 1);
				Color top = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0);
				Color bottom = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0);
				dst[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
