/*
 * Content view whose base is given 0.5 as its constructor argument.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    public class DisabledContentView : AnimatedContentView
    {
        public DisabledContentView() : base(0.5)
        {
        }
    }
}
