/*
 * A label that becomes selected when tapped and restyles itself from application resources by its
 * enabled and selected state. A tap only sets Selected to true; clearing it is left to bindings or
 * other code. Changes to Selected or IsEnabled both end in update.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    class SelectableLabel : Label
    {
        public static readonly BindableProperty SelectedProperty =
            BindableProperty.Create("Selected", typeof(bool), typeof(SelectableLabel), false, BindingMode.TwoWay, null, OnSelectedChanged);

        public SelectableLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Selected = true;
                })
            });

            PropertyChanged += SelectableLabel_PropertyChanged;

            // Applies the initial style before any binding sets Selected.
            update();
        }

        private void SelectableLabel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                update();
            }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        private void update()
        {
            // Disabled wins: a disabled label that is also selected still gets the disabled colour
            // and normal weight.
            if (!IsEnabled)
            {
                // Each cast needs its resource key to exist in the application resources and to
                // hold a Color.
                TextColor = (Color)Xamarin.Forms.Application.Current.Resources["SettingsSelectableLabelTextDisabled"];
                FontAttributes = FontAttributes.None;
            }
            else if (Selected)
            {
                TextColor = (Color)Xamarin.Forms.Application.Current.Resources["AccentColor"];
                FontAttributes = FontAttributes.Bold;
            }
            else
            {
                TextColor = (Color)Xamarin.Forms.Application.Current.Resources["SettingsSelectableLabelText"];
                FontAttributes = FontAttributes.None;
            }
        }

        /// <summary>
        /// Bindable property callbacks run only on an actual change, so setting Selected to true
        /// twice restyles once.
        /// </summary>
        private static void OnSelectedChanged(BindableObject obj, object oldValue, object newValue)
        {
            (obj as SelectableLabel).update();
        }
    }
}
