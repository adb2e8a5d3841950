/*
 * On start, finds the object tagged PlayerPrefs and writes the caught and total fly counts into
 * this object's tk2d text mesh. It does nothing if no such object exists.
 */
using UnityEngine;

public class FlyCounterScript : MonoBehaviour {

	public int season = -1;
	
	// Use this for initialization
	void Start () 
	{
		GameObject playerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
		if (playerPrefs != null)
		{
			PlayerPrefsScript playerPrefsScript = playerPrefs.GetComponent<PlayerPrefsScript>();
			tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
			
			// A negative season, such as the default -1, shows the counts over all seasons. Any
			// other value, e.g. 2, shows only that season's counts.
			if (season < 0)
			{
				textMesh.text = "" + playerPrefsScript.GetCaughtNumberOfFlies() + " / " + playerPrefsScript.GetTotalNumberOfFlies();
			}
			else
			{
				textMesh.text = "" + playerPrefsScript.GetCaughtNumberOfFliesInSeason(season) + " / " + playerPrefsScript.GetTotalNumberOfFliesInSeason(season);
			}
			
			textMesh.Commit();
		}
	}
}
