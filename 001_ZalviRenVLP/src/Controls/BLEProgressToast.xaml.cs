/*
 * Shows a message in a banner coloured for success or failure, then hides it after five seconds,
 * and passes the bound view model's property changes to a hook that subclasses can override.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public partial class BLEProgressToast : ExtendedFrame
    {
        protected BLEPushProgrammingBaseVM ViewModel;
        private CancellationTokenSource cancelToken;
        public BLEProgressToast()
        {
            InitializeComponent();
        }

        public async void Show(string message, bool success)
        {
            // Cancelling the earlier wait makes that call's await throw into its empty catch, so
            // an old timer cannot hide a newer message early.
            cancelToken?.Cancel();
            IsVisible = true;
            box.BackgroundColor = (Color)Application.Current.Resources[success ? "BLEProgressToastBoxSuccess" : "BLEProgressToastBoxFail"];
            labelText.Text = message;
            cancelToken = new CancellationTokenSource();
            try
            {
                await Task.Delay(5000, cancelToken.Token);
                IsVisible = false;
            }
            catch { }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = BindingContext;
            // A null context is accepted and only unhooks the old view model; any other type
            // throws.
            if (vm != null && !(vm is BLEPushProgrammingBaseVM)) throw new Exception("Wrong view model");
            if (ViewModel != null)
            {
                // Unhooking before replacing stops the old view model's events from reaching this
                // control.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            ViewModel = vm as BLEPushProgrammingBaseVM;
            if (ViewModel != null)
            {
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        protected virtual void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }
}
