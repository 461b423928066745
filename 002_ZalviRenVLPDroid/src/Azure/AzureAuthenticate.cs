/*
 * Registers an Android implementation of IAzureAuthenticate with the Xamarin.Forms dependency
 * service; its method clears the app's WebView cookies, picking the cookie API by Android version.
 */
using ZalviRen.VLP.Azure;
using Android.OS;
using Android.Webkit;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.Azure.AzureAuthenticate))]
namespace ZalviRen.VLP.Droid.Azure
{
    class AzureAuthenticate : IAzureAuthenticate
    {
        public void ClearWebViewCookies()
        {
            // From SDK 22 on, RemoveAllCookies with a null callback followed by Flush writes the
            // removal to storage directly.
            if ((int)Build.VERSION.SdkInt >= 22)
            {
                CookieManager.Instance.RemoveAllCookies(null);
                CookieManager.Instance.Flush();
            }
            else
            {
                // Below SDK 22, the CookieSyncManager is used instead, and Sync runs last to
                // persist the cleared store.
                var cookieSyncMngr = CookieSyncManager.CreateInstance(Android.App.Application.Context);
                cookieSyncMngr.StartSync();
                var cookieManager = CookieManager.Instance;
                cookieManager.RemoveAllCookie();
                cookieManager.RemoveSessionCookie();
                cookieSyncMngr.StopSync();
                cookieSyncMngr.Sync();
            }
        }
    }
}
