/*
 * A modal dialog built on the animated view: callers fill its text fields, button labels and click
 * callbacks through chained setters, then call Show, which plays a sound and turns on the shared
 * background dimmer. Clicks are ignored until the show animation ends, and the first accepted
 * click locks further input, runs the matching callback and, if closeOnClick is set, hides the
 * dialog. When hiding finishes, the dimmer is turned off, callbacks and texts are cleared, and the
 * view that was current beneath the dialog becomes current again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania.view {

	public class DialogView : GenericView {

		/// <summary>
		/// Int codes shared by OnButtonClicked, SetButtonText and SetOnClickListener to pick one of
		/// the three buttons.
		/// </summary>
		public class ButtonType {
			public const int POSITIVE = 1;
			public const int NEGATIVE = -1;
			public const int NEUTRAL = 0;
		}

		private Delegates.VoidDelegate OnClickPositiveButton;
		private Delegates.VoidDelegate OnClickNegativeButton;
		private Delegates.VoidDelegate OnClickNeutralButton;

		private string title;
		private string message;
		private string postiveText;
		private string negativeText;
		private string neutralText;

		[Header ("Settings specific to Dialogs")]
		[SerializeField] protected Text[] textFields;
		[SerializeField]
		private Text txtPositive;
		[SerializeField]
		private Text txtNegative;
		[SerializeField]
		private Text txtNeutral;

		[SerializeField] private bool closeOnClick;

		[Range (0, 1)]
		private float buttonAnimationDuration;

		/// <summary>
		/// Gates OnButtonClicked: false from Init until the show animation completes, and false
		/// again after the first accepted click.
		/// </summary>
		private bool isInteractable = true;

		private GenericView parentView;

		public override void Init () {
			base.Init ();
			isInteractable = false;
		}

		public override void OnShowEnded () {
			isInteractable = true;
			// Read before base.OnShowEnded registers this dialog as the current view, so it
			// captures the view underneath and overwrites any earlier SetParentView call.
			parentView = ViewController.Instance.currentView;
			base.OnShowEnded ();
		}

		public override void OnHideEnded () {
			ViewController.Instance.bgDimmer.SetActive (false);
			// Callbacks and texts are cleared so the next use of this dialog starts blank.
			Reset ();
			ViewController.Instance.SetView (parentView);
			base.OnHideEnded ();
			isBackEnabled = true;
		}

		private void Reset () {
			OnClickNeutralButton = null;
			OnClickNegativeButton = null;
			OnClickPositiveButton = null;

			foreach (Text textField in textFields) {
				textField.text = string.Empty;
			}
		}

		public virtual void Show () {
			SoundManager.Instance.PlaySound (SFX.UI_IN);
			ViewController.Instance.bgDimmer.SetActive (true);
			base.Show ();
		}

		public virtual void Hide () {
			SoundManager.Instance.PlaySound (SFX.UI_OUT);
			base.Hide ();
		}

		/// <summary>
		/// Only the first click after the dialog is fully shown is handled; later clicks return at
		/// once.
		/// </summary>
		public virtual void OnButtonClicked (int type) {
			if (!isInteractable) {
				return;
			}
			SoundManager.Instance.PlaySound (SFX.UI_BUTTON);
			isInteractable = false;
			switch (type) {
				case ButtonType.NEUTRAL:
					if (OnClickNeutralButton != null) {
						OnClickNeutralButton ();
					}
					break;
				case ButtonType.POSITIVE:
					// Unlike neutral, the positive and negative listeners are called without a
					// null check, so they must be set before a click of those types.
					OnClickPositiveButton ();
					break;
				case ButtonType.NEGATIVE:
					OnClickNegativeButton ();
					break;
			}
			// With closeOnClick off, input stays locked until the next Show completes.
			if (closeOnClick) {
				Hide ();
			}
		}

		/// <summary>
		/// Fills the text fields in order from the arguments, so msg needs at least as many strings
		/// as there are fields; three fields need three strings, or indexing msg throws.
		/// </summary>
		public DialogView SetMessage (params string[] msg) {
			for (int i = 0; i < textFields.Length; i++) {
				textFields[i].text = msg[i];
			}
			return this;
		}

		/// <summary>
		/// Returns this so calls can be chained; an unknown code changes nothing.
		/// </summary>
		public DialogView SetButtonText (int which, string prompt) {
			switch (which) {
				case ButtonType.POSITIVE:
					txtPositive.text = prompt;
					break;
				case ButtonType.NEUTRAL:
					txtNeutral.text = prompt;
					break;
				case ButtonType.NEGATIVE:
					txtNegative.text = prompt;
					break;

			}
			return this;
		}

		public DialogView SetOnClickListener (int which, Delegates.VoidDelegate listener) {
			switch (which) {
				case ButtonType.POSITIVE:
					OnClickPositiveButton = listener;
					break;
				case ButtonType.NEUTRAL:
					OnClickNeutralButton = listener;
					break;
				case ButtonType.NEGATIVE:
					OnClickNegativeButton = listener;
					break;
			}
			return this;
		}

		/// <summary>
		/// Only sticks if called after the show animation ends, since OnShowEnded overwrites
		/// parentView.
		/// </summary>
		public DialogView SetParentView (GenericView view) {
			parentView = view;
			return this;
		}
	}
}
