// The host part of the engine stand-in: what the engine itself does around the game's scripts.
// It registers scenes (built by code, as no scene files exist), steps frames (messages, coroutines,
// end-of-frame destroys and level loads), sets input, delivers collisions and triggers, and resets
// everything between tests. The example and the tests drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum Contact { Enter, Stay, Exit }

	public static class Host {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<string> sceneNames = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		internal static readonly List<Rigidbody> moving = new List<Rigidbody>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int building;
		internal static string pendingLevel;
		internal static bool quitRequested;
		static Touch[] nextTouches = new Touch[0];
		static Vector3 nextMouse;
		static readonly bool[] nextButtons = new bool[3];
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

		/// <summary>Exceptions thrown by the game's messages; the engine logs them and goes on.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		/// <summary>Raised by Reset, so that plugin stand-ins clear their own state.</summary>
		public static event Action Resetting;

		/// <summary>Raised after a scene was built, with its name.</summary>
		public static event Action<string> SceneLoaded;

		public static bool QuitRequested { get { return quitRequested; } }
		public static RuntimePlatform Platform { set { Application.platform = value; } }
		public static SystemLanguage Language { set { Application.systemLanguage = value; } }
		public static int ProcessorCount { set { SystemInfo.processorCount = value; } }

		public static void SetScreen(int width, int height) {
			Screen.width = width;
			Screen.height = height;
		}

		public static void Reset() {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			sceneNames.Clear();
			scenes.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			deferred.Clear();
			moving.Clear();
			errors.Clear();
			building = 0;
			pendingLevel = null;
			quitRequested = false;
			SceneLoaded = null;
			Time.deltaTime = Time.time = Time.timeSinceLevelLoad = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			Application.platform = RuntimePlatform.Android;
			Application.systemLanguage = SystemLanguage.English;
			SetScreen(960, 640);
			SystemInfo.processorCount = 2;
			nextTouches = new Touch[0];
			Input.touches = new Touch[0];
			nextMouse = Input.mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) nextButtons[i] = Input.buttons[i] = Input.lastButtons[i] = false;
			nextKeys.Clear();
			Input.keys.Clear();
			Input.lastKeys.Clear();
			AudioListener.pause = false;
			AudioListener.volume = 1f;
			PlayerPrefs.Reset();
			Random.Reset();
			GUI.Reset();
			if (Resetting != null) Resetting();
		}

		/// <summary>Registers a scene; its index is the order of registration.</summary>
		public static void Register(string name, Action build) {
			if (!scenes.ContainsKey(name)) sceneNames.Add(name);
			scenes[name] = build;
		}

		/// <summary>Loads a registered scene now, as a level load at the end of a frame does.</summary>
		public static void Load(string name) {
			pendingLevel = null;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneNames.IndexOf(name);
			Time.timeSinceLevelLoad = 0f;
			Build(scenes[name]);
			// Unity sends OnLevelWasLoaded to the scripts after a level load. No such message is
			// sent here; only the SceneLoaded event is raised.
			if (SceneLoaded != null) SceneLoaded(name);
		}

		/// <summary>Builds objects as a scene load does: every Awake and OnEnable run after the build.</summary>
		public static void Build(Action build) {
			building++;
			try {
				if (build != null) build();
			} finally {
				building--;
			}
			if (building > 0) return;
			MonoBehaviour[] waiting = deferred.ToArray();
			deferred.Clear();
			foreach (MonoBehaviour b in waiting) Wake(b);
		}

		public static void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) Frame();
		}

		public static Touch Touch(float x, float y, TouchPhase phase, int fingerId = 0, int tapCount = 1) {
			return new Touch { pos = new Vector2(x, y), touchPhase = phase, finger = fingerId, taps = tapCount };
		}

		/// <summary>The touches of the next frame only.</summary>
		public static void SetTouches(params Touch[] touches) {
			nextTouches = touches;
		}

		/// <summary>The mouse from the next frame on.</summary>
		public static void SetMouse(float x, float y, bool left, bool right = false) {
			nextMouse = new Vector3(x, y, 0f);
			nextButtons[0] = left;
			nextButtons[1] = right;
		}

		public static void SetKey(KeyCode key, bool down) {
			if (down) nextKeys.Add(key);
			else nextKeys.Remove(key);
		}

		/// <summary>The GUI button with this label is pressed in the next OnGUI.</summary>
		public static void PressButton(string label) {
			GUI.pressedButton = label;
		}

		/// <summary>The labels of the GUI buttons drawn in the last frame.</summary>
		public static IList<string> GuiButtons { get { return GUI.drawnButtons; } }

		/// <summary>Sends OnCollisionEnter/Stay/Exit to the scripts of both objects.</summary>
		public static void Collide(GameObject a, GameObject b, Contact phase) {
			SendAll(a, "OnCollision" + phase, new Collision { other = b });
			SendAll(b, "OnCollision" + phase, new Collision { other = a });
		}

		/// <summary>Sends OnTriggerEnter/Stay/Exit to the scripts of both objects, each with the other's collider.</summary>
		public static void Trigger(GameObject a, GameObject b, Contact phase) {
			SendAll(a, "OnTrigger" + phase, b.GetComponent<Collider>());
			SendAll(b, "OnTrigger" + phase, a.GetComponent<Collider>());
		}

		public static void SetLayer(GameObject go, string layerName) {
			go.layer = LayerMask.NameToLayer(layerName);
		}

		public static void ApplicationPause(bool paused) {
			foreach (MonoBehaviour b in Live()) Send(b, "OnApplicationPause", paused);
		}

		public static void ApplicationQuit() {
			foreach (MonoBehaviour b in Live()) Send(b, "OnApplicationQuit");
		}

		static void SendAll(GameObject go, string message, object arg) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour) Send(c, message, arg);
		}

		static List<MonoBehaviour> Live() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && !c.destroyed && ((MonoBehaviour)c).awoken) list.Add((MonoBehaviour)c);
			return list;
		}

		static void Frame() {
			Time.frameCount++;
			Time.deltaTime = Time.step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Input.touches = nextTouches;
			nextTouches = new Touch[0];
			Input.mouse = nextMouse;
			for (int i = 0; i < 3; i++) {
				Input.lastButtons[i] = Input.buttons[i];
				Input.buttons[i] = nextButtons[i];
			}
			Input.lastKeys = new HashSet<KeyCode>(Input.keys);
			Input.keys = new HashSet<KeyCode>(nextKeys);

			List<MonoBehaviour> live = Live();
			foreach (MonoBehaviour b in live) {
				if (b.started || !b.enabled || b.destroyed) continue;
				b.started = true;
				IEnumerator routine = Send(b, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(b, routine);
			}
			// FixedUpdate runs exactly once per frame here while timeScale is above zero. Unity
			// runs it zero or more times a frame, by its fixed timestep.
			if (Time.timeScale > 0f) {
				Run(live, "FixedUpdate");
				PhysicsStep();
			}
			Run(live, "Update");
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.owner.destroyed || co.stack.Count == 0) coroutines.Remove(co);
				else if (Ready(co.waitingOn)) Advance(co);
			}
			Run(live, "LateUpdate");
			GUI.drawnButtons.Clear();
			// OnGUI runs once a frame here, while Unity calls it several times a frame, for
			// layout, repaint and input events.
			Run(live, "OnGUI");
			EndFrame();
		}

		/// <summary>The physics step: bodies moved by MovePosition get to their targets.</summary>
		static void PhysicsStep() {
			// Unlike Unity's physics, bodies get no gravity or collision response here. Only
			// MovePosition targets are applied, and contacts arrive only through Collide and
			// Trigger.
			foreach (Rigidbody body in moving)
				if (!body.destroyed) body.transform.position = body.moveTarget;
			moving.Clear();
		}

		static void Run(List<MonoBehaviour> live, string message) {
			foreach (MonoBehaviour b in live)
				if (b.started && b.enabled && !b.destroyed) Send(b, message);
		}

		static void EndFrame() {
			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (pendingLevel != null) Load(pendingLevel);
		}

		internal static void QueueDestroy(Object obj) {
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				// Only OnDestroy is sent when an object is destroyed here. Unity first sends
				// OnDisable to its enabled scripts.
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Send(c, "OnDestroy");
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = obj as Component;
			if (comp == null) {
				obj.destroyed = true;
				return;
			}
			if (comp is Transform) {
				DestroyNow(comp.gameObject);
				return;
			}
			if (comp is MonoBehaviour && ((MonoBehaviour)comp).awoken) Send(comp, "OnDestroy");
			comp.destroyed = true;
			comp.gameObject.components.Remove(comp);
		}

		internal static void Added(Component c) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (building > 0) deferred.Add(b);
			else Wake(b);
		}

		static void Wake(MonoBehaviour b) {
			if (b.destroyed || b.awoken) return;
			b.awoken = true;
			Send(b, "Awake");
			if (b.enabled) Send(b, "OnEnable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine(owner);
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static bool Ready(object waitingOn) {
			WWW www = waitingOn as WWW;
			Coroutine inner = waitingOn as Coroutine;
			return (www == null || www.isDone) && (inner == null || inner.stack.Count == 0);
		}

		static void Advance(Coroutine co) {
			co.waitingOn = null;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(co.owner, "coroutine", e);
					co.stack.Clear();
					return;
				}
				if (!more) {
					co.stack.Pop();
					continue;
				}
				IEnumerator nested = top.Current as IEnumerator;
				if (nested != null) {
					co.stack.Push(nested);
					continue;
				}
				co.waitingOn = top.Current;
				return;
			}
		}

		internal static object Send(Component target, string message, params object[] args) {
			MethodInfo m = FindMethod(target.GetType(), message, args.Length);
			if (m == null) return null;
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Report(target, message, e.InnerException);
				return null;
			}
		}

		static void Report(Component target, string message, Exception e) {
			errors.Add(e);
			Console.WriteLine("Exception in " + target.GetType().Name + "." + message + ": " + e.GetType().Name + ": " + e.Message);
		}

		/// <summary>
		/// A message matches by name and exact argument count. So an OnCollisionEnter written
		/// without its Collision parameter is never called here, though Unity calls it.
		/// </summary>
		static MethodInfo FindMethod(Type type, string name, int argCount) {
			string key = type.FullName + ":" + name + ":" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			methods[key] = found;
			return found;
		}

		internal static Type FindType(string name) {
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t;
				try {
					t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				} catch (ReflectionTypeLoadException) {
					continue;
				}
				if (t != null) return t;
			}
			return null;
		}
	}
}
