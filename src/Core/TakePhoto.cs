/*
 * Captures a rectangle of the screen into a new Texture2D after the current frame renders and
 * passes the texture to the callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Screenshot of a UI area, taken at the end of the frame.
/// </summary>
public class TakePhoto : Singleton<TakePhoto> {

	public void Shoot (RectTransform _area, Camera _camera, Action<Texture2D> _onShot) {
		StartCoroutine (Capture (_area, _camera, _onShot));
	}

	private IEnumerator Capture (RectTransform _area, Camera _camera, Action<Texture2D> _onShot) {
		// ReadPixels reads the finished frame, so the capture waits until the end of the frame.
		yield return new WaitForEndOfFrame ();

		Vector2 size = _area != null ? _area.sizeDelta : new Vector2 (Screen.width, Screen.height);
		Vector3 center = new Vector3 (Screen.width / 2f, Screen.height / 2f, 0f);
		if (_area != null) {
			center = _camera != null ? _camera.WorldToScreenPoint (_area.position) : _area.position;
		}
		int width = Math.Max (1, Math.Min (Screen.width, (int)Math.Round (size.x)));
		int height = Math.Max (1, Math.Min (Screen.height, (int)Math.Round (size.y)));
		// The rectangle is clamped onto the screen: on a 1080-wide screen, an 800-wide area
		// centred at x 1000 starts at 280, not 600.
		int x = Math.Max (0, Math.Min (Screen.width - width, (int)Math.Round (center.x - width / 2f)));
		int y = Math.Max (0, Math.Min (Screen.height - height, (int)Math.Round (center.y - height / 2f)));

		Texture2D texture = new Texture2D (width, height);
		texture.ReadPixels (new Rect (x, y, width, height), 0, 0);
		texture.Apply ();
		if (_onShot != null) {
			_onShot (texture);
		}
	}
}
