/*
 * Tracks progress for each configured achievement in a dictionary keyed by name, keeps each entry
 * in PlayerPrefs, and forwards reporting, score, authentication and UI requests to the updater
 * built in the constructor. Construction reads every AchievementConfig entry from PlayerPrefs and
 * replaces any that fail to parse with config defaults, which are written back at once. Progress
 * calls update the entry, save it immediately and fire the completion callback when it reaches 100
 * percent. Remote reporting happens only when UpdateAchievementsToGameCenterWithoutWaiting is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementSystem
{
    /// <summary>
    /// Joined with the achievement name to form its PlayerPrefs key, so an achievement named "Jump"
    /// is stored under "ACHIEVEMENT_Jump".
    /// </summary>
    private const string achievementPreString = "ACHIEVEMENT_";

    private AchievementUpdater updater;

    public delegate void OnAchievementCompleted(string achievement);

    /// <summary>
    /// Keyed by achievement name rather than Id. Configured names must be distinct, because
    /// Dictionary.Add throws when a name is added twice.
    /// </summary>
    private Dictionary<string, AchievementData> achievements = new Dictionary<string, AchievementData>();

    private OnAchievementCompleted onAchievementCompleted;

    public AchievementSystem()
    {
        LoadLocalData();

        updater = new AchievementUpdaterOpenFeint();
    }

    public void Deinitialize()
    {
        updater.Deinitialize();
    }

    public void SetOnAchievementCompletedAction(OnAchievementCompleted callback)
    {
        onAchievementCompleted = callback;
    }

    public void AddAchievementProgressElement(string achievement)
    {
        AddAchievementProgressElement(achievement, 1);
    }

    public void AddAchievementProgressElement(string achievement, int value)
    {
        // Names not in the dictionary are ignored, and nothing is written to PlayerPrefs.
        if (achievements.ContainsKey(achievement))
        {
            AchievementData achievementData = achievements[achievement];

            // check
            if (achievementData.GetPercentage() < 100f)
            {
                // Reached only while the entry is below 100 percent. Once an entry completes,
                // later calls neither change nor rewrite it, and the callback cannot fire for it
                // again until a reset.
                achievementData.AddAchievementProgress(value);

                // write
                WritePlayerPrefsAchievement(achievement);

                // Checked after adding, so it fires on the call that brings the percentage to
                // exactly 100f. A call that leaves it below 100 saves the progress without
                // notifying.
                if (onAchievementCompleted != null && achievementData.GetPercentage() == 100f)
                {
                    onAchievementCompleted(achievement);
                }
            }
        }
    }

    public void UpdateAchievementsToGameCenterWithoutWaiting()
    {
        // Sends every entry with its current percentage, including entries at 0 percent. The loop
        // neither waits for nor checks any result.
        foreach (AchievementData achievementData in achievements.Values)
        {            
            updater.ReportAchievement(achievementData.Id, achievementData.Name, achievementData.GetPercentage());
        }
    }

    public void ResetAchievements()
    {
        // Rebuilds every entry from its configured starting Quantity and overwrites its stored
        // string, discarding saved progress, before the updater resets its own side.
        achievements.Clear();

        AchievementConfig config = new AchievementConfig();

        foreach (AchievementData data in config.Values)
        {
	        ResetAchievementInPlayerPrefs(data.Id, data.Name, data.Quantity, data.MaxQuantity);
        }

        updater.ResetAchievements();
    }

    private void LoadLocalData()
    {
        achievements.Clear();

        AchievementConfig config = new AchievementConfig();

        foreach (AchievementData data in config.Values)
        {
            LoadAchievementFromPlayerPrefs(data.Id, data.Name, data.Quantity, data.MaxQuantity);
        }
    }

    public void UpdateSystem()
    {
        updater.UpdateSystem();
    }

    public void ReportScore(long score)
    {
        updater.ReportScore(score);
    }

    public bool IsSystemAvailable()
    {
        return updater.IsSystemAvailable();
    }

    public bool IsRemoteCenterAvailable()
    {
        return updater.IsRemoteCenterAvailable();
    }

    public bool IsAuthentificated()
    {
        return updater.IsAuthentificated();
    }

    public bool IsLastAuthenticationFailed()
    {
        return updater.LastAuthenticationFailed();
    }

    public void ShowAchievements()
    {
        // When the system is unavailable, this asks for authentication instead of showing
        // anything, and the caller has to request the view again afterwards.
        if (updater.IsSystemAvailable())
        {
            updater.ShowAchievements();
        }
        else
        {
            updater.ForceAuthenticate();
        }
    }

    public void ShowLeaderboard()
    {
        if (updater.IsSystemAvailable())
        {
            updater.ShowLeaderboard();
        }
        else
        {
            updater.ForceAuthenticate();
        }
    }

    public void ForceAuthenticate()
    {
        updater.ForceAuthenticate();
    }

    public void ShowCompletionBannerForAchievements()
    {
        updater.ShowCompletionBannerForAchievements();
    }

    private void LoadAchievementFromPlayerPrefs(int id, string achievement, int current, int max)
    {
        string achievementString = PlayerPrefs.GetString(achievementPreString + achievement);
        ParseAchievement(achievementString, id, achievement, current, max);
    }

    private void ResetAchievementInPlayerPrefs(int id, string achievement, int current, int max)
    {
        // The entry must be in the dictionary before the write, since WritePlayerPrefsAchievement
        // skips names it cannot find.
        CreateAchievement(id, achievement, current, max);
        WritePlayerPrefsAchievement(achievement);
    }

    private void ParseAchievement(string s, int id, string achievement, int current, int max)
    {
        AchievementData achievementData = new AchievementData();

        // The stored string is parsed against the configured max, and saved progress is kept only
        // when ParseMe accepts it.
        if (achievementData.ParseMe(s, max))
        {
            achievements.Add(achievement, achievementData);
        }
        else
        {
            // For a rejected string, the config defaults are stored back, so the next load finds a
            // parsable entry.
            CreateAchievement(id, achievement, current, max);
            WritePlayerPrefsAchievement(achievement);
        }
    }

    private void CreateAchievement(int id, string achievement, int current, int max)
    {
        AchievementData achievementData = new AchievementData(id, achievement, current, max);
        achievements.Add(achievement, achievementData);
    }

    private void WritePlayerPrefsAchievement(string achievement)
    {
        if (achievements.ContainsKey(achievement))
        {
            AchievementData achievementData = achievements[achievement];
            string achievementString = achievementData.GetPlayerPrefsString();
            PlayerPrefs.SetString(achievementPreString + achievement, achievementString);
        }
    }
}
