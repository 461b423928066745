/*
 * Builds the State and StateVisible bindable properties for every animated control and holds their
 * change handlers. StateVisible feeds State, and State drives a fade followed by an enabled-state
 * change.
 */
using System;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    internal class AnimatedContentViewHelper
    {
        /// <summary>
        /// Default Enabled, two-way; registering with typeof(T) gives each control type its own
        /// property instance.
        /// </summary>
        public static BindableProperty CreateStateProperty<T>() where T : View, AnimatedView
        {
            return BindableProperty.Create(nameof(AnimatedContentView.State),
                    typeof(ViewState), typeof(T), ViewState.Enabled, BindingMode.TwoWay, null, OnVisiblityChanged);
        }

        /// <summary>
        /// Default true agrees with the State default of Enabled, so a new control starts
        /// consistent.
        /// </summary>
        public static BindableProperty CreateStateVisibleProperty<T>() where T : View, AnimatedView
        {
            return BindableProperty.Create(nameof(AnimatedContentView.StateVisible),
                    typeof(bool), typeof(T), true, BindingMode.TwoWay, null, OnStateVisibleChanged);
        }

        /// <summary>
        /// The generic constraints ensure the owner is a View implementing AnimatedView, so both
        /// casts hold. The fade is awaited first, so the enabled flag changes only after the
        /// animation finishes.
        /// </summary>
        private static async void OnVisiblityChanged(BindableObject obj, object oldValue, object newValue)
        {
            var control = obj as View;
            switch ((ViewState)newValue)
            {
                case ViewState.Enabled:
                    await control.FadeTo(1);
                    control.SetIsEnabled(true);
                    break;

                case ViewState.DisabledDimmed:
                    await control.FadeTo(((AnimatedView)control).OpacityDisabled);
                    control.SetIsEnabled(false);
                    break;

                // Stays fully opaque but still disabled; the second SetIsEnabled argument is what
                // separates it from DisabledDimmed.
                case ViewState.DisabledOverrideAll:
                    await control.FadeTo(1);
                    control.SetIsEnabled(false, true);
                    break;

                case ViewState.DisabledDimmedOverrideAll:
                    await control.FadeTo(((AnimatedView)control).OpacityDisabled);
                    control.SetIsEnabled(false, true);
                    break;
            }
        }

        /// <summary>
        /// Maps true to Enabled, false to DisabledDimmed. Showing a control that was in an
        /// OverrideAll state therefore resets it to Enabled.
        /// </summary>
        private static void OnStateVisibleChanged(BindableObject obj, object oldValue, object newValue)
        {
            ((AnimatedView)obj).State = (bool)newValue ? ViewState.Enabled : ViewState.DisabledDimmed;
        }
    }
}
