// Stand-in for the Unity engine: object model and messages (headless, no rendering). Object with
// destroyed-equals-null, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Instantiate
// (prefab factory or deep clone), deferred Destroy, and the lifecycle messages sent by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model headlessly: every game object joins a shared scene list, a
	/// destroyed object compares equal to null, and Destroy only queues objects until the scene's
	/// flush runs. Lifecycle messages such as Awake, OnEnable, OnDisable and OnDestroy are found
	/// and invoked by reflection when objects are added, activated, enabled, deactivated or
	/// destroyed. Instantiate either rebuilds a registered prefab through its factory or
	/// deep-clones the hierarchy, then redirects references to the copies. Coroutines hold a stack
	/// of nested enumerators in a scene-wide list and resume according to what they last yielded.
	/// </summary>
	public class Object
	{
		static int s_NextId = 1;
		int m_Id = s_NextId++;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj) {
			if (!IsNull(obj) && !Scene.pendingDestroy.Contains(obj)) Scene.pendingDestroy.Add(obj);
		}
		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub, so prefab assets are destroyed
		/// like scene objects; Unity refuses to destroy an asset unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) obj.DestroyNow(); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>There is one scene that is never unloaded, so this keeps nothing extra.</summary>
		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) {
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_Components) {
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) return c;
				}
			}
			return null;
		}

		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) {
			return Clone(original, (GameObject go) => {
				if (parent != null) go.transform.SetParent(parent, instantiateInWorldSpace);
			});
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Instantiate(original, position, rotation, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) {
			return Clone(original, (GameObject go) => {
				if (parent != null) go.transform.SetParent(parent, false);
				go.transform.position = position;
				go.transform.rotation = rotation;
			});
		}

		/// <summary>
		/// A prefab from EngineHost.RegisterPrefab is built anew by its factory; anything else is deep-cloned.
		/// The copy is placed while inactive, named "NAME(Clone)", then activated, so Awake/OnEnable run here.
		/// </summary>
		static Object Clone(Object original, Action<GameObject> place) {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null) {
				// A non-GameObject original, such as a ScriptableObject, gets only a shallow
				// memberwise copy in this stub, so lists and other reference fields stay shared
				// with the original; Unity copies its serialized fields.
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Id = s_NextId++;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone;
			bool active;
			var map = new Dictionary<Object, Object>();
			if (srcGo.m_Factory != null) {
				clone = EngineHost.Build(srcGo.m_Factory);
				clone.SetActiveSilently(false);
				active = true;
				MapByStructure(srcGo, clone, map);
			} else {
				active = srcGo.activeSelf;
				clone = DeepClone(srcGo, null, map);
				foreach (KeyValuePair<Object, Object> kv in map) {
					if (kv.Value is Component && !(kv.Value is Transform)) RemapFields((Component)kv.Value, map);
				}
			}
			clone.name = srcGo.name + "(Clone)";
			foreach (MonoBehaviour mb in clone.GetComponentsInChildren<MonoBehaviour>(true)) EmptyLists(mb);
			place(clone);
			clone.SetActive(active);
			if (original is GameObject) return clone;
			Object mapped;
			return map.TryGetValue(original, out mapped) ? mapped : clone.GetComponent(original.GetType());
		}

		static GameObject DeepClone(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, src.transform.GetType());
			go.SetActiveSilently(parent == null ? false : src.activeSelf);
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			map[src] = go;
			Transform t = go.transform;
			Transform st = src.transform;
			CopyFields(st, t, typeof(Transform));
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null) t.SetParent(parent, false);
			map[st] = t;
			foreach (Component c in src.m_Components) {
				if (c is Transform) continue;
				Component copy = (Component)c.MemberwiseClone();
				copy.ResetForClone(go);
				go.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.m_Children.ToArray()) DeepClone(child.gameObject, t, map);
			return go;
		}

		// Copies the fields declared below 'stop' (e.g. a RectTransform's own fields).
		static void CopyFields(object from, object to, Type stop) {
			for (Type ty = from.GetType(); ty != null && ty != stop; ty = ty.BaseType) {
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, f.GetValue(from));
			}
		}

		static void MapByStructure(GameObject a, GameObject b, Dictionary<Object, Object> map) {
			map[a] = b;
			for (int i = 0; i < a.m_Components.Count && i < b.m_Components.Count; i++) map[a.m_Components[i]] = b.m_Components[i];
			for (int i = 0; i < a.transform.childCount && i < b.transform.childCount; i++)
				MapByStructure(a.transform.GetChild(i).gameObject, b.transform.GetChild(i).gameObject, map);
		}

		// As the serializer leaves an instantiated script: a serialized array or List field is never null.
		static void EmptyLists(MonoBehaviour c) {
			for (Type ty = c.GetType(); ty != typeof(MonoBehaviour); ty = ty.BaseType) {
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.GetValue(c) != null || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			}
		}

		/// <summary>References into the cloned hierarchy point at the copies; containers are copied.</summary>
		static void RemapFields(Component c, Dictionary<Object, Object> map) {
			for (Type ty = c.GetType(); ty != null && ty != typeof(Component); ty = ty.BaseType) {
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
					object v = f.GetValue(c);
					object nv = RemapValue(v, map);
					if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
				}
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : v; }
			Events.UnityEventBase ev = v as Events.UnityEventBase;
			if (ev != null) return ev.CloneFor(map);
			Array arr = v as Array;
			if (arr != null) {
				Array copy = (Array)arr.Clone();
				if (arr.Rank == 1)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in src) copy.Add(RemapValue(e, map));
				return copy;
			}
			return v;
		}
	}

	/// <summary>The live scene: every game object that is not a prefab asset, plus the frame's pending work.</summary>
	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static bool inEndOfFrame;
		/// <summary>Above zero while a prefab factory runs: the objects it builds get no messages until activated.</summary>
		internal static int building;

		internal static void FlushDestroy() {
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) if (o) o.DestroyNow();
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;
		internal Func<GameObject> m_Factory;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			Type transformType = typeof(Transform);
			foreach (Type t in components) if (typeof(Transform).IsAssignableFrom(t)) transformType = t;
			m_Transform = (Transform)Activator.CreateInstance(transformType, true);
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Scene.objects.Add(this);
			foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// A plain field that accepts any string in this stub; Unity's tag setter throws for a tag
		/// that is not defined.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Not range-checked in this stub; Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer;
		public bool isStatic;
		public bool activeSelf { get { return m_ActiveSelf; } }

		/// <summary>Active in a live scene: this object and every parent active. Prefab assets are never.</summary>
		public bool activeInHierarchy { get { return !m_Asset && activeInTree; } }
		internal bool activeInTree {
			get {
				for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!was && now) Messages.Activated(this);
			else if (was && !now) Messages.Deactivated(this);
		}
		internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			if (c is Transform) {
				((Transform)c).ReplaceTransform(m_Transform);
				return c;
			}
			m_Components.Add(c);
			c.OnAdded();
			if (activeInHierarchy) Messages.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && c) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var list = new List<T>();
			foreach (Component c in m_Components) if (c is T && c) list.Add((T)(object)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			var list = new List<T>();
			if (includeInactive || activeInTree) Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) {
			foreach (Component c in go.m_Components) if (c is T && c) list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children)
				if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>() {
			if (!activeInTree) return default(T);
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>An active object by name, or by path "A/B/C" (a leading '/' means from a root).</summary>
		public static GameObject Find(string name) {
			string[] parts = name.TrimStart('/').Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in Scene.objects) {
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while (i > 0 && t.m_Parent != null && t.m_Parent.name == parts[i - 1]) { t = t.m_Parent; i--; }
				if (i == 0 && (!rooted || t.m_Parent == null)) return go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined yields an empty array in this stub, unlike Unity, which
		/// throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			var list = new List<GameObject>();
			foreach (GameObject go in Scene.objects) if (go.activeInHierarchy && go.tag == tag) list.Add(go);
			return list.ToArray();
		}

		internal override void DestroyNow() {
			if (m_Destroyed) return;
			if (activeInHierarchy) Messages.Deactivated(this);
			if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			DestroyTree(this);
		}
		static void DestroyTree(GameObject go) {
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !go.m_Asset) Messages.Send(mb, "OnDestroy");
				c.Release();
			}
			Scene.objects.Remove(go);
			go.m_Destroyed = true;
		}

		/// <summary>Takes this tree out of the scene: a prefab asset, never updated or found.</summary>
		internal void MakeAsset() {
			m_Asset = true;
			Scene.objects.Remove(this);
			foreach (Transform child in m_Transform.m_Children) child.m_GameObject.MakeAsset();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
		internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }
		internal override void SetName(string value) { if (m_GameObject == null) base.SetName(value); else m_GameObject.name = value; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		internal virtual void OnAdded() { }
		internal virtual void ResetForClone(GameObject go) { m_GameObject = go; m_Destroyed = false; }
		internal virtual void Release() { m_Destroyed = true; }

		internal override void DestroyNow() {
			if (m_Destroyed || this is Transform) return;
			if (m_GameObject == null) { m_Destroyed = true; return; }
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null && m_GameObject.activeInHierarchy) {
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Send(mb, "OnDisable"); }
				if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
			}
			m_GameObject.m_Components.Remove(this);
			Release();
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && m_GameObject != null && m_GameObject.activeInHierarchy && mb.m_Awoken) {
					if (value && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Messages.Send(mb, "OnEnable"); }
					else if (!value && mb.m_OnEnabled) { mb.m_OnEnabled = false; Messages.Send(mb, "OnDisable"); }
				}
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_OnEnabled;

		internal override void ResetForClone(GameObject go) {
			base.ResetForClone(go);
			m_Awoken = m_Started = m_OnEnabled = false;
		}
		internal override void Release() {
			base.Release();
			StopAllCoroutines();
		}

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Runs the routine up to its first yield now, then once per frame as its yields allow.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (m_GameObject != null && !m_GameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Scene.coroutines.Add(co);
			co.Advance();
			return co;
		}
		public void StopAllCoroutines() {
			foreach (Coroutine c in Scene.coroutines.ToArray()) if (c.m_Owner == this) c.Stop();
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running routine: a stack of nested enumerators and what the top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		float m_ResumeTime;
		int m_ResumeFrame;
		bool m_EndOfFrame;
		Coroutine m_WaitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

		internal void Stop() { m_Done = true; Scene.coroutines.Remove(this); }

		/// <summary>Whether it may run now, in the frame's coroutine phase (endOfFrame false) or its end-of-frame phase.</summary>
		internal bool Ready(bool endOfFrame) {
			if (m_Done) return false;
			if (m_Owner.m_Destroyed || (m_Owner.m_GameObject != null && !m_Owner.m_GameObject.activeInHierarchy)) { Stop(); return false; }
			if (m_EndOfFrame != endOfFrame || Time.frameCount < m_ResumeFrame) return false;
			if (m_WaitFor != null && !m_WaitFor.m_Done) return false;
			return endOfFrame || Time.time >= m_ResumeTime;
		}

		internal void Advance() {
			m_WaitFor = null;
			m_ResumeTime = 0f;
			m_EndOfFrame = false;
			while (m_Stack.Count > 0) {
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Messages.Report(e); Stop(); return; }
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
				m_ResumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds) { m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds; m_ResumeFrame = Time.frameCount; }
				else if (y is WaitForEndOfFrame) { m_EndOfFrame = true; if (!Scene.inEndOfFrame) m_ResumeFrame = Time.frameCount; }
				else if (y is Coroutine) { m_WaitFor = (Coroutine)y; m_ResumeFrame = Time.frameCount; }
				return;
			}
			Stop();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	/// <summary>Sends the engine's messages by reflection (public or private methods, cached per type).</summary>
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static MethodInfo Find(Type type, string name) {
			Dictionary<string, MethodInfo> byName;
			if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType) {
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (mi.Name == name && !mi.IsGenericMethod) { m = mi; if (mi.GetParameters().Length == 0) break; }
				}
			}
			return byName[name] = m;
		}

		internal static void Send(MonoBehaviour mb, string name, params object[] args) {
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != args.Length) return;
			try {
				object r = m.Invoke(mb, args);
				if (r is IEnumerator && mb.isActiveAndEnabled) mb.StartCoroutine((IEnumerator)r);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}

		internal static void Report(Exception e) {
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e);
		}

		/// <summary>A component added to an object active in the hierarchy: Awake, then OnEnable.</summary>
		internal static void Added(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || Scene.building > 0) return;
			Wake(mb);
		}

		static void Wake(MonoBehaviour mb) {
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
			if (!mb.m_Destroyed && mb.enabled && !mb.m_OnEnabled && mb.m_GameObject.activeInHierarchy) {
				mb.m_OnEnabled = true;
				Send(mb, "OnEnable");
			}
		}

		/// <summary>The object became active in the hierarchy: Awake/OnEnable for it and its active children.</summary>
		internal static void Activated(GameObject go) {
			if (!go.activeInHierarchy || Scene.building > 0) return;
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Wake(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) Activated(child.m_GameObject);
		}

		/// <summary>The object left the hierarchy's active part: OnDisable, and its coroutines stop.</summary>
		internal static void Deactivated(GameObject go) {
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) Deactivated(child.m_GameObject);
			foreach (Component c in go.m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
				mb.StopAllCoroutines();
			}
		}

		internal static bool Runs(MonoBehaviour mb) { return mb && mb.isActiveAndEnabled; }

		/// <summary>Every behaviour in the scene that is enabled on an active object, in scene order.</summary>
		internal static List<MonoBehaviour> Live() {
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in Scene.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && mb.m_Awoken) list.Add(mb);
				}
			}
			return list;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase CloneFor(Dictionary<Object, Object> map);
	}

	/// <summary>Listeners called in the order added. A copy made by Instantiate points listeners whose target was cloned at the clone.</summary>
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }

		internal override UnityEventBase CloneFor(Dictionary<Object, Object> map) {
			var copy = (UnityEvent)MemberwiseClone();
			copy.m_Calls = new List<UnityAction>();
			foreach (UnityAction a in m_Calls) {
				Object target = a.Target as Object, mapped;
				if (!ReferenceEquals(target, null) && map.TryGetValue(target, out mapped))
					copy.m_Calls.Add((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, a.Method));
				else
					copy.m_Calls.Add(a);
			}
			return copy;
		}
	}
}
