/*
 * Starts the Xamarin.Forms app: it loads the XAML, adds two control templates to the app
 * resources, shows the first page, and then asks the shared DataManager to check the app version
 * and sync. The start, sleep and resume events each call the base handler, then the matching
 * ApplicationState singleton method.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP
{
	public partial class App : Application
	{
		public App()
		{
			InitializeComponent();

			// The indexer replaces any resource already stored under the same key.
			Resources["AppTemplate"] = new ControlTemplate(LoadBusyIndicatorTemplate);
			Resources["SettingsItemTemplate"] = new ControlTemplate(LoadSettingsItemTemplate);

            this.MainPage = NavigationFactory.CreateFirstPage();

            DataManager dataManager = DataManager.DefaultManager;
            dataManager.CheckAppVersion();
            dataManager.CheckSync(true);
		}

        protected override void OnStart()
        {
            // Handle when your app starts
            base.OnStart();

            ApplicationState.Instance.OnStart();
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            base.OnSleep();

            ApplicationState.Instance.OnSleep();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            base.OnResume();

            ApplicationState.Instance.OnResume();
        }
	}
}
