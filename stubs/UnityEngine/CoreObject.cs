// Stand-in of the Unity engine API: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		internal bool IsDestroyed;

		public string name { get; set; }

		public static implicit operator bool(Object o) => !IsNull(o);

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
		public override int GetHashCode() => _id;
		public override string ToString() => $"{name} ({GetType().FullName})";

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
			(T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Cloner.Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
			(T)Cloner.Instantiate(original, parent, true, position, rotation);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			// Only GameObjects and components go through the engine loop's schedule. Any other
			// object counts as destroyed at once and the delay t is ignored, whereas Unity defers
			// every destruction at least until the end of the current frame's update.
			if (obj is GameObject || obj is Component) EngineLoop.ScheduleDestroy(obj, t);
			else obj.IsDestroyed = true;
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// For an object that is not a root, this stub keeps its whole root hierarchy. Unity
			// keeps only root GameObjects; for anything else it logs a warning and keeps nothing.
			if (go != null) go.transform.root.gameObject.DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindObjects(typeof(T), false).Cast<T>().ToArray();
	}

	public class ScriptableObject : Object
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		internal bool ActiveSelfFlag = true;
		internal bool IsAsset;      // a prefab held by an asset: no lifecycle until it is instantiated
		internal bool DontDestroy;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.Attach(this);
			Components.Add(transform);
			EngineLoop.Register(this);
			foreach (var t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => ActiveSelfFlag;
		public bool activeInHierarchy => ActiveSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (ActiveSelfFlag == value) return;
			bool was = activeInHierarchy;
			ActiveSelfFlag = value;
			EngineLoop.ActiveChanged(this, was);
		}

		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => AddComponent(type, true);

		/// <summary>A prefab read from an asset is loaded as it was saved: no RequireComponent additions.</summary>
		internal Component AddComponent(Type type, bool addRequired)
		{
			// Only the first type of each RequireComponent is added here. Unity also adds the
			// second and third types the attribute names (m_Type1 and m_Type2).
			foreach (RequireComponent r in addRequired ? type.GetCustomAttributes(typeof(RequireComponent), true) : new object[0])
				if (!typeof(Transform).IsAssignableFrom(r.m_Type0) && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			Components.Add(c);
			if (activeInHierarchy && !InAsset) EngineLoop.Awaken(c);
			return c;
		}

		internal bool InAsset => IsAsset || (transform.parent != null && transform.parent.gameObject.InAsset);

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
		public T[] GetComponents<T>() => Components.Where(c => c is T && !c.IsDestroyed).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (var c in Components.ToArray())
				if (c is MonoBehaviour && !c.IsDestroyed) received |= Messages.Send(c, methodName, value);
			if (!received)
				Debug.LogError($"SendMessage {methodName} has no receiver! ({name})");
		}
		/// <summary>
		/// The name is matched whole here, so a path such as "Parent/Child" finds nothing. Unity
		/// walks a name that contains '/' as a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) =>
			EngineLoop.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && !g.InAsset && g.name == name);
	}

	public class Component : Object
	{
		GameObject _gameObject;

		internal virtual void Attach(GameObject go) { _gameObject = go; }

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;
		public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
		public new string name { get => _gameObject.name; set => _gameObject.name = value; }

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeSelf) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (var child in t.Children.ToArray()) Collect(child, includeInactive, list);
		}

		public bool CompareTag(string t) => _gameObject.CompareTag(t);
		public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (gameObject != null && Awoken && !gameObject.InAsset) EngineLoop.SyncEnabled(this);
			}
		}
		internal bool Awoken;
		internal bool EnableSent;   // OnEnable was sent and OnDisable not yet
		internal bool Started;
		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Messages.Find(GetType(), methodName, 0).Invoke(this, null));
		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);
		public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
	}
}
