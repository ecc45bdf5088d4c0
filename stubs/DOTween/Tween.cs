// A small working stand-in of DOTween, written for running the game's scripts outside Unity.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public abstract class Tween {
		internal float duration, time, at;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool relative, started, inSequence;
		internal TweenCallback onComplete;

		internal Tween() {
			DOTween.Add(this);
		}

		// One loop times the loop count; an endless tween counts one loop.
		internal float Full() {
			return loops > 1 ? duration * loops : duration;
		}

		// Moves on by dt and tells whether the tween is done; 1e-4 s short of the end counts as done.
		internal bool Step(float dt) {
			time += dt;
			bool done = duration <= 0 || loops > 0 && time >= duration * loops - 1e-4f;
			if (done) {
				time = Full();
			}
			Goto(time);
			if (done && onComplete != null) {
				onComplete();
			}
			return done;
		}

		// Shows the tween at time t counted over all loops.
		internal void Goto(float t) {
			if (!started) {
				started = true;
				Begin();
			}
			int loop = 0;
			float p = 1;
			if (duration > 0 && (loops < 0 || t < duration * loops)) {
				loop = (int)(t / duration);
				p = t / duration - loop;
			} else if (loops > 1) {
				loop = loops - 1;
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1) {
				p = 1 - p;
			}
			Render(loop, ease == Ease.Unset && this is Sequence ? p : Eased(p));
		}

		float Eased(float p) {
			switch (ease) {
			case Ease.Linear: return p;
			case Ease.InQuad: return p * p;
			case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
			default: return p * (2 - p);
			}
		}

		internal virtual void Begin() {
		}

		internal abstract void Render(int loop, float e);
	}

	public class Tweener : Tween {
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		Vector3 from, to;
		internal bool shortestAngles;

		internal Tweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
			this.getter = getter;
			this.setter = setter;
			to = endValue;
			this.duration = duration;
		}

		internal override void Begin() {
			from = getter();
			if (relative) {
				to += from;
			}
			if (shortestAngles) {
				to = new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
			}
		}

		static float Near(float a, float b) {
			float d = (b - a) % 360;
			return a + (d > 180 ? d - 360 : d < -180 ? d + 360 : d);
		}

		internal override void Render(int loop, float e) {
			setter(from + (to - from) * (loopType == LoopType.Incremental ? loop + e : e));
		}
	}

	public sealed class Sequence : Tween {
		readonly List<Tween> children = new List<Tween>();
		float lastStart;

		internal Sequence() {
		}

		public Sequence Append(Tween t) {
			return Insert(lastStart = duration, t);
		}

		public Sequence Join(Tween t) {
			return Insert(lastStart, t);
		}

		public Sequence Insert(float atPosition, Tween t) {
			t.inSequence = true;
			t.at = atPosition;
			children.Add(t);
			duration = Mathf.Max(duration, atPosition + t.Full());
			return this;
		}

		public float Duration() {
			return duration;
		}

		// Children not yet reached stay untouched; once started they are clamped to their range.
		internal override void Render(int loop, float e) {
			float s = e * duration;
			foreach (Tween t in children) {
				if (s >= t.at || t.started) {
					t.Goto(Mathf.Clamp(s - t.at, 0, t.Full()));
				}
			}
		}
	}
}
