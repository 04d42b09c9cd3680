// Stand-in for the TextureScale helper script: resizes a texture in place, each new pixel taking the
// colour of the nearest old pixel (point sampling).
using UnityEngine;

public static class TextureScale
{
	public static void Point(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] source = tex.GetPixels();
		int width = tex.width;
		int height = tex.height;
		Color[] result = new Color[newWidth * newHeight];
		float xRatio = (float)width / newWidth;
		float yRatio = (float)height / newHeight;
		for (int y = 0; y < newHeight; y++)
		{
			int sourceRow = System.Math.Min(height - 1, (int)(y * yRatio)) * width;
			for (int x = 0; x < newWidth; x++)
			{
				result[y * newWidth + x] = source[sourceRow + System.Math.Min(width - 1, (int)(x * xRatio))];
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}
