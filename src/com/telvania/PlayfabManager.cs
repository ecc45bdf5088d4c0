using System;
using System.Collections.Generic;
using com.telvania.view;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

namespace com.telvania {
	/// <summary>
	/// The game's side of PlayFab: login with the device's id, the display name, the scores and the
	/// leaderboards. Pending actions wait for the login.
	/// </summary>
	public class PlayfabManager : MonoBehaviour {
		public static PlayfabManager Instance;

		private bool isLoggedIn;
		private bool isPushPending;

		void Awake() {
			Instance = this;
		}

		void OnEnable() {
			GameStateManager.GameOverThrowResolved += OnGameOverThrowResolved;
		}

		void OnDisable() {
			GameStateManager.GameOverThrowResolved -= OnGameOverThrowResolved;
		}

		void Start() {
			var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
			PlayFabClientAPI.LoginWithCustomID(request, OnLoggedIn, OnError);
		}

		void OnLoggedIn(LoginResult result) {
			isLoggedIn = true;
			// MenuTopScores highlights the row with this id.
			PlayerPrefs.SetString("id", result.PlayFabId);
			PlayerPrefs.Flush();
			if (isPushPending) {
				PushPendingActions();
			}
		}

		/// <summary>
		/// Sends what the server may have missed: the saved name and the personal bests.
		/// </summary>
		public void PushPendingActions() {
			isPushPending = !isLoggedIn;
			if (isPushPending) {
				return;
			}
			string name = PlayerPrefs.GetString("name", string.Empty);
			if (name.Length > 0) {
				SetDisplayName(name, PlayerPrefs.GetString("country_code", string.Empty));
			}
			if (PlayerPrefs.GetInt("aHighPlayer") > 0) {
				SubmitScore(MenuTopScores.TBL_ARCADE, PlayerPrefs.GetInt("aHighPlayer"));
			}
			if (PlayerPrefs.GetInt("taHighPlayer") > 0) {
				SubmitScore(MenuTopScores.TBL_TIME_ATTACK, PlayerPrefs.GetInt("taHighPlayer"));
			}
		}

		/// <summary>
		/// The country code goes first: MenuTopScores reads the first two letters as the flag.
		/// </summary>
		public void SetDisplayName(string name, string countryCode) {
			var request = new UpdateUserTitleDisplayNameRequest { DisplayName = countryCode + name };
			PlayFabClientAPI.UpdateUserTitleDisplayName(request, result => Debug.Log("Display name: " + result.DisplayName), OnError);
		}

		void OnGameOverThrowResolved() {
			SubmitScore(GameStateManager.GAME_MODE_ARCADE ? MenuTopScores.TBL_ARCADE : MenuTopScores.TBL_TIME_ATTACK, GameStateManager.score);
		}

		void SubmitScore(string table, int score) {
			var update = new StatisticUpdate { StatisticName = table, Value = score };
			var request = new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> { update } };
			PlayFabClientAPI.UpdatePlayerStatistics(request, result => { }, OnError);
		}

		/// <summary>
		/// Hands on the top max entries, then the player's own entry when it is not among them. The
		/// top score is kept as the world best that the game-over dialog shows.
		/// </summary>
		public void GetLeaderboard(bool isTimeAttack, int max, Action<List<PlayerLeaderboardEntry>> onSuccess, Action<bool> onFailed) {
			string table = isTimeAttack ? MenuTopScores.TBL_TIME_ATTACK : MenuTopScores.TBL_ARCADE;
			Action<PlayFabError> fail = error => {
				OnError(error);
				onFailed(isTimeAttack);
			};
			var request = new GetLeaderboardRequest { StatisticName = table, StartPosition = 0, MaxResultsCount = max };
			PlayFabClientAPI.GetLeaderboard(request, result => {
				List<PlayerLeaderboardEntry> scores = result.Leaderboard;
				if (scores.Count > 0) {
					PlayerPrefs.SetInt(isTimeAttack ? "taAll" : "aHighAll", scores[0].StatValue);
					PlayerPrefs.Flush();
				}
				string id = PlayerPrefs.GetString("id", string.Empty);
				if (scores.Exists(entry => entry.PlayFabId == id)) {
					onSuccess(scores);
					return;
				}
				var around = new GetLeaderboardAroundPlayerRequest { StatisticName = table, MaxResultsCount = 1 };
				PlayFabClientAPI.GetLeaderboardAroundPlayer(around, aroundResult => {
					scores.AddRange(aroundResult.Leaderboard);
					onSuccess(scores);
				}, fail);
			}, fail);
		}

		void OnError(PlayFabError error) {
			Debug.Log(error.GenerateErrorReport());
		}
	}
}
