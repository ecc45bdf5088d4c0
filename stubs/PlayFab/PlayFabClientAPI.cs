// A plain in-memory stand-in of the PlayFab server and client, written for running the game's scripts outside Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab {
	public static class PlayFabSettings { public static string TitleId; }

	public class PlayFabError {
		public string ErrorMessage;
		public string GenerateErrorReport() => ErrorMessage;
	}

	// Runs callbacks on a later frame; the queue dies with its GameObject.
	class PlayFabHttp : MonoBehaviour {
		static PlayFabHttp instance;
		List<(int frame, Action run)> queue = new();

		public static void Post(Action run) {
			if (instance == null) instance = new GameObject("PlayFabHttp").AddComponent<PlayFabHttp>();
			instance.queue.Add((Time.frameCount, run));
		}

		void Update() {
			var due = queue.FindAll(q => q.frame < Time.frameCount);
			queue.RemoveAll(due.Contains);
			foreach (var q in due) q.run();
		}
	}

	// One server per TitleId, kept in statics; one logged-in player at a time.
	public static class PlayFabClientAPI {
		class Player { public string Id, Title, Name; public Dictionary<string, (int value, long time)> Stats = new(); }

		static Dictionary<string, Dictionary<string, Player>> titles = new();
		static Player session;
		static long clock;

		/// <summary>
		/// A null TitleId counts here as a title named by the empty string, while the PlayFab SDK
		/// refuses any call until a title id is set.
		/// </summary>
		static string Title => PlayFabSettings.TitleId ?? "";
		static Dictionary<string, Player> Players => titles.TryGetValue(Title, out var t) ? t : titles[Title] = new();
		static Player Me => session?.Title == Title ? session : null;

		public static bool IsClientLoggedIn() => Me != null;

		static void Fail(Action<PlayFabError> fail, string error) => PlayFabHttp.Post(() => fail?.Invoke(new PlayFabError { ErrorMessage = error }));

		static void Reply<T>(Action<T> ok, Action<PlayFabError> fail, string error, Func<T> result) {
			if (Me == null) error = "Not logged in";
			if (error != null) { Fail(fail, error); return; }
			T r = result();
			PlayFabHttp.Post(() => ok?.Invoke(r));
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> ok, Action<PlayFabError> fail) {
			string id = request.CustomId ?? "";
			bool created = !Players.ContainsKey(id) && request.CreateAccount == true && id != "";
			if (created) Players[id] = new Player { Id = Guid.NewGuid().ToString("N")[..16].ToUpper(), Title = Title };
			if (!Players.TryGetValue(id, out Player p)) { Fail(fail, "User not found"); return; }
			PlayFabHttp.Post(() => {
				session = p;
				ok?.Invoke(new LoginResult { PlayFabId = p.Id, NewlyCreated = created });
			});
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> fail) {
			string name = request.DisplayName;
			// Only a null or empty name fails here; PlayFab also rejects names shorter than 3 or
			// longer than 25 characters and names another player of the title already has.
			Reply(ok, fail, string.IsNullOrEmpty(name) ? "Invalid display name" : null, () => {
				Me.Name = name;
				return new UpdateUserTitleDisplayNameResult { DisplayName = name };
			});
		}

		// Keeps the highest value; time ranks ties by who reached it first.
		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> ok, Action<PlayFabError> fail) {
			// Each statistic keeps its highest value here; in PlayFab the aggregation is set per
			// statistic and by default keeps the last value sent.
			Reply(ok, fail, null, () => {
				foreach (StatisticUpdate s in request.Statistics ?? new())
					if (s.StatisticName != null && (!Me.Stats.TryGetValue(s.StatisticName, out var old) || s.Value > old.value))
						Me.Stats[s.StatisticName] = (s.Value, ++clock);
				return new UpdatePlayerStatisticsResult();
			});
		}

		// Players with a value, best first, then `last` if it has none.
		static List<PlayerLeaderboardEntry> Board(string stat, Player last = null) {
			var ranked = Players.Values.Where(p => p.Stats.ContainsKey(stat))
				.OrderByDescending(p => p.Stats[stat].value).ThenBy(p => p.Stats[stat].time).ToList();
			if (last != null && !ranked.Contains(last)) ranked.Add(last);
			return ranked.Select((p, i) => new PlayerLeaderboardEntry {
				DisplayName = p.Name, PlayFabId = p.Id, Position = i, StatValue = p.Stats.GetValueOrDefault(stat).value
			}).ToList();
		}

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail) {
			string stat = request.StatisticName;
			Reply(ok, fail, stat == null ? "No statistic" : null, () => new GetLeaderboardResult {
				Leaderboard = Board(stat).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList()
			});
		}

		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> ok, Action<PlayFabError> fail) {
			string stat = request.StatisticName;
			Reply(ok, fail, stat == null ? "No statistic" : null, () => {
				var board = Board(stat, Me);
				int n = request.MaxResultsCount ?? 10, at = board.FindIndex(e => e.PlayFabId == Me.Id);
				int start = Math.Max(0, Math.Min(at - (n - 1) / 2, board.Count - n));
				return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(n).ToList() };
			});
		}
	}
}

namespace PlayFab.ClientModels {
	public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
	public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class UpdatePlayerStatisticsResult { }
	public class PlayerLeaderboardEntry { public string DisplayName, PlayFabId; public int Position, StatValue; }
	public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
	public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
	public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
