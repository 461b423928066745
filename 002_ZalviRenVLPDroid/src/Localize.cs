/*
 * Reports and sets the app's culture through the ILocalize service, which the assembly attribute
 * registers with Xamarin.Forms' DependencyService.
 */
using System.Globalization;
using System.Threading;
using ZalviRen.VLP.Strings;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.Localize))]
namespace ZalviRen.VLP.Droid
{
    /// <summary>
    /// The phone's language as a .NET culture.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetLocale(CultureInfo ci)
        {
            // Both are set so number formats and resource lookups follow the same culture; only
            // the calling thread changes.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
