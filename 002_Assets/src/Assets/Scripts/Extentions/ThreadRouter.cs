/*
 * Lets other threads queue actions that a ThreadRouter component's Update then runs on Unity's
 * main thread.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Extentions
{
	public class ThreadRouter : MonoBehaviour
	{
		private static readonly List<System.Action> _unityThreadReadyCallbacks = new List<System.Action>();

		public ThreadRouter()
		{
		}

		private void Update()
		{
			System.Action[] callbacks;
			lock (_unityThreadReadyCallbacks)
			{
				// Copies and clears under the lock, then runs the copy outside it. A callback that
				// queues more work therefore lands in the next frame instead of altering the list
				// being run.
				callbacks = _unityThreadReadyCallbacks.ToArray();
				_unityThreadReadyCallbacks.Clear();
			}
			foreach (var callback in callbacks)
			{
				callback.SafeInvoke();
			}
		}

		public static void RouteCallbackToUnityThread(System.Action callback)
		{
			lock (_unityThreadReadyCallbacks)
			{
				_unityThreadReadyCallbacks.Add(callback);
			}
		}
	}
}
