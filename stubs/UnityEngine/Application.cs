// Stands in for the engine's Application: level loading (done by the host at the end of the
// frame), platform, language, and OpenURL/Quit written to the console.
using System;

namespace UnityEngine {
	public static class Application {
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

		public static void LoadLevel(int index) {
			if (index < 0 || index >= Host.sceneNames.Count) {
				Debug.LogError("Level " + index + " couldn't be loaded: no such scene");
				return;
			}
			Host.pendingLevel = Host.sceneNames[index];
		}

		public static void LoadLevel(string name) {
			if (!Host.sceneNames.Contains(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded: no such scene");
				return;
			}
			Host.pendingLevel = name;
		}

		public static void OpenURL(string url) {
			Console.WriteLine("Application.OpenURL: " + url);
		}

		public static void Quit() {
			Console.WriteLine("Application.Quit");
			Host.quitRequested = true;
		}
	}
}
