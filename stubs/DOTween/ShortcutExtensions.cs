// A small working stand-in of DOTween, written for running the game's scripts outside Unity.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
	public static class TweenSettingsExtensions {
		public static T SetRelative<T>(this T t) where T : Tween {
			t.relative = true;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween {
			t.ease = ease;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
			t.onComplete = action;
			return t;
		}

		// Tweens start by themselves.
		public static T Play<T>(this T t) where T : Tween {
			return t;
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return new Tweener(() => target.position, x => target.position = Snap(x, snapping), endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			return Axis(() => target.position.x, x => {
				Vector3 p = target.position;
				p.x = Snap(x, snapping);
				target.position = p;
			}, endValue, duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			return Axis(() => target.position.y, x => {
				Vector3 p = target.position;
				p.y = Snap(x, snapping);
				target.position = p;
			}, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return new Tweener(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return Rotate(new Tweener(() => target.rotation.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration), mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			return Rotate(new Tweener(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration), mode);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return new Tweener(() => target.localScale, x => target.localScale = x, endValue, duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
			return Axis(() => target.localScale.y, x => {
				Vector3 s = target.localScale;
				s.y = x;
				target.localScale = s;
			}, endValue, duration);
		}

		// Jumps to a new random offset vibrato times a second and lands back on the start.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) {
			// randomness is ignored here, so each jump goes in any direction; DOTween uses it to
			// limit how far the direction of one jump turns from the one before.
			Vector3 home = Vector3.zero, offset = Vector3.zero;
			int shake = -1;
			return Axis(() => {
				home = target.localPosition;
				return 0;
			}, p => {
				int n = (int)(p * duration * vibrato);
				if (n != shake) {
					shake = n;
					offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * strength;
				}
				target.localPosition = Snap(p >= 1 ? home : home + offset * (fadeOut ? 1 - p : 1), snapping);
			}, 1, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
			return Axis(() => target.alpha, x => target.alpha = x, endValue, duration);
		}

		// Shows the first part of the new text, longer as the tween goes on.
		public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) {
			// richTextEnabled, scrambleMode and scrambleChars are ignored here; in DOTween a
			// scramble mode fills the characters not yet reached with random ones.
			return Axis(() => 0, p => target.text = endValue.Substring(0, (int)(Mathf.Clamp01(p) * endValue.Length)), 1, duration);
		}

		// A single value tweened in the x of a Vector3.
		static Tweener Axis(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) {
			return new Tweener(() => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
		}

		static Tweener Rotate(Tweener t, RotateMode mode) {
			t.shortestAngles = mode == RotateMode.Fast;
			// Both axis-add modes only add the end value to the start angles here, while DOTween
			// adds the rotation about the world or the local axes.
			t.relative = mode >= RotateMode.WorldAxisAdd;
			return t;
		}

		static float Snap(float x, bool snapping) {
			return snapping ? System.MathF.Round(x) : x;
		}

		static Vector3 Snap(Vector3 v, bool snapping) {
			return new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
		}
	}
}
