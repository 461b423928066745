using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Holds a tappable row; the platform renderer shows the touch feedback.
    /// </summary>
    public class TapFeedbackFrame : ContentView
    {
    }
}
