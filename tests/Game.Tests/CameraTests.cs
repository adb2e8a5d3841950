/*
 * Builds season-1 levels with a scripted main camera and checks where the camera ends up after an
 * intro path, drags, double taps, pinches, frog flight and a landing on a camera collider.
 * Expected positions come from the bound arithmetic in the class comment: the camera centre must
 * keep a 3 x 2 view inside the padded level, and a drag moves the camera one world unit per 320
 * pixels (2 units over 640). Touches are fed either one at a time through Scene.Touch or all
 * together through Host.SetTouches followed by a step. The camera's position, zoom and state are
 * then read back.
 */
using System;
using UnityEngine;
using Xunit;

public class CameraTests {
	// Season 1 pads LevelAttributes' default bounds (-1.5..1.5, -1..5) by 0.5 left, right and below and
	// 0.2 above; the 3 x 2 view at 960x640 leaves the centre x in -0.5..0.5 and y in -0.5..4.2.

	/// <summary>The level with an intro path for the main camera (speed 5).</summary>
	static GameObject Level(int frames, params Vector2[] path) {
		// The callback runs while the level is built and gives the main camera's CameraMoveScript
		// the path. frames is handed to Scene.Level, and the callers read the position as soon as
		// it returns, so a small count leaves the intro still running.
		return Scene.Level((gui, attributes) => {
			CameraMoveScript camera = GameObject.Find("Main Camera").GetComponent<CameraMoveScript>();
			camera.initialStartMovePath = path;
			camera.initialStartMoveSpeed = 5f;
		}, frames);
	}

	/// <summary>
	/// Checks only x and y against the tolerance, not z, and puts the actual position in the
	/// failure message.
	/// </summary>
	static void Near(float x, float y, float tolerance = 0.02f) {
		Vector3 camera = Camera.main.transform.position;
		Assert.True(Mathf.Abs(camera.x - x) <= tolerance && Mathf.Abs(camera.y - y) <= tolerance, "camera at " + camera);
	}

	/// <summary>
	/// Sets every touch of one frame at once and then steps, so both fingers of a pinch move in the
	/// same frame.
	/// </summary>
	static void Touches(params Touch[] touches) {
		Host.SetTouches(touches);
		Host.Step();
	}

	[Fact]
	public void TheIntroPathRunsFromTheFirstWaypointToTheLastWithinTheBounds() {
		Scene.Reset();
		Level(10, new Vector2(0.3f, 1.5f), new Vector2(3f, 3f));
		Vector3 camera = Camera.main.transform.position;
		// After 10 frames the camera is on its way to the first waypoint (0.3, 1.5): the ratio x /
		// y = 0.3 / 1.5 = 0.2 puts it on the line from the origin to that waypoint.
		Assert.True(camera.y > 0.5f && Math.Abs(camera.x / camera.y - 0.2f) < 0.01f, "heading for the first waypoint: " + camera);

		Host.Step(40);
		// The last waypoint, (3, 3), is outside the bounds, so x stops at 0.5 and y stays 3. Once
		// the intro ends, the camera state is Locked and the NormalJump button is back at full
		// scale.
		Assert.Equal(new Vector3(0.5f, 3f, -10f), Camera.main.transform.position);
		Assert.Equal(CameraMoveScript.CameraState.Locked, Camera.main.GetComponent<CameraMoveScript>().GetCameraState());
		Assert.Equal(Vector3.one, GameObject.Find("NormalJump").transform.localScale);

		// A step (0.1) that would pass a waypoint 1.55 away lands on it and the intro ends.
		Scene.Reset();
		// 30 frames of 0.1 could cover 3 units, far more than 1.55, so the intro must already have
		// ended on the waypoint itself and not beyond it.
		Level(30, new Vector2(0f, 1.55f));
		Assert.Equal(new Vector3(0f, 1.55f, -10f), Camera.main.transform.position);
		Assert.Equal(CameraMoveScript.CameraState.Locked, Camera.main.GetComponent<CameraMoveScript>().GetCameraState());
	}

	[Fact]
	public void ALiftedTouchSkipsTheIntroToItsLastWaypoint() {
		Scene.Reset();
		Level(3, new Vector2(0.3f, 1.5f), new Vector2(3f, 3f));
		// After only 3 intro frames, a touch that begins and ends at once jumps the camera to the
		// clamped last waypoint (0.5, 3), the same end point as a completed intro.
		Scene.Touch(100f, 100f, TouchPhase.Began);
		Scene.Touch(100f, 100f, TouchPhase.Ended);

		Assert.Equal(new Vector3(0.5f, 3f, -10f), Camera.main.transform.position);
		Assert.Equal(Vector3.one, GameObject.Find("NormalJump").transform.localScale);
	}

	[Fact]
	public void DraggingEmptySpaceMovesTheCameraAndADoubleTapCentresItOnTheFrog() {
		Scene.Reset();
		GameObject banner = null;
		Scene.Level((gui, attributes) => {
			banner = Scenes.Object("MoveBanner");
			CameraTutorialScript tutorial = banner.AddComponent<CameraTutorialScript>();
			tutorial.camTutorialType = CameraTutorialScript.CameraTutorialType.Move;
			tutorial.removeBanner = banner.transform;
			GameObject.Find("Main Camera").GetComponent<CameraMoveScript>().cameraTutorial = tutorial;
		});

		// The finger moves 100 px to the left and the camera moves 100/320 to the right. The first
		// drag is also expected to destroy the move tutorial's banner.
		Scene.Touch(700f, 500f, TouchPhase.Began);
		for (int i = 0; i < 10; i++) Scene.Touch(600f, 500f, TouchPhase.Moved);
		Scene.Touch(600f, 500f, TouchPhase.Ended);
		Assert.Equal(100f / 320f, Camera.main.transform.position.x, 2);
		Assert.True(banner == null, "the move tutorial's banner is gone");

		// The last argument, 2, makes this the double tap. 80 frames let the camera settle on the
		// frog.
		Scene.Touch(700f, 500f, TouchPhase.Began, 2);
		Host.Step(80);
		Near(-0.5f, 0.45f); // the frog looks left: the view opens to its left

		// With no frog to follow the camera still drags (up: the unpadded level is as wide as the view).
		Scene.Reset();
		Host.Build(() => {
			Scene.MainCamera().gameObject.AddComponent<CameraMoveScript>();
			Scenes.Object("LevelAttributes", "LevelAttributes").AddComponent<LevelAttributes>();
		});
		// Moving the finger from y 320 to 220 pans the camera by 100/320, the same scale as the
		// horizontal drag.
		Scene.Touch(480f, 320f, TouchPhase.Began);
		for (int i = 0; i < 10; i++) Scene.Touch(480f, 220f, TouchPhase.Moved);
		Assert.Equal(100f / 320f, Camera.main.transform.position.y, 2);

		// The old camera smooths out a released drag, but a later tap on a fly does not move it.
		Scene.Reset();
		// The platform is set to iPhone before this build. The old script is added by name with
		// smoothOutCamera switched on.
		Host.Platform = RuntimePlatform.IPhonePlayer;
		Host.Build(() => {
			Scenes.Add(Scene.MainCamera().gameObject, "CameraMoveScriptOld", "smoothOutCamera", true);
			Scene.Box("Fly", "Fly", new Vector3(-0.8f, 0.5f, 0f), false);
		});
		// A 100 px drag to the right followed by 50 free frames: the smoothing must carry the
		// camera beyond -0.3 to the left. The later tap on the fly at (-0.8, 0.5) must leave that
		// position exactly as it was.
		Scene.Touch(480f, 320f, TouchPhase.Began);
		for (int i = 0; i < 10; i++) Scene.Touch(580f, 320f, TouchPhase.Moved);
		Scene.Touch(580f, 320f, TouchPhase.Ended);
		Host.Step(50);
		Vector3 smoothed = Camera.main.transform.position;
		Assert.True(smoothed.x < -0.3f, "dragged left: " + smoothed);
		Scene.Tap(Camera.main, new Vector3(-0.8f, 0.5f, 0f));
		Host.Step(50);
		Assert.Equal(smoothed, Camera.main.transform.position);
	}

	[Fact]
	public void APinchZoomsOutUpToTheLevelSizeAndLiftingAFingerResetsIt() {
		Scene.Reset();
		Scene.Level();
		// The fingers start 360 px apart and each moves 25 px inward, 50 px in all. The size grows
		// by 50 over a quarter of the screen diagonal: 1153.8 / 4 ≈ 288.4 px, so the size is about
		// 1 + 0.173 = 1.173.
		Touches(Host.Touch(300f, 320f, TouchPhase.Began, 0), Host.Touch(660f, 320f, TouchPhase.Began, 1));
		Touches(Host.Touch(325f, 320f, TouchPhase.Moved, 0), Host.Touch(635f, 320f, TouchPhase.Moved, 1));
		Assert.Equal(1f + 50f / ((float)Math.Sqrt(960 * 960 + 640 * 640) / 4f), Camera.main.orthographicSize, 3); // 50 px of a quarter diagonal

		// A much larger pinch would pass the limit, so the size stops at 4/3, which shows the
		// whole level width. The view is then centred at x 0.
		Touches(Host.Touch(450f, 320f, TouchPhase.Moved, 0), Host.Touch(510f, 320f, TouchPhase.Moved, 1));
		Assert.Equal(4f / 3f, Camera.main.orthographicSize, 3); // the whole level width (4) at 3:2
		Assert.Equal(0f, Camera.main.transform.position.x, 3);

		// As soon as one finger ends, the size goes back to 1, even though the other finger is
		// still moving.
		Touches(Host.Touch(450f, 320f, TouchPhase.Ended, 0), Host.Touch(510f, 320f, TouchPhase.Moved, 1));
		Assert.Equal(1f, Camera.main.orthographicSize);
	}

	[Fact]
	public void TheCameraFollowsTheFrogInFlightWithinTheLevelBounds() {
		Scene.Reset();
		GameObject body = Scene.Level();
		Frog.Drag(body, 0f, -160f);
		// After the drag, the body is moved by hand. At (1, 3) the camera's x is clamped to 0.5,
		// and y is 3.45, which is 0.45 above the frog, the same offset as the double-tap view.
		body.transform.position = new Vector3(1f, 3f, 0f);
		Host.Step();
		Near(0.5f, 3.45f, 0.001f);

		// (-3, 10) is past both bounds, so the camera is held at the corner (-0.5, 4.2).
		body.transform.position = new Vector3(-3f, 10f, 0f);
		Host.Step();
		Near(-0.5f, 4.2f, 0.001f);
	}

	[Fact]
	public void LandingOnACameraColliderTurnsTheFrogAndShiftsTheView() {
		Scene.Reset();
		GameObject platform = null;
		GameObject body = Scene.Level((gui, attributes) => {
			platform = Scenes.Object("Platform", "Platform", null, new Vector3(0f, -0.3f, 0f));
			platform.AddComponent<BoxCollider>();
			CameraMoveOnColliderScriptNew script = platform.AddComponent<CameraMoveOnColliderScriptNew>();
			script.changeLookDirection = CameraMoveOnColliderScriptNew.ChangeLookDirection.Right;
			script.addToCameraPosition = new Vector2(0f, 1f);
		});

		// Contact with the platform is expected to turn the frog to look right (x scale -1). After
		// a double tap, the view settles at (0.5, 1.45): this is the right-facing mirror of (-0.5,
		// 0.45), moved 1 up by addToCameraPosition.
		Host.Collide(platform, body, Contact.Enter);
		Host.Step();
		Assert.Equal(-1f, body.transform.localScale.x);
		Scene.Touch(700f, 500f, TouchPhase.Began, 2);
		Host.Step(80);
		Near(0.5f, 1.45f);
	}
}
