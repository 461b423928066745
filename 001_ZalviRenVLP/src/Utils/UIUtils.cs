/*
 * Static helpers for page-level UI work: an element's summed vertical offset, recursively setting
 * IsEnabled over a view tree, trimming the navigation stack back to a chosen page, and checking
 * and requesting runtime permissions as one batch.
 */
using ZalviRen.VLP.Controls;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ViewState = ZalviRen.VLP.Controls.ViewState;

namespace ZalviRen.VLP.Utils
{
    public class UIUtils
    {
        /// <summary>
        /// Adds the view's Y to every VisualElement ancestor's Y, so a view at 10 inside a layout
        /// at 40 on a page at 0 gives 50; the sum is truncated to int.
        /// </summary>
        public static int GetYPositionOnPage(Xamarin.Forms.VisualElement view)
        {
            double Y = view.Y;
            Element parent = view.Parent;
            while (parent != null && parent is VisualElement)
            {
                VisualElement parentView = (VisualElement)parent;
                Y += parentView.Y;

                parent = parentView.Parent;
            }

            return (int)Y;
        }

        public static void SetIsEnabled<T>(View view, bool enabled, bool overrideAll, bool processDisabledLayout = true) where T : View
        {
            if (view == null)
            {
                return;
            }

            // The first disabled-style layout reached fixes the state by its opacity: opacity 1
            // forces enabled, any other opacity forces disabled. Clearing processDisabledLayout
            // means deeper ones with opacity 1 keep the inherited state, while deeper ones below
            // opacity 1 still force disabled.
            if (view is DisabledContentView || view is DisabledGrid || view is DisabledStackLayout)
            {
                bool enabledLayout = view.Opacity == 1;
                if (enabledLayout && processDisabledLayout)
                {
                    enabled = true;
                }
                else if (!enabledLayout)
                {
                    enabled = false;
                }

                processDisabledLayout = false;
            }

            // Unless overrideAll is set, an animated presenter enables itself only if its own
            // State is Enabled.
            if (enabled && !overrideAll && view is AnimatedContentPresenter)
            {
                enabled = (view as AnimatedContentPresenter).State == ViewState.Enabled;
            }

            view.IsEnabled = enabled;

            // The resolved state is passed down through presenter content, layout children or
            // content view content.
            if (view is ContentPresenter)
            {
                SetIsEnabled<View>((view as ContentPresenter).Content, enabled, overrideAll, processDisabledLayout);
            }
            else if (view is Layout<T>)
            {
                foreach (T child in (view as Layout<T>).Children)
                {
                    SetIsEnabled<T>(child, enabled, overrideAll, processDisabledLayout);
                }
            }
            else if (view is ContentView)
            {
                SetIsEnabled<View>((view as ContentView).Content, enabled, overrideAll, processDisabledLayout);
            }
        }

        public delegate bool PopToFilter(Page page);
        /// <summary>
        /// For a stack [A, B, C, D] where the filter matches B, C is removed and D popped, leaving
        /// B on top; with no match, only the top page is popped.
        /// </summary>
        public static async Task PopToAsync(INavigation navigation, PopToFilter filter)
        {
            IReadOnlyList<Page> navigationStack = navigation.NavigationStack;

            bool pop = false;
            // The top page is left out so it can be popped with PopAsync.
            for(int i = 0; i < navigationStack.Count - 1; i++)
            {
                Page page = navigationStack[i];

                if (pop)
                {
                    navigation.RemovePage(page);
                }

                if (filter(page))
                {
                    pop = true;
                }
            }

            //pop the last page to apply any changes made
            await navigation.PopAsync();
        }

        /// <summary>
        /// Returns true without prompting when every permission is already granted, including for
        /// an empty list.
        /// </summary>
        public static async Task<bool> RequestPermission(params Permission[] permissions)
        {
            bool allGranted = true;
            foreach (Permission permission in permissions)
            {
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
                {
                    allGranted = false;
                }
            }

            if (allGranted)
            {
                return true;
            }

            // Requests the whole set again, not just the missing ones, and fails if any of them is
            // not granted.
            var results = await CrossPermissions.Current.RequestPermissionsAsync(permissions);

            foreach (Permission permission in permissions)
            {
                if (results[permission] != PermissionStatus.Granted)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
