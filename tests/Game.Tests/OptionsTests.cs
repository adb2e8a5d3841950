/*
 * Drives the options screen through SettingsButtonScript buttons built by Button, tapping them
 * through the main camera and checking the music, sound and touch-marker state and the saved
 * "OPTIONS" and season strings. The "OPTIONS" string holds, in order, music, sound, touch and
 * unlimited jumps as 0 or 1, then the language number. Off reads a button's overlay renderer, and
 * UsesMarker asks the hidden TouchFx component for its state by reflection.
 */
using UnityEngine;
using Xunit;

public class OptionsTests {
	/// <summary>
	/// The three spots are 2 apart, far wider than a button's 0.5 collider, so a tap on one never
	/// reaches another.
	/// </summary>
	static readonly Vector3 left = new Vector3(-2f, 0f, 0f), middle = Vector3.zero, right = new Vector3(2f, 0f, 0f);

	[Fact]
	public void MusicSoundAndTouchButtonsSwitchTheirOptionAndSaveIt() {
		Scene.Reset();
		Camera camera = Scene.Build(() => {
			Scenes.Kept();
			Camera main = Scene.MainCamera();
			Button("Music", SettingsButtonScript.ButtonType.Music, left);
			Button("Sound", SettingsButtonScript.ButtonType.Sound, middle).audioListenerScript = main.gameObject.AddComponent<AudioListenerScript>();
			Button("Touch", SettingsButtonScript.ButtonType.Touch, right);
			return main;
		});
		Host.Step();
		AudioSource theme = GameObject.Find("AudioTheme").GetComponent<AudioThemeScript>().mainTheme;
		Assert.True(theme.isPlaying);
		Assert.False(Off("Music"));

		// Turning music off stops the theme and shows the overlay; sound off pauses the listener
		// at volume 0; touch off hides both markers. The saved string then starts "0,0,0,1".
		Scene.Tap(camera, left);
		Assert.False(theme.isPlaying);
		Assert.True(Off("Music"));
		Scene.Tap(camera, middle);
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);
		Scene.Tap(camera, right);
		Assert.False(UsesMarker("TouchFx"));
		Assert.False(UsesMarker("PlayerTouchFx"));
		Assert.Equal("0,0,0,1," + (int)SystemLanguage.English, PlayerPrefs.GetString("OPTIONS"));

		// Tapping music again starts the theme again.
		Scene.Tap(camera, left);
		Assert.True(theme.isPlaying);
	}

	[Fact]
	public void StoredOptionsApplyWhenTheGameStarts() {
		Scene.Reset();
		// All four flags off except unlimited jumps, with no language part; the language then
		// reads as 1.
		PlayerPrefs.SetString("OPTIONS", "0,0,0,1"); // saved before languages were stored
		Host.Build(() => {
			Scenes.Kept();
			Scene.MainCamera().gameObject.AddComponent<AudioListenerScript>();
		});
		Host.Step();
		Assert.False(GameObject.Find("AudioTheme").GetComponent<AudioThemeScript>().mainTheme.isPlaying);
		Assert.True(AudioListener.pause);
		Assert.False(UsesMarker("PlayerTouchFx"));
		PlayerPrefsScript.OptionData options = Scene.Prefs().GetOptionData();
		Assert.True(options.UnimitedJumps);
		Assert.Equal(1, options.Language);
	}

	[Fact]
	public void UnlimitedJumpsSwitchIsOfferedOnlyWhenBought() {
		Scene.Reset();
		Camera camera = Scene.Build(() => {
			Scenes.Kept();
			Button("Jumps", SettingsButtonScript.ButtonType.UnlimitedJumps, middle);
			return Scene.MainCamera();
		});
		Host.Step();
		// With jumps not bought the button is gone after one step.
		Assert.True(GameObject.Find("Jumps") == null);

		IABAndroid.MarkPaid(ProductIdentifiers.UNLIMITEDJUMPS);
		// Marking the product paid and buying it lets a newly built button stay; it starts on, and
		// a tap turns it off and saves that.
		GameObject.Find("StoreKitManager").GetComponent<ShopSystemBehavior>().shopSystem.PurchaseProduct(ProductIdentifiers.UNLIMITEDJUMPS, 1);
		Scene.Build(() => Button("Jumps", SettingsButtonScript.ButtonType.UnlimitedJumps, middle));
		Host.Step();
		Assert.False(Off("Jumps"));
		Scene.Tap(camera, middle);
		Assert.True(Off("Jumps"));
		Assert.False(Scene.Prefs().GetOptionData().UnimitedJumps);
	}

	[Fact]
	public void LanguageButtonCyclesTheLanguagesAndRetranslatesKeptTexts() {
		Scene.Reset();
		PlayerPrefs.SetString("OPTIONS", "1,1,1,1," + (int)SystemLanguage.Spanish);
		tk2dTextMesh text = null;
		Camera camera = Scene.Build(() => {
			Scenes.Kept(); // an English device, Spanish saved in the options at an earlier start
			GameObject caption = Scenes.Object("Caption", null, GameObject.Find("LoadingScreen").transform);
			text = caption.AddComponent<tk2dTextMesh>();
			caption.AddComponent<LanguageTextScript>().tag = "SEASON_1";
			Button("Language", SettingsButtonScript.ButtonType.Language, middle);
			return Scene.MainCamera();
		});
		Host.Step();
		// The kept caption shows the Spanish text from the saved options.
		Assert.Equal("Temporada 1", text.text);

		Scene.Tap(camera, middle); // past Spanish comes English
		Assert.Equal("Season 1", text.text);
		Assert.Equal("1,1,1,1," + (int)SystemLanguage.English, PlayerPrefs.GetString("OPTIONS"));
		Scene.Tap(camera, middle);
		Assert.Equal("Saison 1", text.text);
		tk2dSprite icon = GameObject.Find("Language_Off").GetComponent<tk2dSprite>();
		// The flag icon lives on the "_Off" child, whose sprite turns to the German icon.
		Assert.Equal(icon.GetSpriteIdByName("UI_Menu_GER_Icon_01"), icon.spriteId);
	}

	[Fact]
	public void ResetOfProgressWaitsForTheConfirmDialogAndUnlockOpensAll() {
		Scene.Reset();
		// Season 1 with a caught first level and an open second one.
		string saved = "Season_1_Level_1,1,1,3,900;Season_1_Level_2,1,0,0,0";
		PlayerPrefs.SetString("SEASON0", saved);
		Transform dialog = null;
		Camera camera = Scene.Build(() => {
			Scenes.Kept();
			dialog = Scenes.Object("ResetDialog", null, null, new Vector3(-10f, 0f, -1f)).transform;
			// Reset and Cancel are children of the dialog, so they move with it; at -11 and -9
			// they sit 1 either side of it.
			Button("Reset", SettingsButtonScript.ButtonType.Reset, new Vector3(-11f, 0f, -1f), dialog).transform.parent = dialog;
			Button("Cancel", SettingsButtonScript.ButtonType.DialogCancel, new Vector3(-9f, 0f, -1f), dialog).transform.parent = dialog;
			Button("Ask", SettingsButtonScript.ButtonType.Dialog, new Vector3(0f, -2f, 0f), dialog);
			Button("Unlock", SettingsButtonScript.ButtonType.Unlock, new Vector3(0f, 2f, 0f));
			return Scene.MainCamera();
		});
		Host.Step();
		// Ask brings the dialog from x -10 to x 0, putting Cancel at x 1 and Reset at x -1.
		Scene.Tap(camera, new Vector3(0f, -2f, 0f));
		Assert.Equal(0f, dialog.position.x);
		Scene.Tap(camera, new Vector3(0f, 2f, 0f)); // other buttons wait while the dialog shows
		Assert.False(PlayerPrefs.HasKey("SEASON1"));
		// Cancel sends the dialog back and leaves the saved season unchanged.
		Scene.Tap(camera, new Vector3(1f, 0f, -1f));
		Assert.Equal(-10f, dialog.position.x);
		Assert.Equal(saved, PlayerPrefs.GetString("SEASON0"));

		Scene.Tap(camera, new Vector3(0f, -2f, 0f));
		// Reset keeps only the first level open, clears its score and flies, and closes the
		// second.
		Scene.Tap(camera, new Vector3(-1f, 0f, -1f));
		Assert.Equal(-10f, dialog.position.x);
		Assert.Equal("Season_1_Level_1,1,0,0,0;Season_1_Level_2,0,0,0,0", PlayerPrefs.GetString("SEASON0"));
		PlayerPrefsScript prefs = Scene.Prefs();
		Assert.Equal(0, prefs.GetCaughtNumberOfFlies());

		// Unlock opens every level, writing season 2 with both levels open.
		Scene.Tap(camera, new Vector3(0f, 2f, 0f));
		Assert.True(prefs.IsLevelOpen(1, 1));
		Assert.Equal("Season_2_Level_1,1,0,0,0;Season_2_Level_2,1,0,0,0", PlayerPrefs.GetString("SEASON1"));
	}

	/// <summary>A settings button as the options screen holds it: sprite, collider and its off overlay (or flag icon).</summary>
	static SettingsButtonScript Button(string name, SettingsButtonScript.ButtonType type, Vector3 position, Transform dialog = null) {
		GameObject button = Scenes.Object(name, null, null, position);
		button.AddComponent<tk2dSprite>();
		// A 0.5 box, so each tap lands on one button only.
		button.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.2f);
		// The overlay child sits on the button itself; its renderer shows when the option is off.
		GameObject off = Scenes.Object(name + "_Off", null, button.transform, position);
		off.AddComponent<MeshRenderer>();
		off.AddComponent<tk2dSprite>();
		SettingsButtonScript script = button.AddComponent<SettingsButtonScript>();
		script.buttonType = type;
		script.offSprite = off.transform;
		script.dialog = dialog;
		return script;
	}

	static bool Off(string button) {
		return GameObject.Find(button + "_Off").GetComponent<MeshRenderer>().enabled;
	}

	/// <summary>Whether a touch marker follows touches (TouchFx is internal to the game).</summary>
	static bool UsesMarker(string name) {
		Component fx = GameObject.Find(name).transform.GetComponent("TouchFx");
		// UseTouchFx takes no arguments and its bool result is returned as is.
		return (bool)fx.GetType().GetMethod("UseTouchFx").Invoke(fx, null);
	}
}
