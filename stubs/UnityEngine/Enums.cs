// Stands in for the engine's enums that the game names (values as the engine numbers them).
namespace UnityEngine {
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage {
		English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 40
	}

	public enum KeyCode { Space = 32, LeftControl = 306 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
