using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A Frame the platform renderers draw with the app's own border and corners.
    /// </summary>
    public class ExtendedFrame : Frame
    {
    }
}
