/*
 * Checks the game's audio, scenery and button scripts by building objects through Host and
 * stepping frames, then reading positions, colors, sounds and whether objects still exist. Each
 * test begins with Scene.Reset because Host state is static and carries over between tests.
 * Scripts are added inside Host.Build so they start as a scene load starts them. Time then moves
 * only through Host.Step, while Host.Collide, Host.Trigger and taps supply contacts and input. The
 * assertions on frame counts assume 50 frames a second, the rate the theme test's comments use.
 */
using System;
using UnityEngine;
using Xunit;

public class SceneryTests {
	/// <summary>
	/// A plain untagged object at (x, y, 0) with no components, optionally parented; each test adds
	/// the components its script reads.
	/// </summary>
	static GameObject Object(string name, float x = 0f, float y = 0f, Transform parent = null) {
		return Scenes.Object(name, null, parent, new Vector3(x, y, 0f));
	}

	/// <summary>Steps up to this many frames; true once the condition held after a frame.</summary>
	static bool Seen(int frames, Func<bool> condition) {
		// The condition is tested only after a step, so a state that already holds before the
		// first frame is not counted; after exactly `frames` steps without a match the result is
		// false, which bounds the wait for a random timer.
		for (int i = 0; i < frames; i++) {
			Host.Step();
			if (condition()) return true;
		}
		return false;
	}

	/// <summary>A menu button that reloads the menu and sets the music as the editor would.</summary>
	static void MusicButton(string name, float x, string music) {
		// Every music button reloads the same "Menu" scene, so the buttons differ only in
		// musicType and in their x position, which is where the taps land.
		Scenes.Button(name, null, new Vector3(x, 0f, 0f), Vector3.one, "SelectSceneButtonScript", "toScene", "Menu", "musicType", music);
	}

	[Fact]
	public void MenuButtonsSwitchTheKeptThemes() {
		Scene.Reset();
		// The menu scene is only registered here, and Host.Load later builds it; its buttons at x
		// = -2, 0 and 2 choose the "Menu", "Stop" and "Main" music.
		Host.Register("Menu", () => {
			Scene.MainCamera();
			MusicButton("Menu", -2f, "Menu");
			MusicButton("Quiet", 0f, "Stop");
			MusicButton("Play", 2f, "Main");
		});
		// The kept managers are built before the menu loads, so AudioTheme already exists and the
		// main theme is expected to be playing as soon as the menu is up.
		Host.Build(Scenes.Kept);
		Host.Load("Menu");
		AudioThemeScript theme = GameObject.Find("AudioTheme").GetComponent<AudioThemeScript>();
		Assert.True(theme.mainTheme.isPlaying);

		// A tap on the left button swaps the themes: the main theme stops and the menu theme
		// starts.
		Scene.Tap(Camera.main, new Vector3(-2f, 0f, 0f));
		Assert.False(theme.mainTheme.isPlaying);
		Assert.True(theme.menuTheme.isPlaying);

		// The "Stop" choice fades out rather than cutting off. At 40 frames (0.8 s) the menu theme
		// still plays below 0.6 volume. By 90 frames it has stopped, and its volume is back at 1
		// for the next time it plays.
		Scene.Tap(Camera.main, Vector3.zero);
		Host.Step(40);
		Assert.True(theme.menuTheme.isPlaying);
		Assert.True(theme.menuTheme.volume < 0.6f);
		Host.Step(50);
		Assert.False(theme.menuTheme.isPlaying);
		Assert.Equal(1f, theme.menuTheme.volume, 4);

		Scene.Tap(Camera.main, new Vector3(2f, 0f, 0f));
		Assert.True(theme.mainTheme.isPlaying);
		// The same AudioThemeScript is found after the reload, so the kept theme outlives the
		// scene change and no second copy takes its place.
		Assert.Same(theme, GameObject.Find("AudioTheme").GetComponent<AudioThemeScript>());

		Host.Step(1950); // 39 s into its 40 s clip: the swirl after 32 s has lowered the theme to silence, not below
		Assert.Equal(0f, theme.mainTheme.volume);
		Host.Step(1050); // a minute: the looping clip started over and the theme is back
		Assert.True(theme.mainTheme.isPlaying);
		// After the clip loops, the main theme returns at 0.7 volume, not at the 1 the menu theme
		// is left at.
		Assert.Equal(0.7f, theme.mainTheme.volume, 4);
	}

	[Fact]
	public void SoundLibraryPlaysTheLastRequestedClipOnItsSource() {
		Scene.Reset();
		AudioClip win = new AudioClip { name = "JJ_ui_level_win_01" }, lost = new AudioClip { name = "JJ_ui_level_lost_01" };
		Host.Build(Scenes.Kept);
		AudioLib lib = GameObject.Find("AudioLib").GetComponent<AudioLib>();
		// The clips are set after the kept managers are built and before the level is, so the
		// frog's requests can find them by name.
		lib.audioBase = new[] { win, lost };
		Host.Build(() => Scenes.Level());
		Host.Step();
		PlayerAnimationScript frog = GameObject.Find("Player").GetComponent<PlayerAnimationScript>();

		// Both requests come in the same frame and neither clip is on the source yet. Only after a
		// Stop and one step is the last one asked for, the win clip, the one playing.
		frog.Loose();
		frog.Win();
		Assert.NotSame(win, lib.defaultAudioSource.clip);
		lib.defaultAudioSource.Stop();
		Host.Step();
		Assert.True(lib.defaultAudioSource.isPlaying);
		Assert.Same(win, lib.defaultAudioSource.clip);
		// A name the library lacks gives back the default source, still holding the win clip.
		Assert.Same(win, lib.GetAudioSource("JJ_unknown").clip);

		GameObject second = null, local = null;
		// A second AudioLib built later is expected to be destroyed within a frame, keeping the
		// first. One with localUse set stays.
		Host.Build(() => {
			second = Object("AudioLib");
			second.AddComponent<AudioLib>();
			local = Object("LocalAudioLib");
			local.AddComponent<AudioLib>().localUse = true;
		});
		Host.Step();
		// The engine's overloaded == reports a destroyed object as null, so the check uses == and
		// not Assert.Null.
		Assert.True(second == null);
		Assert.False(local == null);
	}

	[Fact]
	public void AmbientSoundPlaysOneOfItsClipsWhileTheFrogIdles() {
		Scene.Reset();
		AudioClip[] clips = { new AudioClip { name = "Drip" }, new AudioClip { name = "Wind" } };
		AudioSource source = null;
		Host.Build(() => {
			Scenes.Level();
			GameObject ambient = Object("Ambient");
			source = ambient.AddComponent<AudioSource>();
			// With idleTimerMin and idleTimerMax both 0.5 the random wait is fixed. At 20 frames
			// (0.4 s) the source is silent, and at 30 frames (0.6 s) it plays one of the linked
			// clips.
			Scenes.Add(ambient, "AmbientAudioEffect", "playSource", source, "linkedClips", clips, "idleTimerMin", 0.5f, "idleTimerMax", 0.5f);
		});
		Host.Step(20);
		Assert.False(source.isPlaying);
		Host.Step(10);
		Assert.True(source.isPlaying);
		Assert.Contains(source.clip, clips);
	}

	[Fact]
	public void CollisionSoundIsMutedWhileTheLevelSettlesThenPlaysForHardHits() {
		Scene.Reset();
		GameObject rock = Scene.Box("Rock", null, Vector3.zero, false);
		Rigidbody body = rock.AddComponent<Rigidbody>();
		AudioSource sound = Object("RockSound", 0f, 0f, rock.transform).AddComponent<AudioSource>();
		Host.Build(() => {
			CollisionSoundEffect effect = rock.AddComponent<CollisionSoundEffect>();
			effect.soundFx = sound;
			// The rock is untagged and soundOnUntagged is off, so only tagged surfaces it hits can
			// sound.
			effect.soundOnUntagged = false;
		});
		// The sound stays muted for the first 29 frames and is unmuted by the 30th, so contacts
		// while the level settles stay silent.
		Host.Step(29);
		Assert.True(sound.mute);
		Host.Step();
		Assert.False(sound.mute);

		GameObject floor = Scene.Box("Floor", "Floor", Vector3.zero, false);
		// A hit at 0.05 units a second is too soft to sound. At 2 units a second a SpecialObject
		// and an untagged stone still give nothing, and only the Floor-tagged box plays, at pitch
		// 1.
		body.velocity = new Vector3(0f, -0.05f, 0f);
		Host.Collide(rock, floor, Contact.Enter);
		Assert.False(sound.isPlaying);
		body.velocity = new Vector3(0f, -2f, 0f);
		Host.Collide(rock, Scenes.Object("Special", "SpecialObject"), Contact.Enter);
		Host.Collide(rock, Object("Stone"), Contact.Enter);
		Assert.False(sound.isPlaying);
		Host.Collide(rock, floor, Contact.Enter);
		Assert.True(sound.isPlaying);
		Assert.Equal(1f, sound.pitch);
	}

	[Fact]
	public void TriggerSoundPlaysForTheFrogOnly() {
		Scene.Reset();
		GameObject zone = Scene.Box("Zone", null, Vector3.zero, true);
		AudioSource sound = zone.AddComponent<AudioSource>();
		Host.Build(() => zone.AddComponent<SoundEffectTrigger>().soundFx = sound);
		GameObject crate = Scene.Box("Crate", null, Vector3.zero, false);
		GameObject frog = Scenes.Object("Body", "Player");
		frog.AddComponent<SphereCollider>();

		// The crate has no Player tag and is ignored; only the frog-tagged "Body" sets the sound
		// off.
		Host.Trigger(crate, zone, Contact.Enter);
		Assert.False(sound.isPlaying);
		Host.Trigger(frog, zone, Contact.Enter);
		Assert.True(sound.isPlaying);
	}

	[Fact]
	public void SceneryMovesAndGlowsByItself() {
		Scene.Reset();
		tk2dSprite glow = null;
		Transform cloud = null, wheel = null, arrow = null, chain = null, leaf = null, flicker = null;
		Host.Build(() => {
			GameObject glowObject = Object("Glow");
			glow = glowObject.AddComponent<tk2dSprite>();
			Scenes.Add(glowObject, "GlowEffect");
			cloud = Object("Cloud", -2.5f).transform;
			Scenes.Add(cloud.gameObject, "CloudMovingEffect", "speed", 10f);
			wheel = Object("Wheel", 1f).transform;
			Scenes.Add(wheel.gameObject, "RotationScript", "rotationSpeed", 45f, "rotateAround", Object("Axle").transform);
			leaf = Object("Leaf").transform;
			leaf.gameObject.AddComponent<tk2dAnimatedSprite>();
			leaf.gameObject.AddComponent<Rigidbody>();
			Scenes.Add(leaf.gameObject, "LeafMovingEffect", "despawnX", -0.045f);
			flicker = Object("Lamp").transform;
			Scenes.Add(flicker.gameObject, "FlickeringEffect", "sprite", flicker);
			arrow = Object("Arrow").transform;
			arrow.gameObject.AddComponent<BlinkingArrowScript>();
			chain = Object("Chain").transform;
			Scenes.Add(chain.gameObject, "ChainScript", "moveVelocity", 5f);
		});

		// After two frames the glow's alpha is 0.8. The cloud, at speed 10, has moved 10 × 0.02 ×
		// 2 = 0.4, from -2.5 to -2.9. The wheel, started at (1, 0) around an axle at the origin,
		// is expected at (0, 1).
		Host.Step(2);
		Assert.Equal(0.8f, glow.color.a, 4);
		Assert.Equal(-2.9f, cloud.position.x, 4);
		Assert.Equal(0f, wheel.position.x, 4);
		Assert.Equal(1f, wheel.position.y, 4);
		Host.Step();
		// One frame later the cloud has gone past its left limit and is expected back at x = 6.
		Assert.Equal(6f, cloud.position.x);
		Host.Step();
		// The leaf moves 0.04 in a frame. Its next move would pass despawnX at -0.045, so one
		// frame later it is back at 0.
		Assert.Equal(-0.04f, leaf.position.x, 4);
		Host.Step();
		Assert.Equal(0f, leaf.position.x);
		Host.Step(10);
		// The chain waits at 0 for these frames, then drops 5 × 0.02 = 0.1 a frame: 15 frames give
		// -1.5, and 30 more reach -6.
		Assert.Equal(0f, chain.position.y);
		Host.Step(15);
		// The arrow is 0.18 out at this point and back at 0 fifteen frames later.
		Assert.Equal(0.18f, arrow.position.x, 4);
		Assert.Equal(-1.5f, chain.position.y, 4);
		Host.Step(15);
		Assert.Equal(0f, arrow.position.x);
		Host.Step(30);
		Assert.Equal(-6f, chain.position.y, 4);
		// The flicker hides the lamp by scaling it to zero and shows it again at scale one, and
		// the glow later comes back above 0.95 alpha; each is allowed a bounded number of frames.
		Assert.True(Seen(60, () => flicker.localScale == Vector3.zero));
		Assert.True(Seen(10, () => flicker.localScale == Vector3.one));
		Assert.True(Seen(40, () => glow.color.a > 0.95f));
	}

	[Fact]
	public void SceneryShowsItselfAfterRandomPauses() {
		Scene.Reset();
		MeshRenderer eyes = null;
		tk2dAnimatedSprite steam = null, bubble = null, glint = null;
		AudioSource hiss = null, splash = null;
		Rigidbody drop = null;
		Transform[] spikes = null;
		Host.Build(() => {
			GameObject eyesObject = Object("Eyes");
			eyes = eyesObject.AddComponent<MeshRenderer>();
			Scenes.Add(eyesObject, "EyesBlinkingEffect", "idleSecondsMinInvisible", 0.1f, "idleSecondsMaxInvisible", 0.1f,
				"idleSecondsMinVisible", 0.1f, "idleSecondsMaxVisible", 0.1f);
			GameObject steamObject = Object("Steam");
			steam = steamObject.AddComponent<tk2dAnimatedSprite>();
			hiss = steamObject.AddComponent<AudioSource>();
			SteamFxScript steamFx = steamObject.AddComponent<SteamFxScript>();
			// Setting each min and max idle time to the same value removes the randomness from the
			// waits, so 100 frames are enough for every cycle.
			steamFx.minIdleSeconds = steamFx.maxIdleSeconds = 0.1f;
			steamFx.flySpeed = 1f;
			GameObject bubbleObject = Object("Bubble", 2f);
			bubble = bubbleObject.AddComponent<tk2dAnimatedSprite>();
			AcidBubbleScript acid = bubbleObject.AddComponent<AcidBubbleScript>();
			acid.minFlySpeed = acid.maxFlySpeed = 5f;
			GameObject drip = Object("Drip", 4f);
			drip.AddComponent<tk2dAnimatedSprite>().AddClip("S3_Waterdrop_Animation", 3, 0f, false, 2);
			GameObject dropObject = Object("Drop", 4f, 0f, drip.transform);
			dropObject.AddComponent<tk2dAnimatedSprite>();
			drop = dropObject.AddComponent<Rigidbody>();
			drop.useGravity = false;
			splash = dropObject.AddComponent<AudioSource>();
			WaterDroppingScript water = dropObject.AddComponent<WaterDroppingScript>();
			water.idleSecondsMin = water.idleSecondsMax = 1.5f;
			water.dropSound = splash;
			GameObject glintObject = Object("Glint");
			glint = glintObject.AddComponent<tk2dAnimatedSprite>();
			spikes = new[] { Object("Spike1", -1f, 1f).transform, Object("Spike2", 1f, 1f).transform };
			Scenes.Add(glintObject, "SpikesBlingBling", "sprite", glint, "points", spikes, "idleSecondsStart", 0.1f, "idleSecondsEnd", 0.1f);
		});

		// After two frames the eyes are hidden and the steam is fully transparent, which is the
		// starting state the flags below move away from.
		Host.Step(2);
		Assert.False(eyes.enabled);
		Assert.Equal(0f, steam.color.a);
		float scale = bubble.transform.localScale.x;
		bool eyesShown = false, eyesBlink = false, steamOn = false, steamUp = false, steamBack = false;
		bool dropped = false, firstSpike = false, secondSpike = false, bubbleUp = false, bubbleBack = false;
		// The flags accumulate across frames because the effects run at different times. A later
		// flag needs the earlier one, so steamUp needs steamOn and steamBack needs steamUp, and so
		// the order of each cycle is checked, not just its states.
		for (int i = 0; i < 100; i++) {
			Host.Step();
			eyesShown |= eyes.enabled;
			eyesBlink |= eyes.transform.localScale.y > 0f && eyes.transform.localScale.y < 1f;
			steamOn |= steam.color.a == 1f && hiss.isPlaying;
			steamUp |= steamOn && steam.transform.position.y > 0.05f && steam.color.a < 1f;
			steamBack |= steamUp && steam.transform.position.y == 0f && steam.color.a == 0f;
			dropped |= drop.useGravity && splash.isPlaying;
			firstSpike |= glint.transform.position == spikes[0].position;
			secondSpike |= firstSpike && glint.transform.position == spikes[1].position;
			bubbleUp |= bubble.transform.position.y >= 0.1f;
			bubbleBack |= bubbleUp && bubble.transform.position.y == 0f && bubble.transform.localScale.x != scale;
		}
		// The bubble's starting scale, read after two frames, lies between 0.2 and 0.4, and
		// bubbleBack needs a different scale after it returns.
		Assert.InRange(scale, 0.2f, 0.4f);
		Assert.True(eyesShown && eyesBlink);
		Assert.True(steamOn && steamUp && steamBack);
		Assert.True(dropped);
		Assert.True(firstSpike && secondSpike);
		Assert.True(bubbleUp && bubbleBack);

		// Dropped to y = -11 while falling, the drop is stopped within one frame: gravity off and
		// velocity zero.
		drop.transform.position = new Vector3(4f, -11f, 0f);
		drop.velocity = Vector3.down;
		Host.Step();
		Assert.False(drop.useGravity);
		Assert.Equal(Vector3.zero, drop.velocity);
	}

	[Fact]
	public void SceneryAnswersTheFrog() {
		Scene.Reset();
		GameObject frog = null, eyes = null, deepEyes = null, decal = null, glider = null;
		tk2dAnimatedSprite worm = null;
		AudioSource wormOut = null, wormIn = null;
		int decalPlays = 0;
		Host.Build(() => {
			frog = Scenes.Object("Body", "Player", null, new Vector3(10f, 0f, 0f));
			frog.AddComponent<SphereCollider>();
			eyes = Object("Eyes");
			Scenes.Add(eyes, "EyesFollowingEffect", "maxRadius", 0.1f, "followSpeed", 50f);
			deepEyes = Scenes.Object("DeepEyes", null, null, new Vector3(0f, 0f, 1f));
			Scenes.Add(deepEyes, "EyesFollowingEffect", "maxRadius", 0.1f, "followSpeed", 50f);
			decal = Object("Decal");
			decal.AddComponent<BoxCollider>().isTrigger = true;
			tk2dAnimatedSprite decalSprite = Object("DecalSprite").AddComponent<tk2dAnimatedSprite>();
			decalSprite.AddClip("Crack", 1, 0f, false, 0);
			decalSprite.animationEventDelegate = (s, c, f, n) => decalPlays++;
			WallDecalAnimationScript wall = decal.AddComponent<WallDecalAnimationScript>();
			wall.animDecal = decalSprite;
			wall.animationName = "Crack";
			worm = Object("Worm", 1f, -1f).AddComponent<tk2dAnimatedSprite>();
			worm.AddClip("Worm_Animation", 4, 0f, false, 3);
			wormOut = Object("WormOut").AddComponent<AudioSource>();
			wormIn = Object("WormIn").AddComponent<AudioSource>();
			Scenes.Add(Object("Worms"), "WormScriptt", "wormSprites", new[] { worm }, "idleMinSeconds", 0.1f, "idleMaxSeconds", 0.1f,
				"wormComesOut", wormOut, "wormGoesbackIn", wormIn);
			glider = Object("GlidingFrog", 2f);
			glider.AddComponent<tk2dAnimatedSprite>();
			glider.AddComponent<Rigidbody>();
			glider.AddComponent<PlayerParachuteAndCatchFly>();
		});

		Host.Step();
		// The frog at (10, 0) pulls the eyes by at most maxRadius 0.1 toward it, to (0.1, 0, 0).
		// followSpeed 50 lets them reach that in one frame, and the eyes at z = 1 keep their
		// depth.
		Assert.Equal(new Vector3(0.1f, 0f, 0f), eyes.transform.position);
		Scene.Near(new Vector3(0.1f, 0f, 1f), deepEyes.transform.position, 0.0001f); // eyes layered in depth keep their z
		frog.transform.position = new Vector3(0f, -10f, 0f);
		Host.Step();
		// With the frog moved straight below to (0, -10), the eyes follow to (0, -0.1).
		Assert.Equal(0f, eyes.transform.position.x, 4);
		Assert.Equal(-0.1f, eyes.transform.position.y, 4);

		// The crate does not start the crack; the frog does. Its second entry does not play it
		// again, so the decal plays only once.
		Host.Trigger(Scene.Box("Crate", null, Vector3.zero, false), decal, Contact.Enter);
		Assert.Equal(0, decalPlays);
		Host.Trigger(frog, decal, Contact.Enter);
		Host.Trigger(frog, decal, Contact.Enter);
		Assert.Equal(1, decalPlays);

		// The worm's out sound is moved to the worm and played within 10 frames, and its in sound
		// follows within 5.
		Assert.True(Seen(10, () => wormOut.isPlaying && wormOut.transform.position == worm.transform.position));
		Assert.True(Seen(5, () => wormIn.isPlaying && wormIn.transform.position == worm.transform.position));

		// The gliding frog moves left on its own. A fly it touches becomes its child and is gone
		// 12 frames later, and the glider is destroyed one frame after being placed at x = 3.5.
		Assert.True(glider.GetComponent<Rigidbody>().velocity.x < 0f);
		GameObject fly = Scenes.Object("Fly", "Fly");
		Host.Collide(glider, fly, Contact.Enter);
		Assert.Same(glider.transform, fly.transform.parent);
		Host.Step(12);
		Assert.True(fly == null);
		glider.transform.position = new Vector3(3.5f, 0f, 0f);
		Host.Step();
		Assert.True(glider == null);
	}

	/// <summary>A button built and started now, under the current screen and platform.</summary>
	static Transform Button(string script, params object[] fieldsAndValues) {
		GameObject button = Object("Button", 1.2f, 0.8f);
		Host.Build(() => Scenes.Add(button, script, fieldsAndValues));
		// One step lets the script's Start run, so the returned position already holds its
		// adjustment.
		Host.Step();
		return button.transform;
	}

	[Fact]
	public void ButtonsMoveForTheScreenAndThePlatform() {
		Scene.Reset();
		Scene.MainCamera();
		// On the default screen the adjust script leaves x at 1.2, while at 1136 × 640 it moves to
		// 1.42.
		Assert.Equal(1.2f, Button("ButtonAdjustScript").position.x);
		Host.SetScreen(1136, 640);
		Assert.Equal(1.42f, Button("ButtonAdjustScript").position.x, 4);

		object[] places = { "positionDefault", Vector3.one, "positionAndroid", Vector3.up, "positionIPhone", Vector3.right };
		// Under the platform left by Reset the Android position is used; IPhonePlayer selects the
		// iPhone one, and the editor falls back to the default.
		Assert.Equal(Vector3.up, Button("ButtonPositioningScript", places).position);
		Host.Platform = RuntimePlatform.IPhonePlayer;
		Assert.Equal(Vector3.right, Button("ButtonPositioningScript", places).position);
		Host.Platform = RuntimePlatform.WindowsEditor;
		Assert.Equal(Vector3.one, Button("ButtonPositioningScript", places).position);
	}
}
