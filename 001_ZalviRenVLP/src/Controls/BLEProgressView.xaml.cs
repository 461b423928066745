using System;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Controls
{
    public partial class BLEProgressView : Grid
    {
        private bool onScreen;
        private bool animating;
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
            // loop would never give the main thread back: then the image stays still. One loop runs
            // at a time; a start while it runs leaves it to carry on.
            if (animating)
            {
                return;
            }
            animating = true;
            while (onScreen && IsVisible && Xamarin.Forms.Internals.Ticker.Default.SystemEnabled)
            {
                await loadingView.RelRotateTo(360, 1000);
            }
            animating = false;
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
