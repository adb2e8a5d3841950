// Stands in for the engine's UnityEngine.Object: names, Destroy at the end of the frame,
// DontDestroyOnLoad, and destroyed objects comparing equal to null.
namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName = "";

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		public static void Destroy(Object obj) {
			if (obj != null) Host.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object obj) {
			Component c = obj as Component;
			GameObject go = c != null ? c.gameObject : obj as GameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			// As in the engine, an object equals itself even once destroyed (lists can remove it).
			if (ReferenceEquals(this, other)) return true;
			Object o = other as Object;
			return (other == null || o != null) && this == o;
		}

		public override int GetHashCode() {
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}
	}
}
