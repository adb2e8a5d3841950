/*
 * A base achievement and leaderboard service in which every method does nothing. Each query
 * returns false, and the report and show calls only log a fixed message. Code written against it
 * runs unchanged, and subclasses override just the calls their platform supports.
 */
using UnityEngine;

public class AchievementUpdater
{
    /// <summary>
    /// Logged by each action method that has no behaviour here.
    /// </summary>
    private string emptyMethod = "method is empty";

    /// <summary>
    /// Built once per instance; the log line is the only side effect.
    /// </summary>
    public AchievementUpdater()
	{
		Debug.Log("ANDROID VERSION DEFINED");
	}

    public virtual void Initialize()
    {
    }

    public virtual void Deinitialize()
    {
    }

    public virtual void ForceAuthenticate()
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual bool IsSystemAvailable()
    {
		return false;
    }

    public virtual bool IsRemoteCenterAvailable()
    {
		return false;
    }

    public virtual bool IsAuthentificated()
    {
		return false;
    }

    public virtual bool LastAuthenticationFailed()
    {
		return false;
    }

    public virtual void UpdateSystem()
    {
    }

    public virtual void ReportAchievement(int id, string name, float percentage)
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual void ResetAchievements()
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual void ReportScore(long score)
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual void ShowAchievements()
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual void ShowLeaderboard()
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }

    public virtual void ShowCompletionBannerForAchievements()
    {
        UnityEngine.Debug.Log(this.emptyMethod);
    }
}
