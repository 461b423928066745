// Stand-in for Android's runtime permission prompt and its record of granted permissions, kept in
// $HOME/.zalviren/permissions.json so a grant outlives a restart, as on the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace ZalviRen.Phone
{
    /// <summary>
    /// Grants are only ever added, since this store has no way to take one back, while on Android
    /// the user can revoke a permission in Settings.
    /// </summary>
    public static class PermissionStore
    {
        private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalviren", "permissions.json");

        private static List<string> Load()
        {
            return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<string>>(File.ReadAllText(FilePath)) : new List<string>();
        }

        public static bool IsGranted(string permission) => Load().Contains(permission);

        public static void Grant(string permission)
        {
            var granted = Load();
            if (granted.Contains(permission))
                return;
            granted.Add(permission);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(granted));
        }
    }

    /// <summary>"Allow APP to ...?" with Allow and Deny; back denies.</summary>
    public class PermissionPrompt : IPhoneWindow
    {
        private readonly Action<bool> answered;

        public PermissionPrompt(string permission, Action<bool> answered)
        {
            this.answered = answered;
            Message = "Allow " + PhoneSystem.AppLabel + " to " + Describe(permission) + "?";
        }

        private static string Describe(string permission)
        {
            string name = permission.Substring(permission.LastIndexOf('.') + 1).ToLowerInvariant();
            if (name.Contains("location"))
                return "access this device's location";
            if (name.Contains("camera"))
                return "take pictures and record video";
            return "use " + name.Replace('_', ' ');
        }

        public string Title => "Permission";
        public string Message { get; }
        public IReadOnlyList<string> Items => new string[0];
        public IReadOnlyList<string> Buttons => new[] { "Allow", "Deny" };
        public Android.Widget.EditText Input => null;

        public bool Tap(string text)
        {
            bool allow = string.Equals(text, "Allow", StringComparison.OrdinalIgnoreCase);
            if (!allow && !string.Equals(text, "Deny", StringComparison.OrdinalIgnoreCase))
                return false;
            Answer(allow);
            return true;
        }

        public void Back() => Answer(false);

        private void Answer(bool allow)
        {
            PhoneSystem.RemoveWindow(this);
            answered(allow);
        }
    }
}
