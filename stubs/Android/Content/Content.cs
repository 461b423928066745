// Stand-in for Android.Content: Context (package name and manager read from the app's
// AndroidManifest.xml beside the program), Intent and DialogClickEventArgs.
using System;
using Android.Content.PM;

namespace Android.Content
{
    public class Context
    {
        public string PackageName => PackageManager.Manifest.Root.Attribute("package")?.Value;

        public PackageManager PackageManager { get; } = new PackageManager();
    }

    /// <summary>What one activity hands another (here only passed through to MSAL's helper).</summary>
    public class Intent
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
