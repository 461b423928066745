// Stand-in for the B2C sign-in page that MSAL opens in the browser: a modal Xamarin.Forms page on
// the app's screen. Sign in issues the typed account's tokens; Forgot password and Cancel end the
// request with the errors B2C gives for them (AADB2C90118, AADB2C90091).
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Replaces the B2C web sign-in with a modal page that asks only for an account name and no
    /// password. The request's task ends with tokens or an MsalServiceException, and only the first
    /// outcome counts.
    /// </summary>
    class SignInPage : ContentPage
    {
        readonly TaskCompletionSource<AuthenticationResult> completion = new TaskCompletionSource<AuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        readonly Entry accountName = new Entry { Placeholder = "Account name" };
        readonly Label message = new Label { IsVisible = false };
        bool finished;

        SignInPage(string policy)
        {
            Title = "Sign in";

            var signIn = new Button { Text = "Sign in" };
            signIn.Clicked += (s, e) => onSignIn();
            var forgotPassword = new Button { Text = "Forgot password" };
            forgotPassword.Clicked += (s, e) => finish(null, new MsalServiceException("access_denied", "AADB2C90118: The user has forgotten their password."));
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += (s, e) => onCancel();

            Content = new StackLayout
            {
                Children = { new Label { Text = "Policy: " + policy }, accountName, message, signIn, forgotPassword, cancel }
            };
        }

        public static Task<AuthenticationResult> ShowAsync(string policy)
        {
            var page = new SignInPage(policy);
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(page)));
            return page.completion.Task;
        }

        void onSignIn()
        {
            AuthenticationResult result = B2CService.IssueTokens(accountName.Text?.Trim());
            if (result == null)
            {
                message.Text = "We can't seem to find your account.";
                message.IsVisible = true;
                return;
            }
            finish(result, null);
        }

        void onCancel()
        {
            finish(null, new MsalServiceException("access_denied", "AADB2C90091: The user has cancelled entering self-asserted information."));
        }

        /// <summary>
        /// Android's back button leaves the page as Cancel does.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            onCancel();
            // Returning true keeps Xamarin.Forms from handling the back press itself, and onCancel
            // pops the page.
            return true;
        }

        async void finish(AuthenticationResult result, MsalException error)
        {
            if (finished)
            {
                return;
            }
            finished = true;
            await Navigation.PopModalAsync();
            if (error != null)
            {
                completion.SetException(error);
            }
            else
            {
                completion.SetResult(result);
            }
        }
    }
}
