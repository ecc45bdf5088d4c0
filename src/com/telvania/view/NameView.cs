/*
 * Name entry screen that validates the typed name and either shows an error in the shared dialog
 * or saves the name and hides. Hide completion goes through the VirtualHideEnded delegate,
 * normally the base handler, which OnClickBack swaps for one that also shows the language view.
 * Input is disabled while a choice is processed and re-enabled when the dialog's neutral button is
 * pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using PreviewLabs;
using com.telvania.view;

namespace com.telvania.view {
	public class NameView : GenericView {

		private delegate void VoidDelegate();

		[Space(2f)]
		[Header("View specific settings.")]
		[SerializeField]
		private Selectable[] uiElements;
		[SerializeField]
		private InputField inputName;
		[SerializeField]
		private string errorNameShort;
		[SerializeField]
		private string errorNameInvalid;

        /// <summary>
        /// Set in OnShowEnded, so OnHideEnded relies on a completed show before any hide.
        /// </summary>
        VoidDelegate VirtualHideEnded;

        public override void OnShowEnded () {
            base.OnShowEnded ();
            StaticUtils.SetSelectableStates (true, uiElements);
            VirtualHideEnded = base.OnHideEnded;
        }

		public void OnClickOkay () {
			StaticUtils.SetSelectableStates(false, uiElements);
			string name = inputName.text;
			// Names shorter than two characters, including empty ones, are rejected.
			if (name.Length < 2) {
				DialogView dlg = ViewController.Instance.genericDialog;
				dlg.Init ();
				dlg.SetMessage(Extensions.GetLocalizedText(errorNameShort))
				.SetOnClickListener (DialogView.ButtonType.NEUTRAL, OnPressNeutralButton)
				.Show ();
			} else if (!CommonUtils.IsFreeFromProfanity (name)) {
				DialogView dlg = ViewController.Instance.genericDialog;
				dlg.Init ();
				dlg.SetMessage(Extensions.GetLocalizedText(errorNameInvalid))
				.SetOnClickListener (DialogView.ButtonType.NEUTRAL, OnPressNeutralButton)
				.Show ();
			} else {
                VirtualHideEnded = base.OnHideEnded;
				Hide ();
				PreviewLabs.PlayerPrefs.SetString ("name", name);
				PreviewLabs.PlayerPrefs.SetBool ("isFirstStart", false);

				PreviewLabs.PlayerPrefs.Flush ();
            }
        }

        public void OnClickBack () {
            // Muting listeners keeps the base hide from raising the inspector hide event; the
            // replacement handler turns them back on and restores itself to the base handler after
            // one use.
            notifyListeners = false;
            StaticUtils.SetSelectableStates(false, uiElements);
            VirtualHideEnded = () =>
            {
                base.OnHideEnded();
                ViewController.Instance.viewLanguage.Show();
                notifyListeners = true;
                VirtualHideEnded = base.OnHideEnded;
            };
            Extensions.DelayExecution(this, 0.25f, Hide);
        }

		public override void OnHideEnded () {
            VirtualHideEnded();
		}

		public void OnPressNeutralButton () {
			StaticUtils.SetSelectableStates(true, uiElements);
		}
	}
}
