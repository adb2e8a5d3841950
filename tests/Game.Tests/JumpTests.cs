using System;
using UnityEngine;
using Xunit;

public class JumpTests {
	[Fact]
	public void DraggingTheFrogAimsWithALineAndTheMarkerAndReleaseJumpsAwayFromTheDrag() {
		Scene.Reset();
		GameObject body = Frog.Level();
		LineRenderer line = body.GetComponent<LineRenderer>();
		Vector3 finger = Camera.main.WorldToScreenPoint(body.transform.position) + new Vector3(60f, -160f, 0f);

		Frog.Drag(body, 60f, -160f, false);
		Vector3 end = line.GetPosition(line.vertexCount - 1);
		Assert.True(end.x < 0f && end.y > 0f, "the aim line goes up and away from the finger: " + end);
		Assert.True(Frog.Marker().enabled);
		Assert.Equal(Camera.main.ScreenToWorldPoint(finger).x, Frog.Marker().transform.position.x, 3);

		Scene.Touch(finger.x, finger.y, TouchPhase.Ended);
		Vector3 velocity = Frog.Velocity(body);
		Assert.Equal(10f, velocity.magnitude, 3);
		Assert.True(Vector3.Dot(velocity.normalized, new Vector3(60f, -160f, 0f).normalized) < -0.999f, "velocity " + velocity);
		Assert.Equal(Vector3.zero, line.GetPosition(line.vertexCount - 1));
		Assert.False(Frog.Marker().enabled);
	}

	[Fact]
	public void LiftingWithoutDraggingDraggingBackUpOrOntoTheBottomStripCancelsTheJump() {
		Scene.Reset();
		GameObject body = Frog.Level();
		LineRenderer line = body.GetComponent<LineRenderer>();
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);

		Scene.Touch(frog.x, frog.y, TouchPhase.Began);
		Scene.Touch(frog.x, frog.y, TouchPhase.Ended);
		Frog.Drag(body, 40f, -160f, false);
		Scene.Touch(frog.x, frog.y + 60f, TouchPhase.Moved);
		Scene.Touch(frog.x, frog.y + 60f, TouchPhase.Ended);
		Frog.Drag(body, 40f, -160f, false);
		Scene.Touch(frog.x, 5f, TouchPhase.Moved);
		Scene.Touch(frog.x, 5f, TouchPhase.Ended);

		Assert.True(Frog.Velocity(body).magnitude < 0.1f, "no jump: " + Frog.Velocity(body));
		Assert.Equal(Vector3.zero, body.transform.position);
		Assert.Equal(0f, body.transform.eulerAngles.z);
		Assert.Equal(Vector3.zero, line.GetPosition(line.vertexCount - 1));
		Assert.False(Frog.Marker().enabled);
		Frog.Drag(body, 40f, -160f);
		Assert.True(Frog.Velocity(body).y > 9f, "the frog can still jump");
	}

	[Fact]
	public void ADoubleTapOnTheFrogTurnsItOnceAndTheCameraFollowsItsNewSide() {
		Scene.Reset();
		GameObject body = Frog.Level();
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);

		Scene.Touch(frog.x, frog.y, TouchPhase.Began, 2);
		Scene.Touch(frog.x, frog.y, TouchPhase.Ended, 2);
		Assert.Equal(-1f, body.transform.localScale.x);
		Assert.Equal(-1f, GameObject.Find("Leg").transform.localScale.x);
		Host.Step(40);
		Assert.True(Camera.main.transform.position.x > 0.3f, "the camera moves to the side the frog looks at");

		Scene.Touch(frog.x + 200f, frog.y, TouchPhase.Began, 2);
		Assert.Equal(-1f, body.transform.localScale.x);
	}

	[Fact]
	public void ALevelReloadHidesThePlayerTouchMarker() {
		Scene.Reset();
		GameObject body = Frog.Level();
		Frog.Drag(body, 40f, -160f, false);
		Assert.True(Frog.Marker().enabled);

		Host.Load(Frog.Level1);
		Host.Step();
		Assert.False(Frog.Marker().enabled);
	}

	[Fact]
	public void JumpButtonsSpendTheirOwnJumpsAndRunningOutRestartsTheLevel() {
		Scene.Reset();
		GameObject power = null;
		GameObject body = Frog.Level(1, (gui, attributes) => {
			power = Frog.JumpButton(gui, GuiCameraScript.JumpType.Power);
			attributes.numberOfPowerJumps = 1;
		});
		int loads = 0;
		Host.SceneLoaded += name => loads++;
		Camera gui = GameObject.Find("GuiCamera").GetComponent<Camera>();
		Vector3 button = gui.WorldToScreenPoint(power.transform.position);

		Scene.Touch(button.x, button.y, TouchPhase.Began);
		Scene.Touch(button.x, button.y, TouchPhase.Ended);
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(12.5f, Frog.Velocity(body).magnitude, 3);
		Frog.Land(body);
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(10f, Frog.Velocity(body).magnitude, 3);
		Host.Step(20);
		Assert.True(power.transform.localPosition.y > 5f, "the spent power button is moved away");
		Assert.Equal(0, loads);

		Frog.Land(body);
		Assert.Equal("DeadPlayer", body.tag);
		Host.Step(60);
		Assert.Equal(1, loads);
		Assert.Equal(Frog.Level1, Application.loadedLevelName);
		Assert.Equal(1, GameObject.FindGameObjectWithTag("PlayerPrefs").GetComponent<PlayerPrefsScript>().GetOutOfJumpsCounter());
	}

	[Fact]
	public void JumpButtonsSortDwarfLastThenParachuteThenPower() {
		Scene.Reset();
		GameObject[] buttons = new GameObject[3];
		Frog.Level(1, (gui, attributes) => {
			buttons[0] = Frog.JumpButton(gui, GuiCameraScript.JumpType.Dwarf);
			buttons[1] = Frog.JumpButton(gui, GuiCameraScript.JumpType.Parachute);
			buttons[2] = Frog.JumpButton(gui, GuiCameraScript.JumpType.Power);
			attributes.numberOfDwarfJumps = attributes.numberOfParachuteJumps = attributes.numberOfPowerJumps = 1;
		});

		Assert.Equal(-0.32f, GameObject.Find("NormalJump").transform.localPosition.x, 3);
		Assert.Equal(-0.025f, buttons[2].transform.localPosition.x, 3);
		Assert.Equal(0.27f, buttons[1].transform.localPosition.x, 3);
		Assert.Equal(0.57f, buttons[0].transform.localPosition.x, 3);
	}

	[Fact]
	public void BoughtUnlimitedJumpsShowTheRingAndNeverRunOut() {
		Scene.Reset();
		IABAndroid.MarkPaid(ProductIdentifiers.UNLIMITEDJUMPS);
		Host.Build(Scenes.Kept);
		GameObject.FindGameObjectWithTag("StoreKitManager").GetComponent<ShopSystemBehavior>().shopSystem.PurchaseProduct(ProductIdentifiers.UNLIMITEDJUMPS, 1);
		GameObject body = Frog.Level(1, null, false);

		Assert.True(GameObject.Find("NormalJump").transform.Find("InfiniteRing").GetComponent<MeshRenderer>().enabled);
		Frog.Drag(body, 0f, -160f);
		Frog.Land(body);
		Assert.Equal("Player", body.tag);
		Frog.Drag(body, 0f, -160f);
		Assert.Equal(10f, Frog.Velocity(body).magnitude, 3);

		LevelAttributes attributes = GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>();
		Assert.Equal(-1, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Normal));
		Assert.Equal(0, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Power));
		GameObject.FindGameObjectWithTag("PlayerPrefs").GetComponent<PlayerPrefsScript>().GetOptionData().UnimitedJumps = false;
		Assert.Equal(1, attributes.GetNumberOfJumps(GuiCameraScript.JumpType.Normal));
	}
}

/// <summary>The first level as Scenes.Level builds it and the player's moves in it; shared by the level tests.</summary>
static class Frog {
	public const string Level1 = "Season_1_Level_1";

	/// <summary>The kept managers and Scenes.Level loaded as the first season's first level, with
	/// more jump buttons or changes made in the same build; returns the frog's body.</summary>
	public static GameObject Level(int normalJumps = 3, Action<GameObject, LevelAttributes> extra = null, bool kept = true, int frames = 30) {
		if (kept) Host.Build(Scenes.Kept);
		Host.Register(Level1, () => {
			Scenes.Level(normalJumps);
			if (extra != null) extra(GameObject.Find("GuiCamera"), GameObject.Find("LevelAttributes").GetComponent<LevelAttributes>());
		});
		Host.Load(Level1);
		Host.Step(frames); // the intro ends and the jump buttons fade in
		return GameObject.Find("Body");
	}

	/// <summary>A jump button as Scenes.Level makes it: sprite, collider, type sprite, ring and eight pips.</summary>
	public static GameObject JumpButton(GameObject gui, GuiCameraScript.JumpType type) {
		GameObject button = Scene.Object(type + "Jump", null, gui.transform, gui.transform.position + new Vector3(0f, 0.86f, 10f));
		button.AddComponent<tk2dSprite>();
		button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
		JumpButtonScript script = button.AddComponent<JumpButtonScript>();
		script.viewCamera = gui.GetComponent<Camera>();
		script.jumpType = type;
		script.jumpTypeSprite = Scene.Object("JumpType", null, button.transform).AddComponent<tk2dSprite>();
		foreach (string pip in new[] { "InfiniteRing", "JumpFG1", "JumpFG2", "JumpFG3", "JumpFG4", "JumpFG5", "JumpFG6", "JumpFG7", "JumpFG8",
				"JumpBG1", "JumpBG2", "JumpBG3", "JumpBG4", "JumpBG5", "JumpBG6", "JumpBG7", "JumpBG8" }) {
			GameObject go = Scene.Object(pip, null, button.transform, button.transform.position);
			go.AddComponent<tk2dSprite>();
			go.AddComponent<MeshRenderer>();
		}
		return button;
	}

	/// <summary>Touches the frog, drags by (dx, dy) pixels in two moves and lifts the finger there.</summary>
	public static void Drag(GameObject body, float dx, float dy, bool lift = true) {
		Vector3 frog = Camera.main.WorldToScreenPoint(body.transform.position);
		Scene.Touch(frog.x, frog.y, TouchPhase.Began);
		Scene.Touch(frog.x + dx / 2f, frog.y + dy / 2f, TouchPhase.Moved);
		Scene.Touch(frog.x + dx, frog.y + dy, TouchPhase.Moved);
		if (lift) Scene.Touch(frog.x + dx, frog.y + dy, TouchPhase.Ended);
	}

	/// <summary>The frog comes to rest on a floor, as the physics would end its flight.</summary>
	public static void Land(GameObject body) {
		GameObject floor = Scene.Object("Floor", "Floor", null, body.transform.position + Vector3.down * 0.3f);
		floor.AddComponent<BoxCollider>();
		body.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Collide(body, floor, Contact.Stay);
		Host.Step(3);
	}

	public static Vector3 Velocity(GameObject body) {
		return body.GetComponent<Rigidbody>().velocity;
	}

	public static MeshRenderer Marker() {
		return GameObject.FindGameObjectWithTag("PlayerTouchFx").GetComponent<MeshRenderer>();
	}
}
