/*
 * Platform hook that reads the current culture and sets the app's locale.
 */
using System.Globalization;

namespace ZalviRen.VLP.Strings  {

    public interface ILocalize {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
