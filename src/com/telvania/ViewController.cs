using com.telvania.view;
using SmartLocalization;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania {
	/// <summary>
	/// Knows the views that others open and which one is current; the back key goes to that one.
	/// </summary>
	public class ViewController : MonoBehaviour {
		public static ViewController Instance;

		public GameObject bgDimmer;
		public GameOverDialog gameOverDialog;
		public DialogView genericDialog;
		public GenericView viewGame;
		public GenericView viewLanguage;
		public MenuTransition menuTransition;

		public GenericView currentView { get; private set; }

		void Awake() {
			Instance = this;
		}

		void Start() {
			LanguageManager.Instance.ChangeLanguage(PlayerPrefs.GetString("lang", "en"));
			// NameView clears the flag once the player has a name.
			if (PlayerPrefs.GetBool("isFirstStart", true)) {
				viewLanguage.Show();
			} else {
				menuTransition.menu.Show();
			}
		}

		public void SetView(GenericView view) {
			currentView = view;
		}

		void Update() {
			if (Input.GetKeyDown(KeyCode.Escape) && currentView != null) {
				currentView.OnBackPressed();
			}
		}
	}
}
