// Stand-in for the Android device side of runtime permissions (checkSelfPermission, requestPermissions, the app's settings page): keeps what is asked and answers as its setting says.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AndroidDevice
{
	public static class Permissions
	{
		/// <summary>Setting: the answer the user gives in the system permission dialog.</summary>
		public static bool UserGrants = true;

		public static readonly HashSet<string> Granted = new HashSet<string>();
		public static readonly HashSet<string> Denied = new HashSet<string>();
		/// <summary>Every permission asked for, in order.</summary>
		public static readonly List<string> Requested = new List<string>();
		public static int AppSettingsOpened;

		public static bool IsGranted(string permission)
		{
			return Granted.Contains(permission);
		}

		/// <summary>As Android: true once the user has denied the permission in the dialog.</summary>
		public static bool ShouldShowRequestPermissionRationale(string permission)
		{
			return Denied.Contains(permission);
		}

		public static void RequestPermissions(string[] permissions, Action<string[], bool[]> onResult)
		{
			foreach (var permission in permissions)
			{
				Requested.Add(permission);
				if (Granted.Contains(permission))
					continue;
				(UserGrants ? Granted : Denied).Add(permission);
				(UserGrants ? Denied : Granted).Remove(permission);
			}
			onResult(permissions, permissions.Select(IsGranted).ToArray());
		}

		public static void OpenAppSettings()
		{
			AppSettingsOpened++;
		}
	}
}
