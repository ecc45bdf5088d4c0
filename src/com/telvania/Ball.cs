using System.Collections;
using UnityEngine;

namespace com.telvania {
	/// <summary>
	/// A pooled ball. Once thrown, it scores when it falls through the net's trigger and ends its
	/// throw on the ground, then fades out and goes back to the pool.
	/// </summary>
	public class Ball : MonoBehaviour {
		public Rigidbody2D rigidBody;
		public CircleCollider2D circleCollider;
		public SpriteRenderer spriteRenderer;
		public GameObject glow;
		public float fadeDuration = 0.5f;

		// Baskets in a row; GameStateManager.bestStreak keeps the longest of the game.
		static int streak;

		private BallManager ballManager;
		private bool isScored, isLanded;

		public void Initialize(BallManager ballManager, Sprite sprite) {
			this.ballManager = ballManager;
			SetSprite(sprite);
		}

		public void SetSprite(Sprite sprite) {
			spriteRenderer.sprite = sprite;
		}

		public void SetGlowState(bool isOn) {
			glow.SetActive(isOn);
		}

		public bool isValidTouch(Vector2 touchPoint) {
			return Vector2.Distance(touchPoint, transform.position) <= circleCollider.radius;
		}

		void OnTriggerEnter2D(Collider2D other) {
			// Only a thrown ball on its way down goes through the net, and only once.
			if (isScored || rigidBody.isKinematic || !other.isTrigger || rigidBody.velocity.y >= 0) {
				return;
			}
			isScored = true;
			// Tutorial baskets count nothing.
			if (!GameStateManager.isInHelpMode) {
				// No basket yet in this game, so no streak carries over from the last one.
				if (GameStateManager.bestStreak == 0) {
					streak = 0;
				}
				GameStateManager.score++;
				streak++;
				GameStateManager.bestStreak = Mathf.Max(streak, GameStateManager.bestStreak);
			}
			GameStateManager.Instance.OnPointScored();
		}

		void OnCollisionEnter2D(Collision2D collision) {
			if (isLanded || rigidBody.isKinematic || !collision.gameObject.CompareTag("Ground")) {
				return;
			}
			isLanded = true;
			// A ball of a game that was reset since its throw only goes back to the pool.
			if (ballManager.ballsInPlay.Remove(this)) {
				if (!isScored) {
					streak = 0;
					GameStateManager.Instance.OnThrowMissed();
				}
				GameStateManager.Instance.OnBallCollidedWithGrond();
			}
			StartCoroutine(FadeOut());
		}

		IEnumerator FadeOut() {
			for (float t = 0; t < fadeDuration; t += Time.deltaTime) {
				spriteRenderer.color = new Color(1, 1, 1, 1 - t / fadeDuration);
				yield return null;
			}
			ballManager.Recycle(this);
		}

		/// <summary>
		/// Hidden and still, ready to be spawned again.
		/// </summary>
		public void Reset() {
			gameObject.SetActive(false);
			rigidBody.isKinematic = true;
			rigidBody.velocity = Vector2.zero;
			rigidBody.angularVelocity = 0f;
			spriteRenderer.color = Color.white;
			isScored = isLanded = false;
		}
	}
}
