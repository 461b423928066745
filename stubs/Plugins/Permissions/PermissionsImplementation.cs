// Stand-in for Plugin.Permissions' Android PermissionsImplementation. It asks Android through two
// hooks that the Android stand-in sets: PlatformCheck (the activity's CheckSelfPermission, by
// manifest name) and PlatformRequest (the activity's RequestPermissions). The activity's
// OnRequestPermissionsResult, which MainActivity forwards here, completes the pending request.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public const int RequestCode = 25;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>True when the manifest permission is granted.</summary>
        public static Func<string, bool> PlatformCheck;

        /// <summary>Asks the user for the manifest permissions under the request code.</summary>
        public static Action<string[], int> PlatformRequest;

        private TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
        private Permission[] pendingPermissions;

        static string ManifestName(Permission permission)
        {
            return permission == Permission.Camera
                ? "android.permission.CAMERA"
                : "android.permission.ACCESS_FINE_LOCATION";
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(PlatformCheck(ManifestName(permission)) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingPermissions = permissions;
            var names = new string[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                names[i] = ManifestName(permissions[i]);
            }
            PlatformRequest(names, RequestCode);
            return pending.Task;
        }

        /// <summary>
        /// grantResults are Android.Content.PM.Permission values; a permission left out of the
        /// answer counts as denied.
        /// </summary>
        public void OnRequestPermissionsResult<T>(int requestCode, string[] permissions, T[] grantResults) where T : struct, Enum
        {
            if (requestCode != RequestCode || pending == null)
            {
                return;
            }
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in pendingPermissions)
            {
                int index = Array.IndexOf(permissions, ManifestName(permission));
                results[permission] = index >= 0 && grantResults[index].ToString() == "Granted"
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }
            var request = pending;
            pending = null;
            request.SetResult(results);
        }
    }
}
