// Stands in for the engine's physics: sphere and box colliders hit by raycasts at their world
// place and scale, rigidbodies that keep velocity and move only when told, and the Collision
// that the host delivers. There is no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public class PhysicMaterial : Object { }

	public struct LayerMask {
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		/// <summary>
		/// An unknown name gets a new layer number here, the first being 8; the engine instead
		/// returns -1 for a name with no layer.
		/// </summary>
		public static int NameToLayer(string layerName) {
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			while (names.Count < 8) names.Add("");
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	public static class Physics {
		/// <summary>
		/// This value is fixed and read-only here, while the engine lets code set gravity; the
		/// engine's default is this same vector.
		/// </summary>
		public static Vector3 gravity { get { return new Vector3(0f, -9.81f, 0f); } }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			return Raycast(ray, out hitInfo, float.PositiveInfinity, ~(1 << 2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			return Raycast(ray, out hitInfo, distance, ~(1 << 2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Host.objects.ToArray()) {
				if (go.destroyed || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					RaycastHit hit;
					if (col != null && col.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance)) {
						hitInfo = hit;
						found = true;
					}
				}
			}
			return found;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }

		/// <summary>
		/// This is internal here, while the engine makes attachedRigidbody public to game code.
		/// </summary>
		internal Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			if (!enabled || destroyed) return false;
			float d = Intersect(ray);
			if (d < 0f || d > distance) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}

		internal virtual float Intersect(Ray ray) { return -1f; }
		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		public Vector3 ClosestPointOnBounds(Vector3 position) {
			Bounds b = WorldBounds();
			Vector3 min = b.center - b.extents, max = b.center + b.extents;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y),
				Mathf.Clamp(position.z, min.z, max.z));
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		float WorldRadius {
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		internal override float Intersect(Ray ray) {
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 m = ray.origin - c;
			float b = Vector3.Dot(m, ray.direction), q = Vector3.Dot(m, m) - r * r;
			if (q <= 0f || b > 0f) return -1f; // as in the engine, a ray starting inside a collider does not hit it
			float disc = b * b - q;
			if (disc < 0f) return -1f;
			return -b - Mathf.Sqrt(disc);
		}

		internal override Bounds WorldBounds() {
			float r = WorldRadius;
			return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, 2f * r, 2f * r));
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override float Intersect(Ray ray) {
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size / 2f, max = center + size / 2f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(ds[i]) < 1e-9f) {
					if (os[i] < mins[i] || os[i] > maxs[i]) return -1f;
					continue;
				}
				float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			if (tMax < tMin || tMin < 0f) return -1f; // behind the ray, or the ray starts inside
			return tMin;
		}

		internal override Bounds WorldBounds() {
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = center + Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 w = transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return new Bounds((min + max) / 2f, max - min);
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		/// <summary>
		/// This is read-only here, while the engine's Rigidbody.position can also be set.
		/// </summary>
		public Vector3 position { get { return transform.position; } }

		/// <summary>
		/// This changes velocity at once by one fixed step of force, while the engine applies the
		/// force during the next physics step.
		/// </summary>
		public void AddForce(Vector3 force) {
			velocity += force / mass * Time.step;
		}

		internal Vector3 moveTarget;

		// As in the engine, the body gets there at the next physics step.
		public void MovePosition(Vector3 position) {
			moveTarget = position;
			if (!Host.moving.Contains(this)) Host.moving.Add(this);
		}
	}

	public class Collision {
		internal GameObject other;
		public GameObject gameObject { get { return other; } }
		public Transform transform { get { return other.transform; } }
		/// <summary>
		/// This gives the first Collider on the other object, while the engine gives the collider
		/// actually touched, which can differ when there are several.
		/// </summary>
		public Collider collider { get { return other.GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : other.GetComponent<Rigidbody>(); } }
	}
}
