using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginLanding : Controls.JalrotraContentPage
    {
        LoginLandingVM vm;

        private bool loginChecked;

        public LoginLanding(bool autoCheckLogin, bool showSignButtons)
        {
            // The view model gets this page before InitializeComponent, so it must not touch named
            // controls while it is being built.
            vm = new LoginLandingVM(this);
            BindingContext = vm;

            InitializeComponent();

            // If autoCheckLogin is false this means the app has already checked the login status, so it can skip it now
            loginChecked = !autoCheckLogin;

            // For development purposes, we may wish to not show the sign in and create account buttons
            if (!showSignButtons)
            {
                btnSignIn.IsVisible = false;
                btnSignUp.IsVisible = false;
            }
        }

        public void SetLoginLoading(bool loading)
        {
            if (loading)
            {
                // Hides the whole scroll view so the buttons cannot be tapped while the login
                // check runs.
                root.IsVisible = false;
                ShowLoading();
            }
            else
            {
                root.IsVisible = true;
                HideLoading();
            }
        }

        /// <summary>
        /// async void, so an exception thrown by CheckLogin after the await cannot be caught by the
        /// caller. The flag is set before awaiting, so the check runs at most once per page
        /// instance even if the page reappears while it is running.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            vm.OnAppearing();
            if (!loginChecked)
            {
                loginChecked = true;
                await vm.CheckLogin();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            vm.OnDisappearing();
        }
    }
}
