using System;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    public partial class BLEProgressView : Grid
    {
        private bool onScreen;
        public BLEProgressView()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            bleInProgressToast.BindingContext = BindingContext;
        }

        public void OnAppearing()
        {
            onScreen = true;
            startAnimation();
        }

        public void OnDisappearing()
        {
            onScreen = false;
        }

        private async void startAnimation()
        {
            // Each pass turns the image another 360 degrees over 1000 ms. Both flags are checked
            // only between passes. With the phone's animations off a pass ends at once, so the
            // loop would never give the main thread back: then the image stays still.
            while (onScreen && IsVisible && Xamarin.Forms.Internals.Ticker.Default.SystemEnabled)
            {
                await loadingView.RelRotateTo(360, 1000);
            }
        }
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The loop ends when hidden, so it restarts each time the view becomes visible again.
            if (propertyName == IsVisibleProperty.PropertyName && IsVisible)
            {
                startAnimation();
            }
        }
    }
}
