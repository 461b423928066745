/*
 * Content view that takes the WindowBackground color from application resources when constructed.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class JalrotraContentView : ContentView
    {
        public JalrotraContentView()
        {
            BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["WindowBackground"];
        }
    }
}
