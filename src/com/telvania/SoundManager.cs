using UnityEngine;

namespace com.telvania {
	public enum SFX {
		GAME_FALL_THROUGH_NET,
		GAME_BUZZER,
		GAME_TICK_TOCK,
		UI_IN,
		UI_OUT,
		UI_BUTTON
	}

	/// <summary>
	/// Plays every sound on one source; clips holds a clip for each SFX, in the enum's order.
	/// </summary>
	public class SoundManager : MonoBehaviour {
		public static SoundManager Instance;

		public AudioSource audioSource;
		public AudioClip[] clips;

		void Awake() {
			Instance = this;
		}

		public void PlaySound(SFX sfx) {
			PlaySound(sfx, 1f, 1f);
		}

		public void PlaySound(SFX sfx, float volume, float pitch) {
			audioSource.clip = clips[(int)sfx];
			audioSource.volume = volume;
			audioSource.pitch = pitch;
			audioSource.Play();
		}

		/// <summary>
		/// The UI click; a back click sounds as a view going out.
		/// </summary>
		public void PlayUISound(bool isBack) {
			PlaySound(isBack ? SFX.UI_OUT : SFX.UI_BUTTON);
		}
	}
}
