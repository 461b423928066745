using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    /// <summary>
    /// View shorthands over UIUtils.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// Enables or disables the view and its content as UIUtils.SetIsEnabled does.
        /// </summary>
        public static void SetIsEnabled(this View view, bool enabled, bool overrideAll = false)
        {
            UIUtils.SetIsEnabled<View>(view, enabled, overrideAll);
        }
    }
}
