/*
 * Tests of start-up: the Start scene hands over to the main menu, and the managers it creates
 * persist across scene loads, while duplicate copies built by later scenes are removed. Scenes are
 * registered with the fake host as builders, loaded, and stepped a set number of frames before the
 * test checks the loaded level name, the surviving objects, the saved progress read back through
 * the prefs component, and the console output. Prefs are seeded before loading so that the kept
 * prefs object reads them at start.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void StartScriptLoadsTheMainMenu() {
		Scene.Reset();
		Host.Register("Start", () => new GameObject("Start").AddComponent<StartScript>());
		Host.Register("MainMenu", () => { });
		Host.Load("Start");
		// Two frames are stepped so the start script can trigger the load of MainMenu.
		Host.Step(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void KeptManagersComeAliveOnceEachAndSurviveTheLoad() {
		Scene.Reset();
		var console = Scene.Console();
		// The first level's entry supplies the 3 flies and the 2000 score asserted below.
		PlayerPrefs.SetString("SEASON0", "Season_1_Level_1,1,1,3,2000;Season_1_Level_2,1,0,0,0");
		// Marks the level unlocker as bought, which makes IsLevelOpen(2, 1) report true later.
		PlayerPrefs.SetString("PURCHASED_JJ_" + ProductIdentifiers.LEVELUNLOCKER, ProductIdentifiers.LEVELUNLOCKER + ",1");
		GameObject copy = null;
		var areas = new List<GameObject>();
		Host.Register("Start", Scenes.Start);
		Host.Register("MainMenu", () => {
			Scenes.MainMenu();
			// The menu holds its own copy of the prefs object, as every scene may.
			copy = new GameObject("PlayerPrefs");
			copy.tag = "PlayerPrefs";
			copy.AddComponent<PlayerPrefsScript>();
			copy.AddComponent<LanguageDictionaryScript>();
			areas.Add(Scenes.Add(new GameObject("PlayerActiveArea"), "PlayerActiveArea").gameObject);
		});
		Host.Load("Start");
		// This is taken right after Start loads and before any step, so the later assertion can
		// show that the same object is still the tagged one once the menu has loaded.
		GameObject first = GameObject.FindGameObjectWithTag("PlayerPrefs");
		Host.Step(3);

		Assert.Equal("MainMenu", Application.loadedLevelName);
		// The menu's duplicate prefs object has been destroyed, leaving the first one in place.
		Assert.True(copy == null);
		Assert.Same(first, GameObject.FindGameObjectWithTag("PlayerPrefs"));
		foreach (string kept in new[] { "StoreKitManager", "GameCenterManager", "FlurryManager", "FacebookManager", "AudioTheme", "AudioLib", "TouchFx", "PlayerTouchFx", "LoadingScreen" })
			Assert.True(GameObject.Find(kept) != null, kept);
		Assert.Empty(Host.errors);

		PlayerPrefsScript prefs = first.GetComponent<PlayerPrefsScript>();
		Assert.Equal(3, prefs.GetCaughtNumberOfFlies());
		Assert.Equal(2000, prefs.GetScore());
		Assert.True(prefs.IsLevelOpen(2, 1)); // the bought level unlocker, read by the shop
		Assert.True(PlayerPrefs.HasKey(Scene.AchievementKey(Achievement.EXIT)));

		string output = console.ToString();
		// The session start and StartApp each appear once, showing that the kept managers started
		// only once.
		Assert.Single(Regex.Matches(output, "Flurry session started"));
		string startApp = "Flurry event: " + FlurryEvent.START_APP + " {userId=" + SystemInfo.deviceUniqueIdentifier + ", affiliateId=0}";
		Assert.Single(Regex.Matches(output, Regex.Escape(startApp)));

		// Loading the menu again builds a second PlayerActiveArea, stored as areas[1].
		Host.Load("MainMenu");
		Host.Step();
		Assert.True(areas[1] == null); // the menu loaded again keeps the first active area only
		Assert.False(areas[0] == null);
	}
}
