/*
 * Turns AndroidPermission values into Android permission names and forwards grant checks,
 * rationale queries, app settings and requests to the Permissions plugin class.
 */
using System;
using System.Linq;
using AndroidDevice;

namespace Assets.Scripts.Services.RuntimePermissions
{
    public static class RuntimePermissionsHandler
    {
        private static string GetName(AndroidPermission permission)
        {
            // Enum ToString gives the member name, so WRITE_EXTERNAL_STORAGE becomes
            // android.permission.WRITE_EXTERNAL_STORAGE; members must match the Android names
            // exactly.
            return "android.permission." + permission;
        }

        public static bool IsPermissionGranted(AndroidPermission permission)
        {
            return Permissions.IsGranted(GetName(permission));
        }

        public static bool ShowPermissionsExplanation(AndroidPermission permission)
        {
            return Permissions.ShouldShowRequestPermissionRationale(GetName(permission));
        }

        public static void ShowAppSettings()
        {
            Permissions.OpenAppSettings();
        }

        public static void GrantPermissions(AndroidPermission[] permissions, Action<bool> onResult)
        {
            foreach (var permission in permissions)
            {
                // Each permission is marked as requested before the dialog, whatever the answer
                // turns out to be.
                GameData.Permissions.SetPermissionRequested(permission);
            }

            // Reports true only if every result is true; an empty result list also gives true.
            Permissions.RequestPermissions(permissions.Select(GetName).ToArray(),
                (names, results) => onResult(results.All(result => result)));
        }

        public static void GrantPermission(AndroidPermission permission, Action<AndroidPermission, bool> onResult)
        {
            // Wraps one permission so the callback also learns which permission it answered.
            GrantPermissions(new[] {permission}, result => onResult(permission, result));
        }
    }
}
