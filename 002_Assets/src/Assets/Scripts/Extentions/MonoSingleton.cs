/*
 * Gives a MonoBehaviour subclass one shared instance. Instance finds one in the scene or adds the
 * component to a new GameObject. Awake registers the first instance to wake and destroys later
 * duplicate components.
 */
using UnityEngine;

namespace Assets.Scripts.Extentions
{
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					var checkInstances = FindObjectsOfType<T>();
					if (checkInstances.Length > 0)
					{
						foreach (var inst in checkInstances)
						{
							if (_instance == null && inst != null)
							{
								_instance = checkInstances[0];
							}
							else
							{
								Destroy(inst);
							}
						}
					}
					else
					{
						var go = new GameObject(typeof(T).Name);
						_instance = go.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		Transform GetRootTransform(Transform targetTransform)
		{
			return targetTransform.parent == null ? targetTransform : GetRootTransform(targetTransform.parent);
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
				// Applied to the topmost ancestor, because Unity keeps only root objects across
				// scene loads.
				DontDestroyOnLoad(GetRootTransform(transform)); 
			}
			else if(_instance != this)
			{
				Destroy(this);
			}
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
