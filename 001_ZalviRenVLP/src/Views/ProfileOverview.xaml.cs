/*
 * Shows one profile's overview page by binding it to a view model and filling its scroll area with
 * the sensor presets view through a delayed-loading helper. The helper is notified once when the
 * page is built and again each time it appears. Delete runs the view model's command only after
 * the user confirms.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileOverview : JalrotraContentPage
    {
        private DelayLoadingHelper loadHelper;

        public override string HelpFile { get; } = "vlp_legacy";

        public ProfileOverview(Profile profile)
        {
            // The view model is set before InitializeComponent so XAML bindings resolve against it
            // while the page is built.
            BindingContext = new ProfileOverviewVM(this, profile, Navigation);

            InitializeComponent();

            JalrotraNavigationPage.SetCenterTitle(this, Localization.ProfileListSubtitle);
            JalrotraNavigationPage.SetCenterSubtitle(this, Localization.ProfileOverviewActionBarTitle);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);

            // Both loading stages write to the ScrollView's Content, so each replaces whatever the
            // other put there.
            loadHelper = new LoadHelper(content, new SensorSettingsProfilePresetsVM(this, profile));
            loadHelper.OnConstruct();

            // DisplayAlert yields true only for the Delete button; Cancel leaves the profile
            // untouched.
            deleteLabel.Command = new Command(async () => {
                if (await this.DisplayAlert(Localization.DeleteProfile, Localization.DeleteProfileDialogDescription, Localization.Delete, Localization.Cancel))
                    (BindingContext as ProfileOverviewVM).DeleteCommand.Execute(null);
            });
        }

        private class LoadHelper : DelayLoadingHelper
        {
            ScrollView container;
            SensorSettingsProfilePresetsVM profilePresetsVM;

            public LoadHelper(ScrollView container, SensorSettingsProfilePresetsVM profilePresetsVM)
            {
                this.container = container;
                this.profilePresetsVM = profilePresetsVM;
            }

            public override void attachLoadingView(View loadingView)
            {
                container.Content = loadingView;
            }

            public override void continueInitializing()
            {
                container.Content = new SensorSettingsProfilePresets(profilePresetsVM);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Forwarded on every appearance, not just the first.
            loadHelper.OnAppearing();
        }
    }
}
