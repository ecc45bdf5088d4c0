/*
 * Keeps the score label in step with the game. It shows GameStateManager.score after each
 * successful throw and "0" at start and on reset, and it listens to those events only while
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.telvania
{
    public class ScoreManager: MonoBehaviour
    {
        public Text score;

        private void OnEnable()
        {
            GameStateManager.ThrowSuccessful += OnThrowSuccessful;
            GameStateManager.ResetGameRequested += Reset;
        }

        private void OnDisable()
        {
            GameStateManager.ThrowSuccessful -= OnThrowSuccessful;
            GameStateManager.ResetGameRequested -= Reset;
        }

        public void OnThrowSuccessful()
        {
            score.text = GameStateManager.score.ToString();
        }

        private void Start()
        {
            Reset();
        }

        private void Reset()
        {
            score.text = 0 + string.Empty;
        }
    }
}
