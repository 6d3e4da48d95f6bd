// The console host: does the Unity player's part for the scripts in src/. It builds the scene that
// is loaded, plays it frame by frame on the stand-in's Engine, hands the scripts the typed input
// and prints what the screen shows. It holds no game logic.
using System;
using System.Linq;
using UnityEngine;

public static class Player {
	public const float FrameTime = 0.02f;
	public static readonly string[] MenuSceneButtons = { "Play", "Company", "Quality", "Exit" };
	public static readonly string[] MainGameMenu = { "End", "Plane", "NewGame", "Resume", "Menu", "Exit", "Pause" };
	public static string level;
	/// <summary>GameManager's two inspector switches, set from the command line.</summary>
	public static bool IsDebug, GameEndTest;

	/// <summary>Empties the scene and builds the level's objects, as the player loads a scene file.</summary>
	public static void Load(string name) {
		Engine.Clear();
		level = name;
		if (name == "MenuScene") {
			button("Play", ButtonScript.ButtonTypes.MainMenuStart);
			button("Company", ButtonScript.ButtonTypes.CompanyURL);
			button("Quality", ButtonScript.ButtonTypes.QualitySelect);
			button("Exit", ButtonScript.ButtonTypes.Exit);
			return;
		}
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 10, 0);
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
		game.IsDebug = IsDebug;
		game.GameEndTest = GameEndTest;
		game.tiles = new Transform[15];
		for (int i = 0; i < 15; i++) {
			GameObject tile = new GameObject("Tile");
			tile.AddComponent<Collider>();
			tile.transform.localScale = new Vector3(1.9f, 0.2f, 1.9f);
			tile.SetActive(false);
			game.tiles[i] = tile.transform;
		}
		game.debugText = new GameObject("Debug").AddComponent<GUIText>();
		game.timeCounter = text("Time", "");
		game.recordCounter = text("Record", "");
		game.recordWord = text("RecordWord", "record");
		MenuScript menu = new GameObject("Menu Script").AddComponent<MenuScript>();
		menu.gameEndText = new GameObject("End").transform;
		menu.gameTransPlane = new GameObject("Plane").transform;
		menu.gameNewGameText = button("NewGame", ButtonScript.ButtonTypes.NewGame);
		menu.gameResumeText = button("Resume", ButtonScript.ButtonTypes.ResumeGame);
		menu.gameMenuText = button("Menu", ButtonScript.ButtonTypes.MainMenu);
		menu.gameExitText = button("Exit", ButtonScript.ButtonTypes.Exit);
		menu.gamePauseText = button("Pause", ButtonScript.ButtonTypes.PauseGame);
	}

	static Transform button(string name, ButtonScript.ButtonTypes type) {
		ButtonScript b = new GameObject(name).AddComponent<ButtonScript>();
		b.ButtonType = type;
		return b.transform;
	}

	static TextMesh text(string name, string value) {
		GameObject o = new GameObject(name);
		o.AddComponent<Renderer>();
		TextMesh t = o.AddComponent<TextMesh>();
		t.text = value;
		return t;
	}

	/// <summary>An active object of the scene by its name, or null.</summary>
	public static GameObject Find(string name) {
		return Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
	}

	/// <summary>The name of the tile that stands on that cell of the board, or null for the free cell.</summary>
	public static string TileAt(int row, int col) {
		GameObject tile = Engine.objects.FirstOrDefault(o => o.activeSelf && o.GetComponent<Collider>() != null && o.transform.position == new Vector3(2 * col, 0, -2 * row));
		return tile == null ? null : tile.name;
	}

	/// <summary>The level's buttons and menu objects that are shown.</summary>
	public static string[] Shown() {
		return (level == "MainGame" ? MainGameMenu : MenuSceneButtons).Where(n => Find(n) != null).ToArray();
	}

	/// <summary>Plays that many frames, loading a level as soon as a script asks for one.</summary>
	public static void Frames(int count) {
		for (int i = 0; i < count && !Application.quitRequested; i++) {
			Engine.Frame(FrameTime);
			if (Application.levelRequested != null) {
				Load(Application.levelRequested);
				Application.levelRequested = null;
			}
		}
	}

	/// <summary>Presses the mouse on a cell of the board and releases it one cell away.</summary>
	public static void Swipe(int row, int col, string direction) {
		Input.mousePosition = new Vector3(2 * col, -2 * row, 0);
		Input.leftButtonDown = true;
		Frames(1);
		Input.mousePosition.x += direction == "right" ? 2 : direction == "left" ? -2 : 0;
		Input.mousePosition.y += direction == "up" ? 2 : direction == "down" ? -2 : 0;
		Input.leftButtonUp = true;
	}

	/// <summary>Presses and releases a button that is shown; false when none is.</summary>
	public static bool Click(string name) {
		GameObject o = Find(name);
		if (o == null || o.GetComponent<ButtonScript>() == null) return false;
		o.SendMessage("OnMouseDown");
		o.SendMessage("OnMouseUp");
		return true;
	}

	static void Main(string[] args) {
		IsDebug = args.Contains("IsDebug");
		GameEndTest = args.Contains("GameEndTest");
		Load("MenuScene");
		Frames(1);
		show();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int row, col, frames = 25;
			float seconds;
			if (w.Length == 4 && w[0] == "swipe" && int.TryParse(w[1], out row) && int.TryParse(w[2], out col) && new[] { "up", "down", "left", "right" }.Contains(w[3]))
				Swipe(row, col, w[3]);
			else if (w.Length == 2 && w[0] == "click") {
				if (!Click(w[1])) Console.WriteLine("no button " + w[1] + " is shown");
			} else if (line.Trim() == "key escape")
				Input.keysDown.Add("escape");
			else if (line.Trim() == "background")
				foreach (GameObject o in Engine.objects.ToList()) o.SendMessage("OnApplicationPause", true);
			else if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], out seconds))
				frames = (int)Math.Round(seconds / FrameTime);
			else {
				Console.WriteLine("commands: swipe ROW COL up|down|left|right, click NAME, key escape, background, wait SECONDS");
				continue;
			}
			Frames(frames);
			show();
		}
	}

	static void show() {
		if (Application.openedURL != null) Console.WriteLine("opened " + Application.openedURL);
		Application.openedURL = null;
		if (Application.quitRequested) {
			Console.WriteLine("the game quits");
			Environment.Exit(0);
		}
		if (level == "MainGame") {
			for (int row = 0; row < 4; row++)
				Console.WriteLine(string.Concat(Enumerable.Range(0, 4).Select(col => (TileAt(row, col) ?? ".").PadLeft(3))));
			Console.WriteLine("time " + Find("Time").GetComponent<TextMesh>().text);
			if (Find("Record").GetComponent<Renderer>().enabled) Console.WriteLine(Find("RecordWord").GetComponent<TextMesh>().text + " " + Find("Record").GetComponent<TextMesh>().text);
			GUIText debug = Find("Debug").GetComponent<GUIText>();
			if (debug.enabled) Console.WriteLine("debug " + debug.text);
		}
		Console.WriteLine("shown: " + string.Join(" ", Shown()));
	}
}
