/*
 * A base page that shows loading state, inline messages and alert dialogs, and guards navigation
 * pops. Loading and message state are bindable properties that the AppTemplate control template
 * can bind to. The error and empty-content methods show either an alert or the inline message.
 * OnAppearing and OnDisappearing keep IsVisibleToUser current, and together with the application's
 * foreground flag it gates both pop methods. Those pop methods pop only when this page is on top
 * of its stack.
 */
using System;
using System.Threading.Tasks;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.Views;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class JalrotraContentPage : ContentPage, IBaseView
    {
        public static readonly BindableProperty IsLoadingProperty =
        BindableProperty.Create ("IsLoading", typeof(bool), typeof(JalrotraContentPage), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsMessageShownProperty =
        BindableProperty.Create ("IsMessageShown", typeof(bool), typeof(JalrotraContentPage), false, BindingMode.TwoWay);

        public static readonly BindableProperty MessageProperty =
        BindableProperty.Create ("Message", typeof(string), typeof(JalrotraContentPage), null, BindingMode.TwoWay);

        public bool IsVisibleToUser
        {
            get;
            set;
        }

        public JalrotraContentPage ()
        {
            // Both "WindowBackground" and "AppTemplate" are read from
            // Application.Current.Resources by key, so they must be there before any page is
            // constructed.
            BackgroundColor = (Color)Application.Current.Resources["WindowBackground"];
            // HelpFile is virtual and read from the base constructor, so an override runs before
            // the derived constructor body and must not rely on fields set there. When it is null,
            // a placeholder item with an empty action is added instead.
            if (HelpFile != null)
                ToolbarItems.Add (new ToolbarItem (Localization.Help, "ic_support.png", OpenHelp));
            else
                ToolbarItems.Add (new ToolbarItem ("", "empty.png", () => { }));
            ControlTemplate = (ControlTemplate)Xamarin.Forms.Application.Current.Resources["AppTemplate"];
        }

        protected override void OnAppearing ()
        {
            IsVisibleToUser = true;
            base.OnAppearing ();
        }

        protected override void OnDisappearing ()
        {
            IsVisibleToUser = false;
            base.OnDisappearing ();
        }

        public virtual string HelpFile { get; }

        public virtual void OnPopped ()
        {
        }

        protected virtual void OpenHelp()
        {
            Navigation.PushAsync (NavigationFactory.CreateHelpPage (HelpFile));
        }

        public void ShowLoading ()
        {
            IsLoading = true;
        }

        public void HideLoading ()
        {
            IsLoading = false;
        }

        public bool IsLoading {
            get{ return (bool)GetValue (IsLoadingProperty); }
            set{ SetValue (IsLoadingProperty, value); }
        }

        public bool IsMessageShown {
            get{ return (bool)GetValue (IsMessageShownProperty); }
            set{ SetValue (IsMessageShownProperty, value); }
        }

        public string Message {
            get{ return (string)GetValue (MessageProperty); }
            set{ SetValue (MessageProperty, value); }
        }

        private void ShowMessage (string message)
        {
            Message = message;
            IsMessageShown = true;
        }

        public async Task ShowMessageDialog (string title, string message, string button)
        {
            await DisplayAlert (title, message, button);
        }

        public Task<bool> ShowConfirmMessageDialog (string title, string message, string buttonYes, string buttonNo)
        {
            return DisplayAlert (title, message, buttonYes, buttonNo);
        }

        public void OnEmptyContent ()
        {
            ShowMessage (Localization.NoContent);
        }

        public void OnEmptyContent (string customMessage)
        {
            ShowMessage (customMessage);
        }

        /// <summary>
        /// Because the method is async void, callers cannot await the dialog.
        /// ErrorMessage.CreateMessage maps the exception to a title and description, and the inline
        /// path shows only the description.
        /// </summary>
        public async void OnError (Exception e, bool dialog)
        {
            Error error = ErrorMessage.CreateMessage(e);
            if (dialog) {
                await ShowMessageDialog (error.Title, error.Description, Localization.OK);
            } else
                ShowMessage (error.Description);
        }

        public async void OnError (string message, bool dialog)
        {
            if (dialog) {
                await ShowMessageDialog (Localization.Error, message, Localization.OK);
            } else
                ShowMessage (message);
        }

        public void HideAllMesages ()
        {
            Message = null;
            IsMessageShown = false;
        }

        public async void PopAsync ()
        {
            // A call made while the app is in the background or this page is hidden does nothing.
            if (!ApplicationState.Instance.IsForeground || !IsVisibleToUser)
                return;

			// The loop walks the enumerator to its end to find the top of the navigation stack.
			// The page pops only if that top page is this one, so a page pushed above it is not
			// popped by mistake.
			var pages = Navigation.NavigationStack;
			Page currentPage = null;
			var pageEnumerator = pages.GetEnumerator();
			while (pageEnumerator.MoveNext())
			{
				currentPage = pageEnumerator.Current;
			}
			if (currentPage == this) {
				try{
					await Navigation.PopAsync ();
				}
				catch(Exception ex){
					// A failed pop is logged as a warning and not rethrown.
					Logger.W ("could't pop page from navigation: " + ex.ToString ());
				}
			}
        }

        public async void PopModalAsync ()
        {
            if (!ApplicationState.Instance.IsForeground || !IsVisibleToUser)
                return;

			// On Android this falls back to PopAsync and checks the ordinary navigation stack
			// instead of the modal stack.
			if (Device.RuntimePlatform == Device.Android) {
				PopAsync ();
				return;
			}

			bool shouldPop = false;
			var modalPages = Navigation.ModalStack;
			Page currentPage = null;
			var pageEnumerator = modalPages.GetEnumerator ();
			while (pageEnumerator.MoveNext ()) {
				currentPage = pageEnumerator.Current;
			}
			// A modal entry may be a JalrotraNavigationPage that wraps this page. In that case its
			// CurrentPage is compared instead of the entry itself.
			if (currentPage is JalrotraNavigationPage) {
				if (((JalrotraNavigationPage)currentPage).CurrentPage == this)
					shouldPop = true;
			} else if (currentPage == this)
				shouldPop = true;
			
			if (shouldPop) {
				try{
					await Navigation.PopModalAsync ();
				}
				catch(Exception ex){
					Logger.W ("could't pop page from navigation: " + ex.ToString ());
				}
			}
        }

        public Page Page {
            get{ return this; }
        }

        /// <summary>
        /// This explicit interface implementation exposes the page's own Navigation through
        /// IBaseView.
        /// </summary>
        INavigation IBaseView.Navigation {
            get{ return Navigation; }
        }
    }
}
