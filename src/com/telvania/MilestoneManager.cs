/*
 * Ball unlocks and selection for the ball picker. A BallElement is unlocked when the saved stat
 * chosen by keyValue reaches its value, and it draws itself as locked, available or selected. On
 * selection it saves its StatValue number as "lball" and notifies GameStateManager, and through
 * the BallSelected event the other elements redraw as unselected. MilestoneManager records which
 * balls were unlocked at start, and CheckAcheivement compares against that record to set a saved
 * glow flag that the menu shows once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania
{
    public class BallElement: MonoBehaviour
    {
        static readonly Color LOCKED_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        static readonly Color SELECTED_COLOR = new Color(0.0f, 0.5f, 0.0f, 0.5f);

        private const string KEY_AVAILABLE = "BALLS_AVAILABLE";
        private const string KEY_SELECTED = "BALLS_SELECTED";
        private const string KEY_BALL_PREFIX = "BALLS_";

        public Button baseButton;
        public Image ballImage;
        public Image checkMark;
        public Image checkBox;
        public Text ballText;
        public Outline textOutline;
        public StatValue keyValue;
        public int value;

        /// <summary>
        /// Shared by all elements. It maps each StatValue number to the prefs key that holds that
        /// stat, and it is built on first use, which also loads LAST_BALL.
        /// </summary>
        static string[] keyMap;
        string key;

        bool isInitialized;

        static int LAST_BALL;

        private void Init()
        {
            // key names saved to PlayerPrefs
            if (keyMap == null)
            {
                keyMap = new string[8];
                keyMap[(int)StatValue.NONE] = null;
                keyMap[(int)StatValue.HIGH_SCORE] = "uHighScore";
                keyMap[(int)StatValue.LONGEST_STREAK] = "longestStreak";
                keyMap[(int)StatValue.ARCADE_GAMES] = Keys.ARCADE_GAME_COUNT;
                keyMap[(int)StatValue.TA_LONGEST_STREAK] = "taHighPlayer";
                keyMap[(int)StatValue.A_LONGEST_STREAK] = "aHighPlayer";
                keyMap[(int)StatValue.TA_GAMES] = Keys.TIME_ATTACK_GAME_COUNT;
                keyMap[(int)StatValue.TOTAL_SCORE] = "totalScore";

                LAST_BALL = PlayerPrefs.GetInt("lball", 0);
            }
            // keyMap has 8 slots, so keyValue must be one of the listed StatValue entries; NONE
            // gives a null key.
            key = keyMap[(int) keyValue];
        }

        void OnEnable()
        {
            bool isOpen = IsUnlocked();
            if (isOpen)
            {
                // calculating scroll position on load
                transform.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1 - ((float)LAST_BALL) / keyMap.Length;
            }

            // setting colors based on states
            SetColor(IsUnlocked(), (int)keyValue == LAST_BALL);
            GameStateManager.BallSelected += OnBallSelected;
        }

        void OnDisable()
        {
            GameStateManager.BallSelected -= OnBallSelected;
        }

        /// <summary>
        ///     Checks if a ball is unlocked or locked
        /// </summary>
        /// <returns>true for the ball being unlocked, false otherwise</returns>
        public bool IsUnlocked()
        {
            // Init comes first: OnEnable reads the key table even for a ball that is always
            // unlocked.
            if (!isInitialized)
            {
                Init();
            }

            if (value == 0)
            {
                return true;
            }

            int pref = PlayerPrefs.GetInt(key, 0);
            // The ball is unlocked once the stat reaches the threshold: a saved 50 with value 50
            // opens it, while 49 does not.
            return pref >= value;
        }

        void OnBallSelected(BallElement ball)
        {
            // The sender already drew itself as selected in OnSelected, so only the other elements
            // clear their state.
            if (ball != this)
            {
                SetColor(IsUnlocked(), false);
            }
        }

        public void OnSelected()
        {
            if (IsUnlocked())
            {
                SoundManager.Instance.PlayUISound(false);
                // Stores the StatValue number, not an array position.
                // MilestoneManager.GetBallSprite reads it back as an index into balls.
                LAST_BALL = (int)keyValue;
                PlayerPrefs.SetInt("lball", LAST_BALL);
                PlayerPrefs.Flush();
                SetColor(true, true);
                GameStateManager.Instance.OnBallSelected(this);
            }
        }

        /// <summary>
        ///     Update the UI for this ball element
        /// </summary>
        /// <param name="isOpen">
        ///     The state of this ball
        /// </param>
        /// <param name="isSelected">
        ///     Wether it's selected or not
        /// </param>
        private void SetColor(bool isOpen, bool isSelected)
        {
            if (isOpen)
            {
                if (isSelected)
                {
                    ballText.text = KEY_SELECTED.GetLocalizedText();
                    textOutline.effectColor = SELECTED_COLOR;
                }
                else
                {
                    ballText.text = KEY_AVAILABLE.GetLocalizedText();
                    textOutline.effectColor = Color.blue;
                }
                ballImage.color = Color.white;
                baseButton.interactable = true;
                checkBox.color = Color.white;
                if (!checkBox.gameObject.activeSelf)
                {
                    checkBox.gameObject.SetActive(true);
                }
            }
            else
            {
                ballImage.color = LOCKED_COLOR;
                baseButton.interactable = false;
                // Locked text is looked up by "BALLS_" plus the GameObject name, so each ball
                // needs a localization entry with that name.
                ballText.text = (KEY_BALL_PREFIX + name).GetLocalizedText();
                textOutline.effectColor = Color.red;

                checkBox.gameObject.SetActive(false);
            }
            checkMark.gameObject.SetActive(isSelected);
        }
    }

    public class MilestoneManager : MonoBehaviour
    {
        /// <summary>
        /// Saved flag that is set when a new ball unlocks and cleared when the menu shows the glow.
        /// Each write is flushed at once.
        /// </summary>
        private bool showGlow
        {
            set
            {
                PlayerPrefs.SetBool("sglow", value);
                PlayerPrefs.Flush();
            }
            get
            {
                return PlayerPrefs.GetBool("sglow", false);
            }
        }

        /// <summary>
        /// Unlock state for each entry of balls, in the same order. It is filled at Start, and
        /// after that CheckAcheivement only moves entries from false to true.
        /// </summary>
        bool[] isBallAvailable;
        public BallElement[] balls;

        public GameObject ballGlow;

        void Start()
        {
            isBallAvailable = new bool[balls.Length];
            // The HIGH_SCORE stat reads "uHighScore", so it is set to the better of the two mode
            // highs before the first snapshot; 12 and 17 give 17.
            PlayerPrefs.SetInt("uHighScore", Mathf.Max(PlayerPrefs.GetInt("aHighPlayer"), PlayerPrefs.GetInt("taHighPlayer")));
            Init();
        }

        private void Init()
        {
            for (int i = 0; i < isBallAvailable.Length; i++)
            {
                isBallAvailable[i] = balls[i].IsUnlocked();
            }
        }

        internal void CheckAcheivement()
        {
            List<BallElement> newBalls = new List<BallElement>(balls.Length);
            for (int i = 0; i < isBallAvailable.Length; i++)
            {
                // Only balls that went from locked to unlocked since the snapshot count, and
                // marking the entry true keeps each from being reported twice.
                if (!isBallAvailable[i] && balls[i].IsUnlocked())
                {
                    newBalls.Add(balls[i]);
                    isBallAvailable[i] = true;
                    Debug.Log("Uncloked: " + balls[i].name);
                }
            }
            if (newBalls.Count > 0)
            {
                for (int i = 0; i < newBalls.Count; i++)
                {
                    BallElement ball = newBalls[i];
                    showGlow = true;
                    Debug.Log(ball.name);
                }
            }
        }

        internal Sprite GetBallSprite()
        {
            int id = PlayerPrefs.GetInt("lball", 0);
            // The saved number indexes balls, so balls must be ordered by StatValue. A ball that
            // was not unlocked at the last check falls back to index 0.
            if (!isBallAvailable[id])
            {
                id = 0;
            }

            return balls[id].ballImage.sprite;
        }

        public void OnMenuShow()
        {
            // Shows the glow once and clears the flag, so the next OnMenuHide turns it off.
            if (showGlow)
            {
                ballGlow.SetActive(showGlow);
                showGlow = false;
            }
        }

        public void OnMenuHide()
        {
            // Hides a glow that was already shown, or keeps it on if a ball unlocked while the
            // menu was open.
            ballGlow.SetActive(showGlow);
        }
    }
}
