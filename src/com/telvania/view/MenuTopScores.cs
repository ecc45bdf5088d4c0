/*
 * Leaderboard screen with an Arcade tab and a Time Attack tab. Switching tabs restyles the tab
 * images, then either requests that board from PlayfabManager with a loader shown until a callback
 * stores the list, or draws the stored list if one is present and no dirty flag is set.
 * UpdateScores fills a fixed pool of rows. It splits each display name into a two-letter country
 * code for the flag and the shown name, and it highlights the current player or pins them below
 * the list. Lists are kept per tab, so a reply for the hidden tab is only stored.
 */
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania.view
{
    public class MenuTopScores : MonoBehaviour
    {
        public const string TBL_ARCADE = "Arcade";
        public const string TBL_TIME_ATTACK = "TimeAttack";
        /// <summary>
        /// Used when a name is empty. Its first two letters go through the same country lookup as
        /// any other name.
        /// </summary>
        private const string NAME_ANONYMOUS = "ZZANONYMOUS";

        [SerializeField] ScoreElement scorePrefab;
        public ScoreElement myScoreElement;
        [SerializeField] RectTransform rectContent;
        [SerializeField] RectTransform rectScroll;
        public ScrollRect scrollRect;
        public CountryInfo countryInfo;
        [SerializeField]
        GameObject scoreLoader;
        [SerializeField]
        GameObject errorHolder;
        [SerializeField]
        int maxScoresToLoad;
        [SerializeField]
        Image arcadeImage;
        [SerializeField]
        Image timeAttackImage;
        [SerializeField]
        Transform divider;
        [SerializeField]
        Color inactiveColor;
        [SerializeField]
        Color oddElementColor;
        [SerializeField]
        Color evenElementColor;
        [SerializeField]
        Color highlightColor;

        /// <summary>
        /// Rows that UpdateScores creates on demand and reuses on every later fill; Awake sizes the
        /// array to maxScoresToLoad.
        /// </summary>
        ScoreElement[] pool;

        private bool scoresLoadedTimeAttack;
        private bool scoresLoadedArcade;

        public Sprite flatUnknownCountry;

        private void Awake()
        {
            if (pool == null)
            {
                pool = new ScoreElement[maxScoresToLoad];
            }
            rectScroll = scrollRect.GetComponent<RectTransform>();
        }

        public void OnEnable()
        {
            // Each enable reruns the tab switch, which also plays the UI sound, so a board that
            // arrived while the screen was hidden is drawn now.
            OnTabChanged(isCurrSelectionTimeAttack);
        }

        IEnumerator Start()
        {
            // Restyles the tabs again one frame after the first enable.
            yield return null;

            SetOrUpdateToggle(isCurrSelectionTimeAttack);
        }

        public bool isCurrSelectionTimeAttack;
        private List<PlayerLeaderboardEntry> timeAttackList;
        private List<PlayerLeaderboardEntry> arcadeList;

        private void OnScoresReceivedArcade(List<PlayerLeaderboardEntry> scores)
        {
            scoreLoader.SetActive(false);
            scoresLoadedArcade = true;
            arcadeList = scores;
            // The list is stored either way but drawn only if Arcade is still the shown tab.
            if (!isCurrSelectionTimeAttack)
                UpdateScores(scores);
        }

        private void OnScoresReceivedTimeAttack(List<PlayerLeaderboardEntry> scores)
        {
            scoreLoader.SetActive(false);
            scoresLoadedTimeAttack = true;
            timeAttackList = scores;
            if (isCurrSelectionTimeAttack)
                UpdateScores(scores);
        }

        private void OnScoreRequestFailed(bool isTimeAttack)
        {
            scoreLoader.SetActive(false);
            rectContent.gameObject.SetActive(false);
            errorHolder.SetActive(true);
        }

        public void UpdateScores(List<PlayerLeaderboardEntry> scoreList)
        {
            if (!gameObject.activeInHierarchy)
            {
                // A reply that arrives while the screen is hidden stays only in its tab's list.
                return;
            }

            scrollRect.verticalNormalizedPosition = 1;
            // A bottom offset of 24 leaves no room for the pinned row; 68 is set below when that
            // row is shown.
            rectScroll.offsetMin = new Vector2(16, 24);
            string currentPlayFabId = PlayerPrefs.GetString("id", string.Empty);

            if (this.pool == null)
            {
                return;
            }

            errorHolder.SetActive(false);

            int scoreCount = scoreList.Count;
            bool isUserFound = false;
            // Walks every pool row and creates any that are missing, so rows filled by an earlier,
            // longer list are overwritten.
            for (int i = 0; i < maxScoresToLoad; i++)
            {
                ScoreElement element = this.pool[i];
                // Rows past the list have no entry and stay blank.
                PlayerLeaderboardEntry entry = i < scoreCount ? scoreList[i] : null;
                if (element == null)
                {
                    element = Instantiate(scorePrefab);

                    element.transform.SetParent(rectContent, false);
                    this.pool[i] = element;
                }
                // Position is zero-based, so the first entry shows as rank 1.
                string rank = i < scoreCount ? (entry.Position + 1).ToString() : string.Empty;
                if (i < scoreCount)
                {
                    string name = entry.DisplayName;
                    if (string.IsNullOrEmpty(name))
                    {
                        name = NAME_ANONYMOUS;
                    }
                    Sprite countryFlag = null;
                    // The display name must have at least two characters, and the first two pick
                    // the flag: "USPlayer1" looks up "US" and shows "Player1". A code with no
                    // entry gets the fallback flag.
                    if (!countryInfo.countryData.TryGetValue(name.Substring(0, 2), out countryFlag))
                    {
                        countryFlag = flatUnknownCountry;
                    }
                    string playerName = name.Substring(2);
                    string shots = entry.StatValue.ToString();

                    // The row whose PlayFab id matches the one saved as "id" is highlighted, and
                    // no pinned row is shown.
                    if (entry.PlayFabId == currentPlayFabId)
                    {
                        isUserFound = true;
                        element.Show(rank, countryFlag, playerName, shots, highlightColor);
                    }
                    else
                        element.Show(rank, countryFlag, playerName, shots, (i % 2 == 0) ? evenElementColor : oddElementColor);
                }
                else
                {
                    element.Show(rank, null, string.Empty, string.Empty, (i % 2 == 0) ? evenElementColor : oddElementColor);
                }
            }

            // When the player is not in the shown rows, the entry after them (the player's own,
            // which PlayfabManager adds) is used for the pinned row below the list, and the scroll
            // area is raised to make room. A list without it pins no row.
            if (!isUserFound && scoreCount > maxScoresToLoad)
            {
                PlayerLeaderboardEntry entry = scoreList[maxScoresToLoad];
                string name = entry.DisplayName;
                if (string.IsNullOrEmpty(name))
                {
                    name = NAME_ANONYMOUS;
                }
                Sprite countryFlag = null;
                if (!countryInfo.countryData.TryGetValue(name.Substring(0, 2), out countryFlag))
                {
                    countryFlag = flatUnknownCountry;
                }
                string playerName = name.Substring(2);
                string shots = entry.StatValue.ToString();

                // A player tied with the last listed row is given the position after it, so the
                // displayed rank reads one past that row.
                if (entry.StatValue == scoreList[maxScoresToLoad - 1].StatValue)
                    entry.Position = maxScoresToLoad;

                string rank = entry.Position >= 999999 ? "999999+" : (entry.Position + 1).ToString();
                myScoreElement.Show(rank, countryFlag, playerName, shots, highlightColor);
                // The next UpdateScores call puts the offset back to 24.
                rectScroll.offsetMin = new Vector2(16, 68);
                myScoreElement.ResizeElements();
                myScoreElement.gameObject.SetActive(true);
            }

            rectContent.gameObject.SetActive(true);
        }

        private void SetToggleStates(Image onImage, Image offImage)
        {
            onImage.color = Color.white;
            offImage.color = inactiveColor;

            // Resets any alpha left on the renderer, so only inactiveColor dims the tab.
            offImage.canvasRenderer.SetAlpha(1f);

            // The selected tab moves just after the divider and the other just before it, so the
            // selected one draws over the divider. For example, selecting Arcade in [Arcade,
            // divider, TimeAttack] gives [TimeAttack, divider, Arcade].
            int dividerIndex = divider.GetSiblingIndex() + 1;
            int offImageIndex = dividerIndex - 2;

            onImage.transform.SetSiblingIndex(dividerIndex);
            offImage.transform.SetSiblingIndex(offImageIndex);
        }

        private void SetOrUpdateToggle(bool isTimeAttackSelected)
        {
            if (isTimeAttackSelected)
            {
                SetToggleStates(timeAttackImage, arcadeImage);
            }
            else
            {
                SetToggleStates(arcadeImage, timeAttackImage);
            }
        }

        public void OnArcadeSelectd(Toggle toggle)
        {
            // Toggles report both turning on and turning off, and only the one turning on switches
            // tabs.
            if (toggle.isOn)
            {
                OnTabChanged(false);
            }
        }

        public void OnTimeAttackSelected(Toggle toggle)
        {
            if (toggle.isOn)
            {
                OnTabChanged(true);
            }
        }

        public void OnTabChanged(bool isTimeAttackSelected)
        {
            SetOrUpdateToggle(isTimeAttackSelected);
            SoundManager.Instance.PlaySound(SFX.UI_BUTTON);
            errorHolder.SetActive(false);
            // The pinned row is hidden on every switch, and UpdateScores shows it again only when
            // it is needed.
            myScoreElement.gameObject.SetActive(false);
            isCurrSelectionTimeAttack = isTimeAttackSelected;

            // True means a request went out, so the loader stays up until a callback or the
            // failure handler hides it.
            if (GetScores(isTimeAttackSelected))
            {
                scoreLoader.SetActive(true);
                rectContent.gameObject.SetActive(false);
            }
            else
            {
                scoreLoader.SetActive(false);
                var list = isCurrSelectionTimeAttack ? timeAttackList : arcadeList;
                UpdateScores(list);
            }
        }

        public bool GetScores(bool isTimeAttack)
        {
            if (isTimeAttack)
            {
                if (!IsScoreCached(isTimeAttack))
                {
                    PlayfabManager.Instance.GetLeaderboard(true, maxScoresToLoad, OnScoresReceivedTimeAttack, OnScoreRequestFailed);
                    return true;
                }
            }
            else if (!IsScoreCached(isTimeAttack))
            {
                PlayfabManager.Instance.GetLeaderboard(false, maxScoresToLoad, OnScoresReceivedArcade, OnScoreRequestFailed);
                return true;
            }
            return false;
        }

        private bool IsScoreCached(bool isTimeAttack)
        {
            var list = isTimeAttack ? timeAttackList : arcadeList;
            // Reading a dirty flag clears it, so one dirty mark causes exactly one refetch.
            // Calling this method has that effect even when its result goes unused.
            bool isDirty = false;

            if (isTimeAttack)
            {
                isDirty = GameStateManager.isScoreDirtyTimeAttack;
                GameStateManager.isScoreDirtyTimeAttack = false;
            }
            else
            {
                isDirty = GameStateManager.isScoreDirtyArcade;
                GameStateManager.isScoreDirtyArcade = false;
            }

            // A null or empty list never counts as stored, so an empty board is requested again on
            // each visit.
            return (list == null || list.Count == 0 || isDirty) ? false : true;
        }
    }
}
