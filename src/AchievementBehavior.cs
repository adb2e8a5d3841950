/*
 * Keeps one AchievementSystem alive across scene loads, makes sure a GameCenterManager sits on the
 * same object, updates the system every frame and deinitializes it on destroy.
 */
using UnityEngine;

public class AchievementBehavior : MonoBehaviour
{
	public AchievementSystem achievementSystem;

	private void Awake()
	{
		Object.DontDestroyOnLoad(this.transform.gameObject);
	
		// The check stops a second GameCenterManager being added when the object already has one.
		if (this.gameObject.GetComponent<GameCenterManager>() == null)
		{
			this.gameObject.AddComponent <GameCenterManager>();
		}
		this.achievementSystem = new AchievementSystem();
	}

	private void Update()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.UpdateSystem();
		}
	}
	
	private void OnDestroy()
	{
		if (this.achievementSystem != null)
		{
			this.achievementSystem.Deinitialize();
		}
	}
}
