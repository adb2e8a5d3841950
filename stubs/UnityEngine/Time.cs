// Stands in for the engine's Time: a fixed step per frame scaled by timeScale.
namespace UnityEngine {
	public static class Time {
		internal const float step = 0.02f;
		static float scale = 1f;

		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }

		public static float timeScale {
			get { return scale; }
			set { scale = value; }
		}
	}
}
