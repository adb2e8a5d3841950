/*
 * Runs the achievement, OpenFeint and test-panel code in built scenes and checks two kinds of
 * result: PlayerPrefs strings and text written to the captured console. Stored achievement entries
 * are compared as four comma-separated fields: numeric id, achievement name, progress and maximum.
 * Most tests call Scene.Reset and then Host.Build(Scenes.Kept) before building their own objects;
 * one that leaves out the kept objects expects every test-panel handler to print nothing and
 * record no error. OpenFeint reports appear in the console only after the dashboard has been
 * opened, so several tests open it first by a tap or a call.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AchievementTests {
	/// <summary>
	/// PlayerPrefs key of ENEMY_1's stored entry, shared by the tests that read that entry's
	/// progress back.
	/// </summary>
	static readonly string Enemy1Key = Scene.AchievementKey(Achievement.ENEMY_1);

	// A message sent by name, as the engine's SendMessage delivers it to the test panel.
	static void Send(Component target, string message) {
		// GetMethod matches instance methods of any visibility, and Invoke passes no arguments, so
		// only parameterless handlers can be sent. A misspelt name makes GetMethod return null,
		// and the Invoke then throws NullReferenceException instead of failing an assertion.
		target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, null);
	}

	[Fact]
	public void KnowYourEnemyButtonCompletesAnAchievementKeptShownAsTrophyAndReported() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		Transform trophy = null;
		Camera camera = Scene.Build(() => {
			GameObject gui = Scenes.Object("GuiCamera", "GuiCamera", null, new Vector3(100f, 0f, -10f));
			gui.AddComponent<Camera>();
			AchievementTrophyScript trophyScript = Scenes.Object("UI_Trophy_Splash", null, gui.transform, new Vector3(100f, -2f, 0f)).AddComponent<AchievementTrophyScript>();
			// The trophy is placed at y -2 under the GUI camera, with both of its target positions
			// at zero, so the later check that y rose above -2 shows it moving into view.
			trophyScript.moveToPosition = trophyScript.finalPosition = Vector3.zero;
			gui.AddComponent<GuiCameraScript>().achievementTrophyScript = trophyScript;
			trophy = trophyScript.transform;
			Scenes.Button("Scientist", null, Vector3.zero, Vector3.one, "AchievementAddButtonScript", "achievementToAdd", "Scientist");
			Scenes.Button("Achievements", null, new Vector3(3f, 0f, 0f), Vector3.one, "GameCenterButtonScript", "gameCenterType", "Achievement");
			return Scene.MainCamera();
		});
		Host.Step();

		// The first tap on the achievements button only opens the dashboard, and the 100% report
		// checked below depends on that. A second tap on the same button, at the end, opens the
		// achievements list.
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Contains("OpenFeint dashboard opened", console.ToString());
		Scene.Tap(camera, Vector3.zero);
		// The Scientist button, whose achievementToAdd is "Scientist", is expected to complete
		// ENEMY_1: its entry reads progress 1 of maximum 1, which OpenFeint receives as 100%.
		Assert.Equal("1659322," + Achievement.ENEMY_1 + ",1,1", PlayerPrefs.GetString(Enemy1Key));
		Assert.Contains("OpenFeint achievement 1659322: 100%", console.ToString());
		// Ten frames only need to start the trophy's move; the assertion checks that it left y -2,
		// not that it reached its target.
		Host.Step(10);
		Assert.True(trophy.localPosition.y > -2f);
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Contains("OpenFeint achievements opened", console.ToString());
	}

	[Fact]
	public void AchievementSystemReportsToOpenFeintOnlyAfterTheDashboardWasOpened() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		AchievementSystem system = Scene.Achievements();
		// Progress of 5 on HUNGRY is recorded, but the dashboard has not been opened yet, so
		// neither the achievement update nor the score may reach OpenFeint.
		system.AddAchievementProgressElement(Achievement.HUNGRY, 5);
		system.UpdateAchievementsToGameCenterWithoutWaiting();
		system.ReportScore(10);
		Assert.DoesNotContain("OpenFeint achievement", console.ToString());
		Assert.DoesNotContain("OpenFeint score", console.ToString());

		// ShowAchievements is expected to open only the dashboard here, not the achievements list.
		// After that, the same update and score go out: HUNGRY's progress of 5 shows as 1%, and
		// the score goes to leaderboard 1164447.
		system.ShowAchievements();
		Assert.Contains("OpenFeint dashboard opened", console.ToString());
		Assert.DoesNotContain("OpenFeint achievements opened", console.ToString());
		system.UpdateAchievementsToGameCenterWithoutWaiting();
		system.ReportScore(10);
		Assert.Contains("OpenFeint achievement 1659072: 1%", console.ToString());
		Assert.Contains("OpenFeint score 10 to leaderboard 1164447", console.ToString());
	}

	[Fact]
	public void AchievementDataParsesOnlyFourFieldsWithTheExpectedMaximumAndClampsProgress() {
		Scene.Reset();
		AchievementData data = new AchievementData();
		// ParseMe takes the stored string and the maximum the achievement must have. Progress 48
		// of 50 plus 5 is clamped to 50, which gives 100% and a stored string with 50 as its
		// progress.
		Assert.True(data.ParseMe("1659012," + Achievement.LONGSLIDER + ",48,50", 50));
		data.AddAchievementProgress(5);
		Assert.Equal(50, data.Quantity);
		Assert.Equal(100f, data.GetPercentage());
		Assert.Equal("1659012," + Achievement.LONGSLIDER + ",50,50", data.GetPlayerPrefsString());

		// The input is rejected in each of these cases: a stored maximum (10) that differs from
		// the expected one (50), three fields instead of four, a non-numeric id, and empty or null
		// input.
		Assert.False(new AchievementData().ParseMe("1,A,0,10", 50));
		Assert.False(new AchievementData().ParseMe("1,A,0", 10));
		Assert.False(new AchievementData().ParseMe("x,A,0,10", 10));
		Assert.False(new AchievementData().ParseMe("", 10));
		Assert.False(new AchievementData().ParseMe(null, 10));
		// A maximum of 0 is expected to read as 100%, even with progress 1 above it.
		Assert.Equal(100f, new AchievementData(1, "A", 1, 0).GetPercentage());
	}

	[Fact]
	public void StoredProgressIsKeptStaleEntriesRecreatedAndCompletionAnnouncedOnce() {
		Scene.Reset();
		// RATKILLER's entry is valid, at 9 of 10, and is kept. FOOD is stored with maximum 99, and
		// the constructor is expected to replace it with a fresh 0 of 20. LONGSLIDER has no entry
		// and is created at 0 of 50.
		PlayerPrefs.SetString(Scene.AchievementKey(Achievement.RATKILLER), "1659202," + Achievement.RATKILLER + ",9,10");
		PlayerPrefs.SetString(Scene.AchievementKey(Achievement.FOOD), "1659232," + Achievement.FOOD + ",7,99");
		AchievementSystem system = new AchievementSystem();
		Assert.Equal("1659232," + Achievement.FOOD + ",0,20", PlayerPrefs.GetString(Scene.AchievementKey(Achievement.FOOD)));
		Assert.Equal("1659012," + Achievement.LONGSLIDER + ",0,50", PlayerPrefs.GetString(Scene.AchievementKey(Achievement.LONGSLIDER)));

		int completed = 0;
		system.SetOnAchievementCompletedAction(a => completed++);
		// An unknown name must be ignored without throwing. The first RATKILLER step reaches 10 of
		// 10 and fires the completion action. The second step comes at the maximum, leaves the
		// entry at 10 and fires nothing, so the count stays 1.
		system.AddAchievementProgressElement("NO_SUCH_ACHIEVEMENT");
		system.AddAchievementProgressElement(Achievement.RATKILLER);
		system.AddAchievementProgressElement(Achievement.RATKILLER);
		Assert.Equal(1, completed);
		Assert.Equal("1659202," + Achievement.RATKILLER + ",10,10", PlayerPrefs.GetString(Scene.AchievementKey(Achievement.RATKILLER)));
	}

	[Fact]
	public void GameCenterButtonsSignInFirstThenOpenTheLeaderboardOrTheMenu() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		// An empty builder for GameCenterMenu, the level that the menu button is expected to load.
		Host.Register("GameCenterMenu", () => { });
		Host.Build(Scenes.Kept);
		GameObject iphoneOnly = null;
		Camera camera = Scene.Build(() => {
			Scenes.Button("Leaderboard", null, Vector3.zero, Vector3.one, "GameCenterButtonScript", "gameCenterType", "Leaderboard");
			Scenes.Button("Menu", null, new Vector3(3f, 0f, 0f), Vector3.one, "GameCenterButtonScript", "gameCenterType", "GameCenterMenu");
			iphoneOnly = Scenes.Button("GameCenter", null, new Vector3(-3f, 0f, 0f), Vector3.one, "GameCenterButtonScript", "deviceType", "IPhone");
			return Scene.MainCamera();
		});
		Host.Step();
		// The button restricted by deviceType IPhone is expected to be gone after the first step
		// on this host's platform.
		Assert.True(iphoneOnly == null);

		// Like the achievements button, the leaderboard button's first tap only opens the
		// dashboard; the second tap opens leaderboard 1164447.
		Scene.Tap(camera, Vector3.zero);
		Assert.Contains("OpenFeint dashboard opened", console.ToString());
		Assert.DoesNotContain("OpenFeint leaderboard", console.ToString());
		Scene.Tap(camera, Vector3.zero);
		Assert.Contains("OpenFeint leaderboard 1164447 opened", console.ToString());
		Scene.Tap(camera, new Vector3(3f, 0f, 0f));
		Assert.Equal("GameCenterMenu", Application.loadedLevelName);
	}

	[Fact]
	public void TestPanelHandlersCallTheShopAchievementAndAnalyticsSystems() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		Host.Build(Scenes.Kept);
		AchievementTest panel = Scene.Build(() => Scenes.Object("AchievementTest").AddComponent<AchievementTest>());
		Host.Step();

		// Each handler is called by name, and its console line shows which system it reached. A
		// logged event reaches both Flurry and the tracker. Buying the second item fails as
		// unpaid. Gifting opens the GIFT_THIS_APP URL. The shop handler asks for the product list.
		Send(panel, "OnLogEvent");
		Assert.Contains("Flurry event: testevent", console.ToString());
		Assert.Contains("Tracker action: testevent", console.ToString());
		Send(panel, "OnBuySecondItem");
		Assert.Contains("Billing: purchase of unlimitedjumps failed (unpaid)", console.ToString());
		Send(panel, "OnGiftThisApp");
		Assert.Contains("Application.OpenURL: " + ProductIdentifiers.GIFT_THIS_APP, console.ToString());
		Send(panel, "OnGetShopItems");
		Assert.Contains("try to get product list", console.ToString());
		// Nothing is checked for OnForceAuthenticate. It runs just before the score and
		// leaderboard handlers, whose OpenFeint output (score 1002, leaderboard 1164447) the test
		// expects.
		Send(panel, "OnForceAuthenticate");
		Send(panel, "OnReportScore");
		Assert.Contains("OpenFeint score 1002", console.ToString());
		Send(panel, "OnShowLeaderboard");
		Assert.Contains("OpenFeint leaderboard 1164447 opened", console.ToString());
	}

	[Fact]
	public void TestPanelHandlersDoNothingWithoutTheManagers() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		AchievementTest panel = Scene.Build(() => Scenes.Object("AchievementTest").AddComponent<AchievementTest>());
		Host.Step();
		// Without Host.Build(Scenes.Kept) the managers behind these handlers are absent. Each
		// handler must still return quietly, leaving the console empty and adding nothing to
		// Host.errors.
		foreach (string handler in new[] { "OnEndEvents", "OnLogEvent", "OnLogEventDic", "OnResetAchievements", "OnSendAchievements",
			"OnForceAuthenticate", "OnShowLeaderboard", "OnBuyFirstItem", "OnRestoreItems", "OnGiftThisApp", "OnGetShopItems", "OnReportScore" })
			Send(panel, handler);
		Assert.Equal("", console.ToString());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TestPanelResetAchievementsResetsTheProgress() {
		Scene.Reset();
		Host.Build(Scenes.Kept);
		AchievementTest panel = Scene.Build(() => Scenes.Object("AchievementTest").AddComponent<AchievementTest>());
		Host.Step();
		// ENEMY_1's maximum is 1, so one step completes it. The panel's reset then sets the stored
		// progress back to 0 and keeps the id and the maximum.
		Scene.Achievements().AddAchievementProgressElement(Achievement.ENEMY_1);
		Assert.Equal("1659322," + Achievement.ENEMY_1 + ",1,1", PlayerPrefs.GetString(Enemy1Key));
		Send(panel, "OnResetAchievements");
		Assert.Equal("1659322," + Achievement.ENEMY_1 + ",0,1", PlayerPrefs.GetString(Enemy1Key));
	}

	[Fact]
	public void OpenFeintPanelButtonsOpenTheDashboardAndUpdateAnAchievement() {
		Scene.Reset();
		StringWriter console = Scene.Console();
		GameObject second = null;
		// Each of the two objects gets an OpenFeintController. The second object is expected to be
		// destroyed by the first step, and the controller that remains prints its init line and
		// shows the panel's GUI buttons.
		Scene.Build(() => {
			Scenes.Object("OpenFeint").AddComponent<OpenFeintController>();
			second = Scenes.Object("OpenFeint2");
			second.AddComponent<OpenFeintController>();
			return 0;
		});
		Host.Step();
		Assert.True(second == null);
		Assert.Contains("---- INIT OpenFeint ----", console.ToString());
		Assert.Contains("Open OpenFeint Dashboard", Host.GuiButtons);

		// The buttons are pressed in this order, with one step after each. UpdateAchievement is
		// expected to report achievement 1598652 at 33%, IsAchievementUnlocked to report JUMPS as
		// not unlocked, GetHighScores to name 1200 (the higher of the two scores sent just before
		// it), and GetAchievements to count one locked and one unlocked achievement.
		foreach (string button in new[] { "Open OpenFeint Dashboard", "UpdateAchievement", "IsAchievementUnlocked", "GetHighScores", "GetAchievements" }) {
			if (button == "GetHighScores") {
				// One achievement completed and two scores on the panel's leaderboard, sent as the game sends them.
				new OpenFeintFacade().UpdateAchievement(1659322, 100f, false);
				OpenFeintController.ReportScore(800, "1123097");
				OpenFeintController.ReportScore(1200, "1123097");
			}
			Host.PressButton(button);
			Host.Step();
		}
		Assert.Contains("OpenFeint dashboard opened", console.ToString());
		Assert.Contains("OpenFeint achievement 1598652: 33%", console.ToString());
		Assert.Contains("OpenFeint notification: Achievement JUMPS unlocked False", console.ToString());
		Assert.Contains("OpenFeint notification: Highest score:1200", console.ToString());
		Assert.Contains("OpenFeint notification: You have 1 locked and 1 unlocked achivements", console.ToString());
		Assert.Empty(Host.errors);
	}
}
