/*
 * Shows arcade lives left: it refills livesLeft on reset, sets the label to the maximum at game
 * start and animates it to the new count after each miss. Its parent is hidden in time attack.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace com.telvania {
	public class LifeIndicator : MonoBehaviour {
		[SerializeField]
		private Text lifeRemaining;
		[SerializeField]
		private Image infinitySymbol;

		void OnEnable() {
			GameStateManager.ThrowMissed += OnBallBounced;
			GameStateManager.ResetGameRequested += OnGameReset;
			GameStateManager.GameStarted += OnGameStarted;
		}

		void OnDisable() {
			GameStateManager.ThrowMissed -= OnBallBounced;
			GameStateManager.ResetGameRequested -= OnGameReset;
			GameStateManager.GameStarted -= OnGameStarted;
		}

		/// <summary>
		/// livesLeft has already been decremented by GameStateManager.OnThrowMissed.
		/// </summary>
		public void OnBallBounced() {
			if (GameStateManager.GAME_MODE_ARCADE) {
				lifeRemaining.DOText(GameStateManager.livesLeft.ToString(), 0.2f, true, ScrambleMode.None, null);
			}
		}

		void OnGameReset() {
			GameStateManager.livesLeft = GameStateManager.Instance.gameSettings.maxThrows;
		}

		void OnGameStarted () {
			if (GameStateManager.GAME_MODE_ARCADE) {
				lifeRemaining.text = GameStateManager.Instance.gameSettings.maxThrows.ToString();
				// Shown again after a time attack game hid it.
				lifeRemaining.transform.parent.gameObject.SetActive(true);
			} else {
				lifeRemaining.transform.parent.gameObject.SetActive(false);
			}
		}
	}
}
