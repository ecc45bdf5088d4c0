/*
 * Countdown clock for a round, driven by GameStateManager events. GameStarted starts the Timer
 * coroutine, throws and ground hits pause and resume it in arcade mode, game pause and resume wrap
 * it, and GameEnded stops it. When time runs out the coroutine calls OnTimeFinished. Reset takes
 * the round length for the current mode from game settings, and unscaled start and end times give
 * the played duration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania
{
    public class TimeManager: MonoBehaviour
    {
        public Text time;

        public int startTimeRemaining = 24;
        private float timeRemaining;
        private int displayTime;
        private bool isTimeRunning;
        private bool pauseTimer;

        private float runningGameTimerStarted;
        private float runningGameTimerEnded;
        private float runningGameTimePaused;

        public Color normalBottomColor;
        public Color alertBottomColor;
        public Gradient timeGradient;

        private bool isGamePaused;
        private bool wasTimerPaused;

        /// <summary>
        /// Subscribes in Start and unsubscribes in OnDestroy, so events still reach a disabled
        /// timer.
        /// </summary>
        void Start()
        {
            GameStateManager.GameStarted += StartTimer;
            GameStateManager.GameEnded += OnGameEnded;
            GameStateManager.GamePaused += PauseGame;
            GameStateManager.GameResumed += ResumeGame;
            GameStateManager.ResetGameRequested += Reset;
            GameStateManager.BallCollidedWithGround += ResumeTimer;
            GameStateManager.BallThrown += OnBallThrown;
        }

        void OnDestroy()
        {
            GameStateManager.GameStarted -= StartTimer;
            GameStateManager.GameEnded -= OnGameEnded;
            GameStateManager.GamePaused -= PauseGame;
            GameStateManager.GameResumed -= ResumeGame;
            GameStateManager.ResetGameRequested -= Reset;
            GameStateManager.BallCollidedWithGround -= ResumeTimer;
            GameStateManager.BallThrown -= OnBallThrown;
        }

        void OnBallThrown()
        {
            OnThrowSuccessful();
            // Order matters: the clock is refilled first, then frozen if this was the last life,
            // and it stays frozen until ResumeTimer runs on ground contact.
            PauseTimer();
        }

        public void PauseTimer()
        {
            if (GameStateManager.GAME_MODE_ARCADE && GameStateManager.livesLeft == 1)
            {
                pauseTimer = true;
                runningGameTimePaused = Time.unscaledTime;
            }
        }

        void PauseGame()
        {
            // Remembers a pause already in force, such as the last-life throw pause, so that
            // ResumeGame does not release it early.
            wasTimerPaused = pauseTimer;
            pauseTimer = true;
            runningGameTimePaused = Time.unscaledTime;
        }

        void ResumeGame()
        {
            if (!wasTimerPaused)
            {
                ResumeTimer();
            }
        }

        public void ResumeTimer()
        {
            pauseTimer = false;
        }

        public void StartTimer()
        {
            timeGradient.vertex2 = normalBottomColor;
            // Both values start equal, and Timer lowers displayTime each time timeRemaining falls
            // a full second below it.
            timeRemaining = startTimeRemaining;
            displayTime = startTimeRemaining;
            runningGameTimerStarted = Time.unscaledTime;
            // Started by name, and OnGameEnded's StopAllCoroutines ends it.
            StartCoroutine("Timer");
        }

        public void OnThrowMissed()
        {
            if (GameStateManager.GAME_MODE_ARCADE && GameStateManager.livesLeft > 0)
            {
                OnThrowSuccessful();
                ResumeTimer();
            }
        }

        public void OnThrowSuccessful()
        {
            if (GameStateManager.GAME_MODE_ARCADE)
            {
                // In arcade the clock refills to a fixed 24 seconds, not to startTimeRemaining.
                timeRemaining = displayTime = 24;
                timeGradient.vertex2 = normalBottomColor;
                time.text = timeRemaining.ToString();
            }
        }

        public void OnGameEnded()
        {
            runningGameTimerEnded = Time.unscaledTime;
            StopAllCoroutines();
            isTimeRunning = false;
            pauseTimer = false;
        }

        public float GetGameDuration()
        {
            float timerEnded = runningGameTimerEnded;
            // An end time older than the start means the round is still running, so the current
            // time is used instead.
            if (timerEnded < runningGameTimerStarted)
                timerEnded = Time.unscaledTime;

            Debug.Log("Time: " + (timerEnded - runningGameTimerStarted));
            return timerEnded - runningGameTimerStarted;
        }

        IEnumerator Timer()
        {
            isTimeRunning = true;
            while (timeRemaining > 0)
            {
                if (!pauseTimer)
                {
                    timeRemaining -= Time.deltaTime;

                    // For example, with displayTime 24 and timeRemaining 22.98 after a second, the
                    // gap reaches 1 and the label shows 23. At most one step happens per frame.
                    if (displayTime - timeRemaining >= 1)
                    {
                        displayTime--;
                        // Below 10 the label gets a leading zero, such as "07". From 5 down, the
                        // gradient switches to the alert colour and a tick plays at each step.
                        if (displayTime < 10)
                        {
                            time.text = "0" + displayTime;
                            if (displayTime <= 5)
                            {
                                timeGradient.vertex2 = alertBottomColor;
                                SoundManager.Instance.PlaySound(SFX.GAME_TICK_TOCK);
                            }
                        }
                        else
                            time.text = displayTime.ToString();
                    }
                }

                // Waits one frame. deltaTime is scaled, so a timeScale of zero also stops the
                // count.
                yield return null;
            }
            isTimeRunning = false;
            GameStateManager.Instance.OnTimeFinished();
        }

        void Reset()
        {
            GameStateManager gm = GameStateManager.Instance;
            if (GameStateManager.GAME_MODE_ARCADE)
            {
                // Picks the duration for the current mode and shows it right away. A coroutine
                // that is still running is not stopped here.
                startTimeRemaining = gm.gameSettings.arcadeDuration;
            }
            else
                startTimeRemaining = gm.gameSettings.shootDuration;

            time.text = startTimeRemaining.ToString();
            pauseTimer = false;
            isTimeRunning = false;
        }
    }
}
