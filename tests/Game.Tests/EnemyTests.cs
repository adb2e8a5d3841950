/*
 * Builds small levels holding rats, a spider hung on a chain with its bounce pad, and woodlice,
 * then drives them with stepped frames, collisions, triggers and taps. The tests check how each
 * enemy moves, kills the frog, dies and counts achievements. Each test starts with Scene.Reset,
 * places its enemies in the Scene.Level callback and then finds them again by name with
 * GameObject.Find, so the names given in the three builder helpers must match the tests. Each
 * helper adds the sprite, audio and kinematic body before the enemy script, so the script finds
 * them already in place.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EnemyTests {
	/// <summary>
	/// Builds a rat as a small Enemy-tagged box with a kinematic body, sprite and audio, and adds
	/// RatScript last. A range of 0 leaves it patrolling, while the guard in the turning test gets
	/// 1 and charges the frog behind it.
	/// </summary>
	static GameObject Rat(Vector3 position, float aggroRange) {
		GameObject rat = Scene.Box("Enemy_Rat", "Enemy", position, false);
		rat.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.2f);
		// Kinematic, so gravity never moves it: in these tests only its script and explicit
		// position changes do.
		rat.AddComponent<Rigidbody>().isKinematic = true;
		rat.AddComponent<tk2dAnimatedSprite>();
		rat.AddComponent<AudioSource>();
		rat.AddComponent<RatScript>().aggroTargetRange = aggroRange;
		return rat;
	}

	/// <summary>A spider hanging from a two-link chain at (1, 1.5), with its bounce pad and (unless not asked) thread.</summary>
	static void Spider(bool thread = true) {
		// Two links sit at y 1.8 and 1.65 (1.8 - 0.15 * i), and both go into the script's chain
		// array; Chain_0 also serves as spiderNet.
		Transform[] chain = new Transform[2];
		for (int i = 0; i < 2; i++) {
			GameObject link = Scene.Box("Chain_" + i, null, new Vector3(1f, 1.8f - 0.15f * i, 0f), true);
			link.AddComponent<Rigidbody>().isKinematic = true;
			chain[i] = link.transform;
		}
		GameObject spider = Scene.Box("Spider", "Enemy", new Vector3(1f, 1.5f, 0f), false);
		spider.AddComponent<Rigidbody>().isKinematic = true;
		spider.AddComponent<tk2dAnimatedSprite>();
		spider.AddComponent<AudioSource>();
		// SpiderScript is added by type name, with name/value pairs for its fields. A null
		// lineRenderer builds the threadless spider that the bounce-pad test uses. moveDownY 0.1
		// and idle times of 0.1 seconds keep the bobbing short enough to see within 20-frame
		// steps.
		Scenes.Add(spider, "SpiderScript", "chain", chain, "lineRenderer", thread ? spider.AddComponent<LineRenderer>() : null,
			"spiderNet", chain[0], "deathType", DeathTypes.Enemy, "moveDownY", 0.1f, "idleTimeMinInSeconds", 0.1f, "idleTimeMaxInSeconds", 0.1f);
		// Each link points back to the spider, so the frog touching Chain_1 can reach the spider
		// and cut its thread.
		foreach (Transform link in chain) link.gameObject.AddComponent<SpiderChainScript>().spider = spider.transform;
		// The pad at y 1.6 is parented to the spider. Its direction (0.5, 1), scaled to (5, 10)
		// and flipped in x for a spider facing left, gives the (-5, 10) the pad test expects.
		GameObject pad = Scene.Box("BouncePad", null, new Vector3(1f, 1.6f, 0f), false, spider.transform);
		pad.AddComponent<SpiderTrampolinTriggerScript>().bounceOffDirection = new Vector3(0.5f, 1f, 0f);
	}

	/// <summary>
	/// Builds a woodlouse at (0.5, 1) with idle times fixed at 0.05 seconds, so it sets off almost
	/// at once. once decides whether it goes away at the path's end, and cover is what it hides
	/// behind.
	/// </summary>
	static GameObject Woodlouse(Vector2[] path, bool once, Transform cover = null) {
		GameObject louse = Scenes.Object("Common_Asselhoff", "Enemy", null, new Vector3(0.5f, 1f, 0f));
		// The splat clip is registered by name so the tap test can find it in the animation event
		// log.
		louse.AddComponent<tk2dAnimatedSprite>().AddClip("Asseloff_Splat_Animation", 4, 10f, false, 0);
		louse.AddComponent<AudioSource>();
		AsselHoffScript script = louse.AddComponent<AsselHoffScript>();
		script.movePath = path;
		script.moveOnlyOnce = once;
		script.idleSecondsMin = script.idleSecondsMax = 0.05f;
		script.hideBehindObject = cover;
		return louse;
	}

	[Fact]
	public void RatPatrolsKillsTheFrogAndDiesOnSpikesCountingFoodAndRatKiller() {
		Scene.Reset();
		// The rat starts at x 0.8, above the spikes at (1, -0.5). With range 0 only its patrol
		// moves it.
		GameObject frog = Scene.Level((gui, attributes) => {
			Rat(new Vector3(0.8f, -0.1f, 0f), 0f);
			Scene.Box("Spikes", "Trap", new Vector3(1f, -0.5f, 0f), true).AddComponent<DeathTriggerScript>().deathType = DeathTypes.Spike;
		}, frames: 1);
		GameObject rat = GameObject.Find("Enemy_Rat");

		Host.Step(10);
		Assert.True(rat.transform.position.x > 0.85f); // sneaking right at moveSpeed
		// Colliding with the frog kills it and records FOOD once.
		Host.Collide(rat, frog, Contact.Enter);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(1, Scene.Achieved(Achievement.FOOD)); // issue 12 slip 4: looked up in Start

		Host.Trigger(rat, GameObject.Find("Spikes"), Contact.Enter);
		Assert.Equal("DeathEnemy", rat.tag);
		Assert.True(rat.GetComponent<Collider>().isTrigger); // falls through the level
		Assert.Equal(1, Scene.Achieved(Achievement.RATKILLER));

		// One frame at timeScale 0 and one back at 1 stand for a pause and resume after the rat
		// has died.
		Time.timeScale = 0f;
		Host.Step();
		Time.timeScale = 1f;
		Host.Step();
		Assert.False(rat.GetComponent<AudioSource>().isPlaying); // a pause does not bring back a dead rat's sneaking
	}

	[Fact]
	public void RatTurnsOnlyAtWallsAheadAndChargesAFrogInRange() {
		Scene.Reset();
		Scene.Level((gui, attributes) => {
			// The patrolling rat at x -1 walks right towards a wall at x -0.6, scaled to 0.1 wide.
			// The guard at 0.5 has range 1, and the frog rests at the origin, to its left.
			Rat(new Vector3(-1f, 0f, 0f), 0f);
			Rat(new Vector3(0.5f, 0f, 0f), 1f).name = "Guard";
			Scene.Box("Floor", "Floor", new Vector3(-1f, -0.7f, 0f), false);
			Scene.Box("Wall", "Untagged", new Vector3(-0.6f, 0f, 0f), false).transform.localScale = new Vector3(0.1f, 1f, 1f);
		}, frames: 1);
		RatScript rat = GameObject.Find("Enemy_Rat").GetComponent<RatScript>();
		RatScript guard = GameObject.Find("Guard").GetComponent<RatScript>();

		Host.Collide(rat.gameObject, GameObject.Find("Floor"), Contact.Enter);
		Assert.Equal(Vector3.right, rat.direction); // the floor below is no wall
		Host.Step(8);
		// Remembers where the rat stood when it hit the wall, so the check below can show it
		// stands still afterwards.
		float x = rat.transform.position.x;
		Host.Collide(rat.gameObject, GameObject.Find("Wall"), Contact.Enter);
		Assert.Equal(Vector3.left, rat.direction);
		// Sixty frames with no change in x show that the turn is followed by idling.
		Host.Step(60);
		Assert.Equal(x, rat.transform.position.x); // idles after turning

		float g = guard.transform.position.x;
		Host.Step();
		Assert.Equal(Vector3.left, guard.direction); // turned to the frog behind it
		// One step at aggro speed moves the guard 0.02 seconds * 3 units a second = 0.06 to the
		// left.
		Assert.Equal(g - 0.02f * 3f, guard.transform.position.x, 4); // at aggroSpeed

		// Put back at 0.6, still within range 1 of the frog, so only its death can keep it from
		// charging.
		guard.transform.position = new Vector3(0.6f, 0f, 0f); // the frog in sight again
		guard.DeathRat();
		Host.Step(3);
		Assert.Equal(0.6f, guard.transform.position.x); // a killed rat charges no more

		// A single waypoint turns the rat each time it comes to it, also back from a wall.
		rat.wayPointsX = new[] { rat.transform.position.x - 0.2f };
		// The rat faces left after the wall, so 150 frames carry it 0.2 left to the waypoint,
		// where it turns right.
		Host.Step(150);
		Assert.Equal(Vector3.right, rat.direction);
		Host.Collide(rat.gameObject, GameObject.Find("Wall"), Contact.Enter);
		Assert.Equal(Vector3.left, rat.direction);
		Host.Step(150);
		Assert.Equal(Vector3.right, rat.direction);
	}

	[Fact]
	public void SpiderBouncePadLaunchesTheFrogAndKillsTheSpider() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => Spider(), frames: 1);
		GameObject spider = GameObject.Find("Spider"), pad = GameObject.Find("BouncePad");

		// After one frame the spider at x 1 turns to the frog at the origin, on its left.
		Host.Step();
		Assert.Equal(-1f, spider.transform.localScale.x); // faces the frog on its left
		// The frog touching the lower link cuts the thread: the line renderer is emptied at once,
		// and the chain is gone after the next frame.
		Host.Trigger(frog, GameObject.Find("Chain_1"), Contact.Enter);
		Assert.Equal(0, spider.GetComponent<LineRenderer>().vertexCount);
		Host.Step();
		Assert.True(GameObject.Find("Chain_0") == null); // the chain is dropped

		Host.Collide(frog, pad, Contact.Enter);
		Assert.Equal("DeathEnemy", spider.tag);
		Scene.Near(new Vector3(-5f, 10f, 0f), Scene.Velocity(frog), 1e-3f); // bounce direction turned to the spider's facing
		Assert.Equal(1, Scene.Achieved(Achievement.SPIDERKILLER));
		Assert.Equal(1, Scene.Achieved(Achievement.PUNCH));

		// Clearing the velocity makes any launch from the second contact show up.
		frog.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Host.Collide(frog, pad, Contact.Enter);
		Assert.Equal(Vector3.zero, Scene.Velocity(frog)); // a dead spider bounces no more

		// A second level with a threadless spider: hitting its pad still drops the chain and
		// raises no errors, so the drop does not need a LineRenderer.
		Scene.Reset();
		frog = Scene.Level((gui, attributes) => Spider(false), frames: 1);
		Host.Collide(frog, GameObject.Find("BouncePad"), Contact.Enter);
		Host.Step();
		Assert.True(GameObject.Find("Chain_0") == null); // a spider without a thread drops its chain too
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void HangingSpiderBobsOnItsChainAndKillsOnContact() {
		Scene.Reset();
		GameObject frog = Scene.Level((gui, attributes) => Spider(), frames: 1);
		Transform link = GameObject.Find("Chain_1").transform;

		// The lower link starts at 1.65, and after moving down by moveDownY 0.1 it rests near 1.55
		// while idling.
		Host.Step(20);
		Assert.Equal(1.55f, link.position.y, 3); // moveDownY below its rest, then idles
		Host.Step(20);
		Assert.True(link.position.y > 1.6f); // and back up

		// The first contact kills and counts; the next one finds the frog dead already.
		Host.Collide(GameObject.Find("Spider"), frog, Contact.Enter);
		Host.Collide(GameObject.Find("Spider"), frog, Contact.Stay);
		Assert.Equal("DeadPlayer", frog.tag);
		Assert.Equal(1, Scene.Achieved(Achievement.DELIGHT));
	}

	[Fact]
	public void TappedWoodlouseIsSquashed() {
		Scene.Reset();
		// Collects the names of clips whose animation events fire; the hook is set only after the
		// level is built.
		var log = new List<string>();
		// One waypoint at (0.5, 2), straight above the start at (0.5, 1), on a repeating path.
		Scene.Level((gui, attributes) => Woodlouse(new[] { new Vector2(0.5f, 2f) }, false), frames: 1);
		GameObject louse = GameObject.Find("Common_Asselhoff");
		louse.GetComponent<tk2dAnimatedSprite>().animationEventDelegate = (s, clip, frame, num) => log.Add(clip.name);

		Host.Step(10);
		Vector3 walked = louse.transform.position;
		Assert.True(walked.y > 1f);
		Scene.Tap(Camera.main, walked + new Vector3(0.3f, 0f, 0f)); // beside it: nothing
		Assert.Empty(log);
		// A tap right on it plays the splat, starts the sound and counts CRUSH.
		Scene.Tap(Camera.main, louse.transform.position);
		Assert.Equal(new[] { "Asseloff_Splat_Animation" }, log);
		Assert.True(louse.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1, Scene.Achieved(Achievement.CRUSH));
		// Once squashed, the woodlouse no longer walks its path.
		Vector3 squashed = louse.transform.position;
		Host.Step(10);
		Assert.Equal(squashed, louse.transform.position);
	}

	[Fact]
	public void WoodlouseWaitsBehindItsCoverAndMovingOnceIsGoneAtThePathsEnd() {
		Scene.Reset();
		// Two waypoints just above the start, moveOnlyOnce set, and a cover box placed at the
		// start.
		Scene.Level((gui, attributes) => Woodlouse(new[] { new Vector2(0.5f, 1.05f), new Vector2(0.5f, 1.1f) }, true, Scene.Box("Cover", null, new Vector3(0.5f, 1f, 0f), true).transform), frames: 1);
		GameObject louse = GameObject.Find("Common_Asselhoff");

		// While still inside its cover it waits at y 1 instead of walking.
		Host.Step(10);
		Assert.Equal(1f, louse.transform.position.y);
		Scene.Tap(Camera.main, louse.transform.position);
		Assert.Equal(0, Scene.Achieved(Achievement.CRUSH)); // hidden: cannot be squashed
		// Leaving the cover releases it. The loop steps at most 30 frames and stops once the
		// object is destroyed; the null check uses Unity's equality, under which a destroyed
		// object compares equal to null.
		Host.Trigger(louse, GameObject.Find("Cover"), Contact.Exit);
		for (int i = 0; i < 30 && louse != null; i++) Host.Step();
		Assert.True(louse == null);
		Assert.Empty(Host.errors); // issue 12 slip 5: no SetRotation past the last waypoint
	}
}
