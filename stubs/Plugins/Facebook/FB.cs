// Stand-in for the Facebook SDK for Unity: signs in the user named in Resources/FacebookSettings.json, with the friends listed there.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		Texture2D Texture { get; }
	}

	public enum HttpMethod { GET }

	public static class FB
	{
		private sealed class Result : ILoginResult, IGraphResult
		{
			public string Error { get; set; }
			public bool Cancelled { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
			public Texture2D Texture { get; set; }
		}

		private static Settings.FacebookSettings _settings;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(Action onInitComplete = null)
		{
			_settings = Resources.Load<Settings.FacebookSettings>("FacebookSettings");
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		/// <summary>
		/// Does nothing in this stub, whereas the SDK reports an app activation event to Facebook.
		/// </summary>
		public static void ActivateApp() { }

		/// <summary>
		/// The permissions argument is ignored here, unlike the SDK, which asks the user to grant
		/// them.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			var result = new Result();
			if (!IsInitialized) result.Error = "FB.Init() has not been called";
			else if (_settings == null || string.IsNullOrEmpty(_settings.userId)) result.Error = "No Facebook user";
			else IsLoggedIn = true;
			callback?.Invoke(result);
		}

		/// <summary>Graph API: "me", "me/friends" and "{id}/picture".</summary>
		public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
		{
			var result = new Result();
			var path = query.Split('?')[0].Trim('/');
			if (!IsLoggedIn) result.Error = "Not logged in";
			else if (path == "me") result.ResultDictionary = Profile(_settings.userId, _settings.userName);
			else if (path == "me/friends")
				result.ResultDictionary = new Dictionary<string, object>
				{
					{ "data", (_settings.friends ?? new List<Settings.FacebookSettings.Friend>()).Select(f => (object)Profile(f.id, f.name)).ToList() }
				};
			else if (path.EndsWith("/picture")) result.Texture = new Texture2D(1, 1) { name = path };
			else result.Error = "Unknown query " + query;
			callback?.Invoke(result);
		}

		/// <summary>
		/// Drops the event in this stub, while the SDK sends it to Facebook's app analytics.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

		private static Dictionary<string, object> Profile(string id, string name) =>
			new Dictionary<string, object> { { "id", id }, { "name", name } };
	}
}

namespace Facebook.Unity.Settings
{
	public class FacebookSettings : ScriptableObject
	{
		[Serializable]
		public class Friend
		{
			public string id;
			public string name;
		}

		public string userId;
		public string userName;
		public List<Friend> friends;
	}
}
