/*
 * Exercises the game's movable pieces (dragged platforms, a dragged cube, a self-moving platform
 * and three kinds of cable) through the shared Scene and Host helpers. Each test resets the scene,
 * builds its objects inside Host.Build, steps once so they start, then feeds world-space touches,
 * frame steps and collision contacts and checks positions, flags and sounds. DragTo pairs every
 * drag with a frame step, and Body gives each piece the Rigidbody and BoxCollider that touches and
 * Host.Collide need.
 */
using UnityEngine;
using Xunit;

public class MovingTests {
	/// <summary>A drag frame, then one without touches (the engine moves a body at its next physics step).</summary>
	static void DragTo(Vector3 world) {
		// Callers read the body's position right after this returns, so they see it after one step
		// of following the touch.
		Scene.Touch(world, TouchPhase.Moved);
		Host.Step();
	}

	/// <summary>The touch marker as the kept "TouchFx" object holds it.</summary>
	static MeshRenderer TouchMarker() {
		// The name and the tag are both "TouchFx", and the renderer is returned so a test can
		// check whether the marker shows while a touch is held.
		GameObject fx = Scenes.Object("TouchFx", "TouchFx");
		MeshRenderer marker = fx.AddComponent<MeshRenderer>();
		fx.AddComponent("TouchFx");
		return marker;
	}

	/// <summary>
	/// A named, tagged object with a Rigidbody and a BoxCollider, so it can be touched and can take
	/// part in Host.Collide contacts.
	/// </summary>
	static GameObject Body(string name, string tag, Vector3 position) {
		GameObject go = Scenes.Object(name, tag, null, position);
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>
	/// The platform starts at the origin; a drag to (0.5, 0.3) moves only its x, and a drag to x 3
	/// leaves it at x 1, so it keeps to a horizontal track that ends there. The glow hides and the
	/// marker shows only while the touch is held.
	/// </summary>
	[Fact]
	public void MovingPlatformFollowsTheDragAlongItsTrack() {
		Scene.Reset();
		MeshRenderer glow = null, marker = null;
		GameObject platform = null;
		Host.Build(() => {
			Scene.MainCamera();
			marker = TouchMarker();
			platform = Body("MovingPlatform", "MovingPlatform", Vector3.zero);
			platform.AddComponent<AudioSource>().volume = 0.6f;
			MovingPlatformScript script = platform.AddComponent<MovingPlatformScript>();
			script.bigWheel = Scenes.Object("BigWheel", null, platform.transform).transform;
			script.smallWheel = Scenes.Object("SmallWheel", null, platform.transform).transform;
			GameObject glowObject = Scenes.Object("Glow", null, platform.transform);
			glowObject.AddComponent<tk2dSprite>();
			glow = glowObject.AddComponent<MeshRenderer>();
			glowObject.AddComponent("GlowEffect");
		});
		Host.Step();

		Scene.Touch(Vector3.zero, TouchPhase.Began);
		Assert.False(glow.enabled);
		Assert.True(marker.enabled);
		DragTo(new Vector3(0.5f, 0.3f, 0f));
		Scene.Near(new Vector3(0.5f, 0f, 0f), platform.transform.position);
		AudioSource sound = platform.GetComponent<AudioSource>();
		Assert.True(sound.isPlaying); // the drag sound plays while the platform moves
		DragTo(new Vector3(3f, 0f, 0f));
		Scene.Near(new Vector3(1f, 0f, 0f), platform.transform.position);

		Scene.Touch(new Vector3(3f, 0f, 0f), TouchPhase.Ended);
		Assert.True(glow.enabled);
		Assert.False(marker.enabled);
		// After release a new drag no longer moves the platform, which stays at x 1.
		DragTo(new Vector3(0f, 0f, 0f));
		Scene.Near(new Vector3(1f, 0f, 0f), platform.transform.position);
		Assert.True(sound.isPlaying && sound.volume < 0.6f); // and fades after release
		// Fourteen more frames are enough for the fading sound to stop.
		Host.Step(14);
		Assert.False(sound.isPlaying);
	}

	/// <summary>
	/// The platform sits at (0, 1); a touch half a unit to its side does not grab it, a paused game
	/// ignores a touch right on it, and once grabbed it follows only the drag's y, down to y -1 at
	/// most.
	/// </summary>
	[Fact]
	public void UpDownPlatformIsGrabbedByItsHandleOnlyAndHoldsWhatRidesIt() {
		Scene.Reset();
		GameObject platform = null;
		Host.Build(() => {
			Scene.MainCamera();
			platform = Body("MovingPlatform", "MovingPlatform", new Vector3(0f, 1f, 0f));
			MovingPlatformScript script = platform.AddComponent<MovingPlatformScript>();
			script.upDownMovement = true;
			script.bigWheel = Scenes.Object("BigWheel", null, platform.transform).transform;
			script.smallWheel = Scenes.Object("SmallWheel", null, platform.transform).transform;
		});
		Host.Step();

		Scene.Touch(new Vector3(0.5f, 1f, 0f), TouchPhase.Began);
		DragTo(new Vector3(0.5f, 0f, 0f));
		Scene.Near(new Vector3(0f, 1f, 0f), platform.transform.position);
		Scene.Touch(new Vector3(0.5f, 0f, 0f), TouchPhase.Ended);

		// Time scale zero stands for a paused game; the platform must stay put even when touched
		// on its handle.
		Time.timeScale = 0f;
		Scene.Touch(new Vector3(0f, 1f, 0f), TouchPhase.Began);
		DragTo(new Vector3(0f, 0f, 0f));
		Scene.Near(new Vector3(0f, 1f, 0f), platform.transform.position);
		Scene.Touch(new Vector3(0f, 0f, 0f), TouchPhase.Ended);

		// Time runs again, so the same touch now grabs it: a drag to (0.4, 0.2) moves it to y 0.2
		// only, and a drag to y -4 stops at y -1.
		Time.timeScale = 1f;
		Scene.Touch(new Vector3(0f, 1f, 0f), TouchPhase.Began);
		DragTo(new Vector3(0.4f, 0.2f, 0f));
		Scene.Near(new Vector3(0f, 0.2f, 0f), platform.transform.position);
		DragTo(new Vector3(0f, -4f, 0f));
		Scene.Near(new Vector3(0f, -1f, 0f), platform.transform.position);

		// while grabbed, a body on it rides along, and one leaving it is pulled down a little
		Rigidbody crate = Body("Crate", "GravBox", new Vector3(0f, -0.5f, 0f)).GetComponent<Rigidbody>();
		// The crate is given an upward speed so the Stay contact can be seen zeroing it.
		crate.velocity = Vector3.up;
		Host.Collide(crate.gameObject, platform, Contact.Stay);
		Assert.Equal(Vector3.zero, crate.velocity);
		Host.Collide(crate.gameObject, platform, Contact.Exit);
		// On Exit the crate's vertical speed becomes -0.002, checked to five decimals.
		Assert.Equal(-0.002f, crate.velocity.y, 5);
	}

	/// <summary>
	/// While held the cube has no gravity and moves a fifth of the way to the touch each step: from
	/// the origin toward (1, 0.5) it reaches (0.2, 0.1). Release gives gravity back.
	/// </summary>
	[Fact]
	public void MovableCubeFloatsWhileDraggedAndFallsWhenReleased() {
		Scene.Reset();
		GameObject cube = null;
		AudioSource sound = null;
		Host.Build(() => {
			Scene.MainCamera();
			cube = Body("Cube", "GravBox", Vector3.zero);
			sound = cube.AddComponent<AudioSource>();
			cube.AddComponent<MovableCubeScript>().dragForce = 10f;
		});
		// The floor is made after the build so the cube's landings can be reported against it.
		GameObject floor = Body("Floor", "Floor", new Vector3(0f, -1f, 0f));
		Host.Step();

		Scene.Touch(Vector3.zero, TouchPhase.Began);
		Assert.False(cube.GetComponent<Rigidbody>().useGravity);
		DragTo(new Vector3(1f, 0.5f, 0f));
		Assert.Equal(0.2f, cube.transform.position.x, 4);
		Assert.Equal(0.1f, cube.transform.position.y, 4);
		Scene.Touch(new Vector3(1f, 0.5f, 0f), TouchPhase.Ended);
		Assert.True(cube.GetComponent<Rigidbody>().useGravity);

		// the landing sound stays muted while the level settles, then plays for a real hit only
		cube.GetComponent<Rigidbody>().velocity = new Vector3(0f, -1f, 0f);
		// Right after the level starts the landing sound is muted; 27 steps later it is not.
		Assert.True(sound.mute);
		Host.Step(27);
		Assert.False(sound.mute);
		// A landing at 0.005 downward is too slow to play the sound, and a fast hit on an untagged
		// wall plays nothing either; only the fast hit on the "Floor" object plays it.
		cube.GetComponent<Rigidbody>().velocity = new Vector3(0f, -0.005f, 0f);
		Host.Collide(cube, floor, Contact.Enter);
		Assert.False(sound.isPlaying);
		cube.GetComponent<Rigidbody>().velocity = new Vector3(0f, -1f, 0f);
		Host.Collide(cube, Body("Wall", "Untagged", Vector3.one), Contact.Enter);
		Assert.False(sound.isPlaying);
		Host.Collide(cube, floor, Contact.Enter);
		Assert.True(sound.isPlaying);
	}

	/// <summary>
	/// The platform starts at x 0 between -0.45 and 0.45 and moves 0.04 a step: 12 steps would
	/// reach 0.48 but it stops at 0.45, one step back gives 0.41, 22 steps (0.41 - 0.88 = -0.47)
	/// stop at -0.45, and 5 more give -0.25.
	/// </summary>
	[Fact]
	public void AutoMovingPlatformTurnsAtItsEndsAndStopsUnderTheFrog() {
		Scene.Reset();
		GameObject platform = null;
		Host.Build(() => {
			Scenes.Level();
			platform = Body("AutoPlatform", "AutoMovingPlatform", new Vector3(0f, -0.5f, 0f));
			AutoMovingPlatformScript script = platform.AddComponent<AutoMovingPlatformScript>();
			script.maxLeft = -0.45f;
			script.maxRight = 0.45f;
			script.speed = 2f;
		});
		GameObject frog = GameObject.Find("Body");
		Host.Step(12);
		Assert.Equal(0.45f, platform.transform.position.x, 4);
		Host.Step();
		Assert.Equal(0.41f, platform.transform.position.x, 4);
		Host.Step(22);
		Assert.Equal(-0.45f, platform.transform.position.x, 4);
		Host.Step(5);
		Assert.Equal(-0.25f, platform.transform.position.x, 4);

		// While the frog stays on it the platform holds at -0.25 for ten steps and the frog
		// reports being on a moving platform.
		Host.Collide(frog, platform, Contact.Stay);
		Host.Step(10);
		Assert.Equal(-0.25f, platform.transform.position.x, 4);
		Assert.True(frog.GetComponent<PlayerControlScript>().IsOnMovingPlatform());

		Host.Collide(frog, platform, Contact.Exit);
		Host.Step(5);
		// Once the frog leaves, five steps take it from -0.25 to -0.05, and no errors are logged.
		Assert.Equal(-0.05f, platform.transform.position.x, 4);
		Assert.Empty(Host.errors);
	}

	/// <summary>
	/// The cable runs from (-1, 0) to (1, 0); its collider is hit at x 0.9 and missed at x 1.1, so
	/// it spans only between the two points.
	/// </summary>
	[Fact]
	public void CableSagsWhereABodyLandsFromAboveAwayFromItsEnds() {
		Scene.Reset();
		LineRenderer line = null;
		GameObject cable = null;
		Host.Build(() => {
			cable = Scenes.Object("Cable");
			line = cable.AddComponent<LineRenderer>();
			Component stretcher = cable.AddComponent("CableStretcher");
			Scenes.Set(stretcher, "startPoint", Scenes.Object("Start", null, null, new Vector3(-1f, 0f, 0f)).transform);
			Scenes.Set(stretcher, "endPoint", Scenes.Object("End", null, null, new Vector3(1f, 0f, 0f)).transform);
		});
		Host.Step();
		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(new Vector3(0.9f, 0f, -5f), Vector3.forward), out hit));
		Assert.Same(cable, hit.collider.gameObject);
		Assert.False(Physics.Raycast(new Ray(new Vector3(1.1f, 0f, -5f), Vector3.forward), out hit));

		// The frog lands at x 0.3 from above (y 0.1), so point 1 of the line is pulled down under
		// it.
		GameObject frog = Body("Frog", "Player", new Vector3(0.3f, 0.1f, 0f));
		Host.Collide(frog, cable, Contact.Enter);
		Host.Step();
		// One step after the landing point 1 is near (0.3, -0.04); the next step it is at y
		// -0.035, and eight steps later it is back at the end point, leaving the line straight.
		Scene.Near(new Vector3(0.3f, -0.04f, 0f), line.GetPosition(1));
		Host.Step();
		Assert.Equal(-0.035f, line.GetPosition(1).y, 4);
		Host.Step(8);
		Scene.Near(new Vector3(1f, 0f, 0f), line.GetPosition(1));

		// A landing that ends with an Exit before its sag is seen leaves point 1 at the end, both
		// right then and a step later.
		Host.Collide(frog, cable, Contact.Enter);
		Host.Step();
		Host.Collide(frog, cable, Contact.Exit);
		Scene.Near(new Vector3(1f, 0f, 0f), line.GetPosition(1));
		Host.Step(); // the sag of this landing ended with it
		Scene.Near(new Vector3(1f, 0f, 0f), line.GetPosition(1));

		// A landing at x 0.95, close to the end, and one from below at y -0.1 both leave the cable
		// straight.
		frog.transform.position = new Vector3(0.95f, 0.1f, 0f);
		Host.Collide(frog, cable, Contact.Enter);
		frog.transform.position = new Vector3(0.3f, -0.1f, 0f);
		Host.Collide(frog, cable, Contact.Enter);
		Host.Step();
		Scene.Near(new Vector3(1f, 0f, 0f), line.GetPosition(1));
	}

	/// <summary>
	/// The points stand upright at x 0.5, y 1 and y 3, and the line has two vertices, one on each
	/// point.
	/// </summary>
	[Fact]
	public void StraightCableSpansItsPointsAndBlocksBetweenThem() {
		Scene.Reset();
		LineRenderer line = null;
		GameObject cable = null;
		Host.Build(() => {
			cable = Scenes.Object("Cable", null, null, new Vector3(0.5f, 0f, 0f));
			line = cable.AddComponent<LineRenderer>();
			Component stretcher = cable.AddComponent("HorizontalCableStretcher");
			Scenes.Set(stretcher, "startPoint", Scenes.Object("Start", null, null, new Vector3(0.5f, 1f, 0f)).transform);
			Scenes.Set(stretcher, "endPoint", Scenes.Object("End", null, null, new Vector3(0.5f, 3f, 0f)).transform);
			Scenes.Set(stretcher, "createCollider", true);
		});
		Host.Step();

		Assert.Equal(2, line.vertexCount);
		Scene.Near(new Vector3(0.5f, 1f, 0f), line.GetPosition(0));
		Scene.Near(new Vector3(0.5f, 3f, 0f), line.GetPosition(1));
		RaycastHit hit;
		// A ray 0.02 to the side at y 2.9 hits the collider, one below the start misses, and one
		// 0.1 to the side misses, so the collider is thinner than 0.2 and stops at the points.
		Assert.True(Physics.Raycast(new Ray(new Vector3(0.52f, 2.9f, -5f), Vector3.forward), out hit));
		Assert.False(Physics.Raycast(new Ray(new Vector3(0.5f, 0.9f, -5f), Vector3.forward), out hit));
		Assert.False(Physics.Raycast(new Ray(new Vector3(0.6f, 2f, -5f), Vector3.forward), out hit));
	}

	[Fact]
	public void CustomLineCableBuildsAStripTiledAlongItsLength() {
		Scene.Reset();
		GameObject cable = null;
		Host.Build(() => {
			Scene.MainCamera();
			cable = Scenes.Object("Cable", null, null, new Vector3(1f, 1.2f, 0f));
			cable.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(256, 128);
			Component stretcher = cable.AddComponent("CustomHorizontalCableStretcher");
			Scenes.Set(stretcher, "startPoint", Scenes.Object("Start", null, null, new Vector3(-1f, 0f, 0f)).transform);
			Scenes.Set(stretcher, "endPoint", Scenes.Object("End", null, null, new Vector3(2f, 0f, 0f)).transform);
		});
		Host.Step();

		Mesh mesh = cable.GetComponent<MeshFilter>().mesh;
		// Four corners and two triangles make one strip 0.2 high, from the start's x -2 to the
		// end's x 1, centred 0.1 off each edge.
		Assert.Equal(4, mesh.vertices.Length);
		// In the cable object's own space: its points less its place (1, 1.2).
		Assert.Contains(mesh.vertices, v => v == new Vector3(-2f, -1.1f, 0f));
		Assert.Contains(mesh.vertices, v => v == new Vector3(-2f, -1.3f, 0f));
		Assert.Contains(mesh.vertices, v => v == new Vector3(1f, -1.1f, 0f));
		Assert.Contains(mesh.vertices, v => v == new Vector3(1f, -1.3f, 0f));
		Assert.Equal(6, mesh.triangles.Length);
		// 960 / 256 = 3.75, divided by 2 * 1.5, times the length 3
		Assert.Equal(new Vector2(3.75f, 1f), cable.GetComponent<MeshRenderer>().material.mainTextureScale);

		// A texture wider than the screen, and a collider between a higher start and a lower end.
		GameObject rope = null;
		Host.Build(() => {
			rope = Scenes.Object("Rope");
			rope.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(1920, 128);
			// From (0, 1) to (3, -3) the length is 5, the hypotenuse of a 3 by 4 step.
			Component stretcher = Scenes.Add(rope, "CustomHorizontalCableStretcher", "createCollider", true);
			Scenes.Set(stretcher, "startPoint", Scenes.Object("Start", null, null, new Vector3(0f, 1f, 0f)).transform);
			Scenes.Set(stretcher, "endPoint", Scenes.Object("End", null, null, new Vector3(3f, -3f, 0f)).transform);
		});
		Host.Step();
		// 960 / 1920 = 0.5, divided by 2 * 1.5, times the length 5
		Assert.Equal(5f / 6f, rope.GetComponent<MeshRenderer>().material.mainTextureScale.x, 4);
		RaycastHit hit;
		// The hit at (0, -1), two below the start and off the straight line, shows the collider
		// reaches down between the two heights.
		Assert.True(Physics.Raycast(new Ray(new Vector3(0f, -1f, -5f), Vector3.forward), out hit));
		Assert.Same(rope, hit.collider.gameObject);
	}
}
