// Stand-ins for the Android parts of the libraries MainActivity starts: Xamarin.Essentials'
// Platform.Init (keeps the current activity), FFImageLoading's CachedImageRenderer.Init and MSAL's
// AuthenticationContinuationHelper (hands another activity's result to a waiting sign-in).
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        /// <summary>Registers CachedImage's Android renderer; the text screen draws no images, so there is none.</summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Microsoft.Identity.Client
{
    public static class AuthenticationContinuationHelper
    {
        /// <summary>
        /// MSAL completes a sign-in waiting on its browser activity with that activity's result.
        /// The MSAL stand-in signs in on a Forms page, not in another activity, so no sign-in ever
        /// waits here and a result is dropped, as MSAL drops one it has no request for.
        /// </summary>
        public static void SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
