/*
 * Plays the Score trigger on both nets when a collider enters after a throw; BallThrown arms the
 * flag and firing clears it, so each throw animates once at most.
 */
using UnityEngine;

namespace com.telvania {
	public class NetAnimator : MonoBehaviour {

		public Animator frontNet;
		public Animator backNet;
		private bool playAnimation;

		void OnEnable() {
			GameStateManager.BallThrown += ActivateAnimation;
		}

		void OnDisable() {
			GameStateManager.BallThrown -= ActivateAnimation;
		}

		public void ActivateAnimation() {
			playAnimation = true;
		}

		void OnTriggerEnter2D(Collider2D other) {
			if (playAnimation) {
				frontNet.SetTrigger("Score");
				backNet.SetTrigger("Score");
				playAnimation = false;
			}
		}
	}
}
