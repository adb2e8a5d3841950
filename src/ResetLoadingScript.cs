/*
 * Finds the loading screen and the loading bar by tag and calls Reset on each one's script. Start
 * runs it, and the static Reset can be called from anywhere; any object or component it cannot
 * find is skipped.
 */
using UnityEngine;

public class ResetLoadingScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Reset();
	}

	public static void Reset(){

		//GO LoadingScreen
		GameObject loadingScreenGO = GameObject.FindGameObjectWithTag("LoadingScreen");
		if(loadingScreenGO != null){
			LoadingScreenScript loadingScreenScript = loadingScreenGO.GetComponent<LoadingScreenScript>();
			if(loadingScreenScript != null){
				loadingScreenScript.Reset();
			}
		}
		
		//GO LoadingBar
		GameObject loadingBarGO = GameObject.FindGameObjectWithTag("LoadingBar");
		if(loadingBarGO != null){
			LoadingBarScript loadingBarScript = loadingBarGO.GetComponent<LoadingBarScript>();
			if(loadingBarScript != null){
				loadingBarScript.Reset();
			}
		}
	}
}
