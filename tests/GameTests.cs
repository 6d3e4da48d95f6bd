/*
 * Drives the scripts through the example host's Player as the console does, but asserts on its
 * state rather than printed text. start gives each test a fresh PlayerPrefs file and cleared
 * Application flags, then loads a level and plays one frame. The helpers then step frames, and the
 * asserts read the board cells, the static GameManager.currentStage and the names Player.Shown
 * lists. Engine.objects, Input, Application, Time.timeScale and the game events are all static and
 * carry over from one test to the next, so each test must reset what it touches.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Plays the scripts in the scenes that the example builds; one class, so one test at a time.</summary>
public class GameTests {
	static readonly string[] pauseLayout = { "Plane", "NewGame", "Resume", "Menu", "Exit" };

	/// <summary>Loads the level with PlayerPrefs in a file of the test's own, and plays its first frame.</summary>
	static void start(string level, bool gameEndTest = false, float record = 0) {
		// A new file per call means no test reads a record another saved, and the changed path
		// makes PlayerPrefs reload, so the SetFloat below lands in an empty table.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		if (record > 0) PlayerPrefs.SetFloat("record", record);
		// Player.Frames stops while quitRequested is set, so a quit left over from an earlier test
		// would freeze this one.
		Application.quitRequested = false;
		Application.openedURL = null;
		Player.GameEndTest = gameEndTest;
		Player.Load(level);
		Player.Frames(1);
	}

	static void swipe(int row, int col, string direction) {
		Player.Swipe(row, col, direction);
		// 25 frames at 0.02 s give half a second. Player.Swipe has already played the press frame
		// and leaves the release for the first of these frames.
		Player.Frames(25);
	}

	static void key(string name) {
		Input.keysDown.Add(name);
		Player.Frames(1);
	}

	static string text(string name) { return Player.Find(name).GetComponent<TextMesh>().text; }

	static string[] board() {
		// Cell i is row i / 4 and column i % 4. For example, i = 14 is row 3, column 2, and index
		// 15 is the bottom-right cell.
		return Enumerable.Range(0, 16).Select(i => Player.TileAt(i / 4, i % 4)).ToArray();
	}

	[Fact]
	public void NewGameDealsFifteenTilesWithTheLastCellFree() {
		start("MainGame");
		// Both sides are sorted as strings ("10" before "2"), so only the set of names is
		// compared.
		Assert.Equal(Enumerable.Range(0, 15).Select(i => i.ToString()).OrderBy(n => n), board().Take(15).OrderBy(n => n));
		Assert.Null(board()[15]);
		Assert.Equal(GameManager.GameStages.Started, GameManager.currentStage);
		Assert.Equal(new[] { "Pause" }, Player.Shown());
	}

	[Fact]
	public void EveryDealCanBeSolved() {
		for (int deal = 0; deal < 30; deal++) {
			start("MainGame");
			int[] order = board().Take(15).Select(int.Parse).ToArray();
			// This counts the pairs that stand in the wrong order. With the free cell at the
			// bottom right, a 15-puzzle can be solved only when that count is even.
			int inversions = Enumerable.Range(0, 15).Sum(i => order.Skip(i + 1).Count(later => later < order[i]));
			Assert.Equal(0, inversions % 2);
		}
	}

	[Fact]
	public void SwipeSlidesOnlyATileBesideTheFreeCell() {
		start("MainGame", gameEndTest: true);
		Player.Swipe(3, 2, "right");
		Player.Frames(2);
		// A tile that is still sliding matches no cell in TileAt, so after two frames neither end
		// cell holds it.
		Assert.Null(Player.TileAt(3, 3));
		Player.Frames(23);
		Assert.Equal("14", Player.TileAt(3, 3));
		swipe(2, 2, "down");
		Assert.Equal("10", Player.TileAt(3, 2));
		swipe(3, 2, "up");
		Assert.Equal("10", Player.TileAt(2, 2));
		string[] before = board();
		// The free cell is back at row 3, column 2. These four swipes go off the board, onto a
		// tile, nowhere, and from the free cell itself, so none may move anything.
		swipe(0, 0, "up");
		swipe(3, 3, "up");
		swipe(0, 1, "none");
		swipe(3, 2, "right");
		Assert.Equal(before, board());
	}

	[Fact]
	public void SolvingEndsTheGameAndStoresTheTime() {
		start("MainGame", gameEndTest: true);
		// Fifty frames are one second at 0.02 s each, played before the two solving swipes.
		Player.Frames(50);
		swipe(3, 2, "right");
		swipe(3, 3, "left");
		Assert.Equal(GameManager.GameStages.Ended, GameManager.currentStage);
		Assert.Equal(new[] { "End", "Plane", "NewGame", "Menu", "Exit" }, Player.Shown());
		Assert.True(File.Exists(PlayerPrefs.path));
		Assert.InRange(PlayerPrefs.GetFloat("record", 0), 1f, 2f);
		Assert.Equal("00:00:01", text("Record"));
		Assert.Equal("00:00:01", text("Time"));
		Assert.True(Player.Find("Record").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void GameStartAndGameOverAreRaised() {
		int started = 0, over = 0;
		// The events are static, so the handlers are removed in finally; otherwise they would keep
		// counting in later tests.
		GameEventManager.GameEvent onStart = () => started++, onOver = () => over++;
		GameEventManager.GameStart += onStart;
		GameEventManager.GameOver += onOver;
		try {
			start("MainGame", gameEndTest: true);
			swipe(3, 2, "right");
			Assert.Equal((1, 0), (started, over));
			swipe(3, 3, "left");
			Assert.Equal((1, 1), (started, over));
		} finally {
			GameEventManager.GameStart -= onStart;
			GameEventManager.GameOver -= onOver;
		}
	}

	[Fact]
	public void RecordShowsAtTheStartAndOnlyAShorterTimeReplacesIt() {
		start("MainGame");
		Assert.False(Player.Find("Record").GetComponent<Renderer>().enabled);
		Assert.False(Player.Find("RecordWord").GetComponent<Renderer>().enabled);
		// 3725 s is 1 h 2 min 5 s, shown as 01:02:05.
		start("MainGame", gameEndTest: true, record: 3725);
		Assert.Equal("01:02:05", text("Record"));
		// Each swipe plays 26 frames (0.52 s), so any solve here takes longer than 0.5 s, and the
		// stored record must stay 0.5.
		start("MainGame", gameEndTest: true, record: 0.5f);
		swipe(3, 2, "right");
		swipe(3, 3, "left");
		Assert.Equal(GameManager.GameStages.Ended, GameManager.currentStage);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("record", 0));
	}

	[Fact]
	public void TimerCountsOnlyWhilePlaying() {
		start("MainGame");
		// 110 frames are 2.2 s, shown as 00:00:02. The 100 frames played after pausing must leave
		// the text unchanged.
		Player.Frames(110);
		Assert.Equal("00:00:02", text("Time"));
		key("escape");
		Player.Frames(100);
		Assert.Equal("00:00:02", text("Time"));
	}

	[Fact]
	public void EscapeAndBackgroundPauseAndEscapeResumesOrQuits() {
		start("MainGame", gameEndTest: true);
		key("escape");
		Assert.Equal(GameManager.GameStages.Paused, GameManager.currentStage);
		Assert.Equal(pauseLayout, Player.Shown());
		key("escape");
		Assert.Equal(GameManager.GameStages.Started, GameManager.currentStage);
		Assert.Equal(new[] { "Pause" }, Player.Shown());
		Player.Find("GameManager").SendMessage("OnApplicationPause", true);
		Assert.Equal(GameManager.GameStages.Paused, GameManager.currentStage);
		Assert.Equal(pauseLayout, Player.Shown());
		key("escape");
		swipe(3, 2, "right");
		swipe(3, 3, "left");
		Assert.False(Application.quitRequested);
		// After the solve, the test expects escape to quit rather than pause.
		key("escape");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ButtonsActOnceTheirAnimationIsOver() {
		start("MainGame");
		// With timeScale at zero, the test expects the pause click to act within 25 frames, and
		// Resume to set timeScale back to 1.
		Time.timeScale = 0;
		Player.Click("Pause");
		Player.Frames(1);
		Assert.Equal(GameManager.GameStages.Started, GameManager.currentStage);
		Player.Frames(24);
		Assert.Equal(GameManager.GameStages.Paused, GameManager.currentStage);
		Assert.Equal(pauseLayout, Player.Shown());
		GameObject resume = Player.Find("Resume");
		// The pointer leaves between press and release, so the release is expected not to count as
		// a click.
		resume.SendMessage("OnMouseDown");
		resume.SendMessage("OnMouseExit");
		resume.SendMessage("OnMouseUp");
		Player.Frames(25);
		Assert.Equal(GameManager.GameStages.Paused, GameManager.currentStage);
		Player.Click("Resume");
		Player.Frames(25);
		Assert.Equal((GameManager.GameStages.Started, 1f), (GameManager.currentStage, Time.timeScale));
		Assert.Equal(new[] { "Pause" }, Player.Shown());
		GameObject manager = Player.Find("GameManager");
		Player.Click("Pause");
		Player.Frames(25);
		Player.Click("NewGame");
		Player.Frames(25);
		// NewGame reloads the level, so a different GameManager object must now be found.
		Assert.NotSame(manager, Player.Find("GameManager"));
		Player.Click("Pause");
		Player.Frames(25);
		Player.Click("Menu");
		Player.Frames(25);
		Assert.Equal("MenuScene", Player.level);
		Player.Click("Company");
		Player.Frames(25);
		Assert.StartsWith("https://", Application.openedURL);
		Player.Click("Play");
		Player.Frames(25);
		Assert.Equal("MainGame", Player.level);
		// While playing, only Pause is shown, so Click finds no active Exit and nothing quits
		// until the pause layout is up.
		Player.Click("Exit");
		Player.Frames(25);
		Assert.False(Application.quitRequested);
		Player.Click("Pause");
		Player.Frames(25);
		Player.Click("Exit");
		Player.Frames(25);
		Assert.True(Application.quitRequested);
	}
}
