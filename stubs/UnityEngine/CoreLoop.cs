// Stand-in of the Unity engine API: the player loop (lifecycle messages, frames, coroutines, Invoke, Destroy) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
	}

	/// <summary>Finds and calls the engine messages (Awake, Start, Update, OnTriggerEnter2D, ...) by name, as Unity does.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> Cache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (Cache.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && (argCount < 0 || x.GetParameters().Length == argCount));
				if (m != null) break;
			}
			return Cache[key] = m;
		}

		/// <summary>Calls a message with no argument; false when the object has none.</summary>
		internal static bool Call(object target, string name)
		{
			var m = Find(target.GetType(), name, 0);
			if (m == null) return false;
			Run(target, m, null);
			return true;
		}

		/// <summary>Calls a message with one argument, or without it when the method takes none.</summary>
		internal static bool Send(object target, string name, object arg)
		{
			var m = Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0);
			if (m == null) return false;
			Run(target, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			return true;
		}

		static void Run(object target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return;
			}
			if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _until = -1f;
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public float waitTime { get; set; }
		public override bool keepWaiting
		{
			get
			{
				if (_until < 0f) _until = Time.unscaledTime + waitTime;
				if (Time.unscaledTime < _until) return true;
				_until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => !_predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => _predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every operation here counts as finished from the start, unlike Unity, where isDone turns
		/// true only when the work ends and progress climbs between 0 and 1.
		/// </summary>
		public bool isDone { get; internal set; } = true;
		public float progress => isDone ? 1f : 0f;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal int YieldFrame;
		internal float ResumeTime;
		internal bool Done;
	}

	/// <summary>
	/// The host's side of the player loop: what Unity itself drives. <see cref="Step"/> runs one frame,
	/// <see cref="Reset"/> ends the session (every object destroyed, Time and Input back to their start).
	/// </summary>
	public static class EngineLoop
	{
		static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float time)> Invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> Destroys = new List<(Object, float)>();
		static float _fixedAccumulator;

		internal static void Register(GameObject go) => Objects.Add(go);
		internal static IEnumerable<GameObject> AllGameObjects() => Objects.Where(g => !g.IsDestroyed).ToArray();

		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			var found = new List<Object>();
			foreach (var go in AllGameObjects())
			{
				if (go.InAsset || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.Components.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)));
			}
			return found.ToArray();
		}

		static IEnumerable<Behaviour> LiveBehaviours() =>
			AllGameObjects().Where(g => g.activeInHierarchy && !g.InAsset)
				.SelectMany(g => g.Components.OfType<MonoBehaviour>().ToArray())
				.Where(b => !b.IsDestroyed && b.enabled && b.Awoken).ToArray();

		/// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
		public static void Step(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledTime += deltaTime;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (var b in LiveBehaviours())
				if (!b.Started && !b.IsDestroyed && b.isActiveAndEnabled)
				{
					b.Started = true;
					Messages.Call(b, "Start");
				}

			var frameDelta = Time.deltaTime;
			_fixedAccumulator += frameDelta;
			// At most five fixed steps run per frame, and a larger remainder is dropped below;
			// Unity bounds the catch-up by Time.maximumDeltaTime instead. Example: a 0.25 s frame
			// with the 0.02 default and an empty accumulator runs five steps, leaves 0.15 and
			// resets it to 0.
			for (int i = 0; i < 5 && Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime; i++)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				// Only deltaTime changes during fixed steps; Time.time keeps the frame's value,
				// whereas Unity reports the fixed-step clock, Time.fixedTime, inside FixedUpdate.
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
			}
			if (_fixedAccumulator > Time.fixedDeltaTime) _fixedAccumulator = 0f;
			Time.deltaTime = frameDelta;

			Each("Update");
			RunInvokes();
			Resume(c => !(c.Waiting is WaitForEndOfFrame));
			Each("LateUpdate");
			Resume(c => c.Waiting is WaitForEndOfFrame);
			Input.EndFrame();
			RunDestroys(false);
		}

		static void Each(string message)
		{
			foreach (var b in LiveBehaviours())
				if (!b.IsDestroyed && b.isActiveAndEnabled && b.Started) Messages.Call(b, message);
		}

		/// <summary>Destroys every object and clears the loop, Time and Input: a fresh session.</summary>
		public static void Reset()
		{
			foreach (var go in Objects.ToArray())
				if (!go.IsDestroyed && go.transform.parent == null && !go.IsAsset) DestroyNow(go); // assets outlive a session, as in Unity
			Objects.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Destroys.Clear();
			_fixedAccumulator = 0f;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Time.frameCount = 0;
			Input.ClearTouches();
			SceneManagement.SceneManager.ResetScenes();
		}

		// ----- lifecycle -----

		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b) || b.Awoken) return;
			b.Awoken = true;
			if (b is MonoBehaviour) Messages.Call(b, "Awake");
			SyncEnabled(b);
		}

		/// <summary>Sends OnEnable when a behaviour becomes enabled and active, OnDisable when it stops being so.</summary>
		internal static void SyncEnabled(Behaviour b)
		{
			bool enabled = !b.IsDestroyed && b.enabled && b.gameObject.activeInHierarchy;
			if (enabled == b.EnableSent) return;
			b.EnableSent = enabled;
			if (b is MonoBehaviour) Messages.Call(b, enabled ? "OnEnable" : "OnDisable");
		}

		/// <summary>Sends Awake/OnEnable or OnDisable through a hierarchy whose active state may have changed.</summary>
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			if (go.activeInHierarchy == wasActive || go.InAsset) return;
			Walk(go.transform);
		}

		static void Walk(Transform t)
		{
			var go = t.gameObject;
			foreach (var c in go.Components.ToArray())
			{
				if (!(c is Behaviour b) || b.IsDestroyed) continue;
				if (!b.Awoken)
				{
					if (go.activeInHierarchy) Awaken(b);
					continue;
				}
				SyncEnabled(b);
				if (!go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (var child in t.Children.ToArray()) Walk(child);
		}

		internal static void ScheduleDestroy(Object obj, float t) => Destroys.Add((obj, Time.time + t));

		static void RunDestroys(bool all)
		{
			foreach (var d in Destroys.ToArray())
				if (all || d.time <= Time.time)
				{
					Destroys.Remove(d);
					DestroyNow(d.obj);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.Components.ToArray()) DestroyComponent(c);
				go.transform.DetachFromParent();
				go.IsDestroyed = true;
				Objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				DestroyComponent(c);
				c.gameObject.Components.Remove(c);
			}
			else obj.IsDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.IsDestroyed) return;
			if (c is MonoBehaviour b)
			{
				if (b.EnableSent)
				{
					b.EnableSent = false;
					Messages.Call(b, "OnDisable");
				}
				if (b.Awoken) Messages.Call(b, "OnDestroy");
				StopCoroutines(b);
				CancelInvokes(b);
			}
			c.IsDestroyed = true;
		}

		// ----- coroutines -----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var c = new Coroutine { Owner = owner, Routine = routine };
			c.Stack.Push(routine);
			Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var c in Coroutines.Where(x => x.Owner == owner && x.Routine == routine).ToArray()) Stop(c);
		}

		internal static void StopCoroutine(Coroutine c)
		{
			if (c != null) Stop(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in Coroutines.Where(x => ReferenceEquals(x.Owner, owner)).ToArray()) Stop(c);
		}

		static void Stop(Coroutine c)
		{
			c.Done = true;
			Coroutines.Remove(c);
		}

		static void Resume(Func<Coroutine, bool> phase)
		{
			foreach (var c in Coroutines.ToArray())
				if (!c.Done && phase(c) && Ready(c)) Advance(c);
		}

		static bool Ready(Coroutine c)
		{
			switch (c.Waiting)
			{
				case null: return Time.frameCount > c.YieldFrame;
				case WaitForSeconds _: return Time.time >= c.ResumeTime;
				case Coroutine other: return other.Done;
				case AsyncOperation op: return op.isDone;
				// Any other yielded value counts as ready at the next resume pass, which can come
				// later in the same frame: a routine started in Update that yields 5 resumes in
				// the pass right after Update. Unity waits one frame for such values.
				default: return true;
			}
		}

		static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				if (c.Owner == null) { Stop(c); return; }
				var top = c.Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(c);
					return;
				}
				if (!more)
				{
					c.Stack.Pop();
					if (c.Stack.Count == 0) { Stop(c); return; }
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator nested)
				{
					c.Stack.Push(nested);
					continue;
				}
				c.Waiting = current;
				c.YieldFrame = Time.frameCount;
				if (current is WaitForSeconds w) c.ResumeTime = Time.time + w.Seconds;
				return;
			}
		}

		// ----- Invoke -----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time) => Invokes.Add((owner, method, Time.time + time));

		static void CancelInvokes(MonoBehaviour owner) => Invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));

		static void RunInvokes()
		{
			foreach (var inv in Invokes.ToArray())
			{
				if (inv.time > Time.time || !Invokes.Contains(inv)) continue;
				Invokes.Remove(inv);
				if (inv.owner == null) continue;
				if (inv.owner.gameObject.activeInHierarchy) Messages.Call(inv.owner, inv.method);
			}
		}
	}
}
