using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Views
{
    /// <summary>
    /// The user's profiles. Tapping one opens its overview, or, when a Callback is set (the
    /// selector opened for a sensor and a profile type), hands it to the Callback and closes.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileList : JalrotraContentPage
    {
        private ProfileListVM model;

        public override string HelpFile { get; } = "vlp_legacy";

        public NavigationFactory.ProfileSelected Callback { get; set; }

        public ProfileList() : this(null, null)
        {
        }

        public ProfileList(Sensor sensor, ProfileType profileType) : this(sensor, (ProfileType?)profileType)
        {
        }

        private ProfileList(Sensor sensor, ProfileType? profileType)
        {
            model = new ProfileListVM(this, sensor, profileType);
            BindingContext = model;
            InitializeComponent();
        }

        private void onItemTapped(object sender, ItemTappedEventArgs e)
        {
            Profile profile = (Profile)e.Item;
            if (Callback != null)
            {
                Callback(profile);
                PopAsync();
            }
            else
            {
                Navigation.PushAsync(NavigationFactory.CreateProfileOverviewPage(profile));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            model.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            model.OnDisappearing();
        }
    }
}
