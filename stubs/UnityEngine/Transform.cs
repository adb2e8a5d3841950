// Stands in for the engine's Transform: the parent/child hierarchy with local and world
// position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Unlike the engine's Transform, this has no childCount, GetChild or LookAt.
	/// </summary>
	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = Vector3.zero;
		Vector3 localScl = Vector3.one;
		internal Quat localRot = Quat.identity;

		public Transform parent {
			get { return parentTransform; }
			// This keeps the world position and rotation but not the scale, while the engine also
			// adjusts localScale so that the world scale stays the same.
			set {
				Vector3 pos = position;
				Quat rot = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
			}
		}

		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale {
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		/// <summary>
		/// This is internal here, while the engine exposes rotation publicly as a Quaternion.
		/// </summary>
		internal Quat rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : parentTransform.rotation.Inverse() * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.ToEuler(); }
			set { rotation = Quat.Euler(value); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		internal Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
			Vector3 v = localRot.Inverse() * (inParent - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulerAngles) {
			localRot = localRot * Quat.Euler(eulerAngles);
		}

		public void Rotate(float x, float y, float z) {
			Rotate(new Vector3(x, y, z));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quat q = Quat.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(Vector3 translation) {
			position += rotation * translation;
		}

		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.FindChild(part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string name) {
			if (name.Contains("/")) return Find(name);
			foreach (Transform child in children)
				if (!child.destroyed && child.name == name) return child;
			return null;
		}

		public bool IsChildOf(Transform parent) {
			for (Transform t = this; t != null; t = t.parentTransform)
				if (t == parent) return true;
			return false;
		}
	}

	// The rotation the Transform keeps: a quaternion, with the engine's Z, X, Y order of Euler angles.
	internal struct Quat {
		public float x, y, z, w;
		public static readonly Quat identity = new Quat(0, 0, 0, 1);

		public Quat(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quat AngleAxis(float degrees, Vector3 axis) {
			Vector3 n = axis.normalized;
			double half = degrees * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quat(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		public static Quat Euler(Vector3 e) {
			return AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, Vector3.right) * AngleAxis(e.z, Vector3.forward);
		}

		public Quat Inverse() { return new Quat(-x, -y, -z, w); }

		public static Quat operator *(Quat a, Quat b) {
			return new Quat(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quat q, Vector3 v) {
			Quat r = q * new Quat(v.x, v.y, v.z, 0) * q.Inverse();
			return new Vector3(r.x, r.y, r.z);
		}

		public Vector3 ToEuler() {
			Vector3 c0 = this * Vector3.right, c1 = this * Vector3.up, c2 = this * Vector3.forward;
			float sx = Math.Max(-1f, Math.Min(1f, -c2.y));
			float ex = (float)Math.Asin(sx), ey, ez;
			if (Math.Abs(sx) < 0.9999f) {
				ey = (float)Math.Atan2(c2.x, c2.z);
				ez = (float)Math.Atan2(c0.y, c1.y);
			} else {
				ey = (float)Math.Atan2(-c0.z, c0.x);
				ez = 0f;
			}
			return new Vector3(Deg(ex), Deg(ey), Deg(ez));
		}

		/// <summary>
		/// Rounding to four places and turning values just under 360 into 0 happen only here; the
		/// engine returns the raw angle.
		/// </summary>
		static float Deg(float rad) {
			float d = (float)(rad * 180.0 / Math.PI) % 360f;
			if (d < 0f) d += 360f;
			if (d > 359.999f) d = 0f;
			return (float)Math.Round(d, 4);
		}
	}
}
