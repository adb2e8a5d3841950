/*
 * Loads localized interface text, achievement names and achievement descriptions from three
 * resource text files per language, and answers lookups by key. A lookup returns the key itself
 * when no entry exists. The language is the system language, or the saved option when
 * usePlayerPrefs is set and the prefs object was found; unsupported languages fall back to
 * English. Awake keeps one instance across scene loads and builds the dictionaries through Reset,
 * which is public and can run again after the language changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageDictionaryScript : MonoBehaviour {

	private Dictionary<string, string> textBase;
	
	private Dictionary<string, string> achNameBase;
	private Dictionary<string, string> achDescrBase;

	private static bool loaded = false;
	
	/// <summary>
	/// Achievement keys may carry this prefix. The name and description lookups retry with only the
	/// part after it.
	/// </summary>
	private const string ACH_PREFIX = "HOPPINGHERBERT_";

	public bool usePlayerPrefs = false;
	private PlayerPrefsScript playerPrefsScript;

	void Awake(){
		// Later copies are destroyed, so only the first dictionary stays. The destroy waits for the
		// frame's end, so the copy drops its tag at once and lookups by tag find the first one.
		if(loaded){
			this.gameObject.tag = "Untagged";
			Destroy(this.gameObject);
		}
		else{
			DontDestroyOnLoad(this.gameObject);
			loaded = true;

			//GO PlayerPrefs
			GameObject go = GameObject.FindGameObjectWithTag("PlayerPrefs");
			if(go != null){
				playerPrefsScript = go.GetComponent<PlayerPrefsScript>();
			}
			
			Reset();
		}
	}
	
	public void Reset(){
		SystemLanguage sLang = Application.systemLanguage;
		if(usePlayerPrefs && playerPrefsScript != null){
			// The saved value is cast straight to SystemLanguage, so it must hold that enum's
			// number.
			sLang = (SystemLanguage)playerPrefsScript.GetOptionData().Language;
		}
		
		TextAsset textFile;
		TextAsset achNameFile;
		TextAsset achDescrFile;
		
		switch(sLang){
		case SystemLanguage.French:
			textFile = Resources.Load("lang_fr") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_fr") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_fr") as TextAsset;
			break;
		case SystemLanguage.German:
			textFile = Resources.Load("lang_de") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_de") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_de") as TextAsset;
			break;
		case SystemLanguage.English:
			textFile = Resources.Load("lang_en") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_en") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_en") as TextAsset;
			break;
		case SystemLanguage.Italian:
			textFile = Resources.Load("lang_it") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_it") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_it") as TextAsset;
			break;
		case SystemLanguage.Spanish:
			textFile = Resources.Load("lang_es") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_es") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_es") as TextAsset;
				break;
		default:
			textFile = Resources.Load("lang_en") as TextAsset;
			achNameFile = Resources.Load("ach_name_lang_en") as TextAsset;
			achDescrFile = Resources.Load("ach_descr_lang_en") as TextAsset;
			break;
		}

		// Entries are separated by '|' and split on '='. A part without exactly one '=', such as
		// an empty trailing part, is skipped. Keys and values are trimmed, so line breaks around
		// '|' do no harm. A repeated key makes Add throw, which leaves this dictionary partly
		// filled and ends Reset. If the file fails to load, the dictionary built earlier is kept.
		if(textFile != null){
			textBase = new Dictionary<string, string>();
			string[] lines = textFile.text.Split('|');
			foreach (var line in lines) {
				string[] keyValue = line.Split('=');
				if(keyValue.Length == 2){
					textBase.Add(keyValue[0].Trim(), keyValue[1].Trim());
				}
			}
		}
		
		if(achNameFile != null){
			achNameBase = new Dictionary<string, string>();
			string[] lines = achNameFile.text.Split('|');
			foreach (var line in lines) {
				string[] keyValue = line.Split('=');
				if(keyValue.Length == 2){
					achNameBase.Add(keyValue[0].Trim(), keyValue[1].Trim());
				}
			}
		}
		
		if(achDescrFile != null){
			achDescrBase = new Dictionary<string, string>();
			string[] lines = achDescrFile.text.Split('|');
			foreach (var line in lines) {
				string[] keyValue = line.Split('=');
				if(keyValue.Length == 2){
					achDescrBase.Add(keyValue[0].Trim(), keyValue[1].Trim());
				}
			}
		}
	}

	public string GetValueForKey(string key){
		string val;
		if(textBase != null && textBase.TryGetValue(key, out val)){
			return val;
		}
		return key;
	}

	public string GetAchNameForKey(string key){
		if(achNameBase != null){
			string val;
			if(achNameBase.TryGetValue(key, out val)){
				return val;
			}
			int prefixIndex = key.IndexOf(ACH_PREFIX);
			// Example: "HOPPINGHERBERT_JUMPS" with no exact match is retried as "JUMPS". Any text
			// before the prefix is dropped as well.
			if(prefixIndex >= 0 && achNameBase.TryGetValue(key.Substring(prefixIndex + ACH_PREFIX.Length), out val)){
				return val;
			}
		}
		return key;
	}
	
	public string GetAchDescrForKey(string key){
		if(achDescrBase != null){
			string val;
			if(achDescrBase.TryGetValue(key, out val)){
				return val;
			}
			int prefixIndex = key.IndexOf(ACH_PREFIX);
			if(prefixIndex >= 0 && achDescrBase.TryGetValue(key.Substring(prefixIndex + ACH_PREFIX.Length), out val)){
				return val;
			}
		}
		return key;
	}
}
