using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A short message laid over the bottom of a page; hidden until Show, and hidden again after
    /// the given time. A newer Show cancels the pending hide of an older one.
    /// </summary>
    public class ToastMessage : ContentView
    {
        private Label label;
        private CancellationTokenSource cancelToken;

        public ToastMessage()
        {
            label = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Content = new Frame
            {
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.7),
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                Content = label
            };
            IsVisible = false;
        }

        public async void Show(int ms, string message)
        {
            cancelToken?.Cancel();
            label.Text = message;
            IsVisible = true;
            cancelToken = new CancellationTokenSource();
            try
            {
                await Task.Delay(ms, cancelToken.Token);
                IsVisible = false;
            }
            catch (TaskCanceledException) { }
        }
    }
}
