using System;
using System.IO;
using Android.Content.PM;
using ZalviRen.VLP.Config;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.Config))]
namespace ZalviRen.VLP.Droid
{
    /// <summary>
    /// Android's platform settings. Inflating a heavy page takes long enough on Android that a
    /// loading view is shown first, so the delays are positive.
    /// </summary>
    public class Config : IConfig
    {
        public int DelayBeforeInflatingHeavyViews => 100;

        public int DelayBeforeInflatingHeavyActivities => 100;

        public int DelayBeforeNavigationPaneSwitching => 150;

        /// <summary>Screen width in device-independent units.</summary>
        public int DeviceWidth => (int)Xamarin.Forms.Device.Info.ScaledScreenSize.Width;

        /// <summary>The head's Assets folder, ending with a slash.</summary>
        public string BaseAssetsPath => new Uri(Path.Combine(AppContext.BaseDirectory, "Assets") + "/").AbsoluteUri;

        /// <summary>The versionName of the app's manifest.</summary>
        public string Version
        {
            get
            {
                var context = Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.None).VersionName;
            }
        }
    }
}
