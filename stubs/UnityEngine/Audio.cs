// Stands in for the engine's audio (clips, sources, listener); nothing is heard.
namespace UnityEngine {
	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		bool playing;
		float startTime;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public AudioClip lastOneShot { get; private set; }

		public bool isPlaying => playing;
		public float time => playing ? Time.time - startTime : 0f;

		public void Play() {
			playing = true;
			startTime = Time.time;
		}

		public void Stop() {
			playing = false;
		}

		public void Pause() {
			playing = false;
		}

		public void PlayOneShot(AudioClip clip) {
			lastOneShot = clip;
		}
	}

	public static class AudioListener {
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}
}
