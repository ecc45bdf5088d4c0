/*
 * End-to-end tests that drive the menu scene through inherited helpers: each test loads the scene,
 * presses named controls, lets game time pass with player.Wait, then checks shown text,
 * PlayerPrefs values and scene objects. Leaderboard tests first seed players through Host.Load and
 * AddPlayer, so the scores views and the world best read that data. Board checks go through Rows
 * and Background, which scan every ScoreElement, inactive ones included.
 */
using System.Collections.Generic;
using System.Linq;
using com.telvania;
using com.telvania.view;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MenuTests : SceneTest {
	/// <summary>
	/// Throws if the child or its Text component is missing, so a renamed label fails loudly
	/// instead of comparing as empty.
	/// </summary>
	static string Text(Component parent, string child) {
		return parent.transform.Find(child).GetComponent<Text>().text;
	}

	// Rank, name, points and flag of each row that shows a player.
	static string[] Rows() {
		// FindObjectsOfTypeAll also returns inactive objects. The name filter keeps only
		// instantiated rows, and the empty-Rank filter drops rows without a player. Each row
		// becomes "rank name points flag", e.g. "1 Ann 9 US".
		return Resources.FindObjectsOfTypeAll<ScoreElement>().Where(row => row.name == "Row(Clone)" && Text(row, "Rank") != "")
			.Select(row => string.Join(" ", Text(row, "Rank"), Text(row, "Name"), Text(row, "Points"), row.transform.Find("Flag").GetComponent<Image>().sprite.name)).ToArray();
	}

	static Color Background(string name) {
		// Only active rows count, so a hidden row with the same name is skipped. First throws when
		// no row matches. The highlighted player's row is yellow.
		return Resources.FindObjectsOfTypeAll<ScoreElement>().First(row => Text(row, "Name") == name && row.gameObject.activeInHierarchy).GetComponent<Image>().color;
	}

	[Fact]
	public void FirstStartTakesALanguageForGoodAndANameThatPassesTheChecks() {
		Load();
		Assert.True(IsShown("LanguageView"));
		Do("Deutsch");
		player.Wait(1f);
		Assert.Equal("Wie heißt du?", Shown("NameTitle"));
		// One letter is below the two-letter minimum. Save stays unusable until the message is
		// dismissed with Ok.
		Do("type A");
		Do("Save");
		Assert.Equal("Dein Name braucht mindestens 2 Buchstaben.", Shown("Message"));
		Assert.False(player.Press("Save"));
		Do("Ok");
		Assert.True(Find<InputField>("NameField").interactable);
		Do("type Shithead");
		Do("Save");
		Assert.Equal("Bitte wähle einen anderen Namen.", Shown("Message"));
		Do("Ok");
		Do("Back");
		player.Wait(1f);
		Assert.True(IsShown("LanguageView"));
		Assert.False(IsShown("NameView"));

		Do("Deutsch");
		player.Wait(1f);
		Do("type Sam");
		Do("Save");
		player.Wait(0.5f);
		Assert.True(IsShown("Menu"));
		Assert.Equal("Sam", PlayerPrefs.GetString("name"));

		// Reloading skips the language view, so the German choice persisted.
		Load();
		Assert.False(IsShown("LanguageView"));
		Assert.Equal("Hauptmenü", Shown("MenuTitle"));
	}

	[Fact]
	public void TheGameDialogPagesScenesAndModesAndPlaysTheLastChoice() {
		LoadPastFirstStart();
		Do("Play");
		// Only active labels are listed, giving the current scene and mode in that order.
		Assert.Equal(new[] { "Playground", "Arcade" }, Resources.FindObjectsOfTypeAll<Text>().Where(t => t.name == "Label" && t.isActiveAndEnabled).Select(t => t.text));
		// Playground is the first scene and Beach the last, so paging past either end is refused.
		Assert.False(player.Press("ScenePrev"));
		Do("SceneNext");
		Do("ModeNext");
		Assert.False(player.Press("SceneNext"));
		Do("Go");
		player.Wait(2f);
		Assert.False(GameStateManager.GAME_MODE_ARCADE);
		Assert.Equal("Beach", Find<SpriteRenderer>("Background").sprite.name);
		Assert.True(GameStateManager.isGameActive);

		Do("Pause");
		Do("Leave");
		player.Wait(2f);
		Do("Play");
		// The dialog reopens on the last choice.
		Assert.Equal(new[] { "Beach", "Time Attack" }, Resources.FindObjectsOfTypeAll<Text>().Where(t => t.name == "Label" && t.isActiveAndEnabled).Select(t => t.text));
	}

	[Fact]
	public void BallsShowTheirStateFromTheStatsAndTheSelectedOneIsThrown() {
		// Set before loading, so the ball states read a streak of 3.
		PlayerPrefs.SetInt("longestStreak", 3);
		LoadPastFirstStart();
		Do("Balls");
		Assert.Equal(new[] { "Selected", "Reach a high score of 5", "Available" }, new[] { "Classic", "HighScore", "Streak" }.Select(ball => Find<BallElement>(ball).ballText.text));
		Assert.False(player.Press("HighScore"));
		Do("Streak");
		Assert.Equal("Selected", Find<BallElement>("Streak").ballText.text);
		Assert.Equal("Available", Find<BallElement>("Classic").ballText.text);
		// 2 is Streak's position in the order Classic, HighScore, Streak.
		Assert.Equal(2, PlayerPrefs.GetInt("lball"));
		Do("CloseBalls");
		StartGame();
		Assert.Equal("Streak", Player.BallInHand().spriteRenderer.sprite.name);
	}

	[Fact]
	public void ABallThatAGameUnlocksLightsTheMenuGlowOnce() {
		LoadPastFirstStart();
		Assert.False(IsShown("BallGlow"));
		StartGame();
		// Losing the first game unlocks a ball, which lights the glow on return.
		LoseAllLives();
		Do("Menu");
		player.Wait(2f);
		Assert.True(IsShown("BallGlow"));
		StartGame();
		Do("Pause");
		Do("Leave");
		player.Wait(2f);
		// The glow is gone after the next game, so it shows only once per unlock.
		Assert.False(IsShown("BallGlow"));
	}

	[Fact]
	public void TheBoardShowsFlagsAndTheHighlightedPlayerAndKeepsItUntilANewScore() {
		Host.Load(delegate { });
		AddPlayer("ann", "USAnn", 9);
		AddPlayer("bob", "Bob", 5);
		LoadPastFirstStart();
		player.Press("Scores");
		Assert.True(IsShown("Loader"));
		player.Wait(0.5f);
		Assert.False(IsShown("Loader"));
		// The first two characters of a display name choose the flag. "USAnn" shows as Ann with
		// US, and "Bob" shows as b with an unknown flag. The local player without a score comes
		// third as ANONYMOUS.
		Assert.Equal(new[] { "1 Ann 9 US", "2 b 5 Unknown", "3 ANONYMOUS 0 Unknown" }, Rows());
		Assert.Equal(Color.yellow, Background("ANONYMOUS"));
		Assert.NotEqual(Color.yellow, Background("Ann"));

		Do("CloseScores");
		// Without a new score the board is not fetched again, so no loader appears.
		player.Press("Scores");
		Assert.False(IsShown("Loader"));
		Do("CloseScores");
		StartGame();
		ThrowAtNet();
		player.Wait(2f);
		Do("Pause");
		Do("Leave");
		player.Wait(2f);
		// A new score makes the next visit fetch again.
		player.Press("Scores");
		Assert.True(IsShown("Loader"));
	}

	[Fact]
	public void APlayerOutsideTheTopIsPinnedBelowAndAFailedFetchShowsTheError() {
		Host.Load(delegate { });
		// 50 players scoring 100 down to 51 fill the top, so the local 0 lands at rank 51.
		for (int i = 0; i < 50; i++) {
			AddPlayer("p" + i, "GBPlayer" + i, 100 - i);
		}
		LoadPastFirstStart();
		Do("Scores");
		Assert.Equal(50, Rows().Length);
		Assert.True(IsShown("MyRow"));
		Assert.Equal("51", Text(Find<ScoreElement>("MyRow"), "Rank"));
		Assert.Equal(Color.yellow, Background("ANONYMOUS"));
		// A short board without the player's entry pins nothing and throws nothing.
		var shortBoard = new List<PlayerLeaderboardEntry> { new PlayerLeaderboardEntry { DisplayName = "USAnn", PlayFabId = "ann", StatValue = 9 } };
		Find<MenuTopScores>("Board").UpdateScores(shortBoard);
		Assert.Equal(new[] { "1 Ann 9 US" }, Rows());

		// An unknown title id makes the next fetch fail.
		PlayFabSettings.TitleId = "another title";
		Do("TimeAttackTab");
		Assert.True(IsShown("Error"));
		Assert.False(IsShown("Loader"));
	}

	[Fact]
	public void TheServerGetsThePendingNameAndTheScoreAndGivesTheWorldBest() {
		Host.Load(delegate { });
		AddPlayer("ann", "USAnn", 7);
		// The country code prefixes the pending name, giving "DESam".
		PlayerPrefs.SetString("country_code", "DE");
		LoadPastFirstStart();
		StartGame();
		ThrowAtNet();
		player.Wait(2f);
		LoseAllLives();
		// Ann's 7 beats the player's 1, so 7 is the world best.
		Assert.Equal("7", Shown("WorldValue"));
		Assert.Equal(7, PlayerPrefs.GetInt("aHighAll"));

		List<PlayerLeaderboardEntry> board = null;
		PlayfabManager.Instance.GetLeaderboard(false, 10, scores => board = scores, null);
		player.Wait(0.1f);
		Assert.Equal(new[] { "USAnn 7", "DESam 1" }, board.Select(entry => entry.DisplayName + " " + entry.StatValue));
		Assert.Equal(PlayerPrefs.GetString("id"), board[1].PlayFabId);
	}

	[Fact]
	public void TheBackKeyGoesToTheCurrentViewOnlyWhileNoViewMoves() {
		LoadPastFirstStart();
		Do("Scores");
		Host.PressBack();
		Host.Frame();
		// This second press comes while the scores view is still moving, so it is ignored and only
		// one view change happens.
		Host.PressBack();
		Host.Frame();
		player.Wait(1f);
		Assert.False(IsShown("ScoresView"));
		// A closed view rests at y -10. Reopening brings it back to 0.
		Assert.Equal(-10f, Find<Transform>("ScoresView").localPosition.y);
		Do("Scores");
		Assert.Equal(0f, Find<Transform>("ScoresView").localPosition.y);
	}
}
