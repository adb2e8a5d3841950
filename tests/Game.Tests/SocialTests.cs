/*
 * Tests of the social posting and analytics layers, run through a fake host and scene that write
 * each outside call to a captured console, so the assertions check the text logged there. Each
 * test resets the scene, then builds the kept managers or creates the social system or tracker
 * updater directly, then steps or taps before reading the output. Posting is switched on and off
 * by a stored preference int that the dialog buttons and the social system both read and write.
 * Count tallies literal matches, so one login, post or session start can be told apart from
 * several.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SocialTests {
	/// <summary>
	/// The preference key whose stored int, 1 or 0, says whether unlocked achievements get posted;
	/// the tests read it back directly to see what the dialog and the social system saved.
	/// </summary>
	const string PostingKey = "jjsocialpostenabled";

	/// <summary>
	/// Builds a tappable button whose SocialButtonScript gets its buttonType and dialog fields set
	/// by name; parent defaults to null, so a button can sit outside the dialog it opens.
	/// </summary>
	static GameObject SocialButton(string name, Vector3 position, SocialButtonScript.ButtonType type, Transform dialog, Transform parent = null) {
		return Scenes.Button(name, parent, position, Vector3.one, "SocialButtonScript", "buttonType", type, "dialog", dialog);
	}

	static int Count(StringWriter console, string text) {
		// The text is escaped so characters such as parentheses or colons match literally rather
		// than as pattern syntax.
		return Regex.Matches(console.ToString(), Regex.Escape(text)).Count;
	}

	[Fact]
	public void FacebookDialogSwitchesPostingOfUnlockedAchievementsInThePlayersLanguage() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// German is set before the kept managers are built, so the posted achievement name and
		// description come out in German, as the later assertions expect.
		Host.Language = SystemLanguage.German;
		Host.Build(Scenes.Kept);
		Transform dialog = null;
		Camera camera = Scene.Build(() => {
			GameObject gui = Scenes.Object("GuiCamera", "GuiCamera", null, new Vector3(100f, 0f, -10f));
			gui.AddComponent<Camera>();
			gui.AddComponent<GuiCameraScript>();
			// The dialog starts off screen at x -10, and its two child buttons sit at -10 and -9
			// on y -1 relative to that start.
			dialog = Scenes.Object("FacebookDialog", null, null, new Vector3(-10f, 0f, 0f)).transform;
			SocialButton("Post", new Vector3(-10f, -1f, 0f), SocialButtonScript.ButtonType.Facebook, dialog, dialog);
			SocialButton("DontPost", new Vector3(-9f, -1f, 0f), SocialButtonScript.ButtonType.DialogCancel, dialog, dialog);
			// This opening button is not parented to the dialog, so it stays at x 3 while the
			// dialog moves.
			SocialButton("Facebook", new Vector3(3f, 0f, 0f), SocialButtonScript.ButtonType.Dialog, dialog);
			return Scene.MainCamera();
		});
		AchievementSystem achievements = Scene.Achievements();
		Host.Step();

		// Tapping the opener moves the dialog to x 0, which carries Post from -10 to 0 and
		// DontPost from -9 to 1, the points tapped next.
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Equal(0f, dialog.position.x);
		// Tapping Post at 0,-1 sends the dialog back to -10, stores 1 under the key and logs a
		// login that asks for publish rights.
		Scene.Tap(camera, new Vector3(0f, -1f, 0f));
		Assert.Equal(-10f, dialog.position.x);
		Assert.Equal(1, PlayerPrefs.GetInt(PostingKey));
		Assert.Contains("Facebook login (publish_actions)", console.ToString());
		// With posting on, unlocking an achievement posts its localized name as the message,
		// together with its picture and description.
		achievements.AddAchievementProgressElement(Achievement.ENEMY_1);
		Assert.Contains("Facebook post: message=\"Kenne deinen Feind I\", picture=\"http://images.example/27_Achievements_Know_Your_Enemy_01.png\"", console.ToString());
		Assert.Contains("description=\"Tippe den Wissenschaftler an.\"", console.ToString());

		// The dialog is reopened and DontPost, now at x 1, is tapped; the flag drops to 0, so the
		// next unlock adds no post and the count stays at one.
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Scene.Tap(camera, new Vector3(1f, -1f, 0f));
		Assert.Equal(0, PlayerPrefs.GetInt(PostingKey));
		achievements.AddAchievementProgressElement(Achievement.ENEMY_2);
		Assert.Equal(1, Count(console, "Facebook post:"));
	}

	[Fact]
	public void PostingChoiceIsKeptAndLoginHappensOnceUntilALogout() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// Constructing the system alone writes the key with 0 when it is absent, as HasKey
		// confirms.
		new SocialSystemAndroid();
		Assert.Equal(0, PlayerPrefs.GetInt(PostingKey));
		Assert.True(PlayerPrefs.HasKey(PostingKey));

		SocialSystemAndroid social = new SocialSystemAndroid();
		social.Initialize();
		// Enabling twice still logs in only once; after Logout the console holds a second login
		// line.
		social.EnablePostings(true);
		social.EnablePostings(true);
		Assert.Equal(1, Count(console, "Facebook login"));
		social.Logout();
		Assert.Equal(2, Count(console, "Facebook login"));

		// A fresh instance posts without enabling again, because the choice made above is read
		// back from the stored preference.
		new SocialSystemAndroid().Post("kept");
		Assert.Contains("Facebook post: message=\"kept\"", console.ToString());
	}

	[Fact]
	public void AchievementTextJoinsTheLocalizedNameAndDescriptionAndUnknownOnesPostThePromotionalImage() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// Posting is switched on in prefs first, so PostAchievement below actually posts.
		PlayerPrefs.SetInt(PostingKey, 1);
		LanguageDictionaryScript dictionary = Scene.Build(() => Scenes.Object("PlayerPrefs", "PlayerPrefs").AddComponent<LanguageDictionaryScript>());
		SocialSystemAndroid social = new SocialSystemAndroid();
		social.SetLanguageMapper(dictionary);
		// The expected text here is English, with the name and description joined by a newline; an
		// empty or null id gives an empty string.
		Assert.Equal("Know Your Enemy I\nTap the scientist.", social.GetAchievementText(Achievement.ENEMY_1));
		Assert.Equal("", social.GetAchievementText(""));
		Assert.Equal("", social.GetAchivementName(null));
		// An id with no known entry posts the id itself as the message, with the promotional
		// picture in place of an achievement image.
		social.PostAchievement("UNKNOWN");
		Assert.Contains("message=\"UNKNOWN\", picture=\"http://images.example/gfx/promotional.jpg\"", console.ToString());
	}

	[Fact]
	public void AnalyticsSessionStartsWithTheUserIdAndCarriesItIntoShopEvents() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// ShopMenu is registered as an empty scene so that the shop button's load can complete.
		Host.Register("ShopMenu", () => { });
		Host.Build(Scenes.Kept);
		Camera camera = Scene.Build(() => {
			Scenes.Button("Shop", null, Vector3.zero, Vector3.one, "SelectSceneButtonScript", "buttonType", "ShopMenu", "toScene", "ShopMenu");
			return Scene.MainCamera();
		});
		Host.Step();
		// Every event carries the device identifier as userId, so the expected strings are built
		// from it.
		string user = "userId=" + SystemInfo.deviceUniqueIdentifier;
		Assert.Contains("Flurry session started", console.ToString());
		Assert.Contains("Tracker open", console.ToString());
		Assert.Contains("Flurry event: StartApp {" + user + ", affiliateId=0}", console.ToString());
		Assert.Contains("Tracker action: StartApp {" + user + ", affiliateId=0}", console.ToString());

		// The tap logs EnterShop to both sinks with the userId and no affiliateId, then loads the
		// shop scene.
		Scene.Tap(camera, Vector3.zero);
		Assert.Contains("Flurry event: EnterShop {" + user + "}", console.ToString());
		Assert.Contains("Tracker action: EnterShop {" + user + "}", console.ToString());
		Assert.Equal("ShopMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PauseAndQuitEndTheAnalyticsSessionAndResumeStartsIt() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		// Pausing ends the analytics session and closes the tracker; resuming starts both again,
		// giving a second start after the one made when the managers were built.
		Host.ApplicationPause(true);
		Assert.Equal(1, Count(console, "Flurry session ended"));
		Assert.Equal(1, Count(console, "Tracker close"));
		Host.ApplicationPause(false);
		Assert.Equal(2, Count(console, "Flurry session started"));
		Assert.Equal(2, Count(console, "Tracker open"));
		// Quitting ends the session a second time; only the analytics count is checked here.
		Host.ApplicationQuit();
		Assert.Equal(2, Count(console, "Flurry session ended"));
	}

	[Fact]
	public void EventsGoToFlurryAndTheTrackerWithTheUserIdAndTimingToFlurryOnly() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		CommonTrackerAndroidUpdater updater = new CommonTrackerAndroidUpdater();
		// This sets u1 as the user id that the later events carry.
		updater.OnAuthCompleted("u1", "a1");
		updater.LogLevelEvent(FlurryEvent.LEVEL_LOST, "Season_1_Level_1");
		updater.LogEvent("Tutorial", true);
		updater.EndTimedEvent("Tutorial");
		// Carriage returns are dropped and the output is split into lines, so Contains matches
		// whole lines and a timed line cannot pass for the plain tracker line.
		string[] lines = console.ToString().Replace("\r", "").Split('\n');
		Assert.Contains("Flurry event: LevelLost {userId=u1, levelId=Season_1_Level_1}", lines);
		Assert.Contains("Tracker action: LevelLost {userId=u1, levelId=Season_1_Level_1}", lines);
		// A timed event is marked as timed on the analytics side only; the tracker gets a plain
		// action, and ending the timer logs nothing there, so exactly one tracker line mentions
		// Tutorial.
		Assert.Contains("Flurry event: Tutorial (timed)", lines);
		Assert.Contains("Tracker action: Tutorial", lines);
		Assert.Contains("Flurry timed event ended: Tutorial", lines);
		Assert.Single(lines, l => l.Contains("Tutorial") && l.StartsWith("Tracker"));
	}
}
