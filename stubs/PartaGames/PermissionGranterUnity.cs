// Stand-in for the Android permission plug-in: every permission is granted, unless the
// DENY_PERMISSIONS setting is set, and no rationale is ever due.
using System;

namespace PartaGames.Android
{
    public static class PermissionGranterUnity
    {
        public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";

        public static bool IsPermissionGranted(string permission)
        {
            return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DENY_PERMISSIONS"));
        }

        public static bool ShouldShowRequestPermissionRationale(string permission)
        {
            return false;
        }

        public static void GrantPermission(string permission, Action<string, bool> callback)
        {
            callback(permission, IsPermissionGranted(permission));
        }

        public static void GrantPermissions(string[] permissions, Action<string, bool> callback)
        {
            foreach (string permission in permissions)
                GrantPermission(permission, callback);
        }
    }
}
