// Stands in for the engine's audio (clips, sources, listener); nothing is heard. A clip has the
// length a scene gives it; a source plays it over time, then stops or, looping, starts over.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; set; }
	}

	public class AudioSource : Behaviour {
		bool playing;
		float startTime;
		float level = 1f;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get { return level; } set { level = Mathf.Clamp(value, 0f, 1f); } }
		public AudioClip lastOneShot { get; private set; }

		float elapsed => Time.time - startTime;
		bool timed => clip != null && clip.length > 0f;

		public bool isPlaying => playing && (loop || !timed || elapsed < clip.length);
		public float time => !isPlaying ? 0f : loop && timed ? elapsed % clip.length : elapsed;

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
