/*
 * A content view that runs a bindable command, with no parameter, whenever its child element named
 * reset is tapped.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public partial class ResetPasswordItem : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(ResetPasswordItem), default(ICommand), BindingMode.TwoWay);

        public ResetPasswordItem()
        {
            InitializeComponent();

            // The tap reads Command only when it happens, so a command bound after construction
            // still runs; with no command set, the tap does nothing.
            reset.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { Command?.Execute(null); })
            });
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
