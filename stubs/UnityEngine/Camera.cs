// Stands in for the engine's Camera: orthographic, looking along +z; Camera.main is the camera
// tagged MainCamera.
namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize { get; set; } = 5f;

		public static Camera main {
			get {
				foreach (GameObject go in Host.objects) {
					if (go.destroyed || go.tag != "MainCamera") continue;
					Camera cam = go.GetComponent<Camera>();
					// Unity returns the first enabled camera tagged MainCamera, but this stub also
					// returns one whose enabled is false.
					if (cam != null) return cam;
				}
				return null;
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel,
				c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f,
				(p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) {
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
		}
	}
}
