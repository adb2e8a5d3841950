/*
 * Drives the frog in the first level with synthetic touches to check aiming, jumping, cancelling,
 * turning, blocking during cutscenes, hiding the marker, and the jump buttons with their counts.
 * Results are read from the rigidbody's velocity, the last vertex of the aim LineRenderer and the
 * touch marker's enabled flag. The Frog class is shared: Drag starts on the frog's screen point
 * and moves in two halves, Land fakes the end of a flight with a floor, and Marker finds the
 * marker by tag.
 */
using UnityEngine;
using Xunit;

public class JumpTests {
	[Fact]
	public void DraggingTheFrogAimsWithALineAndTheMarkerAndReleaseJumpsAwayFromTheDrag() {
		Scene.Reset();
		GameObject body = Scene.Level();
		LineRenderer line = body.GetComponent<LineRenderer>();
		// The screen point where the drag ends: 60 px right of the frog and 160 px below it.
		Vector3 finger = Camera.main.WorldToScreenPoint(body.transform.position) + new Vector3(60f, -160f, 0f);

		// The finger is not lifted, so the aim line and marker are still showing when checked.
		Frog.Drag(body, 60f, -160f, false);
		Vector3 end = line.GetPosition(line.vertexCount - 1);
		Assert.True(end.x < 0f && end.y > 0f, "the aim line goes up and away from the finger: " + end);
		Assert.True(Frog.Marker().enabled);
		Assert.Equal(Camera.main.ScreenToWorldPoint(finger).x, Frog.Marker().transform.position.x, 3);

		Scene.Touch(finger.x, finger.y, TouchPhase.Ended);
		Vector3 velocity = Scene.Velocity(body);
		// Release jumps at speed 10, opposite to the drag: the dot product with the drag direction
		// is below -0.999.
		Assert.Equal(10f, velocity.magnitude, 3);
		Assert.True(Vector3.Dot(velocity.normalized, new Vector3(60f, -160f, 0f).normalized) < -0.999f, "velocity " + velocity);
		Assert.Equal(Vector3.zero, line.GetPosition(line.vertexCount - 1));
		Assert.False(Frog.Marker().enabled);
	}

	[Fact]
	public void LiftingWithoutDraggingDraggingBackUpOrOntoTheBottomStripCancelsTheJump() {
		Scene.Reset();
		GameObject body = Scene.Level();
		LineRenderer line = body.GetComponent<LineRenderer>();
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);

		// Three cancelled attempts: a touch lifted where it began, a drag brought back to 60 px
		// above the frog, and a drag ending at screen y 5, on the bottom strip.
		Scene.Touch(frog.x, frog.y, TouchPhase.Began);
		Scene.Touch(frog.x, frog.y, TouchPhase.Ended);
		Frog.Drag(body, 40f, -160f, false);
		Scene.Touch(frog.x, frog.y + 60f, TouchPhase.Moved);
		Scene.Touch(frog.x, frog.y + 60f, TouchPhase.Ended);
		Frog.Drag(body, 40f, -160f, false);
		Scene.Touch(frog.x, 5f, TouchPhase.Moved);
		Scene.Touch(frog.x, 5f, TouchPhase.Ended);

		Assert.True(Scene.Velocity(body).magnitude < 0.1f, "no jump: " + Scene.Velocity(body));
		Assert.Equal(Vector3.zero, body.transform.position);
		Assert.Equal(0f, body.transform.eulerAngles.z);
		Assert.Equal(Vector3.zero, line.GetPosition(line.vertexCount - 1));
		Assert.False(Frog.Marker().enabled);
		// A full drag still jumps, so the cancels left no state behind. (40, -160) reversed and
		// normalised has y 160 / 164.9 = 0.97, so y is about 9.7 at speed 10.
		Frog.Drag(body, 40f, -160f);
		Assert.True(Scene.Velocity(body).y > 9f, "the frog can still jump");
	}

	[Fact]
	public void TheFrogIgnoresTouchesWhileTheCameraPlaysACutscene() {
		Scene.Reset();
		GameObject body = Scene.Level();
		CameraMoveScript camera = Camera.main.GetComponent<CameraMoveScript>();
		// The camera state is set directly; switching to Locked afterwards stands for the end of
		// the cutscene.
		camera.SetCameraState(CameraMoveScript.CameraState.Cutscene);
		Frog.Drag(body, 40f, -160f);
		Assert.True(Scene.Velocity(body).magnitude < 0.1f, "no jump during a cutscene: " + Scene.Velocity(body));

		camera.SetCameraState(CameraMoveScript.CameraState.Locked);
		Frog.Drag(body, 40f, -160f);
		Assert.True(Scene.Velocity(body).y > 9f, "the frog jumps once the cutscene is over");
	}

	[Fact]
	public void ADoubleTapOnTheFrogTurnsItOnceAndTheCameraFollowsItsNewSide() {
		Scene.Reset();
		GameObject body = Scene.Level();
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);

		// A touch with tap count 2 on the frog flips both it and its leg to x scale -1.
		Scene.Touch(frog.x, frog.y, TouchPhase.Began, 2);
		Scene.Touch(frog.x, frog.y, TouchPhase.Ended, 2);
		Assert.Equal(-1f, body.transform.localScale.x);
		Assert.Equal(-1f, GameObject.Find("Leg").transform.localScale.x);
		Host.Step(40);
		Assert.True(Camera.main.transform.position.x > 0.3f, "the camera moves to the side the frog looks at");

		// A double tap 200 px away from the frog does not turn it back.
		Scene.Touch(frog.x + 200f, frog.y, TouchPhase.Began, 2);
		Assert.Equal(-1f, body.transform.localScale.x);
	}

	[Fact]
	public void ALevelReloadHidesThePlayerTouchMarker() {
		Scene.Reset();
		GameObject body = Scene.Level();
		Frog.Drag(body, 40f, -160f, false);
		Assert.True(Frog.Marker().enabled);

		// Reloading the first scene and stepping once must hide the marker that the unreleased
		// drag left on.
		Host.Load(Scenes.Season1[0]);
		Host.Step();
		Assert.False(Frog.Marker().enabled);
	}

	[Fact]
	public void JumpButtonsSpendTheirOwnJumpsAndRunningOutRestartsTheLevel() {
		Scene.Reset();
		GameObject power = null;
		// One normal jump and one power jump: the power button is added under the gui camera, and
		// its count is set on the level attributes.
		GameObject body = Scene.Level((gui, attributes) => {
			power = Scenes.JumpButton(gui, "PowerJump", GuiCameraScript.JumpType.Power);
			attributes.numberOfPowerJumps = 1;
		}, normalJumps: 1);
		int loads = 0;
		// Counts scene loads, to catch the restart after the last jump is spent.
		Host.SceneLoaded += name => loads++;
		Camera gui = GameObject.Find("GuiCamera").GetComponent<Camera>();
		Vector3 button = gui.WorldToScreenPoint(power.transform.position);

		// Tapping the power button selects the power jump for the next drag.
		Scene.Touch(button.x, button.y, TouchPhase.Began);
		Scene.Touch(button.x, button.y, TouchPhase.Ended);
		Frog.Drag(body, 0f, -160f);
		// The power jump leaves at 12.5, the normal one after it at 10.
		Assert.Equal(12.5f, Scene.Velocity(body).magnitude, 3);
		Frog.Land(body);
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(10f, Scene.Velocity(body).magnitude, 3);
		Host.Step(20);
		Assert.True(power.transform.localPosition.y > 5f, "the spent power button is moved away");
		Assert.Equal(0, loads);

		// Landing with no jumps left kills the frog. Within 60 frames the first level reloads and
		// the out-of-jumps counter reaches 1.
		Frog.Land(body);
		Assert.Equal("DeadPlayer", body.tag);
		Host.Step(60);
		Assert.Equal(1, loads);
		Assert.Equal(Scenes.Season1[0], Application.loadedLevelName);
		Assert.Equal(1, Scene.Prefs().GetOutOfJumpsCounter());
	}

	[Fact]
	public void JumpButtonsSortDwarfLastThenParachuteThenPower() {
		Scene.Reset();
		GameObject[] buttons = new GameObject[3];
		Scene.Level((gui, attributes) => {
			buttons[0] = Scenes.JumpButton(gui, "DwarfJump", GuiCameraScript.JumpType.Dwarf);
			buttons[1] = Scenes.JumpButton(gui, "ParachuteJump", GuiCameraScript.JumpType.Parachute);
			buttons[2] = Scenes.JumpButton(gui, "PowerJump", GuiCameraScript.JumpType.Power);
			attributes.numberOfDwarfJumps = attributes.numberOfParachuteJumps = attributes.numberOfPowerJumps = 1;
		}, normalJumps: 1);

		// From left to right: the normal jump at -0.32, then power, parachute and dwarf, about 0.3
		// apart at -0.025, 0.27 and 0.57.
		Assert.Equal(-0.32f, GameObject.Find("NormalJump").transform.localPosition.x, 3);
		Assert.Equal(-0.025f, buttons[2].transform.localPosition.x, 3);
		Assert.Equal(0.27f, buttons[1].transform.localPosition.x, 3);
		Assert.Equal(0.57f, buttons[0].transform.localPosition.x, 3);
	}

	[Fact]
	public void BoughtUnlimitedJumpsShowTheRingAndNeverRunOut() {
		Scene.Reset();
		// The product is marked paid and bought through the shop on the kept objects built here,
		// before the level is loaded with kept: false.
		IABAndroid.MarkPaid(ProductIdentifiers.UNLIMITEDJUMPS);
		Host.Build(Scenes.Kept);
		GameObject.FindGameObjectWithTag("StoreKitManager").GetComponent<ShopSystemBehavior>().shopSystem.PurchaseProduct(ProductIdentifiers.UNLIMITEDJUMPS, 1);
		GameObject body = Scene.Level(normalJumps: 1, kept: false);

		Assert.True(GameObject.Find("NormalJump").transform.Find("InfiniteRing").GetComponent<MeshRenderer>().enabled);
		Frog.Drag(body, 0f, -160f);
		// Landing after the only normal jump leaves the frog alive, because the jumps do not run
		// out.
		Frog.Land(body);
		Assert.Equal("Player", body.tag);
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(10f, Scene.Velocity(body).magnitude, 3);

		LevelAttributes attributes = GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>();
		// With unlimited jumps the normal count reads -1 and the power count 0. Clearing the
		// option flag brings back the level's own count of 1.
		Assert.Equal(-1, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Normal));
		Assert.Equal(0, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Power));
		Scene.Prefs().GetOptionData().UnimitedJumps = false;
		Assert.Equal(1, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Normal));
	}
}

/// <summary>The player's moves in the first level as Scene.Level loads it; shared by the level tests.</summary>
static class Frog {
	/// <summary>Touches the frog, drags by (dx, dy) pixels in two moves and lifts the finger there.</summary>
	public static void Drag(GameObject body, float dx, float dy, bool lift = true) {
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);
		Scene.Touch(frog.x, frog.y, TouchPhase.Began);
		// The halfway Moved point gives the aiming code a move in between before the final
		// position.
		Scene.Touch(frog.x + dx / 2f, frog.y + dy / 2f, TouchPhase.Moved);
		Scene.Touch(frog.x + dx, frog.y + dy, TouchPhase.Moved);
		if (lift) Scene.Touch(frog.x + dx, frog.y + dy, TouchPhase.Ended);
	}

	/// <summary>The frog comes to rest on a floor, as the physics would end its flight.</summary>
	public static void Land(GameObject body) {
		// The floor sits 0.3 below the frog. A Stay contact at zero velocity stands for resting on
		// it, and three frames let the landing take effect.
		GameObject floor = Scene.Box("Floor", "Floor", body.transform.position + Vector3.down * 0.3f, false);
		body.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Collide(body, floor, Contact.Stay);
		Host.Step(3);
	}

	public static MeshRenderer Marker() {
		return GameObject.FindGameObjectWithTag("PlayerTouchFx").GetComponent<MeshRenderer>();
	}
}
