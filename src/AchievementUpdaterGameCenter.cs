/*
 * Constructs an AchievementUpdater that runs its inherited Initialize step immediately.
 */
using UnityEngine;

public class AchievementUpdaterGameCenter : AchievementUpdater {
	public AchievementUpdaterGameCenter()
    {
        Initialize();
    }
}
