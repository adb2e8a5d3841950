using System;
using UnityEngine;
using Xunit;

public class LauncherTests {
	/// <summary>One frame with one touch at a world point, seen by the main camera as it is now.</summary>
	static void Touch(Vector3 world, TouchPhase phase) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		Scene.Touch(p.x, p.y, phase);
	}

	static void Drag(Vector3 from, Vector3 to) {
		Touch(from, TouchPhase.Began);
		Touch(to, TouchPhase.Moved);
		Touch(to, TouchPhase.Ended);
	}

	static GameObject Child(string name, Transform parent, Vector3 position) {
		return Scene.Object(name, null, parent, position);
	}

	/// <summary>A fan at (-1, 0) blowing along its up axis from a nozzle 0.2 above it.</summary>
	static VentilatorWindForceScript Fan(int on, int off) {
		GameObject fan = Scene.Object("Ventilator", null, null, new Vector3(-1f, 0f, 0f));
		VentilatorWindForceScript wind = fan.AddComponent<VentilatorWindForceScript>();
		wind.wheelAnimation = Child("Wheel", fan.transform, fan.transform.position).AddComponent<tk2dAnimatedSprite>();
		wind.windAnimation = Child("Wind", fan.transform, fan.transform.position).AddComponent<tk2dAnimatedSprite>();
		wind.endPoint = fan.transform;
		wind.startPoint = Child("Nozzle", fan.transform, new Vector3(-1f, 0.2f, 0f)).transform;
		wind.intervalFramesOn = on;
		wind.intervalFramesOff = off;
		return wind;
	}

	/// <summary>A net from start to end with its top and bottom trampolines.</summary>
	static void Net(string name, Vector3 start, Vector3 end) {
		GameObject net = Scene.Object(name, null, null, start);
		net.AddComponent<LineRenderer>();
		SpiderNetStretcher stretcher = net.AddComponent<SpiderNetStretcher>();
		stretcher.startPoint = Child("Start", net.transform, start).transform;
		stretcher.endPoint = Child("End", net.transform, end).transform;
		foreach (string side in new[] { "Collider_Top", "Collider_Bottom" })
			Levels.Add(Child(side, net.transform, start), "SpiderNetTrampolin");
	}

	[Fact]
	public void BedTurnedByDragLaunchesTheFrogAlongItsNewAxis() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			GameObject trampolin = Scene.Object("Trampolin", null, null, new Vector3(1f, 0f, 0f));
			trampolin.AddComponent<TrampolinControlScript>();
			GameObject bed = Levels.Box("Bed", null, new Vector3(1f, 0f, 0f), false, trampolin.transform);
			bed.AddComponent<S2TrampolinTriggerScript>().trampolinBase = Child("Base", trampolin.transform, new Vector3(1f, -0.2f, 0f)).transform;
		});
		GameObject bed = GameObject.Find("Bed");

		Drag(new Vector3(1f, 0f, 0f), new Vector3(1.3f, -0.3f, 0f)); // pulled down-right: the bed faces up-left
		Assert.Equal(45f, GameObject.Find("Trampolin").transform.eulerAngles.z, 2);
		Vector3 rest = bed.transform.position;

		Host.Collide(frog, bed, Contact.Enter);
		Assert.True(frog.GetComponent<Rigidbody>().isKinematic); // held on the bed while it sinks
		for (int i = 0; i < 20 && Levels.Velocity(frog) == Vector3.zero; i++) Host.Step();
		Levels.Near(new Vector3(-1f, 1f, 0f).normalized * 600f * 0.02f, Levels.Velocity(frog));
		Levels.Near(rest, bed.transform.position);
		Assert.Equal(1, Levels.Achieved(Achievement.PUNCH));
	}

	[Fact]
	public void SeasonOneBedSquashesThenLaunchesTowardsItsTrigger() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			GameObject trigger = Levels.Box("Trampolin_Trigger", null, new Vector3(1.3f, 0.3f, 0f), true);
			trigger.AddComponent<S1TrampolinTriggerScript>().trampolin = Child("Trampolin_Bed", null, new Vector3(1f, 0f, 0f)).transform;
		});
		Transform bed = GameObject.Find("Trampolin_Bed").transform;

		Host.Trigger(frog, GameObject.Find("Trampolin_Trigger"), Contact.Enter);
		Host.Step(10);
		Assert.True(bed.localScale.y < 0.8f && bed.localScale.x > 1f);
		Assert.True(bed.position.y < 0f);
		Assert.Equal(Vector3.zero, Levels.Velocity(frog));
		Host.Step(10);
		Assert.Equal(Vector3.one, bed.localScale);
		Assert.Equal(new Vector3(1f, 0f, 0f), bed.position);
		Levels.Near(new Vector3(1f, 1f, 0f).normalized * 60f * 0.02f, Levels.Velocity(frog));
	}

	[Fact]
	public void SpiderNetLaunchesAlongItsNormal() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			Net("SpiderNet", new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f));
			Net("TiltedNet", new Vector3(-1f, -1f, 0f), new Vector3(1f, 1f, 0f));
		});
		Transform net = GameObject.Find("SpiderNet").transform;
		Assert.Equal(new Vector3(2.2f, 0.01f, 1f), net.Find("Collider_Top").GetComponent<BoxCollider>().size);
		Assert.Equal(new Vector3(1f, 0f, 0f), net.GetComponent<LineRenderer>().GetPosition(1));

		Host.Trigger(frog, net.Find("Collider_Top").gameObject, Contact.Enter);
		Host.Step(2);
		Assert.Equal(Vector3.zero, Levels.Velocity(frog));
		Host.Step();
		Vector3 v = Levels.Velocity(frog); // straight up, which PlayerForceJump leans 45 degrees to a random side
		Assert.Equal(1.2f, v.y, 4);
		Assert.Equal(0.6f, Math.Abs(v.x), 4);

		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Trigger(frog, net.Find("Collider_Bottom").gameObject, Contact.Enter);
		Host.Step(3);
		Levels.Near(new Vector3(0f, -1.2f, 0f), Levels.Velocity(frog));

		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Trigger(frog, GameObject.Find("TiltedNet").transform.Find("Collider_Top").gameObject, Contact.Enter);
		Host.Step(3);
		Levels.Near(new Vector3(-1f, 1f, 0f).normalized * 1.2f, Levels.Velocity(frog));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FanTurnedByDragBlowsTheFrog() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => Fan(1, 0).gameObject.AddComponent<VentilatorControlScript>());
		Host.SetLayer(frog, "Game_Player");
		Host.Step();
		Assert.Equal(Vector3.zero, Levels.Velocity(frog)); // blowing up, past the frog

		Drag(new Vector3(-1f, 0f, 0f), new Vector3(-1.3f, 0f, 0f)); // pulled left: the fan faces right
		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Step();
		Levels.Near(new Vector3(1.2f, 0f, 0f), Levels.Velocity(frog));
		Assert.True(Levels.Achieved(Achievement.STORMY) > 0);
	}

	[Fact]
	public void CyclingFanHoldsTheFrogWeightlessOnlyWhileOn() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			VentilatorWindForceScript fan = Fan(3, 3);
			fan.transform.eulerAngles = new Vector3(0f, 0f, 270f); // blowing right
			fan.noGravityOnPlayer = true;
			fan.resetPlayerVelocity = true;
		});
		Host.SetLayer(frog, "Game_Player");
		Rigidbody body = frog.GetComponent<Rigidbody>();
		body.velocity = Vector3.down;

		Host.Step(3); // switched on in the first frame, pushing from the second
		Assert.False(body.useGravity);
		Levels.Near(new Vector3(3.6f, 0f, 0f), body.velocity); // zeroed on the first grab only
		Host.Step();
		Assert.True(body.useGravity);
		Host.Step(3);
		Levels.Near(new Vector3(3.6f, 0f, 0f), body.velocity);
	}

	[Fact]
	public void FountainPushesUpAndIsClosedWhileHeld() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			GameObject fountain = Scene.Object("Fountain", null, null, new Vector3(0f, -0.6f, 0f));
			GameObject water = Levels.Box("Water", null, new Vector3(0f, -0.6f, 0f), true, fountain.transform);
			water.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
			water.AddComponent<tk2dAnimatedSprite>();
			water.AddComponent<WaterFountainScript>().startPoint = Child("WaterStart", fountain.transform, new Vector3(0f, -0.4f, 0f)).transform;
		});
		Transform water = GameObject.Find("Water").transform;
		Vector3 tap = new Vector3(0f, -0.6f, 0f);
		Assert.Equal(2f, Levels.Velocity(frog).y, 4); // 100 N for one frame; the straight-up push is leaned to a side

		Touch(tap, TouchPhase.Began);
		Touch(tap, TouchPhase.Stationary);
		Touch(tap, TouchPhase.Stationary);
		Assert.Equal(2f, Levels.Velocity(frog).y, 4);
		Assert.Equal(2f, water.localScale.x); // squeezed
		Assert.False(water.GetComponent<Collider>().enabled);

		Touch(tap, TouchPhase.Ended);
		Assert.Equal(4f, Levels.Velocity(frog).y, 4);
		Assert.Equal(1f, water.localScale.x);
		Assert.True(water.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void SlidePushesTheFrogAgainstItsFacingWhileInside() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			GameObject slide = Levels.Box("Slide", "SlipperyFloor", new Vector3(0f, -0.3f, 0f), true);
			slide.AddComponent<AudioSource>();
			slide.AddComponent<SlideTriggerScript>();
		});
		GameObject slide = GameObject.Find("Slide");
		frog.GetComponent<Rigidbody>().velocity = new Vector3(2f, -1f, 0f);

		Host.Trigger(frog, slide, Contact.Enter);
		Assert.Equal(Vector3.zero, Levels.Velocity(frog));
		Assert.Equal(1.5f, slide.GetComponent<AudioSource>().pitch);
		Assert.Equal(1, Levels.Achieved(Achievement.LONGSLIDER));
		Host.Trigger(frog, slide, Contact.Stay);
		Host.Trigger(frog, slide, Contact.Stay);
		Levels.Near(new Vector3(-0.72f, 0f, 0f), Levels.Velocity(frog)); // facing left (x scale 1), pushed left

		Host.Trigger(frog, slide, Contact.Exit);
		Host.Trigger(frog, slide, Contact.Stay);
		Levels.Near(new Vector3(-0.72f, 0f, 0f), Levels.Velocity(frog));
		Assert.Equal(1f, slide.GetComponent<AudioSource>().pitch);
	}

	[Fact]
	public void SlideSurfaceMovesTheFrogAlongItsDirectionUntilLeft() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			SlideColliderrScript chute = Levels.Box("Chute", "Untagged", new Vector3(0f, -0.6f, 0f), false).AddComponent<SlideColliderrScript>();
			chute.direction = Vector3.right;
			chute.usePhysics = false;
		});
		GameObject chute = GameObject.Find("Chute");

		Host.Collide(frog, chute, Contact.Enter);
		Host.Collide(frog, chute, Contact.Stay);
		Assert.Equal(18f * 0.02f, frog.transform.position.x, 4); // slideSpeed units a second
		Host.Collide(frog, chute, Contact.Exit);
		Host.Collide(frog, chute, Contact.Stay);
		Assert.Equal(18f * 0.02f, frog.transform.position.x, 4);
	}

	[Fact]
	public void PortalSendsTheFrogToItsTwinAndATapPansTheCameraThere() {
		Scene.Reset();
		GameObject frog = Levels.Load(() => {
			Component a = null, b = null;
			foreach (string name in new[] { "A", "B" }) {
				GameObject fx = Scene.Object("PortalFx_" + name, null, null, name == "A" ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 3f, 0f));
				GameObject ring = Child("OuterRing_" + name, fx.transform, fx.transform.position);
				Levels.Add(fx, "PortalFx", "outerRing", ring.transform, "rotateAround", fx.transform);
				GameObject portal = Scene.Object("Portal_" + name, null, fx.transform, fx.transform.position);
				portal.AddComponent<SphereCollider>().isTrigger = true;
				if (a == null) a = portal.AddComponent("PortalScript");
				else b = portal.AddComponent("PortalScript");
			}
			a.GetType().GetField("twin").SetValue(a, b.transform);
			b.GetType().GetField("twin").SetValue(b, a.transform);
			a.GetType().GetField("resetVelocity").SetValue(a, true);
		});
		Vector3 portalA = new Vector3(-1f, 0f, 0f);

		Touch(portalA, TouchPhase.Began);
		Touch(portalA, TouchPhase.Stationary); // a finger held on a portal
		Touch(portalA, TouchPhase.Ended);
		Host.Step(40);
		Assert.True(Camera.main.transform.position.y > 2f); // eased towards the twin at (1, 3)

		frog.GetComponent<Rigidbody>().velocity = Vector3.left;
		Host.Trigger(frog, GameObject.Find("Portal_A"), Contact.Enter);
		Assert.Equal(new Vector3(1f, 3f, 0f), frog.transform.position);
		Assert.Equal(Vector3.zero, Levels.Velocity(frog));
		Assert.Equal(1, Levels.Achieved(Achievement.CROSSER));
		Transform ring = GameObject.Find("OuterRing_A").transform;
		float angle = ring.eulerAngles.z;
		Host.Step();
		Assert.Equal(angle + 10f, ring.eulerAngles.z, 2); // spins faster for a while

		Host.Trigger(frog, GameObject.Find("Portal_B"), Contact.Enter);
		Assert.Equal(new Vector3(1f, 3f, 0f), frog.transform.position); // not sent straight back
		Host.Trigger(frog, GameObject.Find("Portal_B"), Contact.Exit);
		Assert.Equal("Player", frog.tag);
	}
}
