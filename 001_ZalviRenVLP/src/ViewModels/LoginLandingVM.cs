/*
 * Drives the login landing page: its three commands start sign-in, start sign-up or open a support
 * page as a modal. Sign-in and sign-up both go through openAzure, which checks connectivity, shows
 * the loading state, awaits the chosen authentication call and, on success, stores a switch to the
 * main screen in pendingAction and runs it. CheckLogin does the same for an existing session.
 * Stored actions are also run from the app-state handler while the page is subscribed between
 * OnAppearing and OnDisappearing.
 */
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Views;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalviRen.VLP.Exceptions;

namespace ZalviRen.VLP.ViewModels
{
    public class LoginLandingVM
    {
        private LoginLanding view;

        public LoginLandingVM(LoginLanding view)
        {
            this.view = view;

            OpenSignIn = new Command(() =>
            {
                openAzure(() => DataManager.DefaultManager.AuthenticateLoginAsync(true));
            });

            OpenSignUp = new Command(() =>
            {
                openAzure(() => DataManager.DefaultManager.AuthenticateSignUpAsync());
            });

            OpenSupport = new Command(() =>
            {
                // Built anew for every support tap, so a page still on the modal stack is never
                // pushed again.
                var aboutPage = NavigationFactory.CreateAboutPage();
                var aboutNavigationPage = new JalrotraNavigationPage(aboutPage);

                // The modal back icon is set on the about page only on iOS.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    JalrotraNavigationPage.SetShowModalBackIcon(aboutPage, true);
                }

                view.Navigation.PushModalAsync(aboutNavigationPage);
            });
        }

        public System.Windows.Input.ICommand OpenSignIn { get; private set; }
        public System.Windows.Input.ICommand OpenSignUp { get; private set; }
        public System.Windows.Input.ICommand OpenSupport { get; private set; }

        /// <summary>
        /// Passing a delegate instead of a started task means the authentication call only begins
        /// after openAzure's network check passes.
        /// </summary>
        private delegate Task<AuthResult> Authenticate();
        
        /// <summary>
        /// Holds at most one navigation step; runPendingAction invokes it and then sets it back to
        /// null, so a stored step runs once.
        /// </summary>
        private Action pendingAction = null;

        public void OnAppearing()
        {
            ApplicationState.Instance.ApplicationStateChangedEvent += Instance_ApplicationStateChangedEvent;
        }

        public void OnDisappearing()
        {
            ApplicationState.Instance.ApplicationStateChangedEvent -= Instance_ApplicationStateChangedEvent;
        }

        /// <summary>
        /// The handler ignores its foreground argument and reads the singleton's IsForeground flag,
        /// after a 10 ms delay on Android.
        /// </summary>
        private async void Instance_ApplicationStateChangedEvent(bool foreground)
        {
            if (Device.RuntimePlatform == Device.Android)
                await Task.Delay(10);

            if (ApplicationState.Instance.IsForeground)
            {
                runPendingAction();
            }
        }

        private void runPendingAction()
        {
            if(pendingAction != null)
            {
                pendingAction();
                pendingAction = null;
            }
        }

        private void checkPendingAction()
        {
            runPendingAction();
        }

        public async Task CheckLogin()
        {
            view.SetLoginLoading(true);

            // When already logged in, the loading state is left on because the main page replaces
            // this one.
            if (await DataManager.DefaultManager.IsLoggedInAsync())
            {
                Action action = () => Application.Current.MainPage = NavigationFactory.CreateMainScreen();
                pendingAction = action;
            }
            else
                view.SetLoginLoading(false);

            checkPendingAction();
        }

        private async void openAzure(Authenticate auth)
        {
            // Without a connection, checkNetworkConnection has already shown the error, so loading
            // is never switched on.
            if (checkNetworkConnection())
            {
                view.SetLoginLoading(true);

                var authResult = await auth();

                if (authResult.Success)
                {
                    Action action = () => Application.Current.MainPage = NavigationFactory.CreateMainScreen();
                    pendingAction = action;
                    checkPendingAction();
                }
                else
                {
                    // A cancelled attempt shows no error; in every case loading is switched off
                    // afterwards.
                    if (!authResult.IsCancelled)
                    {
                        view.OnError(authResult.Exception, true);
                    } 
                }

                view.SetLoginLoading(false);
            }
        }

        private bool checkNetworkConnection()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                return true;
            }
            else
            {
                view.OnError(new JalrotraException("NetworkError"), true);
                return false;
            }
        }
        
    }
}
