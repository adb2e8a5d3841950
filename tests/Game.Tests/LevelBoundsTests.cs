/*
 * Tests a level's outer walls and fall-out trigger, the respawn of fallen objects, the restart
 * count that leads to the shop, and the tutorial scripts for drag-to-jump, jump buttons, camera
 * drag, double tap, zoom and the camera banner. Each test first calls Scene.Reset and then builds
 * its scene through Scene or Host. It advances that scene one frame at a time with Host.Step, so
 * the step counts in the asserts are frame counts. Small helpers build child objects and tutorial
 * demos, and hand a tutorial over to the level camera.
 */
using UnityEngine;
using Xunit;

public class LevelBoundsTests {
	/// <summary>
	/// Casts a ray from z -5 along +z through (x, y) and returns the name of the first collider it
	/// hits, or null if it hits nothing.
	/// </summary>
	static string HitAt(float x, float y) {
		RaycastHit hit;
		return Physics.Raycast(new Ray(new Vector3(x, y, -5f), Vector3.forward), out hit) ? hit.collider.name : null;
	}

	[Fact]
	public void FallingOutReloadsTheLevelThatItsWallsCloseIn() {
		Scene.Reset();
		Scene.Level(frames: 1);
		// Each point lies just beyond one side of the play area and must hit the wall on that
		// side. The right wall is probed as low as y -9.9, so it reaches below the bottom wall.
		Assert.Equal("Left Boundary", HitAt(-1.6f, 4.9f));
		Assert.Equal("Right Boundary", HitAt(1.6f, -9.9f));
		Assert.Equal("Top Boundary", HitAt(0f, 5.1f));
		Assert.Equal("Bottom Boundary (Including Fallout Buffer)", HitAt(0f, -7.1f));
		// At y -6.9 the ray meets the LevelAttributes trigger rather than the bottom wall, so the
		// fall-out trigger lies just above it. The point (1.4, -3.9) lies inside the area and hits
		// nothing.
		Assert.Equal("LevelAttributes", HitAt(0f, -6.9f));
		Assert.Null(HitAt(1.4f, -3.9f));

		GameObject frog = GameObject.Find("Body");
		// Touching the fall-out trigger destroys the frog and reloads the first Season 1 level
		// within two frames. A new Body exists afterwards, and the reloaded level skips its intro.
		Host.Trigger(frog, GameObject.Find("LevelAttributes"), Contact.Enter);
		Host.Step(2);
		Assert.True(frog == null);
		Assert.NotNull(GameObject.Find("Body"));
		Assert.Equal(Scenes.Season1[0], Application.loadedLevelName);
		Assert.False(GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>().ShowIntro());
	}

	[Fact]
	public void FallenObjectsComeBackToTheirStartWithoutARestart() {
		Scene.Reset();
		GameObject crate = null;
		Scene.Level((gui, attributes) => {
			// The crate starts at (0.5, 0.5, 0), which is the position the respawn must restore.
			// RespawnObject is added by its type name.
			crate = Scene.Box("Crate", null, new Vector3(0.5f, 0.5f, 0f), false);
			crate.AddComponent<Rigidbody>();
			crate.AddComponent("RespawnObject");
		}, frames: 1);
		GameObject frog = GameObject.Find("Body");
		// The crate is placed low in the level and given a velocity, so the respawn has to reset
		// both its position and its speed.
		crate.transform.position = new Vector3(0.9f, -6f, 0f);
		crate.GetComponent<Rigidbody>().velocity = new Vector3(0.5f, -3f, 0f);

		Host.Trigger(crate, GameObject.Find("LevelAttributes"), Contact.Enter);
		// For 29 frames the crate stays at y -6. On the 30th frame it is back at its start with
		// zero velocity, and the frog is still the same object, so the level was not reloaded.
		Host.Step(29);
		Assert.Equal(-6f, crate.transform.position.y);
		Host.Step();
		Assert.Equal(new Vector3(0.5f, 0.5f, 0f), crate.transform.position);
		Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);
		Assert.Same(frog, GameObject.Find("Body"));
	}

	/// <summary>Plays a level without jumps (the frog is out of jumps at once) until the shop
	/// dialog shows or the level was loaded that often; returns the number of loads.</summary>
	static int RestartsOutOfJumps(int maxLoads, out Transform dialog) {
		Transform shopDialog = null;
		int loads = 0;
		// Counts every scene load, including the first, so the result is the number of restarts
		// plus one.
		Host.SceneLoaded += name => loads++;
		Scene.Level((gui, attributes) => {
			// The shop dialog is parked at y 10. Showing it moves it to the local position (0, 0,
			// 1).
			shopDialog = Scenes.Object("ShopDialog", "ShopDialog", null, new Vector3(0f, 10f, 1f)).transform;
		}, frames: 1, normalJumps: 0);
		// Stops at the load cap, when time is paused, or after 1000 frames as a guard.
		for (int i = 0; i < 1000 && loads < maxLoads && Time.timeScale > 0f; i++) Host.Step();
		dialog = shopDialog;
		return loads;
	}

	[Fact]
	public void ShopIsOfferedAfterFiveOutOfJumpsRestartsUnlessJumpsAreUnlimited() {
		Scene.Reset();
		Transform dialog;
		// Six loads are the first load plus five restarts out of jumps. After that the shop is
		// shown and time stops at scale 0.
		Assert.Equal(6, RestartsOutOfJumps(10, out dialog));
		Assert.Equal(new Vector3(0f, 0f, 1f), dialog.localPosition);
		Assert.Equal(0f, Time.timeScale);

		Scene.Reset();
		// Marks the unlimited-jumps product as bought. The stored value is the product id followed
		// by ",1".
		PlayerPrefs.SetString("PURCHASED_JJ_" + ProductIdentifiers.UNLIMITEDJUMPS, ProductIdentifiers.UNLIMITEDJUMPS + ",1");
		// With unlimited jumps the loop ends only at its cap of 8 loads. The shop stays parked and
		// time keeps running.
		Assert.Equal(8, RestartsOutOfJumps(8, out dialog));
		Assert.Equal(new Vector3(0f, 10f, 1f), dialog.localPosition);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// Creates an empty named object under parent at the given local position.
	/// </summary>
	static GameObject Child(string name, Transform parent, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	/// <summary>The level's camera hands the intro over to this tutorial.</summary>
	static void TutorialOfTheCamera(GameObject tutorial) {
		GameObject.Find("Main Camera").GetComponent<CameraMoveScript>().tutorial = tutorial.transform;
	}

	[Fact]
	public void TutorialHandShowsDragToJumpUntilTheFirstTouch() {
		Scene.Reset();
		GameObject tutorial = null;
		Transform body = null;
		MeshRenderer hand = null;
		LineRenderer line = null;
		Host.Build(() => {
			Scenes.Level();
			tutorial = new GameObject("Tutorial");
			GameObject frog = Child("TutorialFrog", tutorial.transform, new Vector3(0.6f, 0f, 0f));
			PlayerAnimationScript animation = frog.AddComponent<PlayerAnimationScript>();
			body = Child("TutorialBody", frog.transform, Vector3.zero).transform;
			animation.bodySprite = body.gameObject.AddComponent<tk2dAnimatedSprite>();
			GameObject foot = Child("TutorialFoot", frog.transform, Vector3.zero);
			animation.legSprite = foot.AddComponent<tk2dAnimatedSprite>();
			GameObject handObject = Child("TutorialHand", frog.transform, new Vector3(0.3f, 0.3f, -1f));
			hand = handObject.AddComponent<MeshRenderer>();
			Child("TutorialHandShadow", handObject.transform, Vector3.zero).AddComponent<MeshRenderer>();
			TutorialHandScript script = handObject.AddComponent<TutorialHandScript>();
			script.tutorialBody = body;
			script.tutorialFoot = foot.transform;
			script.lineRenderer = line = Child("TutorialLine", frog.transform, Vector3.zero).AddComponent<LineRenderer>();
			// The hand first moves to the frog at speed 50 and touches, then pulls slowly to (0.4,
			// -0.3) at speed 5 and stretches, then resets at speed 50.
			script.waypointList = new[] { new Vector3(0f, 0f, -1f), new Vector3(0.4f, -0.3f, -1f), new Vector3(0.4f, -0.3f, -1f) };
			script.speedList = new[] { 50f, 5f, 50f };
			script.eventList = new[] { TutorialHandScript.TutorialEvent.Touch, TutorialHandScript.TutorialEvent.Stretch, TutorialHandScript.TutorialEvent.Reset };
			TutorialOfTheCamera(tutorial);
		});

		// Eight frames in, the drag line is drawn and the body is tilted. Fifty frames later the
		// hand and line are hidden and the tilt is undone. Twenty more frames and the hand shows
		// again.
		Host.Step(8);
		Assert.True(line.enabled);
		Assert.NotEqual(0f, body.eulerAngles.z);
		Host.Step(50);
		Assert.False(hand.enabled);
		Assert.False(line.enabled);
		Assert.Equal(0f, body.eulerAngles.z);
		Host.Step(20);
		Assert.True(hand.enabled);

		// The first real touch removes the whole tutorial, and no error may have been logged.
		Scene.Touch(50f, 50f, TouchPhase.Began);
		Assert.True(tutorial == null);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ButtonTutorialPressesTheNormalThenTheSecondJumpButton() {
		Scene.Reset();
		GameObject tutorial = null;
		Host.Build(() => {
			Scenes.Level();
			// Adds a power jump button beside the level's normal one and gives the level two power
			// jumps.
			Scenes.JumpButton(GameObject.Find("GuiCamera"), "PowerJump", GuiCameraScript.JumpType.Power);
			GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>().numberOfPowerJumps = 2;
			tutorial = new GameObject("JumpTutorial");
			tutorial.AddComponent<MeshRenderer>();
			Child("TutorialHand", tutorial.transform, new Vector3(0f, 0.3f, 0f)).AddComponent<MeshRenderer>();
			TutorialHandOnButtonScript script = tutorial.AddComponent<TutorialHandOnButtonScript>();
			script.waypointList = new Vector3[4];
			script.speedList = new[] { 50f, 50f, 50f, 1f };
			script.eventList = new[] { TutorialHandOnButtonScript.TutorialEvent.MoveDownNormal, TutorialHandOnButtonScript.TutorialEvent.MoveUp,
				TutorialHandOnButtonScript.TutorialEvent.MoveDownSecond, TutorialHandOnButtonScript.TutorialEvent.MoveUp };
			TutorialOfTheCamera(tutorial);
		});
		tk2dSprite normal = GameObject.Find("NormalJump").GetComponent<tk2dSprite>();
		tk2dSprite power = GameObject.Find("PowerJump").GetComponent<tk2dSprite>();
		// Pressed and released frame ids are looked up by name on the normal button's sprite, then
		// compared against both buttons.
		int on = normal.GetSpriteIdByName("UI_Ingame_Dropsbase_ON_01"), off = normal.GetSpriteIdByName("UI_Ingame_Dropsbase_01");

		// Two frames press the normal button. Two more release it and press the power button.
		Host.Step(2);
		Assert.Equal(on, normal.spriteId);
		Assert.Equal(off, power.spriteId);
		Host.Step(2);
		Assert.Equal(off, normal.spriteId);
		Assert.Equal(on, power.spriteId);

		// A touch ends the tutorial and leaves the normal button pressed and the power button
		// released.
		Scene.Touch(50f, 50f, TouchPhase.Began);
		Assert.True(tutorial == null);
		Assert.Equal(on, normal.spriteId);
		Assert.Equal(off, power.spriteId);
	}

	/// <summary>A demo object with its renderer and a "TutorialHand" child half a unit above it.</summary>
	static T Demo<T>(string name) where T : TutorialBaseScript {
		GameObject demo = new GameObject(name);
		demo.AddComponent<MeshRenderer>();
		Child("TutorialHand", demo.transform, new Vector3(0f, 0.5f, 0f)).AddComponent<MeshRenderer>();
		return demo.AddComponent<T>();
	}

	[Fact]
	public void DragTutorialPansTheCameraAndPutsItBackWhileDoubleTapLoopsAtOnce() {
		Scene.Reset();
		Camera camera = Scene.MainCamera();
		TutorialDragScript drag = null;
		TutorialDoubleTapScript tap = null;
		Host.Build(() => {
			drag = Demo<TutorialDragScript>("DragDemo");
			// The drag demo moves down to the origin, drags one unit to the right slowly at speed
			// 5, then moves up.
			drag.waypointList = new[] { Vector3.zero, Vector3.right, Vector3.right };
			drag.speedList = new[] { 50f, 5f, 50f };
			drag.eventList = new[] { TutorialDragScript.TutorialEvent.MoveDown, TutorialDragScript.TutorialEvent.Drag, TutorialDragScript.TutorialEvent.MoveUp };
			tap = Demo<TutorialDoubleTapScript>("DoubleTapDemo");
			tap.waypointList = new Vector3[4];
			tap.speedList = new[] { 50f, 50f, 50f, 50f };
			tap.eventList = new[] { TutorialDoubleTapScript.TutorialEvent.MoveDown, TutorialDoubleTapScript.TutorialEvent.MoveUp,
				TutorialDoubleTapScript.TutorialEvent.MoveDown, TutorialDoubleTapScript.TutorialEvent.MoveUp };
			tap.fastLoop = true;
		});
		Host.Step();
		drag.StartTutorial();
		tap.StartTutorial();
		Transform tapHand = tap.transform.Find("TutorialHand");

		// After 11 frames the drag has passed x 0.5 and the camera has moved the other way past x
		// -0.1. Meanwhile the tap hand has come down from local y 0.5 to 0.
		Host.Step(11);
		Assert.True(drag.transform.position.x > 0.5f);
		Assert.True(camera.transform.position.x < -0.1f);
		Assert.Equal(0f, tapHand.localPosition.y);
		// During the next 40 frames the camera never goes beyond the one unit that the demo
		// dragged.
		for (int i = 0; i < 40; i++) {
			Host.Step();
			Assert.True(camera.transform.position.x > -1f, "the camera follows the 1 unit drag, no further: " + camera.transform.position);
		}
		// Afterwards the camera is back at (0, 0, -10) and the drag demo is back at the origin and
		// hidden. The fast-looping tap demo stays shown, and the drag demo shows again 30 frames
		// later.
		Assert.Equal(new Vector3(0f, 0f, -10f), camera.transform.position);
		Assert.Equal(Vector3.zero, drag.transform.position);
		Assert.False(drag.GetComponent<MeshRenderer>().enabled);
		Assert.True(tap.GetComponent<MeshRenderer>().enabled);
		Host.Step(30);
		Assert.True(drag.GetComponent<MeshRenderer>().enabled);

		// After StopTutorial both demos hold still.
		drag.StopTutorial();
		tap.StopTutorial();
		Vector3 dragAt = drag.transform.position, tapAt = tapHand.localPosition;
		Host.Step(3);
		Assert.Equal(dragAt, drag.transform.position);
		Assert.Equal(tapAt, tapHand.localPosition);
	}

	[Fact]
	public void ZoomTutorialZoomsOutWithinItsLimitAndBackUntilStopped() {
		Scene.Reset();
		Camera camera = Scene.MainCamera();
		TutorialZoomScript zoom = null;
		Host.Build(() => {
			GameObject demo = new GameObject("ZoomDemo");
			zoom = demo.AddComponent<TutorialZoomScript>();
			zoom.tutorialHandLeft = Child("HandLeft", demo.transform, new Vector3(-0.3f, 0f, 0f)).transform;
			zoom.tutorialHandRight = Child("HandRight", demo.transform, new Vector3(0.3f, 0f, 0f)).transform;
			zoom.tutorialShadowLeft = Child("ShadowLeft", demo.transform, new Vector3(-0.3f, 0f, 0f)).transform;
			zoom.tutorialShadowRight = Child("ShadowRight", demo.transform, new Vector3(0.3f, 0f, 0f)).transform;
			zoom.waypointListLeft = new[] { new Vector3(-0.6f, 0f, 0f), new Vector3(-0.3f, 0f, 0f) };
			zoom.waypointListRight = new[] { new Vector3(0.6f, 0f, 0f), new Vector3(0.3f, 0f, 0f) };
			zoom.speedList = new[] { 5f, 5f };
			zoom.eventList = new[] { TutorialZoomScript.TutorialEvent.ZoomOut, TutorialZoomScript.TutorialEvent.ZoomIn };
		});
		Host.Step();
		zoom.StartTutorial();

		Host.Step(3);
		// Each frame of ZoomOut multiplies the camera size by 1.01, starting from 5, so three
		// frames give 5 * 1.01^3, about 5.152.
		Assert.Equal(5f * 1.01f * 1.01f * 1.01f, camera.orthographicSize, 4);
		Host.Step(10);
		// Thirteen frames would give about 5.69, but the zoom stops at its limit of 5.3.
		Assert.Equal(5.3f, camera.orthographicSize, 4);
		Assert.True(zoom.tutorialShadowRight.localPosition.x > 0.5f);
		Host.Step(40);
		Assert.True(camera.orthographicSize < 5.3f);
		// StopTutorial puts the size back to 5 at once.
		zoom.StopTutorial();
		Assert.Equal(5f, camera.orthographicSize);
	}

	[Fact]
	public void CameraTutorialBannerGoesWithItsOwnGestureOnly() {
		Scene.Reset();
		GameObject banner = null;
		Host.Build(() => {
			Scenes.Level();
			banner = new GameObject("CenterBanner");
			CameraTutorialScript script = banner.AddComponent<CameraTutorialScript>();
			script.removeBanner = banner.transform;
			script.camTutorialType = CameraTutorialScript.CameraTutorialType.Center;
			GameObject.Find("Main Camera").GetComponent<CameraMoveScript>().cameraTutorial = script;
		});
		Host.Step();
		Camera camera = Camera.main;
		// A world point with nothing on it, converted to screen coordinates for the touches.
		Vector3 empty = camera.WorldToScreenPoint(new Vector3(-0.6f, -0.6f, 0f));

		// A 40 pixel drag is not this banner's gesture and leaves it in place. A double tap at the
		// same point removes it.
		Scene.Touch(empty.x, empty.y, TouchPhase.Began);
		Scene.Touch(empty.x + 40f, empty.y, TouchPhase.Moved);
		Scene.Touch(empty.x + 40f, empty.y, TouchPhase.Ended);
		Assert.False(banner == null);
		Scene.Tap(camera, new Vector3(-0.6f, -0.6f, 0f), 2);
		Assert.True(banner == null);
	}
}
