using UnityEngine;

/// <summary>
/// Read-only pair of achievement name and progress percentage.
/// </summary>
public class AchievementSendData
{
	public string Achievement
	{
		get
		{
			return a;
		}
	}
	
	public float Percentage
	{
		get
		{
			return p;
		}
	}
	
	private string a;
	private float p;
	
	public AchievementSendData(string a, float p)
	{
		this.a = a;
		this.p = p;
	}
}
