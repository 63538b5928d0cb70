/*
 * Static helpers that tint the screen with a shared sliced-sprite overlay, fading it via Go color
 * tweens and hiding it when a fade-in ends. Every entry point does nothing while the static
 * overlay is null, and then callbacks are not run either.
 */
using System;
using UnityEngine;


public class ScreenEffects : MonoBehaviour
{
		private static tk2dSlicedSprite overlay = null;

		public static void load ()
		{
				if (overlay == null) {
				}
		}

		public static void whiteCloth ()
		{
				if (overlay == null) {
						return;
				}

				overlay.gameObject.SetActive (true);
				overlay.color = Color.white;
		}

		public static void fadeIn (float duration, Action callback = null)
		{
				fadeIn (duration, Color.white, callback);
		}

		public static void fadeIn (float duration, Color color, Action callback = null)
		{
				if (overlay == null) {
						return;
				}

				overlay.gameObject.SetActive (true);
				overlay.color = color;

				//fade from the color to its transparent version
				Color fromColor = new Color (color.r, color.g, color.b, 0);

				// Tweens from the given color to its transparent copy, then deactivates the
				// overlay before the callback.
				Go.to (overlay, duration, new GoTweenConfig ().colorProp ("color", fromColor).onComplete (x => {
						overlay.gameObject.SetActive (false);

						if (callback != null) {
								callback ();
						}
				}));
		}

		public static void fadeOut (float duration, Action callback = null)
		{
				fadeOut (duration, Color.white, callback);
		}

		public static void fadeOut (float duration, Color color, Action callback = null)
		{
				if (overlay == null) {
						return;
				}
				overlay.gameObject.SetActive (true);
				// Starts transparent and ends at the full color, leaving the overlay showing.
				overlay.color = new Color (color.r, color.g, color.b, 0);

				Go.to (overlay, duration, new GoTweenConfig ().colorProp ("color", color).onComplete (x => {
						if (callback != null) {
								callback ();
						}
				}));
		}

		public static void showScreenFlash (float duration, Color color)
		{
				showScreenFlash (duration, color, null);
		}

		public static void showScreenFlash (float duration, Color color, System.Action callback)
		{
				// A flash is a fade-in whose callback hides the overlay again before the caller's
				// callback.
				fadeIn (duration, color, () => {
						overlay.gameObject.SetActive (false);
						if (callback != null) {
								callback ();
						}
				});
		}
}
