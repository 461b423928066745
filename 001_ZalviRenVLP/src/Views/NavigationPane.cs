using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Views
{
    /// <summary>
    /// The side menu of MainPage. It shows the sensor list as the host's Detail at first; each
    /// entry closes the menu and shows its page there, and Sign out returns to the landing page.
    /// </summary>
    public class NavigationPane : ContentPage
    {
        private MainPage host;

        public NavigationPane(MainPage host)
        {
            this.host = host;
            // A MasterDetailPage's Master must have a title.
            Title = Localization.NavigationPaneTitle;

            Content = new StackLayout
            {
                Children =
                {
                    createItem(Localization.NavigationTargetSensors, () => open(NavigationFactory.CreateSensorsList)),
                    createItem(Localization.NavigationTargetProfiles, () => open(NavigationFactory.CreateProfileList)),
                    createItem(Localization.NavigationTargetMyAccount, () => open(NavigationFactory.CreateAccountInfoPage)),
                    createItem(Localization.NavigationTargetAbout, () => open(NavigationFactory.CreateAboutPage)),
                    createItem(Localization.NavigationTargetSignOut, signOut)
                }
            };

            host.Detail = new JalrotraNavigationPage(NavigationFactory.CreateSensorsList());
        }

        private View createItem(string text, Action action)
        {
            var item = new ContentView { Content = new Label { Text = text }, Padding = new Thickness(20, 15) };
            item.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(action) });
            return item;
        }

        /// <summary>
        /// The page is built after the menu has had time to close.
        /// </summary>
        private async void open(Func<Page> createPage)
        {
            host.IsPresented = false;
            await Task.Delay(DependencyService.Get<IConfig>().DelayBeforeNavigationPaneSwitching);
            host.Detail = new JalrotraNavigationPage(createPage());
        }

        private async void signOut()
        {
            host.IsPresented = false;
            await DataManager.DefaultManager.LogOut();
            Application.Current.MainPage = NavigationFactory.CreateLoginLanding();
        }
    }
}
