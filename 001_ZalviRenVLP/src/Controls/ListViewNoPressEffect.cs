using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A ListView the platform renderer draws without the pressed-row highlight.
    /// </summary>
    public class ListViewNoPressEffect : ListView
    {
    }
}
