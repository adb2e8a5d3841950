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

	public static GameObject Object(string name, string tag = null, Transform parent = null, Vector3 position = default(Vector3)) {
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>An orthographic main camera at (x, y, -10).</summary>
	public static Camera MainCamera(float x = 0f, float y = 0f) {
		return Object("Main Camera", "MainCamera", null, new Vector3(x, y, -10f)).AddComponent<Camera>();
	}

	/// <summary>A touch that begins in one frame and ends in the next, at a world point seen by the camera.</summary>
	public static void Tap(Camera camera, Vector3 world, int tapCount = 1) {
		Vector3 p = camera.WorldToScreenPoint(world);
		Touch(p.x, p.y, TouchPhase.Began, tapCount);
		Touch(p.x, p.y, TouchPhase.Ended, tapCount);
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
