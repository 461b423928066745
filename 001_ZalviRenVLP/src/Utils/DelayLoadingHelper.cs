/*
 * Defers a subclass's heavy initialisation until its page appears, showing a loading view for a
 * platform-configured delay first. When the IConfig service is missing or its delay is not
 * positive, OnConstruct runs continueInitializing immediately. Otherwise OnAppearing attaches a
 * loading view, waits, then continues. The inflated flag limits initialisation to a single run
 * across both entry points.
 */
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Controls;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    public abstract class DelayLoadingHelper
    {
        /// <summary>
        /// Set once initialisation has started or finished; both entry points return early when it
        /// is true.
        /// </summary>
        private bool inflated = false;

        /// <summary>
        /// It is supposed that loading screen will be displayed until continueInitialize called
        /// </summary>
        public abstract void attachLoadingView(View loadingView);

        public abstract void continueInitializing();

        public DelayLoadingHelper()
        {

        }

        public void OnConstruct()
        {
            if (inflated)
                return;

            var config = DependencyService.Get<IConfig>();
            if (config == null || config.DelayBeforeInflatingHeavyActivities <= 0)
            {
                // no delay for this platform
                continueInitializing();
                inflated = true;
            }
        }

        public async void OnAppearing()
        {
            if (inflated)
                return;
            // Set before the await so that a second Appearing during the delay does not start
            // another load.
            inflated = true;

            var config = DependencyService.Get<IConfig>();
            if (config == null || config.DelayBeforeInflatingHeavyActivities <= 0)
            {
                // no delay for this platform
                continueInitializing();
                inflated = true;
            }
            else
            {
                // delay is defined
                attachLoadingView(createLoadingView());
                await Task.Delay(config.DelayBeforeInflatingHeavyActivities);
                continueInitializing();
            }
        }

        protected View createLoadingView()
        {
            return new LoadingView();
        }

        /// <summary>
        /// True only when a config is registered with a positive delay, the same condition under
        /// which OnAppearing shows the loading view.
        /// </summary>
        public static bool DoesPlatformNeedLoading()
        {
            var config = DependencyService.Get<IConfig>();
            return config != null && config.DelayBeforeInflatingHeavyActivities > 0;
        }
    }
}
