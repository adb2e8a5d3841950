// Stands in for the OpenFeint plugin (OpenFeintFacade) and the Game Center manager component
// (GameCenterManager): no sign-in service here. The user is signed out until the dashboard is
// opened; what would be sent is written to the console, and the achievement and score lists
// answer from what was sent. The state is the device's, so it is shared by every facade (the game
// makes a new facade per caller).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OpenFeintFacade {
	static bool initialised, loggedIn;
	static readonly HashSet<string> unlocked = new HashSet<string>();
	static readonly List<string> updated = new List<string>();
	static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

	static OpenFeintFacade() {
		Host.Resetting += () => {
			initialised = false;
			loggedIn = false;
			unlocked.Clear();
			updated.Clear();
			scores.Clear();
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
		string id = achievementId.ToString();
		if (!updated.Contains(id)) updated.Add(id);
		if (percentComplete >= 100f) unlocked.Add(id);
		Debug.Log("OpenFeint achievement " + achievementId + ": " + percentComplete.ToString(CultureInfo.InvariantCulture) + "%");
	}

	public bool IsAchievementUnlocked(string achievementId) {
		return achievementId != null && unlocked.Contains(achievementId);
	}

	public void SubmitScore(string leaderboardId, int score) {
		if (!scores.ContainsKey(leaderboardId)) scores[leaderboardId] = new List<long>();
		scores[leaderboardId].Add(score);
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

	// The lists come through the Java bridge as java.util.List objects: each achievement updated
	// here, and a leaderboard's scores submitted here, highest first.
	public AndroidJavaObject GetAchievements() {
		List<AndroidJavaObject> list = new List<AndroidJavaObject>();
		foreach (string id in updated) list.Add(new JavaEntry("isUnlocked", unlocked.Contains(id)));
		return new JavaList(list);
	}

	public AndroidJavaObject GetHighScoresFromLeaderBoardId(string leaderboardId) {
		List<long> sorted = scores.ContainsKey(leaderboardId) ? new List<long>(scores[leaderboardId]) : new List<long>();
		sorted.Sort((a, b) => b.CompareTo(a));
		return new JavaList(sorted.ConvertAll(score => (AndroidJavaObject)new JavaEntry("score", score)));
	}

	// A java.util.List: size() and get(index).
	class JavaList : AndroidJavaObject {
		readonly List<AndroidJavaObject> items;

		public JavaList(List<AndroidJavaObject> items) {
			this.items = items;
		}

		public override T Call<T>(string methodName, params object[] args) {
			if (methodName == "size") return (T)(object)items.Count;
			if (methodName == "get") return (T)(object)items[(int)args[0]];
			return base.Call<T>(methodName, args);
		}
	}

	// A Java object with one field that the game reads.
	class JavaEntry : AndroidJavaObject {
		readonly string field;
		readonly object value;

		public JavaEntry(string field, object value) {
			this.field = field;
			this.value = value;
		}

		public override T Get<T>(string fieldName) {
			return fieldName == field ? (T)value : base.Get<T>(fieldName);
		}
	}
}

public class GameCenterManager : MonoBehaviour {
}
