using DG.Tweening;
using UnityEngine;

namespace com.telvania {
	/// <summary>
	/// Plays the "ready" animation before every game, then starts the game.
	/// </summary>
	public class AnimationFXController : MonoBehaviour {
		public Transform readyText;
		public float duration = 1f;

		public void PlayReadyAnimation() {
			readyText.gameObject.SetActive(true);
			readyText.localScale = Vector3.zero;
			readyText.DOScale(Vector3.one, duration).OnComplete(delegate {
				readyText.gameObject.SetActive(false);
				GameStateManager.Instance.OnGameStarted();
			});
		}
	}
}
