using DG.Tweening;
using UnityEngine;

namespace com.telvania.view {
	/// <summary>
	/// Fades the screen out, swaps the menu and the game behind it, and fades back in.
	/// </summary>
	public class MenuTransition : MonoBehaviour {
		public GenericView menu;
		public CanvasGroup fader;
		public float fadeDuration = 0.5f;

		public void FadeToGame() {
			menu.Hide();
			Fade(delegate {
				ViewController.Instance.viewGame.Show();
				GameStateManager gameState = GameStateManager.Instance;
				gameState.ResetGameState();
				gameState.OnResetGameRequested();
				gameState.StartGame();
			});
		}

		public void FadeToMenu() {
			ViewController.Instance.viewGame.Hide();
			Fade(menu.Show);
		}

		void Fade(TweenCallback swap) {
			fader.gameObject.SetActive(true);
			fader.DOFade(1f, fadeDuration).OnComplete(delegate {
				swap();
				fader.DOFade(0f, fadeDuration).OnComplete(delegate {
					fader.gameObject.SetActive(false);
				});
			});
		}
	}
}
