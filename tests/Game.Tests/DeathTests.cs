/*
 * Builds a season-1 level with one kind of hazard and checks how each hazard kills or spares the
 * frog, a rat, a crate and the evil hand. A death is recognised by a tag change: Player to
 * DeadPlayer for the frog, Enemy to DeathEnemy for an enemy. Frog deaths also count toward an
 * achievement, read with Scene.Achieved. Contacts are sent directly with Host.Trigger or
 * Host.Collide, as Enter or Stay, instead of moving bodies into each other. Animation order is
 * read from a log that the sprite helper fills each time a clip plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeathTests {
	/// <summary>Clips with an event on their first frame, so every Play is written to the log.</summary>
	static tk2dAnimatedSprite Sprite(GameObject go, List<string> log, params string[] clips) {
		// Each clip has 3 frames at 10 fps, which the acid test's waits rely on. The delegate logs
		// only the clip name, so the log records the order of plays.
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		foreach (string clip in clips) sprite.AddClip(clip, 3, 10f, false, 0);
		sprite.animationEventDelegate = (s, clip, frame, num) => log.Add(clip.name);
		return sprite;
	}

	/// <summary>
	/// The hand is kinematic, tagged SpecialObject, and has four flash sprites as children.
	/// deathFrames 20 is the number of frames that the flash test waits before the hand is
	/// destroyed.
	/// </summary>
	static GameObject Hand(Vector3 position) {
		GameObject hand = Scenes.Object("Evil_Hand", "SpecialObject", null, position);
		hand.AddComponent<Rigidbody>().isKinematic = true;
		hand.AddComponent<BoxCollider>();
		EvilHandScript script = hand.AddComponent<EvilHandScript>();
		script.deathFrames = 20;
		script.electricFlash1 = Scenes.Object("Flash1", null, hand.transform).AddComponent<tk2dAnimatedSprite>();
		script.electricFlash2 = Scenes.Object("Flash2", null, hand.transform).AddComponent<tk2dAnimatedSprite>();
		script.electricFlash3 = Scenes.Object("Flash3", null, hand.transform).AddComponent<tk2dAnimatedSprite>();
		script.electricFlash4 = Scenes.Object("Flash4", null, hand.transform).AddComponent<tk2dAnimatedSprite>();
		return hand;
	}

	/// <summary>
	/// A trigger box tagged Trap whose ElectricFlashScript is on for the given number of frames and
	/// then off for the other given number.
	/// </summary>
	static ElectricFlashScript Flash(string name, Vector3 position, int on, int off) {
		GameObject go = Scene.Box(name, "Trap", position, true);
		go.AddComponent<tk2dAnimatedSprite>();
		ElectricFlashScript flash = go.AddComponent<ElectricFlashScript>();
		flash.intervalFramesOn = on;
		flash.intervalFramesOff = off;
		return flash;
	}

	[Fact]
	public void SpikesKillTheFrogAndTheLevelRestarts() {
		Scene.Reset();
		var console = Scene.Console();
		// With frames 1, a single frame passes before the test sends contacts.
		GameObject frog = Scene.Level((gui, attributes) =>
			Scene.Box("Spikes", "Trap", new Vector3(0f, -0.3f, 0f), true).AddComponent<DeathTriggerScript>().deathType = DeathTypes.Spike, frames: 1);
		GameObject spikes = GameObject.Find("Spikes");

		// One Enter contact with the spikes kills the frog at once. The frog's tag changes, its
		// body gets an upward velocity, PEFORATED counts 1, and LevelLost and the first season-1
		// level name are printed.
		Host.Trigger(frog, spikes, Contact.Enter);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.True(Scene.Velocity(frog).y > 0f); // the dead frog hops up and falls through
		Assert.Equal(1, Scene.Achieved(Achievement.PEFORATED));
		Assert.Contains("LevelLost", console.ToString());
		Assert.Contains(Scenes.Season1[0], console.ToString());

		// The dying frog lasts 61 frames: after 60 it still exists, and after 61 it is destroyed
		// and the first season-1 level is loaded again, with a fresh Body tagged Player.
		Host.Step(60);
		Assert.False(frog == null); // still dying
		Host.Step();
		Assert.True(frog == null);
		Assert.Equal(Scenes.Season1[0], Application.loadedLevelName);
		Assert.Equal("Player", GameObject.Find("Body").tag);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void DeathTriggersSpareAStretchingFrogAndHolesSpareRats() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			Scene.Box("Hole", "Trap", new Vector3(0f, -0.5f, 0f), true).AddComponent<DeathTriggerScript>();
			Scene.Box("Spikes", "Trap", new Vector3(1f, -0.5f, 0f), true).AddComponent<DeathTriggerScript>().deathType = DeathTypes.Spike;
			GameObject rat = Scene.Box("Enemy_Rat", "Enemy", new Vector3(1f, -0.5f, 0f), false);
			rat.AddComponent<Rigidbody>();
			rat.AddComponent<tk2dAnimatedSprite>();
			rat.AddComponent<RatScript>();
		}, frames: 1);
		GameObject hole = GameObject.Find("Hole"), spikes = GameObject.Find("Spikes"), rat = GameObject.Find("Enemy_Rat");

		frog.GetComponent<Collider>().isTrigger = true; // a frog aiming or taking off
		// A plain Enter on the hole spares the stretching frog. After canKillStretchingPlayer is
		// set, a Stay contact kills it and counts DOWNWARDS.
		Host.Trigger(frog, hole, Contact.Enter);
		Assert.Equal("Player", frog.tag);
		hole.GetComponent<DeathTriggerScript>().canKillStretchingPlayer = true;
		Host.Trigger(frog, hole, Contact.Stay);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(1, Scene.Achieved(Achievement.DOWNWARDS));

		// The hole has the default death type and leaves the rat tagged Enemy, while the spikes
		// turn it into DeathEnemy.
		Host.Trigger(rat, hole, Contact.Enter);
		Assert.Equal("Enemy", rat.tag);
		Host.Trigger(rat, spikes, Contact.Enter);
		Assert.Equal("DeathEnemy", rat.tag);
	}

	[Fact]
	public void AnimatedTrapFiresOnceForWhateverEntersFirst() {
		Scene.Reset();
		var log = new List<string>();
		GameObject frog = Scene.Level((gui, attributes) => {
			foreach (string name in new[] { "Trap_A", "Trap_B" }) {
				GameObject trap = Scene.Box(name, "Trap", new Vector3(0f, -0.5f, 0f), true);
				Sprite(trap, log, "TrapSnap");
				trap.AddComponent<AudioSource>();
				AnimatedTrapScript script = trap.AddComponent<AnimatedTrapScript>();
				script.animationName = "TrapSnap";
				script.deathType = DeathTypes.Spike;
			}
			GameObject box = Scene.Box("Crate", "GravBox", new Vector3(0f, 1f, 0f), false);
			box.AddComponent<Rigidbody>();
		}, frames: 1);
		GameObject a = GameObject.Find("Trap_A"), b = GameObject.Find("Trap_B");

		// The crate sets off Trap_A first: its snap clip is logged once and its sound plays. The
		// frog entering the spent trap afterwards survives and logs no second snap. Trap_B is
		// untouched, so it kills the frog and logs its own snap.
		Host.Trigger(GameObject.Find("Crate"), a, Contact.Enter);
		Assert.Equal(new[] { "TrapSnap" }, log);
		Assert.True(a.GetComponent<AudioSource>().isPlaying);
		Host.Trigger(frog, a, Contact.Enter);
		Assert.Equal("Player", frog.tag);
		Assert.Single(log);

		Host.Trigger(frog, b, Contact.Enter);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(2, log.Count);
	}

	[Fact]
	public void AcidDropCyclesToppingDroppingOffAsItsAnimationsEnd() {
		Scene.Reset();
		var log = new List<string>();
		GameObject frog = Scene.Level((gui, attributes) => {
			GameObject source = Scenes.Object("Acid_Source", null, null, new Vector3(1f, 1f, 0f));
			Sprite(source, log, "Slime_Topping", "Slime_Reg");
			GameObject drop = Scenes.Object("Acid_Drop", null, source.transform, new Vector3(1f, 0.9f, 0f));
			Sprite(drop, log, "Slime_Dropping", "Slime_Off");
			drop.AddComponent<Rigidbody>().useGravity = false;
			drop.AddComponent<SphereCollider>().isTrigger = true;
			AcidDroppingScript acid = drop.AddComponent<AcidDroppingScript>();
			// The idle wait is fixed at 0.1 s, so the next drop cycle starts within a few frames.
			acid.idleSecondsMin = acid.idleSecondsMax = 0.1f;
			Scene.Box("Floor", "Floor", new Vector3(1f, -0.5f, 0f), false);
		}, frames: 1);
		GameObject drop = GameObject.Find("Acid_Drop");
		Rigidbody body = drop.GetComponent<Rigidbody>();

		Host.Step(10);
		Assert.Equal(new[] { "Slime_Topping" }, log);
		Assert.False(body.useGravity); // waits for the topping (3 frames at 10 fps) to end
		// Steps until gravity turns on, for at most 20 frames, so a drop that never falls fails
		// the next assertions instead of hanging the test.
		for (int i = 0; i < 20 && !body.useGravity; i++) Host.Step();
		Assert.Equal(new[] { "Slime_Topping", "Slime_Dropping" }, log);
		Assert.True(body.useGravity);

		// Hitting the floor plays Slime_Off, turns gravity off, zeroes the velocity and puts the
		// drop back at (1, 0.9, 0), where it was built.
		drop.transform.position = new Vector3(1f, -0.4f, 0f);
		body.velocity = Vector3.down;
		Host.Trigger(drop, GameObject.Find("Floor"), Contact.Enter);
		Assert.Equal("Slime_Off", log[2]);
		Assert.False(body.useGravity);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.Equal(new Vector3(1f, 0.9f, 0f), drop.transform.position);
		// Four frames later the source has played Slime_Reg. 20 more frames cover the 0.1 s idle
		// wait before Slime_Topping starts again.
		Host.Step(4);
		Assert.Equal("Slime_Reg", log[3]); // the source regrows, then the idle wait starts again
		Host.Step(20);
		Assert.Equal("Slime_Topping", log[4]);

		// A drop touching the frog kills it and counts POISON.
		Host.Trigger(drop, frog, Contact.Enter);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(1, Scene.Achieved(Achievement.POISON));
	}

	[Fact]
	public void ElectricFlashKillsOnlyWhileOnAndKillsTheEvilHand() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// The flash is on for 5 frames and off for 5.
			Flash("Electric_Flash", new Vector3(0f, -0.5f, 0f), 5, 5);
			Hand(new Vector3(1f, 2f, 0f));
		}, frames: 1);
		ElectricFlashScript flash = GameObject.Find("Electric_Flash").GetComponent<ElectricFlashScript>();
		GameObject hand = GameObject.Find("Evil_Hand");

		while (flash.IsElectricFlashOn()) Host.Step();
		Host.Trigger(frog, flash.gameObject, Contact.Enter);
		Assert.Equal("Player", frog.tag);
		Host.Step(5);
		Assert.False(flash.IsElectricFlashOn()); // off for intervalFramesOff + 1 frames
		Host.Step();
		Assert.True(flash.IsElectricFlashOn());

		// The hand touching the flash loses its collider at once, rises during the next 19 frames
		// and is destroyed at the 20th, matching deathFrames 20.
		Host.Trigger(hand, flash.gameObject, Contact.Enter);
		Assert.False(hand.GetComponent<Collider>().enabled);
		float y = hand.transform.position.y;
		Host.Step(19);
		Assert.True(hand.transform.position.y > y); // the hand sizzles upwards for deathFrames frames
		Host.Step();
		Assert.True(hand == null);

		while (!flash.IsElectricFlashOn()) Host.Step();
		Host.Trigger(frog, flash.gameObject, Contact.Stay);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(1, Scene.Achieved(Achievement.ELECTRICITY));
	}

	[Fact]
	public void ElectricArcKillsOnlyWhileBothEmittersAreOnAndInLine() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			// Both emitters are set to 1 frame on and 0 off. The arc is expected to be moved to
			// their midpoint: x 0.05, between Up at x 0 and Down at x 0.1.
			ElectricFlashScript up = Flash("Up", new Vector3(0f, 1f, 0f), 1, 0);
			ElectricFlashScript down = Flash("Down", new Vector3(0.1f, -1f, 0f), 1, 0);
			GameObject arc = Scene.Box("Arc", "Trap", new Vector3(0.5f, 0f, 0f), true);
			arc.AddComponent<tk2dAnimatedSprite>();
			ElectricStrikeScript strike = arc.AddComponent<ElectricStrikeScript>();
			strike.electricFlashUp = up.transform;
			strike.electricFlashDown = down.transform;
		}, frames: 1);
		GameObject arc = GameObject.Find("Arc"), down = GameObject.Find("Down");

		Host.Step();
		Assert.Equal(0.05f, arc.transform.position.x, 3); // centred between the emitters
		// Moving Down to x 1 puts the emitters out of line, so the arc spares the frog. With Down
		// back at x 0, the emitters line up again and the arc kills on Stay.
		down.transform.position = new Vector3(1f, -1f, 0f);
		Host.Step();
		Host.Trigger(frog, arc, Contact.Enter);
		Assert.Equal("Player", frog.tag);

		down.transform.position = new Vector3(0f, -1f, 0f);
		Host.Step();
		Host.Trigger(frog, arc, Contact.Stay);
		Assert.Equal("DeadPlayer", frog.tag);
	}

	[Fact]
	public void EvilHandFollowsTheFrogInEveryCameraStateButScrolling() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => Hand(new Vector3(0f, 2f, 0f)), frames: 1);
		GameObject hand = GameObject.Find("Evil_Hand");
		CameraMoveScript camera = Camera.main.GetComponent<CameraMoveScript>();

		float x = 0f;
		// In each camera state the frog moves 0.1 further right. Two steps later the hand's x must
		// match the frog's, except in Scrolling, where the hand must stay where it was.
		foreach (CameraMoveScript.CameraState state in Enum.GetValues(typeof(CameraMoveScript.CameraState))) {
			float before = hand.transform.position.x;
			frog.transform.position = new Vector3(x += 0.1f, 0f, 0f);
			camera.SetCameraState(state);
			Host.Step(2); // moved in Update, there at the next physics step
			Assert.Equal(state == CameraMoveScript.CameraState.Scrolling ? before : x, hand.transform.position.x, 4);
		}
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void EvilHandKillsTheFrogAndTheRestartedLevelShowsADecalStripe() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => {
			Hand(new Vector3(0f, 2f, 0f));
			Scene.Box("Floor", "Floor", new Vector3(0f, -0.5f, 0f), false);
			// Two decal stripes, each with four hidden lines: one counts deaths from 0, the other
			// from -5.
			foreach (int start in new[] { 0, -5 }) {
				GameObject decal = Scenes.Object("Decal" + start);
				decal.AddComponent<MeshRenderer>();
				MeshRenderer[] lines = new MeshRenderer[4];
				for (int i = 0; i < 4; i++) {
					lines[i] = Scenes.Object("Line" + i, null, decal.transform).AddComponent<MeshRenderer>();
					lines[i].enabled = false;
				}
				Scenes.Add(decal, "DecalStripeScript", "startDeathCount", start, "lines", lines);
			}
		}, frames: 1);
		GameObject hand = GameObject.Find("Evil_Hand");

		// A contact with the tagged floor must leave the hand kinematic, and a contact with the
		// frog kills the frog.
		Host.Collide(hand, GameObject.Find("Floor"), Contact.Enter);
		Assert.True(hand.GetComponent<Rigidbody>().isKinematic); // a tagged contact sends it back up
		Host.Collide(hand, frog, Contact.Enter);
		Assert.Equal("DeadPlayer", frog.tag);

		// 62 frames let the death run out and the level restart.
		Host.Step(62);
		Assert.True(frog == null);
		Transform one = GameObject.Find("Decal0").transform;
		// One death counted from 0 is expected to turn on only Line0 and to leave the decal's own
		// renderer off.
		Assert.Equal(new[] { true, false, false, false }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => one.Find("Line" + i).GetComponent<MeshRenderer>().enabled));
		Assert.False(one.GetComponent<MeshRenderer>().enabled);
		Assert.True(GameObject.Find("Decal-5").GetComponent<MeshRenderer>().enabled); // six deaths above: the decal itself
	}
}
