// Stands in for the engine's Gizmos (editor-only drawing; does nothing here).
namespace UnityEngine {
	public static class Gizmos {
		public static Color color { get; set; } = Color.white;

		public static void DrawIcon(Vector3 center, string name) {
		}

		public static void DrawLine(Vector3 from, Vector3 to) {
		}
	}
}
