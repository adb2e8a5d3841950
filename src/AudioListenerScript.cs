/*
 * Applies the saved sound option to the global AudioListener at scene start, and provides Mute and
 * UnMute, which pause all audio and set the volume to zero, or undo both.
 */
using UnityEngine;

public class AudioListenerScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GameObject playerPrefsObject = GameObject.FindGameObjectWithTag("PlayerPrefs");
		// Without an object tagged PlayerPrefs, the listener keeps its current state.
		if (playerPrefsObject != null) {
			var playerPrefsScript = playerPrefsObject.GetComponent<PlayerPrefsScript>();
			if (playerPrefsScript.GetOptionData().Sound == false) {
				AudioListener.pause = true;
				AudioListener.volume = 0;
			} else {
				AudioListener.pause = false;
				AudioListener.volume = 1;
			}
		}
	}
		
	public void UnMute() {
		AudioListener.pause = false;
		AudioListener.volume = 1;
	}
	
	public void Mute() {
		AudioListener.pause = true;
		AudioListener.volume = 0;
	}
}
