/*
 * Wraps any content so that a tap runs a bindable command. The constructor attaches one tap
 * recognizer whose handler reads ClickCommand at tap time, so a command bound later still fires.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    internal class ClickableContentView : ContentView
    {
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ClickableContentView), null, BindingMode.OneWay);

        public ClickableContentView()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Runs with a null parameter; with no command set, the tap does nothing.
                    ClickCommand?.Execute(null);
                })
            });
        }

        public ICommand ClickCommand
        {
            get
            {
                return (ICommand)GetValue(ClickCommandProperty);
            }
            set
            {
                SetValue(ClickCommandProperty, value);
            }
        }
    }
}
