// Stands in for the engine's Input: touches, mouse and keys that the host sets for the next frame.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// The engine's Touch also carries deltaPosition, deltaTime and more; this stub keeps only
	/// these four values.
	/// </summary>
	public struct Touch {
		internal Vector2 pos;
		internal TouchPhase touchPhase;
		internal int finger, taps;

		public int fingerId { get { return finger; } }
		public TouchPhase phase { get { return touchPhase; } }
		public Vector2 position { get { return pos; } }
		public int tapCount { get { return taps; } }
	}

	public static class Input {
		internal static Touch[] touches = new Touch[0];
		internal static Vector3 mouse;
		internal static bool[] buttons = new bool[3], lastButtons = new bool[3];
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
	}
}
