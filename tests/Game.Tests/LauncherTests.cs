/*
 * Builds launchers and movers next to the frog and checks the velocity or position each one gives
 * it. These are trampolines, spider nets, fans, a fountain, slides and a pair of portals. Objects
 * are made by name through Scenes.Object and Scene.Box, or by script name through Scenes.Add where
 * the type is given as a string. Drag and Scene.Touch take world positions here. Expected speeds
 * are a push times the 0.02-second step, as in 600 * 0.02 = 12 for the turned bed.
 */
using System;
using UnityEngine;
using Xunit;

public class LauncherTests {
	static void Drag(Vector3 from, Vector3 to) {
		// A drag has just one Moved point, at the end position, before the finger lifts there.
		Scene.Touch(from, TouchPhase.Began);
		Scene.Touch(to, TouchPhase.Moved);
		Scene.Touch(to, TouchPhase.Ended);
	}

	/// <summary>
	/// Children are placed at world positions, given directly, not as offsets from the parent.
	/// </summary>
	static GameObject Child(string name, Transform parent, Vector3 position) {
		return Scenes.Object(name, null, parent, position);
	}

	/// <summary>A fan at (-1, 0) blowing along its up axis from a nozzle 0.2 above it.</summary>
	static VentilatorWindForceScript Fan(int on, int off) {
		GameObject fan = Scenes.Object("Ventilator", null, null, new Vector3(-1f, 0f, 0f));
		VentilatorWindForceScript wind = fan.AddComponent<VentilatorWindForceScript>();
		wind.wheelAnimation = Child("Wheel", fan.transform, fan.transform.position).AddComponent<tk2dAnimatedSprite>();
		wind.windAnimation = Child("Wind", fan.transform, fan.transform.position).AddComponent<tk2dAnimatedSprite>();
		// endPoint is the fan and startPoint the nozzle 0.2 above it, so the wind runs along the
		// fan's up axis. on and off are the frame lengths of its cycle.
		wind.endPoint = fan.transform;
		wind.startPoint = Child("Nozzle", fan.transform, new Vector3(-1f, 0.2f, 0f)).transform;
		wind.intervalFramesOn = on;
		wind.intervalFramesOff = off;
		return wind;
	}

	/// <summary>A net from start to end with its top and bottom trampolines.</summary>
	static void Net(string name, Vector3 start, Vector3 end) {
		// Both side colliders start at the net's start point; the stretcher is what sizes and
		// places them.
		GameObject net = Scenes.Object(name, null, null, start);
		net.AddComponent<LineRenderer>();
		SpiderNetStretcher stretcher = net.AddComponent<SpiderNetStretcher>();
		stretcher.startPoint = Child("Start", net.transform, start).transform;
		stretcher.endPoint = Child("End", net.transform, end).transform;
		foreach (string side in new[] { "Collider_Top", "Collider_Bottom" })
			Scenes.Add(Child(side, net.transform, start), "SpiderNetTrampolin");
	}

	[Fact]
	public void BedTurnedByDragLaunchesTheFrogAlongItsNewAxis() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// A trampoline at (1, 0) with its bed as a child box and its base 0.2 below.
			GameObject trampolin = Scenes.Object("Trampolin", null, null, new Vector3(1f, 0f, 0f));
			trampolin.AddComponent<TrampolinControlScript>();
			GameObject bed = Scene.Box("Bed", null, new Vector3(1f, 0f, 0f), false, trampolin.transform);
			bed.AddComponent<S2TrampolinTriggerScript>().trampolinBase = Child("Base", trampolin.transform, new Vector3(1f, -0.2f, 0f)).transform;
		}, frames: 1);
		GameObject bed = GameObject.Find("Bed");

		Drag(new Vector3(1f, 0f, 0f), new Vector3(1.3f, -0.3f, 0f)); // pulled down-right: the bed faces up-left
		Assert.Equal(45f, GameObject.Find("Trampolin").transform.eulerAngles.z, 2);
		Vector3 rest = bed.transform.position;

		// The frog is held kinematic on the bed while it sinks. The loop steps at most 20 frames,
		// until a velocity appears.
		Host.Collide(frog, bed, Contact.Enter);
		Assert.True(frog.GetComponent<Rigidbody>().isKinematic); // held on the bed while it sinks
		for (int i = 0; i < 20 && Scene.Velocity(frog) == Vector3.zero; i++) Host.Step();
		// The launch is 600 * 0.02 = 12 along the bed's new up axis, (-1, 1) normalised. The bed
		// ends back at its rest position.
		Scene.Near(new Vector3(-1f, 1f, 0f).normalized * 600f * 0.02f, Scene.Velocity(frog), 1e-3f);
		Scene.Near(rest, bed.transform.position, 1e-3f);
		Assert.Equal(1, Scene.Achieved(Achievement.PUNCH));
	}

	[Fact]
	public void SeasonOneBedSquashesThenLaunchesTowardsItsTrigger() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// The trigger sits up-right of the bed: (1.3, 0.3) - (1, 0) = (0.3, 0.3), which is the
			// (1, 1) launch direction.
			GameObject trigger = Scene.Box("Trampolin_Trigger", null, new Vector3(1.3f, 0.3f, 0f), true);
			trigger.AddComponent<S1TrampolinTriggerScript>().trampolin = Child("Trampolin_Bed", null, new Vector3(1f, 0f, 0f)).transform;
		}, frames: 1);
		Transform bed = GameObject.Find("Trampolin_Bed").transform;

		Host.Trigger(frog, GameObject.Find("Trampolin_Trigger"), Contact.Enter);
		// For the first ten frames the bed is squashed and sunk, and the frog is held still.
		Host.Step(10);
		Assert.True(bed.localScale.y < 0.8f && bed.localScale.x > 1f);
		Assert.True(bed.position.y < 0f);
		Assert.Equal(Vector3.zero, Scene.Velocity(frog));
		// After ten more the bed is back to unit scale at its place, and the frog leaves at 60 *
		// 0.02 = 1.2 towards the trigger.
		Host.Step(10);
		Assert.Equal(Vector3.one, bed.localScale);
		Assert.Equal(new Vector3(1f, 0f, 0f), bed.position);
		Scene.Near(new Vector3(1f, 1f, 0f).normalized * 60f * 0.02f, Scene.Velocity(frog), 1e-3f);
	}

	[Fact]
	public void SpiderNetLaunchesAlongItsNormal() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// One flat net along x, 2 long, and one tilted at 45 degrees from (-1, -1) to (1, 1).
			Net("SpiderNet", new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f));
			Net("TiltedNet", new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f));
		}, frames: 1);
		Transform net = GameObject.Find("SpiderNet").transform;
		// A net 2 long gets a top collider 2 + 0.2 = 2.2 wide and 0.01 thin, and the line's second
		// point is the end at (1, 0).
		Assert.Equal(new Vector3(2.2f, 0.01f, 1f), net.Find("Collider_Top").GetComponent<BoxCollider>().size);
		Assert.Equal(new Vector3(1f, 0f, 0f), net.GetComponent<LineRenderer>().GetPosition(1));

		// The top side holds the frog for two frames, so only the third step shows the launch.
		Host.Trigger(frog, net.Find("Collider_Top").gameObject, Contact.Enter);
		Host.Step(2);
		Assert.Equal(Vector3.zero, Scene.Velocity(frog));
		Host.Step();
		Vector3 v = Scene.Velocity(frog); // straight up, which PlayerForceJump leans 45 degrees to a random side
		Assert.Equal(1.2f, v.y, 4);
		Assert.Equal(0.6f, Math.Abs(v.x), 4);

		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// The bottom side launches straight down at 1.2, with no lean.
		Host.Trigger(frog, net.Find("Collider_Bottom").gameObject, Contact.Enter);
		Host.Step(3);
		Scene.Near(new Vector3(0f, -1.2f, 0f), Scene.Velocity(frog), 1e-3f);

		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// The tilted net pushes along its normal, (-1, 1) normalised, at the same 1.2.
		Host.Trigger(frog, GameObject.Find("TiltedNet").transform.Find("Collider_Top").gameObject, Contact.Enter);
		Host.Step(3);
		Scene.Near(new Vector3(-1f, 1f, 0f).normalized * 1.2f, Scene.Velocity(frog), 1e-3f);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FanTurnedByDragBlowsTheFrog() {
		Scene.Reset();
		// The fan is on for one frame and off for none, and VentilatorControlScript lets a drag
		// turn it.
		GameObject frog = Scene.Level((gui, attributes) => Fan(1, 0).gameObject.AddComponent<VentilatorControlScript>(), frames: 1);
		Host.SetLayer(frog, "Game_Player");
		Host.Step();
		Assert.Equal(Vector3.zero, Scene.Velocity(frog)); // blowing up, past the frog

		Drag(new Vector3(-1f, 0f, 0f), new Vector3(-1.3f, 0f, 0f)); // pulled left: the fan faces right
		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Step();
		// Once turned, the fan pushes the frog right at 1.2 and counts STORMY.
		Scene.Near(new Vector3(1.2f, 0f, 0f), Scene.Velocity(frog), 1e-3f);
		Assert.True(Scene.Achieved(Achievement.STORMY) > 0);
	}

	[Fact]
	public void CyclingFanHoldsTheFrogWeightlessOnlyWhileOn() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			VentilatorWindForceScript fan = Fan(3, 3);
			// Turned 270 degrees, so its up axis points right.
			fan.transform.eulerAngles = new Vector3(0f, 0f, 270f); // blowing right
			fan.noGravityOnPlayer = true;
			fan.resetPlayerVelocity = true;
		}, frames: 1);
		Host.SetLayer(frog, "Game_Player");
		Rigidbody body = frog.GetComponent<Rigidbody>();
		// A downward starting velocity shows whether the first grab zeroes it.
		body.velocity = Vector3.down;

		Host.Step(3); // switched on in the first frame, pushing from the second
		Assert.False(body.useGravity);
		Scene.Near(new Vector3(3.6f, 0f, 0f), body.velocity, 1e-3f); // zeroed on the first grab only
		// With 3 frames on and 3 off, the fourth frame is off, so gravity is back.
		Host.Step();
		Assert.True(body.useGravity);
		Host.Step(3);
		Scene.Near(new Vector3(3.6f, 0f, 0f), body.velocity, 1e-3f);
	}

	[Fact]
	public void FountainPushesUpAndIsClosedWhileHeld() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// A fountain at (0, -0.6), below the frog, with a 0.2 by 0.2 water trigger and its
			// start 0.2 above the water.
			GameObject fountain = Scenes.Object("Fountain", null, null, new Vector3(0f, -0.6f, 0f));
			GameObject water = Scene.Box("Water", null, new Vector3(0f, -0.6f, 0f), true, fountain.transform);
			water.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
			water.AddComponent<tk2dAnimatedSprite>();
			water.AddComponent<WaterFountainScript>().startPoint = Child("WaterStart", fountain.transform, new Vector3(0f, -0.4f, 0f)).transform;
		}, frames: 1);
		Transform water = GameObject.Find("Water").transform;
		Vector3 tap = new Vector3(0f, -0.6f, 0f);
		Assert.Equal(2f, Scene.Velocity(frog).y, 4); // 100 N for one frame; the straight-up push is leaned to a side

		// A finger held on the water closes it: squeezed to x scale 2 with its collider off, so
		// the frog gains no more speed.
		Scene.Touch(tap, TouchPhase.Began);
		Scene.Touch(tap, TouchPhase.Stationary);
		Scene.Touch(tap, TouchPhase.Stationary);
		Assert.Equal(2f, Scene.Velocity(frog).y, 4);
		Assert.Equal(2f, water.localScale.x); // squeezed
		Assert.False(water.GetComponent<Collider>().enabled);

		// Lifting the finger reopens it, and the next push adds another 2, taking y to 4.
		Scene.Touch(tap, TouchPhase.Ended);
		Assert.Equal(4f, Scene.Velocity(frog).y, 4);
		Assert.Equal(1f, water.localScale.x);
		Assert.True(water.GetComponent<Collider>().enabled);

		// A fountain under a scaled parent is closed by a tap on it too.
		Transform bigWater = Scene.Build(() => {
			GameObject fountain = Scenes.Object("BigFountain", null, null, new Vector3(-2f, -0.6f, 0f));
			fountain.transform.localScale = new Vector3(2f, 2f, 1f);
			GameObject big = Scene.Box("BigWater", null, fountain.transform.position, true, fountain.transform);
			big.AddComponent<tk2dAnimatedSprite>();
			big.AddComponent<WaterFountainScript>().startPoint = Child("BigWaterStart", fountain.transform, new Vector3(-2f, -0.4f, 0f)).transform;
			return big.transform;
		});
		// This fountain is built after the level, under a parent scaled by 2, and one frame lets
		// it start before the tap.
		Host.Step();
		Scene.Touch(new Vector3(-2f, -0.6f, 0f), TouchPhase.Began);
		Assert.Equal(2f, bigWater.localScale.x);
	}

	[Fact]
	public void SlidePushesTheFrogAgainstItsFacingWhileInside() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			GameObject slide = Scene.Box("Slide", "SlipperyFloor", new Vector3(0f, -0.3f, 0f), true);
			slide.AddComponent<AudioSource>();
			slide.AddComponent<SlideTriggerScript>();
		}, frames: 1);
		GameObject slide = GameObject.Find("Slide");
		// The frog arrives moving right and down, and entering the slide zeroes that.
		frog.GetComponent<Rigidbody>().velocity = new Vector3(2f, -1f, 0f);

		Host.Trigger(frog, slide, Contact.Enter);
		Assert.Equal(Vector3.zero, Scene.Velocity(frog));
		Assert.Equal(1.5f, slide.GetComponent<AudioSource>().pitch);
		Assert.Equal(1, Scene.Achieved(Achievement.LONGSLIDER));
		// Two Stay contacts push it to -0.72 in x.
		Host.Trigger(frog, slide, Contact.Stay);
		Host.Trigger(frog, slide, Contact.Stay);
		Scene.Near(new Vector3(-0.72f, 0f, 0f), Scene.Velocity(frog), 1e-3f); // facing left (x scale 1), pushed left

		// After Exit a Stay adds nothing, and the pitch is back to 1.
		Host.Trigger(frog, slide, Contact.Exit);
		Host.Trigger(frog, slide, Contact.Stay);
		Scene.Near(new Vector3(-0.72f, 0f, 0f), Scene.Velocity(frog), 1e-3f);
		Assert.Equal(1f, slide.GetComponent<AudioSource>().pitch);
	}

	[Fact]
	public void SlideSurfaceMovesTheFrogAlongItsDirectionUntilLeft() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// With usePhysics off the chute's effect shows in the frog's position, which is what
			// is checked.
			SlideColliderrScript chute = Scene.Box("Chute", "Untagged", new Vector3(0f, -0.6f, 0f), false).AddComponent<SlideColliderrScript>();
			chute.direction = Vector3.right;
			chute.usePhysics = false;
		}, frames: 1);
		GameObject chute = GameObject.Find("Chute");

		Host.Collide(frog, chute, Contact.Enter);
		Host.Collide(frog, chute, Contact.Stay);
		Host.Step(); // the move lands at the physics step
		Assert.Equal(18f * 0.02f, frog.transform.position.x, 4); // slideSpeed units a second
		// After Exit, a Stay and a step leave the frog where it was.
		Host.Collide(frog, chute, Contact.Exit);
		Host.Collide(frog, chute, Contact.Stay);
		Host.Step();
		Assert.Equal(18f * 0.02f, frog.transform.position.x, 4);
	}

	[Fact]
	public void PortalSendsTheFrogToItsTwinAndATapPansTheCameraThere() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			Component a = null, b = null;
			// Two portals, each a trigger sphere under an effect object with a spinning ring: A at
			// (-1, 0) and B at (1, 3), each the other's twin, and only A resets velocity.
			foreach (string name in new[] { "A", "B" }) {
				GameObject fx = Scenes.Object("PortalFx_" + name, null, null, name == "A" ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 3f, 0f));
				GameObject ring = Child("OuterRing_" + name, fx.transform, fx.transform.position);
				Scenes.Add(fx, "PortalFx", "outerRing", ring.transform, "rotateAround", fx.transform);
				GameObject portal = Scenes.Object("Portal_" + name, null, fx.transform, fx.transform.position);
				portal.AddComponent<SphereCollider>().isTrigger = true;
				if (a == null) a = portal.AddComponent("PortalScript");
				else b = portal.AddComponent("PortalScript");
			}
			Scenes.Set(a, "twin", b.transform);
			Scenes.Set(b, "twin", a.transform);
			Scenes.Set(a, "resetVelocity", true);
		}, frames: 1);
		Vector3 portalA = new Vector3(-1f, 0f, 0f);

		// A finger held on portal A and then lifted pans the camera towards the twin over 40
		// frames.
		Scene.Touch(portalA, TouchPhase.Began);
		Scene.Touch(portalA, TouchPhase.Stationary); // a finger held on a portal
		Scene.Touch(portalA, TouchPhase.Ended);
		Host.Step(40);
		Assert.True(Camera.main.transform.position.y > 2f); // eased towards the twin at (1, 3)

		frog.GetComponent<Rigidbody>().velocity = Vector3.left;
		// Entering A moves the frog to B, clears its velocity because resetVelocity is set on A,
		// and counts CROSSER.
		Host.Trigger(frog, GameObject.Find("Portal_A"), Contact.Enter);
		Assert.Equal(new Vector3(1f, 3f, 0f), frog.transform.position);
		Assert.Equal(Vector3.zero, Scene.Velocity(frog));
		Assert.Equal(1, Scene.Achieved(Achievement.CROSSER));
		Transform ring = GameObject.Find("OuterRing_A").transform;
		float angle = ring.eulerAngles.z;
		Host.Step();
		Assert.Equal(angle + 10f, ring.eulerAngles.z, 2); // spins faster for a while

		// Arriving inside B does not send it back, and leaving B leaves it a live Player.
		Host.Trigger(frog, GameObject.Find("Portal_B"), Contact.Enter);
		Assert.Equal(new Vector3(1f, 3f, 0f), frog.transform.position); // not sent straight back
		Host.Trigger(frog, GameObject.Find("Portal_B"), Contact.Exit);
		Assert.Equal("Player", frog.tag);
	}
}
