// Stand-in for UnityEngine.Social / UnityEngine.SocialPlatforms: the local user signs in as named in Resources/LocalUserSettings.json; scores reported are accepted for the signed-in user and not kept.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}

	internal class LocalUserSettings : ScriptableObject
	{
		public string id;
		public string userName;
	}

	public class Local : ISocialPlatform
	{
		private sealed class LocalUser : ILocalUser
		{
			public string userName { get; set; }
			public string id { get; set; }
			public bool authenticated { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				var settings = Resources.Load<LocalUserSettings>("LocalUserSettings");
				// Unity's own Local platform always signs in. This stub signs in only when the
				// settings asset exists and has a non-empty id.
				authenticated = settings != null && !string.IsNullOrEmpty(settings.id);
				id = authenticated ? settings.id : null;
				userName = authenticated ? settings.userName : null;
				callback?.Invoke(authenticated);
			}
		}

		private readonly LocalUser _localUser = new LocalUser();

		public ILocalUser localUser => _localUser;

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback?.Invoke(_localUser.authenticated && !string.IsNullOrEmpty(board));
		}

		public void ShowLeaderboardUI() => Debug.Log("Social: leaderboard UI shown for " + _localUser.userName);
	}
}
