/*
 * Tests the end of a level: catching and moving flies, the exit pulling the frog in, the success
 * screen's tally, and the saved score and logged events. It also covers keeping only a better
 * result, the season trophy, and pause, resume and restart. Success loads the success screen for a
 * given result; when kept is false it reuses the managers and prefs built earlier, so successive
 * results are compared with each other. PauseLevel builds a level with pause, restart and resume
 * buttons. After reads logged event lines back from the console text.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LevelEndTests {
	/// <summary>The success screen after a level whose result is given, with the kept managers.</summary>
	static PlayerPrefsScript Success(string level, int flys, int startJumps, int endJumps, float endTime, bool kept = true) {
		// Only the first Success call in a test builds the kept managers. Later calls pass kept as
		// false, so the best result stored by the previous call survives.
		if (kept) Host.Build(Scenes.Kept);
		Host.Register("Success_Layer", Scenes.Success);
		PlayerPrefsScript prefs = Scene.Prefs();
		prefs.SetActiveLevelData(new PlayerPrefsScript.ActiveLevelData { Name = level, Flys = flys, StartJumps = startJumps, EndJumps = endJumps, EndTime = endTime });
		Host.Load("Success_Layer");
		return prefs;
	}

	/// <summary>The end of the first console line that starts so.</summary>
	static string After(StringWriter console, string start) {
		// Splits on '\n', and TrimEnd drops any trailing '\r'. Returns null when no line starts
		// with start.
		foreach (string line in console.ToString().Split('\n'))
			if (line.StartsWith(start)) return line.Substring(start.Length).TrimEnd();
		return null;
	}

	static string Text(string name) {
		return GameObject.Find(name).GetComponent<tk2dTextMesh>().text;
	}

	/// <summary>A button of an internal class, with the camera that sees it.</summary>
	static GameObject Button(string name, string script, Transform parent, Vector3 position, Camera view) {
		GameObject button = Scenes.Object(name, null, parent, position);
		// Gives the button a 0.2 by 0.2 collider and an audio source before its script is added.
		button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
		button.AddComponent<AudioSource>();
		Scenes.Add(button, script, "viewCamera", view);
		return button;
	}

	/// <summary>The level with pause and restart buttons on the GUI camera and the parked pause
	/// screen holding its resume button, seen by a camera of its own when shown at x = -10.</summary>
	static GameObject PauseLevel() {
		return Scene.Level((gui, attributes) => {
			Camera view = gui.GetComponent<Camera>();
			Button("PauseButton", "PauseButtonScript", gui.transform, gui.transform.position + new Vector3(0.8f, 0.8f, 10f), view);
			Button("RestartButton", "RestartButtonScript", gui.transform, gui.transform.position + new Vector3(0.8f, 0.5f, 10f), view);
			// The pause screen waits at x -20. Pausing moves it to x -10, where the pause camera
			// looks.
			GameObject screen = Scenes.Object("PauseScreen", "PauseScreen", null, new Vector3(-20f, 0f, -15f));
			screen.AddComponent("PauseScreenScript");
			Camera pauseView = Scenes.Object("PauseCamera", null, null, new Vector3(-10f, 0f, -25f)).AddComponent<Camera>();
			pauseView.orthographicSize = 1f;
			// As a child of the screen, the resume button moves along with it.
			Button("UnPauseButton", "UnPauseButtonScript", screen.transform, new Vector3(-20f, -0.5f, -15f), pauseView);
		});
	}

	static void Tap(string button, string camera) {
		Scene.Tap(GameObject.Find(camera).GetComponent<Camera>(), GameObject.Find(button).transform.position);
	}

	[Fact]
	public void ACaughtFlySticksToTheFrogLightsItsHudIconOnceAndIsEaten() {
		Scene.Reset();
		GameObject body = Scene.Level();
		GameObject fly = GameObject.Find("Fly");
		MeshRenderer[] icons = GameObject.Find("GuiCamera").GetComponent<GuiCameraScript>().flys;

		// The second enter must not light a second icon.
		Host.Trigger(fly, body, Contact.Enter);
		Host.Trigger(fly, body, Contact.Enter);
		Assert.Same(body.transform, fly.transform.parent);
		Assert.True(icons[0].enabled);
		Assert.False(icons[1].enabled);
		// After 25 frames the fly is gone and its icon is back to unit scale at local y 0.9.
		Host.Step(25);
		Assert.True(fly == null, "the fly is eaten");
		Assert.Equal(Vector3.one, icons[0].transform.localScale);
		Assert.Equal(0.9f, icons[0].transform.localPosition.y, 3);
	}

	[Fact]
	public void AFlyFliesToEachWaypointRestsThereAndGoesOnAroundItsPath() {
		Scene.Reset();
		Scene.Level((gui, attributes) => {
			GameObject fly = GameObject.Find("Fly");
			// Setting both rest bounds to 0.2 s fixes the rest length at each waypoint.
			fly.GetComponent<FlyAnimationScript>().idleSecondsMin = fly.GetComponent<FlyAnimationScript>().idleSecondsMax = 0.2f;
			AutoMovingFlyScript path = fly.AddComponent<AutoMovingFlyScript>();
			path.flySpeed = 10f;
			path.flyPath = new[] { new Vector2(1f, 1f), new Vector2(0.4f, 1f) };
		}, 0);
		Transform fly = GameObject.Find("Fly").transform;

		// At speed 10 the fly reaches (1, 1) within 20 frames and is still there 5 frames later.
		// It then reaches (0.4, 1) and faces back with scale x 1.
		Host.Step(20);
		Assert.True(Vector3.Distance(new Vector3(1f, 1f, 0f), fly.position) < 0.02f, "at the first waypoint: " + fly.position);
		Assert.Equal(-1f, fly.localScale.x); // turned to face where it flew
		Host.Step(5);
		Assert.True(Vector3.Distance(new Vector3(1f, 1f, 0f), fly.position) < 0.02f, "resting");
		Host.Step(20);
		Assert.True(Vector3.Distance(new Vector3(0.4f, 1f, 0f), fly.position) < 0.02f, "back at the second: " + fly.position);
		Assert.Equal(1f, fly.localScale.x);
	}

	[Fact]
	public void TheExitPullsTheFrogInAndTheSuccessScreenScoresSavesAndReportsTheLevel() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Register("Success_Layer", Scenes.Success);
		GameObject body = Scene.Level();
		// The frog makes one jump and then catches the fly, so the level ends with one fly caught
		// on the first jump.
		Frog.Drag(body, 0f, -160f);
		Host.Trigger(GameObject.Find("Fly"), body, Contact.Enter);
		Vector3 exit = GameObject.Find("Exit").transform.position;
		float away = Vector3.Distance(body.transform.position, exit);
		Host.Trigger(body, GameObject.Find("Exit"), Contact.Enter);
		Host.Step();
		Assert.Equal(0.8f * away, Vector3.Distance(body.transform.position, exit), 3); // pulled in a fifth of the way each frame

		Host.Step(40);
		Assert.Equal("Success_Layer", Application.loadedLevelName);
		// counted while the win clip played: a level left with its first jump
		Assert.Equal(1, Scene.Achieved(Achievement.SHORTCUT));
		Assert.Equal(1, Scene.Achieved(Achievement.JUMPER));
		PlayerPrefsScript prefs = Scene.Prefs();
		// One fly gives 1000 and two spare jumps of three give 200. The time left of a 40 s budget
		// (20 s for each fly, plus one) earns 2 * 3 points per second, cast to whole seconds
		// first.
		int score = 1000 + (3 - 1) * 100 + (int)(2 * 20 - prefs.GetActiveLevelData().EndTime) * 2 * 3;
		Host.Step(150);
		Assert.Equal(score.ToString(), Text("Score_Display"));
		Assert.Equal("Final score", Text("Score_Text"));
		Assert.Equal("Good!", Text("Result_Text"));
		Assert.Equal(1, prefs.GetCaughtNumberOfFliesInLevel(0, 0));
		Assert.Equal((long)score, prefs.GetScore());
		Assert.True(prefs.IsLevelOpen(0, 1));
		// Both the analytics line and the tracker line must end with the level id, fly count and
		// score.
		string won = ", levelId=Season_1_Level_1, flyCount=1, score=" + score + "}";
		Assert.EndsWith(won, After(console, "Flurry event: LevelWon {userId="));
		Assert.EndsWith(won, After(console, "Tracker action: LevelWon {userId="));
	}

	[Fact]
	public void TheTallyCountsFliesThenSpareJumpsThenTimeLeftIntoTheScore() {
		Scene.Reset();
		// Two flies and two spare jumps (5 down to 3) at 10 s. The tally stages change by frames
		// 1, 30, 70 and 120.
		PlayerPrefsScript prefs = Success("Season_1_Level_1", 2, 5, 3, 10f);
		Host.Step();
		Assert.Equal("Fly bonus", Text("Score_Text"));
		Host.Step(29);
		Assert.Equal("2000", Text("Score_Display"));
		Assert.Equal("Jump bonus", Text("Score_Text"));
		Host.Step(40);
		Assert.Equal("Time bonus", Text("Score_Text"));
		Host.Step(50);
		Assert.Equal("Final score", Text("Score_Text"));
		Assert.Equal("2650", Text("Score_Display")); // 2 * 1000 + 2 * 100 + (60 s - 10 s) * 3 * 3
		Assert.Equal("Great!", Text("Result_Text"));
		Assert.Equal(2650L, prefs.GetScore());

		Scene.Reset();
		prefs = Success("Season_1_Level_1", 0, 3, 3, 25f);
		Host.Step();
		Assert.Equal("Final score", Text("Score_Text")); // no fly, no spare jump, over the time budget
		Assert.Equal(0L, prefs.GetScore());
	}

	[Fact]
	public void ATallyWithoutAJumpBonusGoesStraightToTheTimeBonus() {
		// End jumps equal to or above the three start jumps leave no spare jump. The tally, which
		// has no fly either, shows the time bonus first and then the final score.
		foreach (int endJumps in new[] { 3, 5 }) {
			Scene.Reset();
			PlayerPrefsScript prefs = Success("Season_1_Level_1", 0, 3, endJumps, 10f);
			Host.Step();
			Assert.Equal("Time bonus", Text("Score_Text"));
			Host.Step(10);
			Assert.Equal("Final score", Text("Score_Text"));
			Assert.Equal("30", Text("Score_Display")); // (20 s - 10 s) * 3
			Assert.Equal(30L, prefs.GetScore());
		}
	}

	[Fact]
	public void ATouchShowsTheFinalScoreAtOnce() {
		Scene.Reset();
		Success("Season_1_Level_1", 3, 5, 3, 10f);
		Host.Step(3);
		Scene.Touch(100f, 100f, TouchPhase.Ended);
		Assert.Equal("Final score", Text("Score_Text"));
		// Three flies give 3000, two spare jumps give 200, and (80 s - 10 s) * 4 * 3 gives 840,
		// for 4040 in all. The touch shows this after only 3 frames.
		Assert.Equal((3000 + 200 + (80 - 10) * 4 * 3).ToString(), Text("Score_Display"));
	}

	[Fact]
	public void OnlyABetterResultIsKeptAndCelebrated() {
		Scene.Reset();
		// A first finish of 1000 points: one fly, no spare jump, and over the 40 s budget.
		PlayerPrefsScript prefs = Success("Season_1_Level_1", 1, 3, 3, 50f);
		Host.Step(100);
		Assert.Equal(0.9f, GameObject.Find("ImprovedAnimation").transform.position.y); // a first finish is no improvement

		// A result of 2000 beats 1000 and is stored. The later 1000 is not, so two flies and 2000
		// remain.
		Success("Season_1_Level_1", 2, 3, 3, 70f, false);
		Host.Step(100);
		Assert.True(GameObject.Find("ImprovedAnimation").transform.position.y < 0.8f, "the improved animation rises");

		Success("Season_1_Level_1", 1, 3, 3, 50f, false);
		Host.Step();
		Assert.Equal(2, prefs.GetCaughtNumberOfFliesInLevel(0, 0));
		Assert.Equal(2000L, prefs.GetScore());

		Scene.Reset();
		Host.SetScreen(1136, 640); // a wider screen moves the start out with its edge: -1.4 to -1.657
		Success("Season_1_Level_1", 1, 3, 3, 50f);
		Host.Step();
		Assert.Equal(-1.657f, GameObject.Find("ImprovedAnimation").transform.position.x, 3);
	}

	[Fact]
	public void FinishingASeasonsLastLevelShowsTheTrophy() {
		Scene.Reset();
		foreach (string level in Scenes.Season1) {
			// Only the first level builds the kept managers. The trophy reaches y 0.5 only for
			// Season1[1]; for other levels it stays at 0.
			Success(level, 0, 3, 3, 50f, level == Scenes.Season1[0]);
			AchievementTrophyScript trophy = GameObject.Find("UI_Trophy_Splash").GetComponent<AchievementTrophyScript>();
			// Sets both target positions so that the trophy's move, when it runs, ends at y 0.5.
			trophy.moveToPosition = trophy.finalPosition = new Vector3(0f, 0.5f, 0f);
			Host.Step(60);
			Assert.Equal(level == Scenes.Season1[1] ? 0.5f : 0f, trophy.transform.localPosition.y);
		}
	}

	[Fact]
	public void PauseStopsTheLevelUntilResumedAndRestartReloadsIt() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		GameObject body = PauseLevel();
		int loads = 0;
		Host.SceneLoaded += name => loads++;
		Transform screen = GameObject.Find("PauseScreen").transform;

		// Pausing stops time, brings the pause screen to x -10 and plays the menu theme. While
		// paused, restart and a drag have no effect.
		Tap("PauseButton", "GuiCamera");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new Vector3(-10f, 0f, -15f), screen.position);
		Assert.True(GameObject.Find("MenuTheme").GetComponent<AudioSource>().isPlaying);
		Tap("RestartButton", "GuiCamera");
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(0, loads);
		Assert.Equal(Vector3.zero, Scene.Velocity(body));

		// Resuming restores time and parks the screen again. Only then does restart reload the
		// level once and log LevelReset.
		Tap("UnPauseButton", "PauseCamera");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(-20f, screen.position.x);
		Tap("RestartButton", "GuiCamera");
		Assert.Equal(1, loads);
		Assert.EndsWith(", levelId=Season_1_Level_1}", After(console, "Flurry event: LevelReset {userId="));
	}

	[Fact]
	public void ALevelReloadedWhilePausedRunsAgainWithThePauseScreenParked() {
		Scene.Reset();
		GameObject body = PauseLevel();
		Transform screen = GameObject.Find("PauseScreen").transform;
		GameObject spikes = Scene.Box("Spikes", null, Vector3.zero, true);
		spikes.AddComponent<DeathTriggerScript>().deathType = DeathTypes.Spike;
		// The spike death starts a reload before pause is tapped. The reload still happens within
		// 61 frames, with time running again and the pause screen parked.
		Host.Trigger(spikes, body, Contact.Enter);
		Tap("PauseButton", "GuiCamera");
		Assert.Equal(0f, Time.timeScale);

		Host.Step(61);
		Assert.True(body == null, "the level was reloaded");
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(-20f, screen.position.x);
	}
}
