// Stands in for the engine's Screen: 960x640 unless the host sets another size.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
	}
}
