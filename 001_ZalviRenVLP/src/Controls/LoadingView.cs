using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A running activity indicator over a see-through cover, shown while a page loads.
    /// </summary>
    public class LoadingView : ContentView
    {
        public LoadingView()
        {
            BackgroundColor = (Color)Application.Current.Resources["OverlayContainerBackgroundColor"];
            Content = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
