/*
 * Immutable pair of an achievement string and a percentage, set once through the constructor and
 * read through getters.
 */
using UnityEngine;

public class AchievementSendData
{
	public string Achievement
	{
		get
		{
			return achievement;
		}
	}
	
	public float Percentage
	{
		get
		{
			return percentage;
		}
	}
	
	private string achievement;
	private float percentage;
	
	public AchievementSendData(string achievement, float percentage)
	{
		this.achievement = achievement;
		this.percentage = percentage;
	}
}
