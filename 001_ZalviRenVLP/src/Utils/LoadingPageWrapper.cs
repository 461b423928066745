/*
 * Provides a placeholder page that shows a loading view and then swaps itself for the real page.
 * The page's Appearing event drives the nested LoadHelper, whose DelayLoadingHelper logic decides
 * whether to wait first. The target page is built only at that point, through the supplied
 * factory. It is then either pushed over the wrapper, with the wrapper removed from the stack, or
 * installed as the application's main page.
 */
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Controls;
using System;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    /// <summary>
    /// Used to show loading screen while page asynchronously initializes and then this page replaces value by navigation stack
    /// </summary>
    class LoadingPageWrapper : JalrotraContentPage
    {
        /// <summary>
        /// Invoked once on the wrapper page itself while it is being constructed, before it
        /// appears.
        /// </summary>
        public delegate void PageInitialize(Page page);

        private LoadHelper loadHelper;

        public LoadingPageWrapper(Func<Page> targetPageGetter, bool stack,PageInitialize pageInitialize)
        {
            loadHelper = new LoadHelper(this, targetPageGetter, stack,pageInitialize);

            this.Appearing += LoadingPageWrapper_Appearing;
        }

        private void LoadingPageWrapper_Appearing(object sender, EventArgs e)
        {
            loadHelper.OnAppearing();
        }

        public static bool DoesPlatformNeedLoading()
        {
            var config = DependencyService.Get<IConfig>();
            return config != null && config.DelayBeforeInflatingHeavyActivities > 0;
        }

        private class LoadHelper : DelayLoadingHelper
        {
            private ContentPage loadingPage;
            private Func<Page> targetPageGetter;
            /// <summary>
            /// True to push the target onto the wrapper's navigation stack; false to replace
            /// Application.Current.MainPage.
            /// </summary>
            private bool stack;

            public LoadHelper(ContentPage loadingPage, Func<Page> targetPageGetter, bool stack,PageInitialize pageInitalize)
            {
                this.loadingPage = loadingPage;
                this.targetPageGetter = targetPageGetter;
                this.stack = stack;
                if (pageInitalize != null)
                {
                    pageInitalize.Invoke(loadingPage);
                }
            }

            public override void attachLoadingView(View loadingView)
            {
                loadingPage.Content = loadingView;
            }

            public async override void continueInitializing()
            {
                if (stack)
                {
                    // The push happens, without animation, before the wrapper is removed, so the
                    // stack is never left empty. Back navigation then does not return to the
                    // loading page.
                    await loadingPage.Navigation.PushAsync(targetPageGetter.Invoke(), false);
                    loadingPage.Navigation.RemovePage(loadingPage);
                }
                else
                {
                    Application.Current.MainPage = targetPageGetter.Invoke();
                }
            }
        }
    }
}
