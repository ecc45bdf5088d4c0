/*
 * Language picker: a choice disables the buttons, switches the localization language, stores it
 * under the lang preference and hides the panel after a quarter second; buttons come back when
 * showing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using PreviewLabs;

namespace com.telvania.view {
	public class LanguageView : MonoBehaviour {

		public Button[] languageButtons;

		[SerializeField]
		private GenericView genericView;

		public void OnShowEnded () {
			StaticUtils.SetSelectableStates (true, languageButtons);
		}

		public void SelectLanguage (string language) {
			SoundManager.Instance.PlayUISound (false);
			StaticUtils.SetSelectableStates (false, languageButtons);

			LanguageManager.Instance.ChangeLanguage (language);
			PreviewLabs.PlayerPrefs.SetString ("lang", language);

			Extensions.DelayExecution (this, 0.25f, genericView.Hide);
		}
	}
}
