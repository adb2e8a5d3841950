using UnityEngine;
using Xunit;

public class ProgressTests {
	[Fact]
	public void FinishedLevelIsSavedAndOpensTheNextLevelAndAtTheSeasonsEndTheNextSeason() {
		Scene.Reset();
		PlayerPrefsScript prefs = Start();
		Assert.False(prefs.IsLevelOpen(0, 1));

		Assert.Equal(PlayerPrefsScript.ReturnCode.FirstTime, Scene.Finish(prefs, "Season_1_Level_1", 3, 1500));
		Assert.Equal("Season_1_Level_1,1,1,3,1500;Season_1_Level_2,1,0,0,0", PlayerPrefs.GetString("SEASON0"));
		Assert.True(prefs.IsLevelOpen(0, 1));
		// Slip 8: season 1's last level is open but unfinished, and 3 flies are short of the 4 needed.
		Assert.False(prefs.IsSeasonOpen(1));

		Scene.Finish(prefs, "Season_1_Level_2", 0, 700);
		Assert.True(prefs.IsSeasonOpen(1));
		Assert.True(prefs.IsLevelOpen(1, 0));
		Assert.False(prefs.IsLevelOpen(1, 1));
		// The opened first level of the next season is saved too, so it stays open at the next start.
		Assert.Equal("Season_2_Level_1,1,0,0,0;Season_2_Level_2,0,0,0,0", PlayerPrefs.GetString("SEASON1"));
	}

	[Fact]
	public void SavedSeasonsLoadPaddedToTheLevelListAndSaveInTheSameFormat() {
		Scene.Reset();
		// A season saved when it held fewer levels gets the missing ones closed.
		PlayerPrefsScript prefs = Start("Season_1_Level_1,1,1,2,2000");
		Assert.Equal(2, prefs.GetCaughtNumberOfFliesInLevel(0, 0));
		Assert.False(prefs.IsLevelOpen(0, 1));

		Assert.Equal(PlayerPrefsScript.ReturnCode.Improved, Scene.Finish(prefs, "Season_1_Level_1", 1, 2500));
		Assert.Equal("Season_1_Level_1,1,1,2,2500;Season_1_Level_2,0,0,0,0", PlayerPrefs.GetString("SEASON0"));

		// A season saved when it held more levels loads the levels still listed.
		Scene.Reset();
		prefs = Start("Season_1_Level_1,1,1,2,2000;Season_1_Level_2,1,1,1,900;Season_1_Level_3,1,0,0,0");
		Assert.Empty(Host.errors);
		Assert.Equal(3, prefs.GetCaughtNumberOfFlies());
		Assert.True(prefs.IsLevelOpen(0, 1));
	}

	[Fact]
	public void SeasonsAlsoOpenByFlyCountButSeasonFourOnlyThroughTheShop() {
		Scene.Reset();
		PlayerPrefsScript prefs = Start("Season_1_Level_1,1,1,3,0;Season_1_Level_2,1,1,3,0", "Season_2_Level_1,1,1,2,0;Season_2_Level_2,1,0,0,0");
		// 8 flies open season 3 though season 2's last level is unfinished; by count only its first level opens.
		Assert.True(prefs.IsSeasonOpen(2));
		Assert.True(prefs.IsLevelOpen(2, 0));
		Assert.False(prefs.IsLevelOpen(2, 1));

		Scene.Finish(prefs, "Season_2_Level_2", 3, 0);
		Scene.Finish(prefs, "Season_3_Level_1", 1, 0);
		Scene.Finish(prefs, "Season_3_Level_2", 0, 0);
		Assert.Equal(12, prefs.GetCaughtNumberOfFlies());
		Assert.False(prefs.IsSeasonOpen(3));
	}

	[Fact]
	public void NextLevelChoiceLeadsToTheNextLevelTheStoryTheShopOrTheFinish() {
		Scene.Reset();
		PlayerPrefsScript prefs = Start();
		bool loading;
		Assert.Equal("Season_1_Level_2", prefs.GetNextLevel("Season_1_Level_1", out loading));
		Assert.True(loading);
		Assert.Equal("Season_2_Story", prefs.GetNextLevel("Season_1_Level_2", out loading));
		Assert.False(loading);
		Assert.Equal("ShopMenu", prefs.GetNextLevel("Season_3_Level_2", out loading));
		Assert.Equal("MainMenu", prefs.GetNextLevel("Season_1_Level_9", out loading));

		AudioThemeScript theme = GameObject.Find("AudioTheme").GetComponent<AudioThemeScript>();
		theme.StopThemes();
		Assert.Equal("Finish_Screen", prefs.GetNextLevel("Season_4_Level_2", out loading));
		Assert.True(theme.mainTheme.isPlaying);
	}

	[Fact]
	public void SeasonsAndLevelsFollowOnlyPaidPurchases() {
		Scene.Reset();
		PlayerPrefsScript prefs = Start();
		ShopSystem shop = GameObject.Find("StoreKitManager").GetComponent<ShopSystemBehavior>().shopSystem;
		bool? paid = null;
		ShopSystem.OnProductPurchase answer = (result, id) => paid = result;
		shop.PurchaseProduct(ProductIdentifiers.LEVELUNLOCKER, 1, null, answer);
		Assert.False(paid);
		Assert.False(prefs.IsLevelOpen(0, 1));

		IABAndroid.MarkPaid(ProductIdentifiers.LEVELUNLOCKER);
		IABAndroid.MarkPaid(ProductIdentifiers.SEASON4);
		shop.PurchaseProduct(ProductIdentifiers.LEVELUNLOCKER, 1, null, answer);
		Assert.True(paid);
		Assert.True(prefs.IsSeasonOpen(2));
		Assert.True(prefs.IsLevelOpen(2, 1));
		Assert.False(prefs.IsSeasonOpen(3)); // the shop lock wins over the unlocker

		shop.PurchaseProduct(ProductIdentifiers.SEASON4, 1, null, answer);
		Assert.Equal("season4,1", PlayerPrefs.GetString("PURCHASED_JJ_season4"));
		Assert.True(prefs.IsSeasonOpen(3));
		bool loading;
		Assert.Equal("Season_4_Story", prefs.GetNextLevel("Season_3_Level_2", out loading));
	}

	/// <summary>The kept managers of the first scene, with seasons saved before the start.</summary>
	static PlayerPrefsScript Start(params string[] savedSeasons) {
		for (int i = 0; i < savedSeasons.Length; i++) PlayerPrefs.SetString("SEASON" + i, savedSeasons[i]);
		Host.Build(Scenes.Kept);
		return Scene.Prefs();
	}
}
