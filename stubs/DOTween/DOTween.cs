// A small working stand-in of DOTween, written for running the game's scripts outside Unity.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum LoopType { Restart, Yoyo, Incremental }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
	// Unset is OutQuad for a tween and Linear for a sequence.
	public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

	public static class DOTween {
		static DOTweenComponent manager;

		// Nothing to set up: tweens are never recycled and errors are not caught.
		public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) {
		}

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			return new Tweener(getter, setter, endValue, duration);
		}

		public static Sequence Sequence() {
			return new Sequence();
		}

		// The manager is made on the first tween and again after a new scene destroyed it.
		internal static void Add(Tween t) {
			if (manager == null) {
				manager = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			}
			manager.tweens.Add(t);
		}
	}

	// Advances every live tween once a frame; tweens taken into a sequence are dropped here.
	class DOTweenComponent : MonoBehaviour {
		internal readonly List<Tween> tweens = new List<Tween>();

		void Update() {
			foreach (Tween t in tweens.ToArray()) {
				if (t.inSequence || t.Step(Time.deltaTime)) {
					tweens.Remove(t);
				}
			}
		}
	}
}
