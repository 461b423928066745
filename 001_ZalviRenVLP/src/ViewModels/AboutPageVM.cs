/*
 * Builds the About page's bindable values: the app version, read once from the platform's IConfig
 * service, and three commands. Two commands open the privacy policy and the terms in an in-app web
 * view on the page's own navigation stack, and the third hands the support number to the system as
 * a tel: URI.
 */
using System;
using System.Windows.Input;
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// The About page: the app's version, the web links and the support phone number.
    /// </summary>
    public class AboutPageVM
    {
        public AboutPageVM(AboutPage view)
        {
            Version = DependencyService.Get<IConfig>().Version;

            OpenPrivacyPolicy = new Command(() =>
            {
                NavigationFactory.OpenHttpWebView(view.Navigation, Localization.AboutPrivacyPolicy, Constants.WEB_URL_PRIVACY_POLICY);
            });

            OpenTerms = new Command(() =>
            {
                NavigationFactory.OpenHttpWebView(view.Navigation, Localization.AboutTerms, Constants.WEB_URL_TERMS);
            });

            OpenPhoneNumber = new Command(() =>
            {
                // The tel: scheme makes the system treat the URI as a phone number to call, not as
                // a web address.
                Device.OpenUri(new Uri("tel:" + Constants.SUPPORT_PHONE_NUMBER));
            });
        }

        public string Version { get; private set; }

        public ICommand OpenPrivacyPolicy { get; private set; }
        public ICommand OpenTerms { get; private set; }
        public ICommand OpenPhoneNumber { get; private set; }
    }
}
