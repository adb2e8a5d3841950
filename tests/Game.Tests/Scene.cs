using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds scene objects for the tests and resets the stand-in and the game's single-instance guards.</summary>
static class Scene {
	static readonly TextWriter console = System.Console.Out;

	static readonly string[] guards = {
		"AudioLib.loaded", "AudioThemeScript.loaded", "GuiCameraScript.loaded", "LanguageDictionaryScript.loaded",
		"LoadingScreenScript.loaded", "PauseScreenScript.loaded", "PlayerPrefsScript.loaded",
		"SettingsButtonScript.dialogIsShowing", "ShopButtonScript.dialogIsShowing", "ShopButtonScript.currentProduct",
		"SocialButtonScript.dialogIsShowing", "AchievementUpdaterOpenFeint.openFeint",
		"OpenFeintController.openFeint", "OpenFeintController.instance"
	};

	/// <summary>A clean engine: no objects, no scenes, empty prefs, the game's static guards cleared.</summary>
	public static void Reset() {
		System.Console.SetOut(console);
		Host.Reset();
		Assembly game = typeof(StartScript).Assembly;
		foreach (string guard in guards) {
			string[] parts = guard.Split('.');
			FieldInfo field = game.GetType(parts[0]).GetField(parts[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
		}
	}

	/// <summary>Builds objects as a scene load does (Awake after the build) and returns what the build returns.</summary>
	public static T Build<T>(Func<T> build) {
		T result = default(T);
		Host.Build(() => result = build());
		return result;
	}

	/// <summary>The kept managers (unless built before) and Scenes.Level registered and loaded as the first
	/// season's first level, with a test's own objects or changes made in the same build (given the GUI
	/// camera and the level's attributes), then the frames stepped (by default the intro ends and the jump
	/// buttons fade in); returns the frog's body.</summary>
	public static GameObject Level(Action<GameObject, LevelAttributes> extra = null, int frames = 30, int normalJumps = 3, bool kept = true) {
		if (kept) Host.Build(Scenes.Kept);
		Host.Register(Scenes.Season1[0], () => {
			Scenes.Level(normalJumps);
			if (extra != null) extra(GameObject.Find("GuiCamera"), GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>());
		});
		Host.Load(Scenes.Season1[0]);
		Host.Step(frames);
		return GameObject.Find("Body");
	}

	/// <summary>An object with a box collider, a trigger when asked.</summary>
	public static GameObject Box(string name, string tag, Vector3 position, bool trigger, Transform parent = null) {
		GameObject go = Scenes.Object(name, tag, parent, position);
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}

	/// <summary>An orthographic main camera at (x, y, -10).</summary>
	public static Camera MainCamera(float x = 0f, float y = 0f) {
		return Scenes.Object("Main Camera", "MainCamera", null, new Vector3(x, y, -10f)).AddComponent<Camera>();
	}

	public static Vector3 Velocity(GameObject go) {
		return go.GetComponent<Rigidbody>().velocity;
	}

	/// <summary>Asserts the vectors are equal as the engine's == compares them or, given a tolerance, less than it apart.</summary>
	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0f) {
		bool near = tolerance > 0f ? (expected - actual).magnitude < tolerance : expected == actual;
		Assert.True(near, "expected " + expected + ", got " + actual);
	}

	/// <summary>The kept prefs object's script.</summary>
	public static PlayerPrefsScript Prefs() {
		return GameObject.FindGameObjectWithTag("PlayerPrefs").GetComponent<PlayerPrefsScript>();
	}

	/// <summary>A level left by its exit, saved as the success screen saves it.</summary>
	public static PlayerPrefsScript.ReturnCode Finish(PlayerPrefsScript prefs, string level, int flies, int score) {
		prefs.SetActiveLevelData(new PlayerPrefsScript.ActiveLevelData { Name = level });
		return prefs.SaveActiveLevelData(level, flies, score);
	}

	/// <summary>The kept achievement system.</summary>
	public static AchievementSystem Achievements() {
		return GameObject.FindGameObjectWithTag("GameCenterManager").GetComponent<AchievementBehavior>().achievementSystem;
	}

	/// <summary>The PlayerPrefs key an achievement's progress is saved under ("id,name,quantity,max").</summary>
	public static string AchievementKey(string achievement) {
		return "ACHIEVEMENT_" + achievement;
	}

	/// <summary>The progress of an achievement as saved in PlayerPrefs.</summary>
	public static int Achieved(string achievement) {
		string saved = PlayerPrefs.GetString(AchievementKey(achievement));
		return string.IsNullOrEmpty(saved) ? 0 : int.Parse(saved.Split(',')[2]);
	}

	/// <summary>A touch that begins in one frame and ends in the next, at a world point seen by the camera.</summary>
	public static void Tap(Camera camera, Vector3 world, int tapCount = 1) {
		Vector3 p = camera.WorldToScreenPoint(world);
		Touch(p.x, p.y, TouchPhase.Began, tapCount);
		Touch(p.x, p.y, TouchPhase.Ended, tapCount);
	}

	/// <summary>One frame with one touch at a world point, seen by the main camera as it is now.</summary>
	public static void Touch(Vector3 world, TouchPhase phase) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		Touch(p.x, p.y, phase);
	}

	/// <summary>One frame with one touch.</summary>
	public static void Touch(float x, float y, TouchPhase phase, int tapCount = 1) {
		Host.SetTouches(Host.Touch(x, y, phase, 0, tapCount));
		Host.Step();
	}

	/// <summary>Captures what the game and the stand-ins write to the console until the next Reset.</summary>
	public static StringWriter Console() {
		StringWriter writer = new StringWriter();
		System.Console.SetOut(writer);
		return writer;
	}
}
