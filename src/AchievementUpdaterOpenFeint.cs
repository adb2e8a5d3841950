/*
 * Adapts the AchievementUpdater calls to an OpenFeintFacade that the constructor creates and then
 * initializes. Initialization, achievement reports and score reports are skipped in the Unity
 * editor. Reports are also skipped when no user is logged in, so they are dropped rather than
 * queued. UpdateSystem, ResetAchievements and ShowCompletionBannerForAchievements do nothing.
 */
using UnityEngine;

public class AchievementUpdaterOpenFeint : AchievementUpdater {

	/// <summary>
	/// Static, so each new instance replaces the facade that all instances share.
	/// </summary>
	private static OpenFeintFacade openFeint;
	
	private const string appName = "Hopping Herbert";
	private const string key = "YOUR_OPENFEINT_PRODUCT_KEY";
	private const string secret = "YOUR_OPENFEINT_PRODUCT_SECRET";
	private const string id = "YOUR_OPENFEINT_APP_ID";
	
	private const string leaderboardId="1164447";

	public AchievementUpdaterOpenFeint() {
		openFeint = new OpenFeintFacade();
		Initialize();
    }
	
	public override void Initialize() {
		if(!Application.isEditor && !openFeint.isUserLoggedIn() && !openFeint.isInitialized()) {
			openFeint.Init(appName, key, secret, id, 1);
		}
	}
	
	public override void ForceAuthenticate() {
		openFeint.OpenDashboard();
	}
	
	public override bool IsRemoteCenterAvailable() {
		return openFeint.isInitialized();
	}
	
	public override bool IsAuthentificated() {
		return openFeint.isUserLoggedIn();
	}
	
	public override bool IsSystemAvailable() {
		return openFeint.isInitialized() && openFeint.isUserLoggedIn();
	}
	
	public override void UpdateSystem() {
	}
	
	public override void ReportAchievement(int id, string name, float percentage) {
		if(!Application.isEditor && openFeint.isUserLoggedIn()) {
			openFeint.UpdateAchievement(id, percentage, false);
		}
	}
	
	public override void ResetAchievements() {
	}
	
	public override void ReportScore(long score) {
		if(!Application.isEditor && openFeint.isUserLoggedIn()) {
			// The cast to int keeps only the low 32 bits, so a score above int.MaxValue wraps.
			openFeint.SubmitScore(leaderboardId, (int)score);
		}
	}
	
	public override void ShowAchievements() {
		openFeint.LaunchAchievements();
	}
	
	public override void ShowLeaderboard() {
		openFeint.LaunchDashboardWithLeaderboardID(leaderboardId);
	}
	
	public override void ShowCompletionBannerForAchievements() {
		 
	}
	
	
	
	
}
