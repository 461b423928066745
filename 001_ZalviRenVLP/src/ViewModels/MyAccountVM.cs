using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// The signed-in user's details, refreshed when the server sends new ones, and the Edit
    /// profile and Reset password commands, which run their sign-in policies.
    /// </summary>
    public class MyAccountVM : INotifyPropertyChanged, BroadcastReceiver
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private IBaseView view;

        public MyAccountVM(IBaseView view)
        {
            this.view = view;

            EditProfile = new Command(async () => await runPolicy(() => DataManager.DefaultManager.EditProfileAsync()));
            ChangePassword = new Command(async () => await runPolicy(() => DataManager.DefaultManager.ChangePasswordAsync(true)));

            BroadcastManager.Instance.RegisterWeak(this);
            DataManager.DefaultManager.CheckUserDetailsAsync();
        }

        public ICommand EditProfile { get; private set; }
        public ICommand ChangePassword { get; private set; }

        /// <summary>
        /// Every user signs in through the B2C single sign-on, whose policies edit the profile and
        /// reset the password.
        /// </summary>
        public bool IsSsoUser => DataManager.DefaultManager.User != null;

        public string Surname => details?.Surname;
        public string GivenName => details?.GivenName;
        public string DisplayName => DataManager.DefaultManager.User?.DisplayName;
        public string Email => details?.Email;

        private UserDetails details => DataManager.DefaultManager.User?.Details;

        /// <summary>
        /// A cancelled policy shows no error. A failed one signs the user out in DataManager, so
        /// the sign-in landing page follows.
        /// </summary>
        private async Task runPolicy(Func<Task<AuthResult>> policy)
        {
            AuthResult result = await policy();
            if (result.Success)
            {
                try
                {
                    await DataManager.DefaultManager.UpdateUserDetailsAsync(true);
                }
                catch (Exception e)
                {
                    view.OnError(e, true);
                }
            }
            else if (!result.IsCancelled)
            {
                view.OnError(result.Exception, true);
            }

            if (DataManager.DefaultManager.User == null)
            {
                Application.Current.MainPage = NavigationFactory.CreateLoginLanding();
            }
        }

        public void OnBroadcastReceived(string message)
        {
            if (message == "user_details_updated")
            {
                // An empty name refreshes every binding.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }
}
