// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: installs the platform services Forms
// needs on the phone (main thread, timers, ticker, named sizes, opening URIs, device info and
// idiom, system styles) and registers the [assembly: Dependency] implementations of the loaded
// assemblies, as Forms does on Android.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using ZalviRen.Phone;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            // Always left to right here, while Forms.Init on Android takes the direction from the
            // activity's configured layout direction.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, PhoneResourcesProvider>();
            // Scans the loaded assemblies for export attributes (this phone has no renderers, only
            // fonts) and, with them, for [assembly: Dependency] implementations.
            Registrar.RegisterAll(new[] { typeof(ExportFontAttribute) });
            IsInitialized = true;
        }

        private class PhonePlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always light here, while Forms on Android reports dark when the system's night mode
            /// is on.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public System.Reflection.Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }

            /// <summary>Android's default text sizes.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>No network here: only files can be read.</summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // Only the URI's local path is opened, as a file, and the cancellation token is
                // ignored, while Forms on Android fetches the URI over HTTP.
                return Task.FromResult<Stream>(File.OpenRead(uri.LocalPath));
            }

            /// <summary>
            /// Throws on every call, while Forms on Android hands back the application's isolated
            /// storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this phone");

            public void OpenUriAction(Uri uri) => MainThread.Post(() => PhoneSystem.OpenUri(uri));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainThread.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => PhoneSystem.CurrentActivity?.Finish();

            /// <summary>Nothing is drawn, so native views take no room.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>The phone has animations turned off: Forms animations jump to their end.</summary>
        private class PhoneTicker : Ticker
        {
            private Timer timer;

            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        /// <summary>A 1080 x 1920 phone at 3x: 360 x 640 device-independent units.</summary>
        private class PhoneDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        /// <summary>Device.Styles as the Android platform provides them.</summary>
        private class PhoneResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                    [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                    [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                    [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
                    [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Medium),
                    [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small)
                };
            }

            private static Style LabelStyle(NamedSize size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
                return style;
            }
        }
    }
}
