using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// An Entry the platform renderer draws without the underline.
    /// </summary>
    public class NoUnderlineEntry : Entry
    {
    }
}
