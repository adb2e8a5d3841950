/*
 * Keeps its object across scene loads, builds the Android social system, passes it the language
 * dictionary from the object tagged PlayerPrefs when one exists, and initializes it; OnDestroy
 * deinitializes it.
 */
using UnityEngine;

public class SocialBehavior : MonoBehaviour
{
    public SocialSystem socialSystem;

    // Use this for initialization
    void Awake()
    {
        // Don't destroy social system
        DontDestroyOnLoad(transform.gameObject);

        socialSystem = new SocialSystemAndroid();
        var go = GameObject.FindGameObjectWithTag("PlayerPrefs");
        if (go != null)
        {
            var languageDictionary = go.GetComponent<LanguageDictionaryScript>();
            socialSystem.SetLanguageMapper(languageDictionary);
        }
        socialSystem.Initialize();
    }

    void OnDestroy()
    {
        socialSystem.Deinitialize();
    }
}
