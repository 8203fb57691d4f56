/*
 * Lazily loads a ScriptableObject from Resources under its type name on first Instance access and
 * calls OnInstantiation once on success. If no asset exists, it logs an error and returns null,
 * retrying on each later access.
 */
using UnityEngine;

namespace Assets.Scripts.Extentions
{
	public abstract class SingletonResourcesAsset<T> : ScriptableObject where T : ScriptableObject
	{
		static T _instance;
		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = Resources.Load<T>(AssetName);
					if (_instance == null)
					{
						Debug.LogErrorFormat("Asset {0} not found!", AssetName);
					}
					else if (_instance is SingletonResourcesAsset<T>)
					{
						((SingletonResourcesAsset<T>)(object)_instance).OnInstantiation();
					}
				}
				return _instance;
			}
		}

		protected virtual void OnInstantiation()
		{
			
		}

		private static string AssetName
		{
			get
			{
				return typeof (T).Name;
			}
		}
	}
}
