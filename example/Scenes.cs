// The scenes of the start, built in code as the engine would build them from scene files:
// each builder only creates objects (the host wakes them), named, tagged and filled as the
// game's scripts look them up and as the editor would have set their fields.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes {
	public static readonly string[] Season1 = { "Season_1_Level_1", "Season_1_Level_2" };

	/// <summary>Registers every scene in build order; Start is index 0.</summary>
	public static void Register() {
		Host.Register("Start", Start);
		Host.Register("MainMenu", MainMenu);
		Host.Register("Season_1_Level_Selection", LevelSelection);
		foreach (string level in Season1) Host.Register(level, () => Level());
		Host.Register("Success_Layer", Success);
	}

	public static void Start() {
		Object("Start").AddComponent<StartScript>();
		Kept();
	}

	/// <summary>The objects the first scene holds and keeps through every load. Managers that
	/// PlayerPrefsScript reads in its Awake come first, as Awake runs in the order of creation.</summary>
	public static void Kept() {
		Object("StoreKitManager", "StoreKitManager").AddComponent<ShopSystemBehavior>();
		Object("GameCenterManager", "GameCenterManager").AddComponent<AchievementBehavior>();
		GameObject flurry = Object("FlurryManager", "FlurryManager");
		flurry.AddComponent<FlurryBehavior>();
		flurry.AddComponent<AuthBehavior>();

		GameObject prefsObject = Object("PlayerPrefs", "PlayerPrefs");
		PlayerPrefsScript prefs = prefsObject.AddComponent<PlayerPrefsScript>();
		prefs.season_1_levels = Season1;
		prefs.season_2_levels = new[] { "Season_2_Level_1", "Season_2_Level_2" };
		prefs.season_3_levels = new[] { "Season_3_Level_1", "Season_3_Level_2" };
		prefs.season_4_levels = new[] { "Season_4_Level_1", "Season_4_Level_2" };
		prefs.fly_count_season_unlock = new[] { 0, 4, 8, 12 };
		prefsObject.AddComponent<LanguageDictionaryScript>().usePlayerPrefs = true; // the saved language wins

		Object("FacebookManager", "FacebookManager").AddComponent<SocialBehavior>();

		GameObject themeObject = Object("AudioTheme", "AudioTheme");
		AudioThemeScript theme = themeObject.AddComponent<AudioThemeScript>();
		theme.mainTheme = Theme("MainTheme", themeObject.transform, 40f);
		theme.menuTheme = Theme("MenuTheme", themeObject.transform, 30f);

		GameObject libObject = Object("AudioLib", "AudioLib");
		AudioLib lib = libObject.AddComponent<AudioLib>();
		lib.defaultAudioSource = libObject.AddComponent<AudioSource>();
		lib.audioBase = new AudioClip[0];

		foreach (string tag in new[] { "TouchFx", "PlayerTouchFx" }) {
			GameObject fx = Object(tag, tag);
			fx.AddComponent<MeshRenderer>();
			fx.AddComponent<tk2dSprite>();
			fx.AddComponent("TouchFx"); // the class is internal to the game
		}

		GameObject loading = Object("LoadingScreen", "LoadingScreen", null, new Vector3(0f, 0f, 5f));
		loading.AddComponent<LoadingScreenScript>();
		Object("LoadingIllu", null, loading.transform).AddComponent<tk2dSprite>();
	}

	/// <summary>A theme's source playing its clip in a loop (the clip a blank placeholder of the given length).</summary>
	static AudioSource Theme(string name, Transform parent, float seconds) {
		AudioSource source = Object(name, null, parent).AddComponent<AudioSource>();
		source.clip = new AudioClip { length = seconds };
		source.loop = true;
		return source;
	}

	/// <summary>The menu camera and the first season's button straight ahead of it.</summary>
	public static void MainMenu() {
		CameraObject("Main Camera", "MainCamera", Vector3.zero).gameObject.AddComponent<CameraMoveMenuScript>().maxX = 4f;
		Button("Season_1_Trigger", null, new Vector3(0f, 0f, 0f), "SeasonSelection", "Season_1_Level_Selection");
		SeasonTitle();
	}

	/// <summary>The menu's caption of the season in view, above the season buttons.</summary>
	public static void SeasonTitle() {
		GameObject title = Object("SeasonTitle", null, null, new Vector3(0f, 0.8f, -1f));
		title.AddComponent<MeshRenderer>();
		title.AddComponent<tk2dTextMesh>();
		title.AddComponent<SeasonTitleScript>();
	}

	/// <summary>Season 1's level buttons under "Season_01", each with its lock and fly marks.</summary>
	public static void LevelSelection() {
		CameraObject("Main Camera", "MainCamera", Vector3.zero);
		Transform season = Object("Season_01").transform;
		for (int i = 1; i <= Season1.Length; i++) {
			GameObject button = Button("Level_0" + i, season, new Vector3(-0.6f + 0.6f * (i - 1), 0f, 0f), "LevelSelection", null);
			foreach (string mark in new[] { "Lock", "Fly1", "Fly2", "Fly3" }) SpriteChild(mark, button.transform);
		}
	}

	/// <summary>A level of season 1: the GUI camera first (LevelAttributes resets it in its Start),
	/// then the attributes, the frog at the origin, the main camera on it, a fly above and the exit.</summary>
	public static void Level(int normalJumps = 3) {
		GameObject gui = CameraObject("GuiCamera", "GuiCamera", new Vector3(100f, 0f, -10f)).gameObject;
		GuiCameraScript guiScript = gui.AddComponent<GuiCameraScript>();
		gui.AddComponent<JumpButtonArrangeScript>();
		gui.AddComponent<AudioSource>();
		guiScript.flys = new MeshRenderer[3];
		for (int i = 0; i < 3; i++) guiScript.flys[i] = SpriteChild("UI_Fly_" + (i + 1), gui.transform);
		JumpButton(gui, "NormalJump", GuiCameraScript.JumpType.Normal);

		LevelAttributes attributes = Object("LevelAttributes", "LevelAttributes").AddComponent<LevelAttributes>();
		attributes.numberOfNormalJumps = normalJumps;

		GameObject frog = Object("Player");
		PlayerAnimationScript animation = frog.AddComponent<PlayerAnimationScript>();
		GameObject body = Object("Body", "Player", frog.transform);
		animation.bodySprite = body.AddComponent<tk2dAnimatedSprite>();
		animation.bodySprite.AddClip("PlayerWinAnimation", 8, 15f, false); // the exit waits for it
		animation.legSprite = Object("Leg", null, frog.transform).AddComponent<tk2dAnimatedSprite>();
		animation.changeSprite = Object("ChangeFx", null, frog.transform).AddComponent<tk2dAnimatedSprite>();
		body.AddComponent<MeshRenderer>();
		body.AddComponent<Rigidbody>();
		body.AddComponent<SphereCollider>().radius = 0.175f;
		body.AddComponent<LineRenderer>();
		body.AddComponent<TrailRenderer>();
		body.AddComponent<PlayerControlScript>();

		CameraObject("Main Camera", "MainCamera", Vector3.zero).gameObject.AddComponent<CameraMoveScript>();

		GameObject fly = Object("Fly", "Fly", null, new Vector3(0.4f, 1f, 0f));
		fly.AddComponent<tk2dAnimatedSprite>();
		SphereCollider flyTrigger = fly.AddComponent<SphereCollider>();
		flyTrigger.radius = 0.1f;
		flyTrigger.isTrigger = true;
		fly.AddComponent<FlyAnimationScript>();

		GameObject exit = Object("Exit", "Exit", null, new Vector3(1f, 2f, 0f));
		exit.AddComponent<BoxCollider>().isTrigger = true;
		exit.AddComponent<ExitTriggerScript>();
	}

	/// <summary>The success screen: the texts and flies LevelSuccessScript finds by name, the trophy,
	/// the improved-score animation and the Next button.</summary>
	public static void Success() {
		CameraObject("Main Camera", "MainCamera", Vector3.zero);
		foreach (string text in new[] { "Result_Text", "Score_Text", "Score_Display" }) {
			GameObject go = Object(text);
			go.AddComponent<tk2dTextMesh>();
			go.AddComponent<AudioSource>();
		}
		Object("UI_Trophy_Splash").AddComponent<AchievementTrophyScript>();
		for (int i = 1; i <= 3; i++) {
			GameObject fly = Object("Fly_" + i, null, null, new Vector3(-0.5f + 0.5f * (i - 1), 0.3f, 0f));
			fly.AddComponent<AudioSource>();
			SpriteChild("Caught_Fly", fly.transform).enabled = false;
			SpriteChild("Glow_Fly", fly.transform).enabled = false;
		}
		GameObject improved = Object("ImprovedAnimation");
		improved.AddComponent<tk2dAnimatedSprite>();
		Object("BlingBling", null, improved.transform).AddComponent<tk2dAnimatedSprite>();
		improved.AddComponent("ImprovedAnimationScript");
		Object("LevelSuccess").AddComponent<LevelSuccessScript>();
		Button("Next", null, new Vector3(1f, -0.6f, 0f), "Next", null);
	}

	/// <summary>A jump button with the pips JumpButtonScript shows: InfiniteRing, JumpFG1..8, JumpBG1..8.</summary>
	public static GameObject JumpButton(GameObject gui, string name, GuiCameraScript.JumpType type) {
		GameObject button = Object(name, null, gui.transform, gui.transform.position + new Vector3(0f, 0.86f, 10f));
		button.AddComponent<tk2dSprite>();
		button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1f);
		JumpButtonScript script = button.AddComponent<JumpButtonScript>();
		script.viewCamera = gui.GetComponent<Camera>();
		script.jumpType = type;
		script.jumpTypeSprite = Object("JumpType", null, button.transform).AddComponent<tk2dSprite>();
		SpriteChild("InfiniteRing", button.transform);
		for (int i = 1; i <= 8; i++) {
			SpriteChild("JumpFG" + i, button.transform);
			SpriteChild("JumpBG" + i, button.transform);
		}
		return button;
	}

	/// <summary>The collider size of the menus' buttons.</summary>
	public static readonly Vector3 MenuButtonSize = new Vector3(0.5f, 0.5f, 0.2f);

	/// <summary>A menu button (SelectSceneButtonScript is internal to the game: its fields are set as
	/// the engine's serializer sets them).</summary>
	public static GameObject Button(string name, Transform parent, Vector3 position, string type, string toScene) {
		return Button(name, parent, position, MenuButtonSize, "SelectSceneButtonScript", "buttonType", type, "toScene", toScene);
	}

	/// <summary>A button as the scenes hold them: a sprite, a box collider of the given size (Vector3.one is
	/// the collider's own) and its script, added by class name with its fields set (see Add).</summary>
	public static GameObject Button(string name, Transform parent, Vector3 position, Vector3 size, string script, params object[] fieldsAndValues) {
		GameObject button = Object(name, null, parent, position);
		button.AddComponent<tk2dSprite>();
		button.AddComponent<BoxCollider>().size = size;
		Add(button, script, fieldsAndValues);
		return button;
	}

	/// <summary>A camera 10 units nearer than the position (z - 10), its orthographic view 1 unit from centre to top.</summary>
	public static Camera CameraObject(string name, string tag, Vector3 position) {
		Camera camera = Object(name, tag, null, position + new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
		camera.orthographicSize = 1f;
		return camera;
	}

	static MeshRenderer SpriteChild(string name, Transform parent) {
		GameObject go = Object(name, null, parent, parent.position);
		go.AddComponent<tk2dSprite>();
		return go.AddComponent<MeshRenderer>();
	}

	/// <summary>Adds a script by class name (most of the game's classes are internal) and sets its fields,
	/// given as name, value pairs, as the engine's serializer does from a scene.</summary>
	public static Component Add(GameObject go, string script, params object[] fieldsAndValues) {
		Component c = go.AddComponent(script);
		for (int i = 0; i < fieldsAndValues.Length; i += 2) Set(c, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
		return c;
	}

	/// <summary>Sets a field, public or not, as the engine's serializer does; a string for an enum field
	/// names its member.</summary>
	public static void Set(object target, string field, object value) {
		FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		f.SetValue(target, value is string && f.FieldType.IsEnum ? Enum.Parse(f.FieldType, (string)value) : value);
	}

	/// <summary>A new object, named, tagged (when a tag is given), under the parent (when given) and at the world position.</summary>
	public static GameObject Object(string name, string tag = null, Transform parent = null, Vector3 position = default(Vector3)) {
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}
}
