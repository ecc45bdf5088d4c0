/*
 * Game setup dialog with two pagers, one for the scene and one for the game mode, filled once from
 * the settings and the mode key list and moved to the last choices saved in preferences. Play
 * records the mode, asks the score helper for the matching scores, saves both choices and sets the
 * background sprite for the chosen scene, loading it asynchronously from Resources the first time
 * and caching it. Once the sprite is set, the menu fades to the game and the dialog hides,
 * returning control to the game view.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using PreviewLabs;
using System.Collections.Generic;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania.view {
	public class GameDialogView : DialogView {

		[Header("Settings for Game Dialog")]
		public GameSettings settings;
		[SerializeField]
		private ViewPager scenePreviewPager;
		[SerializeField]
		private ViewPagerElement scenePreviewPrefab;

		[SerializeField]
		private ViewPager gameModePager;
		[SerializeField]
		private ViewPagerElement gameModePrefab;

		[SerializeField]
		private MenuTopScores scoresHelper;

		[SerializeField]
		public string[] keyGameModes;

		[SerializeField] private SpriteRenderer bgScene;

		private Sprite[] scenes;

		public override void Init () {
			if (!isInitialized) {
				SetScenePreviewElements ();
				SetGameModeElements ();
				base.Init ();
				// One cache slot per scene, all null at first, indexed by scene pager position and
				// filled by LoadTexture.
				scenes = new Sprite[GameStateManager.Instance.gameSettings.scenes.Length];
			}

			// Runs on every Init, not only the first, so the pagers return to the saved positions
			// each time.
			scenePreviewPager.StartFromPos (PlayerPrefs.GetInt ("lscene"));
			gameModePager.StartFromPos (PlayerPrefs.GetInt ("lgMode"));
		}

		private void SetScenePreviewElements () {
			SceneInfo[] scenes = settings.scenes;

			for (int i = 0; i < scenes.Length; i++) {
				ViewPagerElement pE = Instantiate<ViewPagerElement>(scenePreviewPrefab);
				pE.SetView(scenes[i].thumbnail, scenes[i].name, true);
				scenePreviewPager.InsertPage<ViewPagerElement>(pE);
			}
			scenePreviewPager.Init ();
		}

		private void SetGameModeElements () {
			for (int i = 0; i < keyGameModes.Length; i++) {
				ViewPagerElement pE = Instantiate<ViewPagerElement>(gameModePrefab);
				pE.SetView(null, keyGameModes[i], true);
				gameModePager.InsertPage<ViewPagerElement>(pE);
			}
			gameModePager.Init ();
		}

		public void OnClickPlay () {
			isBackEnabled = false;
			// Makes the hide step return to the game view instead of the view under the dialog.
			SetParentView(ViewController.Instance.viewGame);
			// Mode page 0 is arcade; any other page is not.
			GameStateManager.GAME_MODE_ARCADE = gameModePager.currentPosition == 0;
			scoresHelper.GetScores (!GameStateManager.GAME_MODE_ARCADE);
			Sprite texture = scenes[scenePreviewPager.currentPosition];

			PlayerPrefs.SetInt ("lgMode", gameModePager.currentPosition);
			PlayerPrefs.SetInt ("lscene", scenePreviewPager.currentPosition);

			PlayerPrefs.Flush ();

			// On the first pick of a scene the coroutine loads the sprite and then fades and hides
			// itself, so Play returns here.
			if (texture == null) {
				StartCoroutine (LoadTexture (scenePreviewPager.currentPosition));
				return;
			} else {
				bgScene.sprite = texture;
			}

			ViewController.Instance.menuTransition.FadeToGame ();
			Hide ();
		}

		/// <summary>
		/// Loads the sprite named by the scene entry and yields each frame until the request is
		/// done.
		/// </summary>
		IEnumerator LoadTexture (int index) {
			string path = GameStateManager.Instance.gameSettings.scenes[index].name;
			ResourceRequest loadRequest = Resources.LoadAsync<Sprite> (path);

			while (!loadRequest.isDone) {
				yield return null;
			}
			Sprite texture = loadRequest.asset as Sprite;
			// Cached so a later Play with the same scene skips loading.
			scenes[index] = texture;
			bgScene.sprite = texture;


			ViewController.Instance.menuTransition.FadeToGame ();
			Hide ();
		}
	}
}
