using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests {
	// Job 5: a swipe that stops between two seasons glides on to the next season's stop, and its
	// caption shows in the player's language.
	[Fact]
	public void SwipeSnapsTheMenuCameraToTheNextSeasonAndShowsItsCaption() {
		Scene.Reset();
		Host.Language = SystemLanguage.German;
		Host.Build(Scenes.Kept);
		Camera camera = Scene.Build(() => {
			Camera cam = Scenes.CameraObject("Main Camera", "MainCamera", Vector3.zero);
			CameraMoveMenuScript move = cam.gameObject.AddComponent<CameraMoveMenuScript>();
			move.maxX = 6f;
			move.useTriggerTargets = true;
			for (int i = 1; i <= 4; i++) Scenes.Button("Season_" + i + "_Trigger", null, new Vector3(2f * (i - 1), 0f, 0f), "SeasonSelection", null);
			Scenes.SeasonTitle();
			return cam;
		});
		Host.Step();
		Scene.Touch(900f, 520f, TouchPhase.Began);
		for (int i = 0; i < 3; i++) Scene.Touch(200f, 520f, TouchPhase.Moved);
		Assert.InRange(camera.transform.position.x, 0.5f, 1.5f);
		Scene.Touch(200f, 520f, TouchPhase.Ended);
		Host.Step(150);
		Assert.Equal(2f, camera.transform.position.x);
		GameObject caption = GameObject.Find("SeasonTitle");
		Assert.Equal("Saison 2", caption.GetComponent<tk2dTextMesh>().text);
		Assert.True(caption.GetComponent<MeshRenderer>().enabled);
	}

	// Issue 9: a season button loads its scene only for a touch that begins and ends on its collider.
	[Fact]
	public void SeasonButtonTouchedAndReleasedOnItLoadsItsScene() {
		Scene.Reset();
		Scenes.Register();
		Host.Load("Start");
		Host.Step(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Vector3 button = GameObject.Find("Season_1_Trigger").transform.position;
		Vector3 p = Camera.main.WorldToScreenPoint(button);
		Scene.Touch(p.x, p.y, TouchPhase.Began);
		Scene.Touch(p.x, p.y + 200f, TouchPhase.Ended);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Scene.Tap(Camera.main, button);
		Assert.Equal("Season_1_Level_Selection", Application.loadedLevelName);
	}

	// Job 5: with 3 flies caught, season 2 (4 flies) shows its lock and price and does not load;
	// season 4 is sold in the shop; the counters show caught over total flies.
	[Fact]
	public void SeasonButtonsAreLockedByFliesOrByTheShopAndCountersShowTheFlies() {
		Scene.Reset();
		Host.Register("ShopMenu", () => { });
		Host.Register("Season_2_Level_Selection", () => { });
		Host.Build(Scenes.Kept);
		Scene.Finish(Scene.Prefs(), "Season_1_Level_1", 3, 100);
		AudioSource lockedSound = null;
		Camera camera = Scene.Build(() => {
			Camera cam = Scenes.CameraObject("Main Camera", "MainCamera", Vector3.zero);
			GameObject season2 = Scenes.Button("Season_2_Trigger", null, new Vector3(-1f, 0f, 0f), "SeasonSelection", "Season_2_Level_Selection");
			lockedSound = Scenes.Object("LockedSound", null, season2.transform).AddComponent<AudioSource>();
			Scenes.Set(season2.transform.GetComponent("SelectSceneButtonScript"), "lockedSound", lockedSound);
			Mark("Lock", season2);
			Mark("FlyCoin", season2);
			Mark("FlyCountText", season2).gameObject.AddComponent<tk2dTextMesh>();
			Mark("Shop", Scenes.Button("Season_4_Trigger", null, new Vector3(1f, 0f, 0f), "SeasonSelection", "Season_4_Level_Selection"));
			Scenes.Object("AllFlies").AddComponent<tk2dTextMesh>();
			GameObject.Find("AllFlies").AddComponent<FlyCounterScript>();
			Scenes.Object("SeasonFlies").AddComponent<tk2dTextMesh>();
			GameObject.Find("SeasonFlies").AddComponent<FlyCounterScript>().season = 0;
			return cam;
		});
		Host.Step();
		Assert.Equal("3 / 24", GameObject.Find("AllFlies").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("3 / 6", GameObject.Find("SeasonFlies").GetComponent<tk2dTextMesh>().text);
		Transform season2Button = GameObject.Find("Season_2_Trigger").transform;
		Assert.True(season2Button.Find("Lock").GetComponent<MeshRenderer>().enabled);
		Assert.True(season2Button.Find("FlyCoin").GetComponent<MeshRenderer>().enabled);
		Assert.Equal("4", season2Button.Find("FlyCountText").GetComponent<tk2dTextMesh>().text);
		Assert.True(GameObject.Find("Season_4_Trigger").transform.Find("Shop").GetComponent<MeshRenderer>().enabled);

		Scene.Tap(camera, season2Button.position);
		Assert.True(lockedSound.isPlaying);
		Assert.Equal("", Application.loadedLevelName);
		Scene.Tap(camera, GameObject.Find("Season_4_Trigger").transform.position);
		Assert.Equal("ShopMenu", Application.loadedLevelName);
	}

	// Job 5: without stops the released camera coasts on past the drag, and stays between minX and
	// maxX less the Android offset.
	[Fact]
	public void SwipeWithoutStopsCoastsOnWithinTheMenuBounds() {
		Scene.Reset();
		Camera camera = Scene.Build(() => {
			Camera cam = Scenes.CameraObject("Main Camera", "MainCamera", Vector3.zero);
			CameraMoveMenuScript move = cam.gameObject.AddComponent<CameraMoveMenuScript>();
			move.maxX = 3f;
			move.androidMaxXOffset = 0.5f;
			return cam;
		});
		Host.Step();
		Swipe(900f, 60f);
		Assert.InRange(camera.transform.position.x, 1f, 2.4f);
		Host.Step(60);
		Assert.Equal(2.5f, camera.transform.position.x);
		Swipe(60f, 900f);
		Host.Step(60);
		Assert.Equal(0f, camera.transform.position.x);
	}

	// Job 5: the credits roll up, the background drifts left and then turns down, and the version
	// text shows the game's build.
	[Fact]
	public void CreditsRollTheBackgroundDriftsAndTheVersionIsShown() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		GameObject credits = null, background = null, version = null;
		Host.Build(() => {
			credits = Scenes.Object("Credits");
			credits.AddComponent("CreditsScript");
			background = Scenes.Object("Background");
			background.AddComponent("MainMenuBackground");
			version = Scenes.Object("Version");
			version.AddComponent<MeshRenderer>();
			version.AddComponent<tk2dTextMesh>();
			version.AddComponent<VersionText>();
		});
		Host.Step(100);
		Assert.True(credits.transform.position.y > 0f);
		Assert.True(background.transform.position.x < 0f);
		Assert.Equal(0f, background.transform.position.y);
		Host.Step(400);
		Assert.True(background.transform.position.y < 0f);
		string build = typeof(VersionText).Assembly.GetName().Version.ToString();
		Assert.Equal(build, version.GetComponent<tk2dTextMesh>().text);
		Assert.Contains("version :" + build, console.ToString());
	}

	// Job 8: on Android a tap on the quit button quits the game.
	[Fact]
	public void QuitButtonTappedOnAndroidQuitsTheGame() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Camera camera = Scene.Build(() => {
			ExitButton();
			return Scene.MainCamera();
		});
		Host.Step();
		Scene.Tap(camera, Vector3.zero);
		Assert.True(Host.QuitRequested);
		Assert.Contains("Application.Quit", console.ToString());
	}

	// Job 8 and issue 12 slip 10: a cancelled touch resets the button without quitting (the old code
	// quit), a release off the button does not quit, and off Android the button removes itself.
	[Fact]
	public void QuitButtonCancelledOrReleasedOffDoesNotQuitAndIsGoneOffAndroid() {
		Scene.Reset();
		GameObject button = null;
		Camera camera = Scene.Build(() => {
			button = ExitButton();
			return Scene.MainCamera();
		});
		Host.Step();
		Vector3 p = camera.WorldToScreenPoint(Vector3.zero);
		Scene.Touch(p.x, p.y, TouchPhase.Began);
		Assert.Equal(0.9f, button.transform.localScale.x);
		Scene.Touch(p.x, p.y, TouchPhase.Canceled);
		Assert.False(Host.QuitRequested);
		Assert.Equal(1f, button.transform.localScale.x);
		Scene.Touch(p.x, p.y, TouchPhase.Ended);
		Assert.False(Host.QuitRequested);
		Scene.Touch(p.x, p.y, TouchPhase.Began);
		Scene.Touch(p.x + 300f, p.y, TouchPhase.Ended);
		Assert.False(Host.QuitRequested);

		Host.Platform = RuntimePlatform.IPhonePlayer;
		GameObject other = Scene.Build(ExitButton);
		Host.Step();
		Assert.True(other == null);
	}

	// A drag from one screen x to another at the height of no button, released where it ends.
	static void Swipe(float fromX, float toX) {
		Scene.Touch(fromX, 520f, TouchPhase.Began);
		for (int i = 0; i < 5; i++) Scene.Touch(toX, 520f, TouchPhase.Moved);
		Scene.Touch(toX, 520f, TouchPhase.Ended);
	}

	static GameObject ExitButton() {
		return Scenes.Button("ExitButton", null, Vector3.zero, Scenes.MenuButtonSize, "ExitButtonScript");
	}

	/// <summary>A child mark (lock, fly, price) hidden until the button shows it.</summary>
	static MeshRenderer Mark(string name, GameObject button) {
		MeshRenderer mark = Scenes.Object(name, null, button.transform, button.transform.position).AddComponent<MeshRenderer>();
		mark.enabled = false;
		return mark;
	}
}
