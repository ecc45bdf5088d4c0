using System;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

// The engine stand-in and the game keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from empty prefs and an empty server, and plays the start's scene through the
/// start's own input.
/// </summary>
public abstract class SceneTest : IDisposable {
	protected readonly Player player = new Player();
	readonly string prefs = Path.Combine(Path.GetTempPath(), "basketball-tests", Guid.NewGuid().ToString());

	protected SceneTest() {
		Application.persistentDataPath = prefs;
		PlayFabSettings.TitleId = Guid.NewGuid().ToString();
	}

	public void Dispose() {
		Host.Load(delegate { });
		if (Directory.Exists(prefs)) {
			Directory.Delete(prefs, true);
		}
	}

	protected void Load() {
		GameScene.Load();
		player.Wait(0.5f);
	}

	/// <summary>
	/// A player who has a name and has seen the tutorial, at the menu.
	/// </summary>
	protected void LoadPastFirstStart() {
		PlayerPrefs.SetBool("isFirstStart", false);
		PlayerPrefs.SetBool("hMode", false);
		PlayerPrefs.SetString("name", "Sam");
		Load();
	}

	/// <summary>
	/// From the menu into a game of the given mode, until the ready animation has started it.
	/// </summary>
	protected void StartGame(bool arcade = true) {
		Do("Play");
		if (!arcade) {
			Do("ModeNext");
		}
		Do("Go");
		player.Wait(2f);
	}

	protected void Do(string line) {
		player.Do(line);
	}

	/// <summary>
	/// A drag from the ball in hand that throws it through the net after flight seconds (the
	/// start's throw: 3 units/s a unit dragged).
	/// </summary>
	protected Vector2 Aim(float flight = 1.4f) {
		Vector2 ball = Player.BallInHand().transform.position;
		var velocity = new Vector2((GameScene.NET.x - ball.x) / flight, (GameScene.NET.y - ball.y) / flight + 4.905f * flight);
		return -velocity / 3f;
	}

	protected void ThrowAtNet(float flight = 1.4f) {
		Vector2 drag = Aim(flight);
		Assert.True(player.Throw(drag.x, drag.y));
	}

	protected void Miss() {
		Assert.True(player.Throw(0f, 0.5f));
		player.Wait(2f);
	}

	// Three misses, and the game-over dialog is shown.
	protected void LoseAllLives() {
		Miss();
		Miss();
		Miss();
		player.Wait(1f);
	}

	protected static T Find<T>(string name) where T : Component {
		return Resources.FindObjectsOfTypeAll<T>().First(c => c.name == name);
	}

	// The text of the shown label of that name, or null.
	protected static string Shown(string name) {
		Text text = Resources.FindObjectsOfTypeAll<Text>().FirstOrDefault(t => t.name == name && t.isActiveAndEnabled);
		return text == null ? null : text.text;
	}

	protected static bool IsShown(string name) {
		return Resources.FindObjectsOfTypeAll<Transform>().Any(t => t.name == name && t.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Another player on the server, added through the client as the game would.
	/// </summary>
	protected static void AddPlayer(string id, string displayName, int arcadeScore) {
		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = id, CreateAccount = true }, null, null);
		Host.Frame();
		PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, null, null);
		var update = new StatisticUpdate { StatisticName = "Arcade", Value = arcadeScore };
		PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new() { update } }, null, null);
		Host.Frame();
	}
}
