/*
 * Fills the tk2dTextMesh on the same object at Start. With a non-empty achievement key, it shows
 * the localized name and description from the LanguageDictionaryScript on the object tagged
 * "PlayerPrefs", joined by a line break. Otherwise it shows the raw field, with literal \n
 * sequences turned into line breaks.
 */
using UnityEngine;

public class AchievementTextScript : MonoBehaviour {

	public string achievement;

	void Start()
	{
		Init ();
	}

	public void Init()
	{
		tk2dTextMesh textMesh = GetComponent<tk2dTextMesh> ();
		if (textMesh != null) 
		{
			string text = achievement;

			LanguageDictionaryScript dictionaryBehavior = GameObject.FindGameObjectWithTag ("PlayerPrefs").GetComponent<LanguageDictionaryScript> ();

			if (!string.IsNullOrEmpty (achievement))
			{
				text =  dictionaryBehavior.GetAchNameForKey (achievement);
				text += "\n";
				text += dictionaryBehavior.GetAchDescrForKey (achievement);
			}

			// replace endline characters
			text = text.Replace("\\n", "\n");

			// set and commit text
			textMesh.text = text;
			textMesh.Commit ();
		}
	}
}
