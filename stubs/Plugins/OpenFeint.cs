// Stands in for the OpenFeint plugin (OpenFeintFacade) and the Game Center manager component
// (GameCenterManager): no sign-in service here. The user is signed out until the dashboard is
// opened; what would be sent is written to the console. The state is the device's, so it is
// shared by every facade (the game makes a new facade per caller).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OpenFeintFacade {
	static bool initialised, loggedIn;
	static readonly HashSet<string> unlocked = new HashSet<string>();

	static OpenFeintFacade() {
		Host.Resetting += () => {
			initialised = false;
			loggedIn = false;
			unlocked.Clear();
		};
	}

	public void Init(string appName, string productKey, string productSecret, string appId, int flags) {
		initialised = true;
		Debug.Log("OpenFeint initialised");
	}

	public bool isInitialized() {
		return initialised;
	}

	public bool isUserLoggedIn() {
		return loggedIn;
	}

	// The dashboard is where a user signs in.
	public void OpenDashboard() {
		loggedIn = true;
		Debug.Log("OpenFeint dashboard opened");
	}

	public void UpdateAchievement(int achievementId, float percentComplete, bool showNotification) {
		if (percentComplete >= 100f) unlocked.Add(achievementId.ToString());
		Debug.Log("OpenFeint achievement " + achievementId + ": " + percentComplete.ToString(CultureInfo.InvariantCulture) + "%");
	}

	public bool IsAchievementUnlocked(string achievementId) {
		return achievementId != null && unlocked.Contains(achievementId);
	}

	public void SubmitScore(string leaderboardId, int score) {
		Debug.Log("OpenFeint score " + score + " to leaderboard " + leaderboardId);
	}

	public void InGameNotification(string text, string iconPath) {
		Debug.Log("OpenFeint notification: " + text);
	}

	public void LaunchAchievements() {
		Debug.Log("OpenFeint achievements opened");
	}

	public void LaunchLeaderboards() {
		Debug.Log("OpenFeint leaderboards opened");
	}

	public void LaunchDashboardWithLeaderboardID(string leaderboardId) {
		Debug.Log("OpenFeint leaderboard " + leaderboardId + " opened");
	}

	// The lists come through the Java bridge, which is not here.
	public AndroidJavaObject GetAchievements() {
		return null;
	}

	public AndroidJavaObject GetHighScoresFromLeaderBoardId(string leaderboardId) {
		return null;
	}
}

public class GameCenterManager : MonoBehaviour {
}
