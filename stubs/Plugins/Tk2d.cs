// Stands in for tk2d (2D Toolkit), the commercial sprite plugin: sprites with ids and colour,
// animated sprites playing named clips over time with event frames, and text meshes.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	// Sprite names get ids 0, 1, 2... in the order they are first asked for.
	static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

	static tk2dBaseSprite() {
		Host.Resetting += () => ids.Clear();
	}

	int id;
	Color tint = Color.white;

	public int spriteId { get { return id; } set { id = value; } }
	public Color color { get { return tint; } set { tint = value; } }

	public int GetSpriteIdByName(string name) {
		string key = name ?? "";
		int found;
		if (!ids.TryGetValue(key, out found)) {
			found = ids.Count;
			ids.Add(key, found);
		}
		return found;
	}
}

public class tk2dSprite : tk2dBaseSprite {
}

public class tk2dSpriteAnimationFrame {
	public bool triggerEvent;
}

public class tk2dSpriteAnimationClip {
	public string name;
	public float fps;
	public bool loop;
	public tk2dSpriteAnimationFrame[] frames;
}

public class tk2dAnimatedSprite : tk2dSprite {
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip,
		tk2dSpriteAnimationFrame frame, int frameNum);

	public AnimationEventDelegate animationEventDelegate;

	readonly Dictionary<string, tk2dSpriteAnimationClip> clips = new Dictionary<string, tk2dSpriteAnimationClip>();
	tk2dSpriteAnimationClip current;
	int frame;
	float time;
	bool playing, paused;
	int version; // bumped by Play and Stop, so an event handler that restarts us ends the old run

	// Host-facing: the scene describes a clip of this sprite. eventFrames are 0-based frame numbers.
	public void AddClip(string name, int frames, float fps, bool loop, params int[] eventFrames) {
		var clip = new tk2dSpriteAnimationClip { name = name, fps = fps, loop = loop };
		clip.frames = new tk2dSpriteAnimationFrame[System.Math.Max(1, frames)];
		for (int i = 0; i < clip.frames.Length; i++) clip.frames[i] = new tk2dSpriteAnimationFrame();
		foreach (int e in eventFrames ?? new int[0])
			if (e >= 0 && e < clip.frames.Length) clip.frames[e].triggerEvent = true;
		clips[name] = clip;
	}

	// A clip the scene did not describe plays as one frame, once, ending at the next Update.
	public void Play(string name) {
		tk2dSpriteAnimationClip clip;
		if (name == null || !clips.TryGetValue(name, out clip))
			clip = new tk2dSpriteAnimationClip { name = name, fps = 0f, loop = false, frames = new[] { new tk2dSpriteAnimationFrame() } };
		current = clip;
		frame = 0;
		time = 0f;
		playing = true;
		paused = false;
		version++;
		Fire(0);
	}

	public void Stop() {
		playing = false;
		paused = false;
		version++;
	}

	public void Pause() {
		if (playing) paused = true;
	}

	public void Resume() {
		paused = false;
	}

	// True from Play until a once-clip has shown its last frame for its time, or Stop.
	public bool isPlaying() {
		return playing;
	}

	// Advances by the scaled frame time; a clip with no fps steps one frame per Update.
	void Update() {
		if (!playing || paused || current == null) return;
		int n = current.frames.Length;
		int target;
		if (current.fps > 0f) {
			time += Time.deltaTime;
			target = (int)System.Math.Floor(time * current.fps + 1e-4); // the epsilon absorbs float drift of summed steps
		} else target = frame + 1;
		int run = version;
		while (frame < target) {
			if (frame + 1 >= n) {
				if (!current.loop) {
					playing = false;
					return;
				}
				frame = -1;
				target -= n;
				if (current.fps > 0f) time -= n / current.fps;
			}
			frame++;
			Fire(frame);
			if (run != version) return;
		}
	}

	void Fire(int num) {
		var f = current.frames[num];
		if (f.triggerEvent && animationEventDelegate != null) animationEventDelegate(this, current, f, num);
	}
}

public class tk2dTextMesh : MonoBehaviour {
	string shown = "";

	public string text { get { return shown; } set { shown = value; } }

	// The real plugin rebuilds its mesh here; with no mesh, the text set above is already what shows.
	public void Commit() {
	}
}
