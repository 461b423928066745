// Stand-in for Android.Content.PM: ConfigChanges, ScreenOrientation, Permission and the
// PackageManager's package info, whose version comes from the app's AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        None = 0
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>The installed app's manifest: AndroidManifest.xml beside the program.</summary>
        internal static XDocument Manifest => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));

        /// <summary>
        /// Both arguments are ignored, so any package name gives this app's version, while Android
        /// throws NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo
            {
                VersionName = Manifest.Root.Attribute(XName.Get("versionName", AndroidNs))?.Value
            };
        }
    }
}
