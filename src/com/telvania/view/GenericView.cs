/*
 * Base for animated UI panels: Show and Hide tween the transform by configured position, rotation
 * and scale offsets, added on show and subtracted on hide, then call OnShowEnded or OnHideEnded.
 * The static isBackEnabled flag blocks back presses while a transition runs. Finishing a show
 * registers the view as current with the view controller, raises the inspector event and enables
 * the navigation selectables, which Hide disables first. notifyListeners lets subclasses suppress
 * the inspector events.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania.view {
	public class GenericView : MonoBehaviour {

		/// <summary>
		/// Static, so one view's transition blocks back handling for every view.
		/// </summary>
		public static bool isBackEnabled = true;

		protected Transform tf;
		protected Transform originTf;

		[Header ("Animation settings for showing/hiding panel.")]
		[SerializeField]
		private Vector3 positionDelta;
		[SerializeField]
		private Vector3 rotationDelta;
		[SerializeField]
		private Vector3 scaleDelta;
		[SerializeField]
		[Range (0, 5)]
		protected float transitDuration;

		[SerializeField]
		protected bool disableOnHide;

		[SerializeField]
		protected Ease easing;

		[SerializeField]
		private UnityEngine.Events.UnityEvent onShowEnded;
		
		[SerializeField]
		private UnityEngine.Events.UnityEvent onHideEnded;

		[SerializeField]
		private UnityEngine.Events.UnityEvent onBackPressed;

		[SerializeField]
		private Selectable[] navigationTriggers;

		protected bool isInitialized = false;
		protected bool notifyListeners = true;

		void Awake () {
			Init ();
		}

		public virtual void Init () {
			if (!isInitialized) {
				tf = gameObject.transform;
				// Transform is a reference type, so originTf is the same object as tf, not a saved
				// pose.
				originTf = tf;
				isInitialized = true;
			}
		}

		public virtual void Show () {
			isBackEnabled = false;
			if (!gameObject.activeSelf) {
				gameObject.SetActive (true);
			}
			Sequence showSeq = DOTween.Sequence ();

			// Each nonzero offset adds a tween run in parallel, relative to the current pose;
			// positionDelta (0,500,0) moves up 500 on show and back down 500 on hide, so show and
			// hide must alternate to return the panel to where it started.
			if (positionDelta != Vector3.zero) {
				showSeq.Join (tf.DOLocalMove (tf.localPosition + positionDelta, transitDuration, snapping : true));
			}

			if (rotationDelta != Vector3.zero) {
				showSeq.Join (tf.DOLocalRotate (tf.localRotation.eulerAngles + rotationDelta, transitDuration));
			}

			if (scaleDelta != Vector3.zero) {
				showSeq.Join (tf.DOScale (tf.localScale + scaleDelta, transitDuration));
			}

			showSeq.SetEase (easing);

			showSeq.OnComplete (OnShowEnded).Play ();
		}

		public virtual void Hide () {
			// Navigation is disabled first so nothing can be pressed during the hide tween;
			// OnShowEnded re-enables it.
			Extensions.SetSelectableStates (navigationTriggers, false);
			isBackEnabled = false;
			Sequence hideSeq = DOTween.Sequence ();

			if (positionDelta != Vector3.zero) {
				hideSeq.Join (tf.DOLocalMove (tf.localPosition - positionDelta, transitDuration, snapping : false));
			}

			if (rotationDelta != Vector3.zero) {
				hideSeq.Join (tf.DOLocalRotate (tf.localRotation.eulerAngles - rotationDelta, transitDuration));
			}

			if (scaleDelta != Vector3.zero) {
				hideSeq.Join (tf.DOScale (tf.localScale - scaleDelta, transitDuration));
			}

			hideSeq.SetEase (easing);

			hideSeq.OnComplete (OnHideEnded).Play ();
		}

		public void Shake (float duration = 0.5f) {
			tf.DOShakePosition (duration);
		}

		public virtual void OnShowEnded () {
			ViewController.Instance.SetView (this);
			if (notifyListeners) onShowEnded.Invoke ();
			isBackEnabled = true;
			Extensions.SetSelectableStates (navigationTriggers, true);
		}

		public virtual void OnHideEnded () {
			// Only deactivated if disableOnHide is set; Show reactivates the object.
			if (disableOnHide) {
				gameObject.SetActive (false);
			}
			if (notifyListeners) onHideEnded.Invoke ();
			isBackEnabled = true;
		}

		/// <summary>
		/// Ignored while a transition runs or while listeners are muted.
		/// </summary>
		public virtual void OnBackPressed () {
			if (isBackEnabled && notifyListeners) {
				onBackPressed.Invoke ();
			}
		}
	}
}
