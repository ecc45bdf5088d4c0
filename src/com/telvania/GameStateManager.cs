/*
 * Holds match state in statics and relays game events through static delegates that other
 * components subscribe to; each On* method raises its delegate only when it has listeners.
 * Instance is assigned in Start, so calls through it need that Start to have run. At game end,
 * counters go to PlayerPrefs and GameEnded fires at once. Stats, high scores and the game-over
 * dialog follow after a delay. Play again and menu both reset state and raise ResetGameRequested.
 */
using UnityEngine;
using DG.Tweening;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania {
	public class GameStateManager : MonoBehaviour {

		// Callbacks
		public static System.Action ThrowMissed;
		public static System.Action TimeFinished;
		public static System.Action GameStarted;
		public static System.Action ThrowSuccessful = null;

		public static System.Action BallCollidedWithGround;
		public static System.Action BallThrown;
		public static System.Action ResetGameRequested;
		public static System.Action GameEnded;
		public static System.Action StartTutorial;
		public static System.Action StopTutorial;
		public static System.Action GamePaused;
		public static System.Action GameResumed;

		public static System.Action ScoreReceived;
		public static System.Action GameOverThrowResolved;

		// Game options
		public GameSettings gameSettings;
		/// <summary>
		/// livesLeft is refilled by LifeIndicator when ResetGameRequested fires, not by
		/// ResetGameState.
		/// </summary>
		public static int score, timeLeft, livesLeft;
		public static bool highScoreActivated;
		public static int throwCount, touchCount, bestStreak;

		public static GameStateManager Instance;

		public static bool isInHelpMode, isGameActive;
		public AnimationFXController animationController;
		public CanvasGroup[] toggleObjects;

		public BallManager ballManager;

		public static System.Action<BallElement> BallSelected;

		public static bool isScoreDirtyTimeAttack, isScoreDirtyArcade;

		public static bool GAME_MODE_ARCADE;

		public static System.Action<int> ReceivedSeasonTopScores;

		public static System.Action OnBackPressed;

		void Start () {
			Instance = this;
		}

		public void ResetGameState() {
			timeLeft = score = throwCount = touchCount = bestStreak = 0;
			highScoreActivated = false;
			isGameActive = false;
		}

		/// <summary>
		/// The assignment stores the saved tutorial flag, true when never saved, so a first run
		/// starts the tutorial and later runs go straight to the ready animation.
		/// </summary>
		public void StartGame() {
			if (isInHelpMode = PlayerPrefs.GetBool ("hMode", true)) {
				OnStartTutorial();
			}
			else {
				animationController.PlayReadyAnimation();
			}
		}

		public void OnBallSelected(BallElement ball) {
			if (BallSelected != null) BallSelected(ball);
		}

		public void OnStartTutorial() {
			if (StartTutorial != null) StartTutorial();
		}

		/// <summary>
		/// Saves the tutorial as done and flushes at once, then resets so the real game starts from
		/// zero.
		/// </summary>
		public void OnStopTutorial() {
			PlayerPrefs.SetBool("hMode", false);
			PlayerPrefs.Flush ();
			ResetGameState();
			if (StopTutorial != null) StopTutorial();
			OnResetGameRequested();
		}
	
		public void OnGameStarted() {
			SetToggleObjectState(true);
			if (GameStarted!= null) GameStarted();
			isGameActive = true;
		}

		public void OnGamePaused() {
			if (GamePaused != null) GamePaused();
		}

		public void OnGameResumed() {
			if (GameResumed != null) GameResumed();
		}
	
		/// <summary>
		/// No ThrowSuccessful in help mode, so tutorial baskets do not count; the dirty flag marks
		/// the current mode's score as changed.
		/// </summary>
		public void OnPointScored() {
			SoundManager.Instance.PlaySound(SFX.GAME_FALL_THROUGH_NET);

			if (!isInHelpMode && ThrowSuccessful != null) {
				ThrowSuccessful();
			}

			if (GAME_MODE_ARCADE) {
				isScoreDirtyArcade = true;
			} else {
				isScoreDirtyTimeAttack = true;
			}
		}

		public void OnTimeFinished() {
			if (TimeFinished != null) TimeFinished();
			OnGameEnded();
		}

		/// <summary>
		/// Tutorial misses are ignored. In arcade a life is taken before ThrowMissed fires, so
		/// listeners read the reduced count.
		/// </summary>
		public void OnThrowMissed() {
			if (!isInHelpMode) {
				if (GAME_MODE_ARCADE) {
					livesLeft--;
				}
				if (ThrowMissed != null) ThrowMissed();
			}
		}

		/// <summary>
		/// Balls in flight are forgotten before listeners run, so SmartSpawnBall and
		/// SetToggleObjectState see none afterwards.
		/// </summary>
		public void OnResetGameRequested() {
			ballManager.ballsInPlay.Clear();

			if (ResetGameRequested != null) ResetGameRequested();
		}

		public void OnBallCollidedWithGrond() {
			if (!isInHelpMode && BallCollidedWithGround != null) BallCollidedWithGround();
		}

		public void OnBallThrown() {
			throwCount++;
			if (BallThrown != null) BallThrown();
		}

		/// <summary>
		/// Waits 3 s instead of 2 while a ball is still in flight, so the last throw can land
		/// before the score is read.
		/// </summary>
		public void OnGameEnded() {
			PlayerPrefs.SetInt (Keys.TOTAL_GAME_COUNT, PlayerPrefs.GetInt(Keys.TOTAL_GAME_COUNT, 0) + 1);
			isGameActive = false;

			float delay = (ballManager.ballsInPlay.Count > 0) ? 3 : 2;

			if (GameStateManager.GAME_MODE_ARCADE) {
				PlayerPrefs.SetInt (Keys.ARCADE_GAME_COUNT, PlayerPrefs.GetInt(Keys.ARCADE_GAME_COUNT, 0) + 1);
				
				Extensions.DelayExecution (this, delay, () => {
					// Submitting score in advance
					if (GameOverThrowResolved != null) GameOverThrowResolved();

					OnGameOver("aHighPlayer", "aHighAll");
				});

			} else {
				PlayerPrefs.SetInt (Keys.TIME_ATTACK_GAME_COUNT, PlayerPrefs.GetInt(Keys.TIME_ATTACK_GAME_COUNT, 0) + 1);
				
				Extensions.DelayExecution (this, delay, () => {
					// Submitting score in advance
					if (GameOverThrowResolved != null) GameOverThrowResolved();

					OnGameOver("taHighPlayer", "taAll");
				});
			}
			if (GameEnded != null) GameEnded();
			SoundManager.Instance.PlaySound (SFX.GAME_BUZZER, 0.5f, 1f);
			SetToggleObjectState(false);
		}

		void UpdateStats() {
			int totalThrows = PlayerPrefs.GetInt ("totalThrows", 0);
			totalThrows += throwCount;
			int totalScore = PlayerPrefs.GetInt ("totalScore", 0);
			totalScore += score;
			int longestStreak = PlayerPrefs.GetInt ("longestStreak", 0);
			PlayerPrefs.SetInt ("totalThrows", totalThrows);
			PlayerPrefs.SetInt ("totalScore", totalScore);
			if (bestStreak > longestStreak) {
				PlayerPrefs.SetInt ("longestStreak", bestStreak);
			}

			PlayerPrefs.Flush();
		}

		/// <summary>
		/// The personal best is raised when beaten. The all-players best is raised only when it is
		/// also beaten, is above zero and a personal best was set. E.g. score 40, personal 30, all
		/// 0: personal becomes 40, all stays 0 and the dialog shows ???. uHighScore keeps the
		/// better of both modes' personal bests.
		/// </summary>
		void OnGameOver(string keyHighScore, string keyHighScoreAll) {
			UpdateStats();

			int highScore = PlayerPrefs.GetInt (keyHighScore, 0);
			int highScoreAll = PlayerPrefs.GetInt (keyHighScoreAll, 0);


			bool isNewHighScore = score > highScore;
			bool isNewHighScoreAll = (score > highScoreAll) && highScoreAll > 0;

			if (isNewHighScore) {
				PlayerPrefs.SetInt (keyHighScore, score);
				highScore = score;
				if (isNewHighScoreAll) {
					PlayerPrefs.SetInt (keyHighScoreAll, score);
					highScoreAll = score;
				}
			}

			PlayerPrefs.SetInt("uHighScore", Mathf.Max(PlayerPrefs.GetInt("aHighPlayer"), PlayerPrefs.GetInt("taHighPlayer")));
			PlayerPrefs.Flush();

			var dialog = ViewController.Instance.gameOverDialog;
			dialog.Init();

			dialog.SetTextFormat (isNewHighScore, isNewHighScoreAll)
                  .SetMessage(score.ToString(), highScore.ToString(), (highScoreAll == 0) ? "???" : highScoreAll.ToString())
                  .SetOnClickListener(VIEW_ID.SECONDARY, delegate() {
						Extensions.DelayExecution (this, 0.5f, OnClickPlayAgain);
					})
				  .SetOnClickListener(VIEW_ID.CLOSE, OnClickGotoMenu)
                  .Show();

			ballManager.milestoneManager.CheckAcheivement ();
		}

		public void OnScoreReceived() {
			if (ScoreReceived != null) ScoreReceived();
		}

		void OnClickPlayAgain() {
			ResetGameState ();
			OnResetGameRequested();
			animationController.PlayReadyAnimation();
		}

		void OnClickGotoMenu() {
			ResetGameState ();
			OnResetGameRequested();
			ViewController.Instance.menuTransition.FadeToMenu();
		}

		void OnClickPauseGotoMenu() {
			SilentGameEnd();
		}


		void OnClickRestart() {
			SilentGameEnd ();
			OnClickPlayAgain();
		}

		/// <summary>
		/// Hiding waits while any ball is in play, retrying every second. Showing activates objects
		/// before they fade in; hiding deactivates them only after the fade ends.
		/// </summary>
		public void SetToggleObjectState(bool isActive) {
			int state = isActive ? 1:0;
			if (!isActive && ballManager.ballsInPlay.Count > 0) {
				Extensions.DelayExecution (this, 1f, delegate {
					SetToggleObjectState (isActive);
				});
				return;
			}
			Sequence sequence = DOTween.Sequence();
			for (int i = 0; i < toggleObjects.Length; i++) {
				if (isActive)
					toggleObjects[i].gameObject.SetActive(isActive);
				sequence.Join(toggleObjects[i].DOFade(state, 0.5f));
			}

			if (!isActive) {
				sequence.OnComplete (delegate {
					for (int i = 0; i < toggleObjects.Length; i++) {
						toggleObjects[i].gameObject.SetActive(isActive);
					}
				});
			}

			sequence.Play();
		}

		/// <summary>
		/// Ends a game without stats, high scores or dialog; used by the pause menu exit and
		/// restart.
		/// </summary>
		public void SilentGameEnd() {
			isGameActive = false;
			SetToggleObjectState (false);
			if (GameEnded != null) GameEnded();
			OnResetGameRequested();
		}
	}
}
