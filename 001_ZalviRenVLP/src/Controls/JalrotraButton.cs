using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// The app's button; the platform renderer gives it the app's look.
    /// </summary>
    public class JalrotraButton : Button
    {
    }
}
