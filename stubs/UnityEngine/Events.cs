// Stand-in of the Unity engine API: UnityEngine.Events (UnityEvent, UnityAction).
using System;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Runtime listeners only (inspector-set ones are scene data); Invoke calls them in the order added.
	/// They are kept in one delegate, so Instantiate's copy starts without them, as in Unity.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		protected Delegate Calls;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Calls = Delegate.Combine(Calls, call);
		public void RemoveListener(UnityAction call) => Calls = Delegate.Remove(Calls, call);
		public void Invoke() => ((UnityAction)Calls)?.Invoke();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0) => ((UnityAction<T0>)Calls)?.Invoke(arg0);
	}
}
