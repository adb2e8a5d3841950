// Stands in for the engine's immediate-mode GUI (buttons pressed by the host).
using System.Collections.Generic;

namespace UnityEngine {
	public static class GUI {
		internal static List<string> drawnButtons = new List<string>();
		internal static string pressedButton;

		public static bool enabled { get; set; } = true;

		public static bool Button(Rect position, string text) {
			drawnButtons.Add(text);
			if (pressedButton != null && text == pressedButton) {
				pressedButton = null;
				return true;
			}
			return false;
		}

		internal static void Reset() {
			drawnButtons.Clear();
			pressedButton = null;
		}
	}
}
