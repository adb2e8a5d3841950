/*
 * Plays named clips from a list through one shared AudioSource. PlayAudioSource only stores the
 * name, and the next Update looks up the clip, assigns it and plays it, so only the last name
 * stored before an Update is heard. Unless localUse is set, only the first instance survives scene
 * loads.
 */
using UnityEngine;
using System;

public class AudioLib : MonoBehaviour {

	public AudioSource defaultAudioSource;
	public AudioClip[] audioBase;
	public bool localUse;

	private String playClipNext;
	
	private static bool loaded;

	private void Awake () {
		if (localUse) {
			return;
		}

		if (loaded) {
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		loaded = true;
	}

	private void Update() {
		if (playClipNext != null) {
			AudioSource source = GetAudioSource(playClipNext);
			if (source != null) {
				source.Play();
			}
			playClipNext = null;
		}
    }

	public void PlayAudioSource(String clipName) {
		playClipNext = clipName;
	}

	public AudioClip GetAudioClip(String clipName) {
		foreach (AudioClip audioClip in audioBase) {
			if (audioClip.name == clipName) {
				return audioClip;
			}
		}
		return null;
	}

	public AudioSource GetAudioSource(String clipName) {
		AudioClip audioClip = GetAudioClip(clipName);
		if (audioClip != null) {
			defaultAudioSource.clip = audioClip;
		}
		// An unknown name still returns the source, which replays its previous clip.
		return defaultAudioSource;
	}

}
