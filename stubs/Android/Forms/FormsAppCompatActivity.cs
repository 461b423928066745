// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication, the
// application's start/sleep/resume from the activity lifecycle, the back button, Page.DisplayAlert
// and DisplayActionSheet shown as Android AlertDialogs, and the renderer's Appearing/Disappearing
// of the pages on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Xamarin.Forms.Internals;
using ZalviRen.Phone;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private Application application;
        private bool restarted;
        private List<Page> shownPages = new List<Page>();

        /// <summary>
        /// Only stored here, since this activity inflates no toolbar, while the Forms activity on
        /// Android inflates its toolbar from this layout resource.
        /// </summary>
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, arguments) => ShowAlert(arguments));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (sender, arguments) => ShowActionSheet(arguments));
            MainThread.WorkDone += UpdateShownPages;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (restarted)
                application?.SendResume();
            else
                application?.SendStart();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            restarted = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MainThread.WorkDone -= UpdateShownPages;
            // The renderers go with the activity.
            foreach (var page in Enumerable.Reverse(shownPages))
                page.SendDisappearing();
            shownPages.Clear();
            base.OnDestroy();
        }

        /// <summary>
        /// Back closes an open side menu (as the flyout's renderer does), else goes to the top page,
        /// then closes a modal page, else the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            var menu = PagesOnScreen(application).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (menu != null)
            {
                menu.IsPresented = false;
                return;
            }
            var modal = application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    application.MainPage.Navigation.PopModalAsync();
                return;
            }
            if (application?.MainPage == null || !application.MainPage.SendBackButtonPressed())
                base.OnBackPressed();
        }

        private void ShowAlert(AlertArguments arguments)
        {
            var builder = new AlertDialog.Builder(this).SetTitle(arguments.Title).SetMessage(arguments.Message);
            if (arguments.Accept != null)
                builder.SetPositiveButton(arguments.Accept, (s, e) => arguments.SetResult(true));
            builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(false));
            var dialog = builder.Create();
            dialog.CancelEvent += (s, e) => arguments.SetResult(false);
            dialog.Show();
        }

        private void ShowActionSheet(ActionSheetArguments arguments)
        {
            var items = arguments.Buttons.ToArray();
            var builder = new AlertDialog.Builder(this).SetTitle(arguments.Title)
                .SetItems(items, (s, e) => arguments.SetResult(items[e.Which]));
            if (arguments.Cancel != null)
                builder.SetNegativeButton(arguments.Cancel, (s, e) => arguments.SetResult(arguments.Cancel));
            if (arguments.Destruction != null)
                builder.SetPositiveButton(arguments.Destruction, (s, e) => arguments.SetResult(arguments.Destruction));
            var dialog = builder.Create();
            dialog.CancelEvent += (s, e) => arguments.SetResult(arguments.Cancel);
            dialog.Show();
        }

        /// <summary>The pages on screen, from the top modal page (or the main page) down to the shown leaf.</summary>
        public static List<Page> PagesOnScreen(Application application)
        {
            var pages = new List<Page>();
            Page page = application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout: // MasterDetailPage too
                        if (flyout.IsPresented)
                            pages.Add(flyout.Flyout);
                        page = flyout.Detail;
                        break;
                    case TabbedPage tabbed:
                        page = tabbed.CurrentPage;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
            return pages;
        }

        private void UpdateShownPages()
        {
            if (IsDestroyed)
                return;
            var pages = PagesOnScreen(application);
            foreach (var page in Enumerable.Reverse(shownPages))
                if (!pages.Contains(page))
                    page.SendDisappearing();
            var appearing = pages.Where(p => !shownPages.Contains(p)).ToList();
            shownPages = pages;
            foreach (var page in appearing)
            {
                // A rendered page can show its alerts (Forms holds them back until then).
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }
    }
}
