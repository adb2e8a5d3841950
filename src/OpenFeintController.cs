/*
 * Keeps one persistent object around an OpenFeintFacade. Start creates the facade and starts init
 * on a device. The static Init, ReportScore and ViewDashboard let other code reach it without a
 * reference, but they need Start to have run first because it creates the facade. OnGUI draws a
 * grid of test buttons that call the facade directly: init, dashboards, notifications, an
 * achievement update, and reading scores and achievements. The static methods do nothing in the
 * editor.
 */
using UnityEngine;

public class OpenFeintController : MonoBehaviour 
{
	const string appName = "YOUR_APP_NAME";
	const string key = "YOUR_PRODUCT_KEY";
	const string secret = "YOUR_PRODUCT_SECRET";
	const string id = "YOUR_APP_ID";
	const int ACHIEVEMENT_NUMBER_OF_JUMPS_ID = 1598652;
	const string LEADERBOARD_allscores_ID = "1123097";
	
	static OpenFeintFacade openFeint;
	static OpenFeintController instance;
	
	void Awake()
	{
		// The first instance is kept across scene loads. Any later copy destroys its whole
		// GameObject.
		if(instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this);
		}
		else
			Destroy(gameObject);
			
	}
	
	void Start()
	{
		openFeint = new OpenFeintFacade();
		Init();
	}
	
	void OnGUI()
	{
		string buttonName;
		
		// The label is chosen by testing GUI.enabled first, then login, then init state.
		if (GUI.enabled)
		{
			buttonName = "Initialize OpenFeint";
		}
		else if(openFeint.isUserLoggedIn())
		{
			buttonName = "OpenFeint Initialized";
		}
		else if(openFeint.isInitialized())
		{
			buttonName = "Initializing...";
		}
		else
		{
			buttonName = "Error: Provide OpenFeint login data";
		}
		// The layout is fixed in pixels: two columns at x 10 and 410, with a new row every 100
		// pixels from y 10.
		if (GUI.Button(new Rect(10, 10, 300, 80), buttonName))
		{
			openFeint.Init(appName, key, secret, id,1);
		}
		
		if (GUI.Button(new Rect(10, 110, 300, 80), "Open OpenFeint Dashboard"))
		{
			openFeint.OpenDashboard();
		}

		if (GUI.Button(new Rect(10, 210, 300, 80), "In Game Notification"))
		{
			openFeint.InGameNotification("Notification", "");
		}
		
		if(GUI.Button(new Rect(410, 10, 300, 80), "Open OpenFeint Leaderboard"))
		{
			openFeint.LaunchDashboardWithLeaderboardID("696166");
		}
		if(GUI.Button(new Rect(410, 110, 300, 80), "Open OpenFeint Leaderboards"))
		{
			openFeint.LaunchLeaderboards();
		}

		if(GUI.Button(new Rect(410, 210, 300, 80), "Open OpenFeint Achievements"))
		{
			openFeint.LaunchAchievements();
		}
		if(GUI.Button(new Rect(410, 310, 300, 80), "UpdateAchievement"))
		{
			openFeint.UpdateAchievement(ACHIEVEMENT_NUMBER_OF_JUMPS_ID, 33f, false);
		}
		
		if(GUI.Button(new Rect(10, 310, 300, 80), "GetHighScores"))
		{
			var allScores = openFeint.GetHighScoresFromLeaderBoardId(LEADERBOARD_allscores_ID);
			if(allScores != null)
			{
				// Results are Java lists read through AndroidJavaObject, so this only works on
				// Android. Entry 0 is reported as the highest score. Each Java object is disposed
				// once read, to release its native reference.
				int count = allScores.Call<int>("size");
				if(count > 0)
				{
					var highScore = allScores.Call<AndroidJavaObject>("get", 0);
					long highestScore = highScore.Get<long>("score");
					highScore.Dispose();
					openFeint.InGameNotification("Highest score:" + highestScore, "");
				}
				allScores.Dispose();
			}
		}
		if(GUI.Button(new Rect(10, 410, 300, 80), "IsAchievementUnlocked"))
		{
			// The achievement id is passed here as a string, while UpdateAchievement takes it as
			// an int.
			openFeint.InGameNotification("Achievement JUMPS unlocked " + openFeint.IsAchievementUnlocked("" + ACHIEVEMENT_NUMBER_OF_JUMPS_ID), "");
		}
		
		if(GUI.Button(new Rect(410, 410, 300, 80), "GetAchievements"))
		{
			var achievements = openFeint.GetAchievements();
			if(achievements != null)
			{
				int achievementCount = achievements.Call<int>("size");
				var locked = 0;
				var unlocked = 0;
				for(int i = 0; i < achievementCount; i++)
				{
					// Each item is read by index from the Java list, and its isUnlocked field
					// decides which counter grows.
					var achievement = achievements.Call<AndroidJavaObject>("get", i);
					bool isunlocked = achievement.Get<bool>("isUnlocked");
					achievement.Dispose();
					if(isunlocked)
						unlocked++;
					else
						locked++;
				}
				achievements.Dispose();
				openFeint.InGameNotification("You have " + locked + " locked and " + unlocked + " unlocked achivements", "");
			}
		}
	}
	
	public static void Init()
	{
		// Skipped in the editor, and also when the facade reports a logged-in user or a finished
		// init, so repeated calls do not start init again.
		if(!Application.isEditor && !openFeint.isUserLoggedIn() 
			&& !openFeint.isInitialized())
		{
			Debug.Log("---- INIT OpenFeint ----");
			openFeint.Init(appName, key, secret, id,1);
		}
	}
	
	public static void ReportScore(int score, string leaderboard)
	{
		if(!Application.isEditor)
		{
			// A score is sent only for a logged-in user. Otherwise it is dropped here, not kept
			// for later.
			if(openFeint.isUserLoggedIn())
				openFeint.SubmitScore(leaderboard, score);
		}
	}
	
	public static void ViewDashboard()
	{
		if(!Application.isEditor)
		{
			openFeint.OpenDashboard();
		}
	}
}
