using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class LevelSelectTests {
	// Job 6 and issue 12 slip 6: a locked level stays; the open one loads behind the loading screen,
	// LEVEL_ENTER names the level entered (the old code named the selection left), and the level's
	// ResetLoadingScript parks the screen again.
	[Fact]
	public void OpenLevelLoadsBehindTheLoadingScreenAndLockedOneStays() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Register("Season_1_Level_Selection", Selection);
		Host.Register("Season_1_Level_1", () => Scenes.Object("ResetLoading").AddComponent<ResetLoadingScript>());
		Kept();
		Host.Load("Season_1_Level_Selection");
		Host.Step();
		Transform locked = GameObject.Find("Level_02").transform;
		Assert.True(locked.Find("Lock").GetComponent<MeshRenderer>().enabled);
		Scene.Tap(Camera.main, locked.position);
		Assert.Equal("Season_1_Level_Selection", Application.loadedLevelName);

		Scene.Tap(Camera.main, GameObject.Find("Level_01").transform.position);
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
		Transform loading = GameObject.FindGameObjectWithTag("LoadingScreen").transform;
		Assert.Equal(new Vector3(0f, 0f, 5f), loading.position);
		Assert.Contains("Flurry event: LevelEnter {", console.ToString());
		Assert.Contains("levelId=Season_1_Level_1}", console.ToString());
		Host.Step();
		Assert.Equal(new Vector3(50f, 0f, 5f), loading.position);

		// A scene holding its own copy of the loading screen drops the copy and keeps the first one.
		GameObject copy = null;
		Host.Register("Season_1_Level_2", () => copy = Scenes.Object("LoadingScreen", "LoadingScreen").AddComponent<LoadingScreenScript>().gameObject);
		Host.Load("Season_1_Level_2");
		Host.Step();
		Assert.True(copy == null, "the copy is destroyed");
		Assert.Same(loading, GameObject.FindGameObjectWithTag("LoadingScreen").transform);
	}

	// Job 6: a finished level shows the flies caught in it and opens the next level's button.
	[Fact]
	public void FinishedLevelShowsItsFliesAndOpensTheNextOne() {
		Scene.Reset();
		Host.Register("Season_1_Level_Selection", Selection);
		Host.Register("Season_1_Level_2", () => { });
		Kept();
		Scene.Finish(Scene.Prefs(), "Season_1_Level_1", 2, 100);
		Host.Load("Season_1_Level_Selection");
		Host.Step();
		Transform first = GameObject.Find("Level_01").transform;
		Assert.True(first.Find("Fly1").GetComponent<MeshRenderer>().enabled);
		Assert.True(first.Find("Fly2").GetComponent<MeshRenderer>().enabled);
		Assert.False(first.Find("Fly3").GetComponent<MeshRenderer>().enabled);
		Transform second = GameObject.Find("Level_02").transform;
		Assert.False(second.Find("Lock").GetComponent<MeshRenderer>().enabled);
		Scene.Tap(Camera.main, second.position);
		Assert.Equal("Season_1_Level_2", Application.loadedLevelName);
	}

	// Job 6: the success screen's replay, next, back-to-selection (which forgets the level played)
	// and reset buttons.
	[Fact]
	public void SuccessButtonsReplayGoOnGoBackOrReset() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		string[] types = { "Replay", "Next", "BackToLevelSelection", "LevelReset" };
		foreach (string scene in new[] { "Season_1_Level_Selection", "Season_1_Level_1", "Season_1_Level_2" }) Host.Register(scene, () => { });
		Host.Register("Success_Layer", () => {
			Scene.MainCamera();
			for (int i = 0; i < types.Length; i++) Scenes.Button(types[i], null, new Vector3(i - 1.5f, 0f, 0f), types[i], null);
		});
		Kept();
		PlayerPrefsScript prefs = Scene.Prefs();
		prefs.SetActiveLevelData(new PlayerPrefsScript.ActiveLevelData { Name = "Season_1_Level_1" });
		List<string> loads = new List<string>();
		Host.SceneLoaded += name => loads.Add(name);
		foreach (string type in types) {
			Host.Load("Success_Layer");
			Host.Step();
			Scene.Tap(Camera.main, GameObject.Find(type).transform.position);
		}
		Assert.Equal(new[] { "Success_Layer", "Season_1_Level_1", "Success_Layer", "Season_1_Level_2", "Success_Layer",
			"Season_1_Level_Selection", "Success_Layer", "Success_Layer" }, loads);
		Assert.Null(prefs.GetActiveLevelData());
		Assert.Contains("Flurry event: LevelReset {", console.ToString());
	}

	// Job 6: a single-core Android device has no loading screen but the loading bar, which covers the
	// view at start, is parked by ResetLoadingScript and shown over the view when a level loads.
	[Fact]
	public void SingleCoreDeviceShowsTheLoadingBarInstead() {
		Scene.Reset();
		Host.ProcessorCount = 1;
		Host.Register("Season_1_Level_Selection", () => {
			Selection();
			Scenes.Object("ResetLoading").AddComponent<ResetLoadingScript>();
			Scenes.Object("GuiCamera", "GuiCamera_UI").AddComponent<Camera>();
		});
		Host.Register("Season_1_Level_1", () => { });
		GameObject bar = Scene.Build(() => {
			Scenes.Kept();
			Scene.MainCamera(3f, 0f);
			GameObject loadingBar = Scenes.Object("LoadingBar", "LoadingBar", null, new Vector3(50f, 0f, 0f));
			loadingBar.AddComponent("LoadingBarScript");
			return loadingBar;
		});
		Assert.Equal(new Vector3(3f, 0f, -10f), bar.transform.position);
		Host.Load("Season_1_Level_Selection");
		Assert.True(GameObject.FindGameObjectWithTag("LoadingScreen") == null);
		Host.Step();
		Assert.Equal(new Vector3(50f, 0f, 0f), bar.transform.position);
		Camera gui = GameObject.FindGameObjectWithTag("GuiCamera_UI").GetComponent<Camera>();
		Scene.Tap(Camera.main, GameObject.Find("Level_01").transform.position);
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
		Assert.Equal(new Vector3(0f, 0f, -10f), bar.transform.position);
		Assert.False(gui.enabled);
	}

	// Job 7: the story camera travels to its waypoint, zooms in, shows the waypoint's picture, stays,
	// and then loads the first level with the loading text shown.
	[Fact]
	public void StoryTourVisitsItsWaypointThenLoadsTheFirstLevel() {
		Scene.Reset();
		Host.Register("Season_1_Level_1", () => { });
		Host.Register("Season_1_Story", Story);
		Host.Load("Season_1_Story");
		Camera camera = Camera.main;
		Transform picture = GameObject.Find("Picture").transform;
		MeshRenderer shown = picture.GetComponent<MeshRenderer>();
		MeshRenderer loadingText = GameObject.FindGameObjectWithTag("LoadingText").GetComponent<MeshRenderer>();
		float smallest = camera.orthographicSize;
		for (int i = 0; i < 200 && Application.loadedLevelName == "Season_1_Story"; i++) {
			smallest = Mathf.Min(smallest, camera.orthographicSize);
			Host.Step();
		}
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
		Assert.InRange(camera.transform.position.x, 0.39f, 0.41f);
		Assert.Equal(0.8f, smallest);
		Assert.True(shown.enabled);
		Assert.Equal(0.8f, picture.localScale.x);
		Assert.True(loadingText.enabled);

		// At 3 units/s a tick's step (0.06) passes the waypoint 0.4 away: the camera lands on it.
		Scene.Reset();
		Host.Register("Season_1_Level_1", () => { });
		Host.Register("Season_1_Story", () => {
			Story();
			GameObject.Find("Main Camera").GetComponent<SeasonIntroCameraMoveScript>().initialStartMoveSpeed = new[] { 3f };
		});
		Host.Load("Season_1_Story");
		Host.Step(200);
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
	}

	// Job 7: a tap skips the story at once to the first level, its picture at full alpha.
	[Fact]
	public void TapSkipsTheStoryToTheFirstLevel() {
		Scene.Reset();
		Host.Register("Season_1_Level_1", () => { });
		Host.Register("Season_1_Story", Story);
		Host.Load("Season_1_Story");
		Host.Step(3);
		tk2dSprite intro = GameObject.Find("SeasonIntro").GetComponent<tk2dSprite>();
		Assert.InRange(intro.color.a, 0.1f, 0.5f);
		Scene.Tap(Camera.main, Vector3.zero);
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
		Assert.Equal(1f, intro.color.a);

		// A story without a loading text skips all the same.
		Scene.Reset();
		Host.Register("Season_1_Level_1", () => { });
		Host.Register("Season_1_Story", () => { Story(); GameObject.Find("LoadingText").tag = "Untagged"; });
		Host.Load("Season_1_Story");
		Host.Step(3);
		Scene.Tap(Camera.main, Vector3.zero);
		Assert.Equal("Season_1_Level_1", Application.loadedLevelName);
	}

	// The kept managers, the loading screen parked off view at x 50 as the first scene holds it.
	static void Kept() {
		Host.Build(() => {
			Scenes.Kept();
			GameObject.Find("LoadingScreen").transform.position = new Vector3(50f, 0f, 5f);
		});
	}

	// Scenes.LevelSelection with each button's lock and fly marks hidden until the button shows them.
	static void Selection() {
		Scenes.LevelSelection();
		foreach (string level in new[] { "Level_01", "Level_02" })
			foreach (string mark in new[] { "Lock", "Fly1", "Fly2", "Fly3" })
				GameObject.Find(level).transform.Find(mark).GetComponent<MeshRenderer>().enabled = false;
	}

	// A season story: the intro camera with one waypoint, its picture, the faded-in intro picture and
	// the hidden loading text.
	static void Story() {
		Camera camera = Scenes.CameraObject("Main Camera", "MainCamera", Vector3.zero);
		SeasonIntroCameraMoveScript intro = camera.gameObject.AddComponent<SeasonIntroCameraMoveScript>();
		intro.toLevel = "Season_1_Level_1";
		intro.initialStartMovePath = new[] { new Vector2(0.4f, 0f) };
		intro.initialStartMoveSpeed = new[] { 0.4f };
		intro.zoomInCameraSize = 0.8f;
		intro.zoomInFrames = new[] { 5 };
		intro.stayOnWaypointFrames = new[] { 10 };
		intro.fadeInOutFrames = 10;
		GameObject picture = Scenes.Object("Picture", null, null, new Vector3(0.4f, 0f, 0f));
		picture.AddComponent<MeshRenderer>().enabled = false;
		picture.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		intro.triggerPics = new[] { picture.transform };
		intro.seasonIntroPic = Scenes.Object("SeasonIntro").AddComponent<tk2dSprite>();
		intro.seasonIntroPic.color = new Color(1f, 1f, 1f, 0f);
		Scenes.Object("LoadingText", "LoadingText").AddComponent<MeshRenderer>().enabled = false;
	}
}
