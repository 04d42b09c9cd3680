/*
 * Sits on the UI camera. TakeScreenshot copies a screen rectangle (given by two corners in screen
 * pixels, in either order) into a new texture once the frame has been drawn and hands it to the
 * ScreenshotReady listeners.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour
{
	public event Action<Texture2D> ScreenshotReady;

	public void TakeScreenshot(float x0, float y0, float x1, float y1)
	{
		StartCoroutine(Capture(Mathf.Min(x0, x1), Mathf.Min(y0, y1), Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0)));
	}

	private IEnumerator Capture(float x, float y, float width, float height)
	{
		yield return new WaitForEndOfFrame();

		Texture2D shot = new Texture2D(Mathf.Max(1, (int)width), Mathf.Max(1, (int)height), TextureFormat.ARGB32, false);
		shot.ReadPixels(new Rect(x, y, width, height), 0, 0);
		shot.Apply();

		if (ScreenshotReady != null)
		{
			ScreenshotReady(shot);
		}
	}
}
