/*
 * Fills a tk2dTextMesh with localized text. It looks up tag and replacementTag in the
 * LanguageDictionaryScript on the PlayerPrefs-tagged object, replaces %X% with the replacement,
 * and turns literal \n into newlines. Init can be called again to refresh the text.
 */
using UnityEngine;

public class LanguageTextScript : MonoBehaviour
{
	public string tag;
	public string replacementTag;
	
	private void Start()
	{
		this.Init ();
	}

	public void Init()
	{
		tk2dTextMesh textMesh = this.GetComponent<tk2dTextMesh>();
		if (textMesh != null)
		{
			// Without the PlayerPrefs object, the raw tag strings are used as the text.
			string text = this.tag;
			string replacementContent = this.replacementTag;
			GameObject playerPrefs = GameObject.FindGameObjectWithTag("PlayerPrefs");
			if (playerPrefs != null)
			{
				LanguageDictionaryScript dictionary = playerPrefs.GetComponent<LanguageDictionaryScript>();
				if (!string.IsNullOrEmpty(this.tag))
				{
					text = dictionary.GetValueForKey(this.tag);
				}
				if (!string.IsNullOrEmpty(this.replacementTag))
				{
					replacementContent = dictionary.GetValueForKey(this.replacementTag);
				}
			}
			
			text = text.Replace("%X%", replacementContent);
			
			text = text.Replace("\\n", "\n");
			textMesh.text = text;
			textMesh.Commit();
		}
	}
}
