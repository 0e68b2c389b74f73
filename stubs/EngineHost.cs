// Stand-in for the Unity engine: Resources (what the host registered, else a blank placeholder for
// missing art) and EngineHost, the host's side of the engine: frame steps, prefab and asset
// registration, input for the next frame, paths, and what the game did (URLs, audio, exceptions).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>The prefab registered under path, else a blank model prefab.</summary>
		public static Object Load(string path) {
			Object a;
			if (s_Loaded.TryGetValue(path, out a)) return a;
			Func<GameObject> factory;
			if (!s_Prefabs.TryGetValue(path, out factory)) {
				string leaf = path.Substring(path.LastIndexOf('/') + 1);
				factory = () => BlankModel(leaf);
			}
			GameObject prefab = EngineHost.Build(factory);
			prefab.MakeAsset();
			prefab.SetActiveSilently(true);
			prefab.m_Factory = factory;
			s_Loaded[path] = prefab;
			return prefab;
		}

		/// <summary>As Load(path) for GameObject; for other types an empty one named after the path.</summary>
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance) {
			if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object)) return Load(path);
			Object a;
			string key = path + "\n" + systemTypeInstance.FullName;
			if (s_Loaded.TryGetValue(key, out a)) return a;
			if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				return ((GameObject)Load(path)).GetComponent(systemTypeInstance);
			if (systemTypeInstance.IsAbstract) return null;
			a = (Object)Activator.CreateInstance(systemTypeInstance, true);
			a.name = path;
			AudioClip clip = a as AudioClip;
			if (clip != null) clip.length = 30f;
			s_Loaded[key] = a;
			return a;
		}

		/// <summary>Nothing is held that could be freed.</summary>
		public static void UnloadUnusedAssets() { }

		/// <summary>
		/// Missing art: a root with one child holding a unit-cube MeshFilter and a MeshRenderer, built inactive.
		/// The child stands two units tall, as any building is taller than the one unit it rests below the lot
		/// (Lot sinks a finished building by its height and lifts it while it is below -1).
		/// </summary>
		static GameObject BlankModel(string name) {
			var root = new GameObject(name);
			root.SetActiveSilently(false);
			var model = new GameObject(name + " model", typeof(MeshFilter), typeof(MeshRenderer));
			model.GetComponent<MeshFilter>().sharedMesh = Mesh.UnitCube();
			model.transform.SetParent(root.transform, false);
			model.transform.localScale = new Vector3(1, 2, 1);
			return root;
		}
	}

	/// <summary>The host's side of the engine (example/ and tests/ only; the game's scripts never call it).</summary>
	public static class EngineHost
	{
		internal static TouchScreenKeyboard s_Keyboard;
		static Touch[] s_NextTouches;
		static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
		static bool s_NextMouse, s_MouseDown, s_MouseHeld, s_MouseUp;
		static Vector3 s_MousePos;

		/// <summary>Exceptions that game scripts threw during messages and coroutines (also written to stderr).</summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();
		public static List<string> OpenedUrls { get; } = new List<string>();
		public static List<string> AudioLog { get; } = new List<string>();
		public static TouchScreenKeyboard OpenKeyboard { get { return s_Keyboard; } }
		/// <summary>Set when the game called Application.Quit: the host runs no more frames.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Destroys every scene object at once (no messages) and clears the registry, input, Time, URLs, audio log, keyboard and quit.</summary>
		public static void Reset() {
			foreach (GameObject go in Scene.objects.ToArray()) {
				foreach (Component c in go.m_Components) c.Release();
				go.m_Destroyed = true;
			}
			Scene.objects.Clear();
			Scene.pendingDestroy.Clear();
			Scene.coroutines.Clear();
			Scene.colliders.Clear();
			Resources.s_Prefabs.Clear();
			Resources.s_Loaded.Clear();
			s_NextTouches = null;
			s_NextKeys.Clear();
			s_NextMouse = false;
			ClearInput();
			Input.s_MousePosition = Vector3.zero;
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Time.captureFramerate = 0;
			OpenedUrls.Clear();
			AudioLog.Clear();
			Exceptions.Clear();
			s_Keyboard = null;
			QuitRequested = false;
		}

		/// <summary>Sets Application.persistentDataPath (creating the folder) and loads PlayerPrefs from it.</summary>
		public static string persistentDataPath {
			get { return Application.persistentDataPath; }
			set {
				Directory.CreateDirectory(value);
				Application.s_PersistentDataPath = value;
				PlayerPrefs.Load();
			}
		}

		public static bool isEditor { get { return Application.isEditor; } set { Application.isEditor = value; } }

		public static void SetScreen(int width, int height, float dpi = 326) {
			Screen.width = width;
			Screen.height = height;
			Screen.dpi = dpi;
		}

		/// <summary>Resources.Load(path) gives a prefab; each Instantiate of it calls factory for a new root built inactive.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> factory) { Resources.s_Prefabs[path] = factory; Resources.s_Loaded.Remove(path); }

		/// <summary>Touches that Input reports during the next Step only.</summary>
		public static void SetTouches(params Touch[] touches) { s_NextTouches = touches; }
		/// <summary>The mouse for the next Step only (the position stays).</summary>
		public static void SetMouse(Vector3 position, bool down, bool held, bool up) {
			s_NextMouse = true;
			s_MousePos = position;
			s_MouseDown = down;
			s_MouseHeld = held;
			s_MouseUp = up;
		}
		public static void SetKey(KeyCode key) { s_NextKeys.Add(key); }

		/// <summary>
		/// One frame: time advances, this frame's input applies, then Start (once), the events (a button tap), Update, coroutines,
		/// LateUpdate, end-of-frame coroutines, deferred Destroy; then the one-frame input is cleared.
		/// </summary>
		public static void Step(float dt, Action events = null) {
			if (Time.captureFramerate > 0) dt = 1f / Time.captureFramerate;
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			ApplyInput();

			// Behaviours that a Start creates get their Start in this pass too, before any Update.
			for (bool any = true; any; ) {
				any = false;
				foreach (MonoBehaviour mb in Messages.Live()) {
					if (mb.m_Started || !Messages.Runs(mb)) continue;
					mb.m_Started = any = true;
					Messages.Send(mb, "Start");
				}
			}
			// The event system's part of the frame (a button tap): after every Start, before Update.
			if (events != null) events();
			foreach (MonoBehaviour mb in Messages.Live())
				if (mb.m_Started && Messages.Runs(mb)) Messages.Send(mb, "Update");
			RunCoroutines(false);
			foreach (MonoBehaviour mb in Messages.Live())
				if (mb.m_Started && Messages.Runs(mb)) Messages.Send(mb, "LateUpdate");
			Scene.inEndOfFrame = true;
			RunCoroutines(true);
			Scene.inEndOfFrame = false;
			Scene.FlushDestroy();
			ClearInput();
		}

		/// <summary>Runs a prefab factory; what it builds gets no messages until it is activated.</summary>
		internal static GameObject Build(Func<GameObject> factory) {
			Scene.building++;
			try { return factory(); } finally { Scene.building--; }
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine c in Scene.coroutines.ToArray()) if (c.Ready(endOfFrame)) c.Advance();
		}

		static void ApplyInput() {
			Input.s_Touches = s_NextTouches ?? new Touch[0];
			s_NextTouches = null;
			Input.s_Keys.UnionWith(s_NextKeys);
			s_NextKeys.Clear();
			if (s_NextMouse) {
				Input.s_MousePosition = s_MousePos;
				Input.s_MouseDown = s_MouseDown;
				Input.s_MouseHeld = s_MouseHeld;
				Input.s_MouseUp = s_MouseUp;
				s_NextMouse = false;
			} else if (Input.s_Touches.Length > 0) {
				// As on a device, the first touch also drives the mouse.
				Touch t = Input.s_Touches[0];
				Input.s_MousePosition = t.position;
				Input.s_MouseDown = t.phase == TouchPhase.Began;
				Input.s_MouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
				Input.s_MouseHeld = !Input.s_MouseUp;
			}
		}

		static void ClearInput() {
			Input.s_Touches = new Touch[0];
			Input.s_Keys.Clear();
			Input.s_MouseDown = Input.s_MouseHeld = Input.s_MouseUp = false;
		}

		/// <summary>OnApplicationPause(paused) to every active, enabled behaviour.</summary>
		public static void SendApplicationPause(bool paused) {
			foreach (MonoBehaviour mb in Messages.Live()) if (Messages.Runs(mb)) Messages.Send(mb, "OnApplicationPause", paused);
		}

		/// <summary>Every live scene object, roots and children.</summary>
		public static IEnumerable<GameObject> AllObjects { get { return Scene.objects.ToArray(); } }

		/// <summary>The open keyboard gets text and status Done.</summary>
		public static void FinishKeyboard(string text) {
			if (s_Keyboard == null) return;
			s_Keyboard.text = text;
			s_Keyboard.status = TouchScreenKeyboard.Status.Done;
		}
	}
}
