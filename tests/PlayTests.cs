/*
 * Plays whole games through the scene's own buttons and mouse drags: the tutorial, throwing,
 * lives, scoring and streaks, both timed modes, pause and game over. Each test advances with
 * player.Wait or Host.Frame, then reads the shown labels and GameStateManager's statics.
 */
using System.Linq;
using com.telvania;
using UnityEngine;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class PlayTests : SceneTest {
	static bool DotsShown() {
		// The aim dots are clones named Dot(Clone) and count only while active.
		return Resources.FindObjectsOfTypeAll<SpriteRenderer>().Any(r => r.name == "Dot(Clone)" && r.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheFirstGameRunsTheTutorialUntilItsButtonStartsTheGame() {
		// hMode is left unset, unlike in LoadPastFirstStart, so the tutorial runs.
		PlayerPrefs.SetBool("isFirstStart", false);
		Load();
		Do("Play");
		Do("Go");
		player.Wait(1f);
		Assert.True(Find<CanvasGroup>("Tip1").alpha > 0f);
		Assert.NotNull(Player.BallInHand());
		// With no input, throwCount reaches 1 and Tip4 is fully shown.
		player.Wait(9f);
		Assert.Equal(1, GameStateManager.throwCount);
		Assert.Equal(1f, Find<CanvasGroup>("Tip4").alpha);
		player.Wait(4f);
		Assert.NotNull(Player.BallInHand());

		Do("GotIt");
		Assert.False(PlayerPrefs.GetBool("hMode", true));
		player.Wait(3f);
		Assert.False(GameStateManager.isInHelpMode);
		Assert.True(GameStateManager.isGameActive);
		Assert.Equal("0", Shown("Score"));
		Assert.Equal("3", Shown("Lives"));
		ThrowAtNet();
		player.Wait(2f);
		Assert.Equal("1", Shown("Score"));
	}

	[Fact]
	public void ADragFromTheBallThrowsItAgainstTheDragAtACappedSpeed() {
		LoadPastFirstStart();
		StartGame();
		Ball ball = Player.BallInHand();
		Vector2 from = ball.transform.position;
		// A drag that starts 2 units off the ball throws nothing.
		Host.MouseDown(from + new Vector2(2f, 0f));
		Host.Frame();
		Host.MouseUp(from + new Vector2(3f, 0f));
		Host.Frame();
		Assert.True(ball.rigidBody.isKinematic);

		Host.MouseDown(from);
		Host.Frame();
		Host.MouseMove(from + new Vector2(1f, 0f));
		Host.Frame();
		Assert.True(DotsShown());
		Host.MouseUp(from + new Vector2(1f, 0f));
		Host.Frame();
		// A 1-unit drag to the right gives (-3, 0): 3 units/s per unit dragged, against the drag.
		Assert.True(ball.rigidBody.velocity == new Vector2(-3f, 0f));
		Assert.False(DotsShown());
		Assert.Equal(1, GameStateManager.throwCount);
		Assert.Null(Player.BallInHand());
		player.Wait(0.2f);

		ball = Player.BallInHand();
		// A 10-unit drag down would give 30 units/s, but the speed comes out at the cap of 15.
		Assert.True(player.Throw(0f, -10f));
		Assert.True(ball.rigidBody.velocity == new Vector2(0f, 15f));
	}

	[Fact]
	public void TheLastLifeGetsNoNextBallUntilItsThrowEndsTheGame() {
		LoadPastFirstStart();
		StartGame();
		Miss();
		Miss();
		Assert.Equal("1", Shown("Lives"));
		// This is the last life. No ball follows the throw, and its end brings game over.
		Assert.True(player.Throw(0f, 0.5f));
		player.Wait(0.3f);
		Assert.Null(Player.BallInHand());
		player.Wait(3f);
		Assert.Equal(0, GameStateManager.livesLeft);
		Assert.False(GameStateManager.isGameActive);
		Assert.True(IsShown("GameOverDialog"));
	}

	[Fact]
	public void OnlyABallFallingThroughTheNetScoresAndBasketsInARowMakeTheStreak() {
		LoadPastFirstStart();
		StartGame();
		// The vertical speed at the net is (NET.y − ball.y)/flight − 4.905·flight, so a 0.4 s
		// flight arrives with more upward speed than the 1.4 s default, and it must not score.
		ThrowAtNet(0.4f);
		player.Wait(2.5f);
		Assert.Equal("0", Shown("Score"));

		ThrowAtNet();
		player.Wait(2f);
		Assert.Equal("1", Shown("Score"));
		Assert.True(Find<Animator>("FrontNet").GetBool("Score") && Find<Animator>("BackNet").GetBool("Score"));
		Assert.Equal("GAME_FALL_THROUGH_NET", SoundManager.Instance.audioSource.clip.name);
		ThrowAtNet();
		player.Wait(2f);
		// The miss breaks the streak, so the next basket makes the score 3 but leaves the best
		// streak at 2.
		Assert.Equal(2, GameStateManager.bestStreak);
		Miss();
		ThrowAtNet();
		player.Wait(2f);
		Assert.Equal("3", Shown("Score"));
		Assert.Equal(2, GameStateManager.bestStreak);
	}

	[Fact]
	public void ArcadeMissesCostLivesAndEveryThrowResetsTheClockWhichWaitsOnTheLastLife() {
		LoadPastFirstStart();
		StartGame();
		Assert.Equal("3", Shown("Lives"));
		Miss();
		Assert.Equal("2", Shown("Lives"));
		Miss();
		player.Wait(3f);
		// The throw resets the clock, which then reads 24 and 23; 26 more seconds run it out.
		Assert.Equal("19", Shown("Time"));
		ThrowAtNet();
		player.Wait(1.5f);
		Assert.Equal("24", Shown("Time"));
		player.Wait(1.5f);
		Assert.Equal("23", Shown("Time"));

		player.Wait(26f);
		Assert.True(IsShown("GameOverDialog"));
		Assert.Equal("1", Shown("ScoreValue"));
	}

	[Fact]
	public void TimeAttackCountsDownFromShootDurationWithoutLives() {
		LoadPastFirstStart();
		StartGame(arcade: false);
		Assert.False(IsShown("LivesPanel"));
		// The label is still white at 09 and turns red, with the tick sound, at 05.
		Assert.Equal("29", Shown("Time"));
		player.Wait(20f);
		Assert.Equal("09", Shown("Time"));
		Assert.Equal(Color.white, Find<Gradient>("Time").vertex2);
		player.Wait(4f);
		Assert.Equal("05", Shown("Time"));
		Assert.Equal(Color.red, Find<Gradient>("Time").vertex2);
		Assert.Equal("GAME_TICK_TOCK", SoundManager.Instance.audioSource.clip.name);
		player.Wait(8f);
		Assert.True(IsShown("GameOverDialog"));

		Do("Menu");
		player.Wait(2f);
		Do("Play");
		// The picker stays on time attack, so ModePrev steps back to arcade.
		Do("ModePrev");
		Do("Go");
		player.Wait(2f);
		Assert.True(IsShown("LivesPanel"));
		Assert.Equal("3", Shown("Lives"));
	}

	[Fact]
	public void PauseStopsTheClockAndTheInputAndItsMenuRestartsOrLeaves() {
		LoadPastFirstStart();
		StartGame();
		Vector2 from = Player.BallInHand().transform.position;
		Host.MouseDown(from);
		Host.Frame();
		Host.MouseMove(from + new Vector2(1f, 0f));
		Host.Frame();
		Do("Pause");
		// Pausing mid-drag hides the dots, the clock holds, and a release while paused throws
		// nothing.
		Assert.False(DotsShown());
		string time = Shown("Time");
		player.Wait(3f);
		Assert.Equal(time, Shown("Time"));
		Host.MouseUp(from + new Vector2(1f, 0f));
		Host.Frame();
		Assert.Equal(0, GameStateManager.throwCount);

		Do("Resume");
		player.Wait(1f);
		Assert.NotEqual(time, Shown("Time"));
		ThrowAtNet();
		player.Wait(2f);
		Assert.Equal("1", Shown("Score"));

		Do("Pause");
		Do("Restart");
		player.Wait(2f);
		Assert.Equal("0", Shown("Score"));
		Assert.True(GameStateManager.isGameActive);
		Assert.False(IsShown("GameOverDialog"));
		Miss();
		Assert.Equal("2", Shown("Lives"));

		Do("Pause");
		Do("Leave");
		player.Wait(2f);
		Assert.True(IsShown("Menu"));
		Assert.False(IsShown("GameOverDialog"));
	}

	[Fact]
	public void GameOverShowsTheScoresSavesTheStatsAndTakesOneClick() {
		LoadPastFirstStart();
		StartGame();
		ThrowAtNet();
		player.Wait(2f);
		LoseAllLives();
		Assert.Equal("1", Shown("ScoreValue"));
		Assert.Equal("1", Shown("BestValue"));
		// With an empty server the world value shows ???. The first basket is a new best, shown in
		// yellow with the player trophy.
		Assert.Equal("???", Shown("WorldValue"));
		Assert.Equal(Color.yellow, Find<UnityEngine.UI.Text>("BestValue").color);
		Assert.True(IsShown("PlayerTrophy"));
		Assert.False(IsShown("WorldTrophy"));
		// totalThrows is 4: the basket plus three misses.
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 4 }, new[] { "totalScore", "uHighScore", "longestStreak", Keys.TOTAL_GAME_COUNT, Keys.ARCADE_GAME_COUNT, "totalThrows" }.Select(key => PlayerPrefs.GetInt(key)));

		// A double press of Again starts only one game.
		player.Press("Again");
		player.Press("Again");
		player.Wait(2.5f);
		Assert.False(IsShown("GameOverDialog"));
		Assert.Single(Resources.FindObjectsOfTypeAll<Ball>(), b => b.gameObject.activeInHierarchy);
		Assert.Equal("0", Shown("Score"));
		Assert.Equal("3", Shown("Lives"));
	}
}
