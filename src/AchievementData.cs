/*
 * Holds one achievement's id, name, progress and maximum, and converts them to and from a
 * comma-separated string of those four fields. The maximum is clamped to at least 1 by the field
 * initializer, every constructor and ParseMe, so GetPercentage never divides by zero.
 */
using UnityEngine;
using System;

public class AchievementData{

	private string textureName;
	public string TextureName
	{
		get { return textureName; }
	}

	private int id;
	public int Id
	{
		get { return id; }
	}
	
	private string name;
	public string Name
	{
		get { return name; }
	}

	private int quantity;
	public int Quantity
	{
		get { return quantity; }
	}
	
	private	int maxQuantity = 1;
	public int MaxQuantity {
		get{ return maxQuantity; }
	}
	
	public AchievementData (){
	}

	//achievement withOut graphic data
	public AchievementData(string name, int quantity, int maxQuantity){
		this.id = 0;
		this.name = name; 
		this.quantity = quantity;
		this.maxQuantity = Math.Max(1, maxQuantity);	
	}
	
	//achievement withOut graphic data
	public AchievementData(int id, string name, int quantity, int maxQuantity){
		this.id = id;
		this.name = name;
		this.quantity = quantity;
		this.maxQuantity = Math.Max(1, maxQuantity);
	}
	
	/// <summary>
	/// Chains to the id constructor, so the same clamping applies before the texture name is added.
	/// </summary>
	public AchievementData(int id, string name, 
			int quantity, int maxQuantity, string textureName): this(id, name, quantity, maxQuantity){
		this.textureName = textureName;
	}
	
	/*
	 * ParseMe: check must be same as ExpectedMaximum
	 */
	public bool ParseMe(string s, int expectedMax){
		if(s != null && s.Length > 0){
			try{
				// Needs at least four fields in the order GetPlayerPrefsString writes them. A
				// missing field or a non-number throws, is logged and gives false. Fields are
				// assigned as they are parsed, so a false return can still leave some of them
				// changed.
				string[] sp = s.Split(new char[]{','});
				id = Int32.Parse(sp[0]);
				name = sp[1];
				quantity = Int32.Parse(sp[2]);
				maxQuantity = Math.Max(1, Int32.Parse(sp[3]));
				// Example: "3,Jumper,5,10" with expectedMax 10 returns true, while with
				// expectedMax 20 the parsed values are kept but false is returned.
				if(expectedMax == MaxQuantity){
				  return true;
				}
			}
			catch(Exception ex){
				Debug.Log("parsing achievement error " + ex);
			}
		}
		return false;
	}

	//add some progress to achievement
	public void AddAchievementProgress(int value){
		// Progress is added only while below the maximum and is then capped. Example: quantity 8,
		// max 10, value 5 gives 13, which is clamped to 10.
		if(quantity < maxQuantity){
			quantity += value;
		}
		quantity = Math.Min(maxQuantity, quantity);
	}

	//add 1 to achievement
	public void AddNextAchievementProgress(){
		AddAchievementProgress(1);
	}
	
	public float GetPercentage()
	{
		// The first factor is a float, so the division is not an integer division. Example: 3 of 4
		// gives 75.0.
		return 100.0f * quantity / maxQuantity;
	}
	
	public string GetPlayerPrefsString(){
		return id + "," + name + "," + quantity + "," + maxQuantity;
	}
}
