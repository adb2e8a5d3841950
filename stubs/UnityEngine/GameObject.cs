// Stands in for the engine's GameObject: a named, tagged object in the current scene holding
// components, found by name or tag among the live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		internal int layer;
		Transform ownTransform;

		/// <summary>
		/// This stub takes any string as a tag, while Unity throws when the tag is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name) {
			this.name = name;
			Host.objects.Add(this);
			ownTransform = AddComponent<Transform>();
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className) {
			Type t = Host.FindType(className);
			if (t == null) throw new UnityException("AddComponent: no component class named " + className);
			return AddComponent(t);
		}

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components)
				if (c is T && !c.destroyed) return c as T;
			return null;
		}

		public T GetComponentInChildren<T>() where T : class {
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in transform.children) {
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : class {
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list) where T : class {
			foreach (Component c in components)
				if (c is T && !c.destroyed) list.Add(c as T);
			foreach (Transform child in transform.children) child.gameObject.Collect(list);
		}

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in Host.objects) {
					if (go.destroyed || go.transform.parent != null || go.name != parts[0]) continue;
					Transform t = parts.Length == 1 ? go.transform : go.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.name == name) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			foreach (GameObject go in Host.objects)
				if (!go.destroyed && go.tag == tag) return go;
			return null;
		}
	}
}
