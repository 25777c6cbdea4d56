/*
 * Texture2D scaling for profile photos (CameraEditController, COM_ProfileEdit): a new texture of the
 * given size whose pixels are resampled from the source.
 */
using UnityEngine;

public static class Texture2DExtensions
{
	public enum ImageFilterMode { Biliner }

	// Each target pixel takes the source colour at its centre, blended from the four nearest source pixels.
	public static Texture2D Resize(this Texture2D source, ImageFilterMode mode, int newWidth, int newHeight)
	{
		Color[] src = source.GetPixels();
		Color[] dst = new Color[newWidth * newHeight];
		int w = source.width, h = source.height;

		for (int y = 0; y < newHeight; y++)
		{
			float v = Mathf.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0f, h - 1);
			int y0 = (int)v, y1 = Mathf.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float u = Mathf.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0f, w - 1);
				int x0 = (int)u, x1 = Mathf.Min(x0 + 1, w - 1);
				Color top = Lerp(src[y0 * w + x0], src[y0 * w + x1], u - x0);
				Color bottom = Lerp(src[y1 * w + x0], src[y1 * w + x1], u - x0);
				dst[y * newWidth + x] = Lerp(top, bottom, v - y0);
			}
		}

		Texture2D result = new Texture2D(newWidth, newHeight);
		result.SetPixels(dst);
		result.Apply();
		return result;
	}

	static Color Lerp(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}
}
