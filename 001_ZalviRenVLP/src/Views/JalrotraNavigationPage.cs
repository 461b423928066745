/*
 * Gives pages leaving the navigation stack a pop notice, and stores per-page attached values
 * describing a navigation-bar center mode, title, subtitle and a modal back icon flag. The
 * constructor wires both pop events, and a pop to root is split into one notice per removed page,
 * sent through the same handler as a single pop. The attached values are only set and read here;
 * unset pages read back Nothing, null or false.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Controls;

namespace ZalviRen.VLP.Views
{
    public class JalrotraNavigationPage : NavigationPage
    {
        public JalrotraNavigationPage(Page root) : base(root)
        {
            // Both handlers are wired at construction; without them, pages leave the stack without
            // getting OnPopped.
            this.Popped += JalrotraNavigationPage_Popped;
            this.PoppedToRoot += JalrotraNavigationPage_PoppedToRoot;
        }

        /// <summary>
        /// Popping to root raises no Popped, so every page it took off gets the pop notice here.
        /// </summary>
        private void JalrotraNavigationPage_PoppedToRoot(object sender, NavigationEventArgs e)
        {
            // The cast relies on PoppedToRoot passing PoppedToRootEventArgs; each removed page is
            // wrapped in new NavigationEventArgs so the single-pop handler can be reused.
            foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
                JalrotraNavigationPage_Popped(sender, new NavigationEventArgs(page));
        }

        private void JalrotraNavigationPage_Popped(object sender, NavigationEventArgs e)
        {
            var o = e.Page;
            // Only JalrotraContentPage screens get the pop notice; other page types are popped
            // silently.
            if (o is JalrotraContentPage)
                (o as JalrotraContentPage).OnPopped();
        }

        public enum CenterMode
        {
            /// <summary>
            /// Nothing is the default that CenterModeProperty falls back to.
            /// </summary>
            Nothing, Logo, TitleSubtitle
        }

        #region Bindable Properties
        /// <summary>
        /// Declared as attached with Page as the target type, so any page can carry the value; it
        /// defaults to Nothing.
        /// </summary>
        public static new readonly BindableProperty CenterModeProperty = BindableProperty.CreateAttached("CenterMode", typeof(CenterMode), typeof(Page), CenterMode.Nothing, BindingMode.OneWay);

        public static new readonly BindableProperty CenterTitleProperty = BindableProperty.CreateAttached("CenterTitle", typeof(string), typeof(Page), null, BindingMode.OneWay);

        public static new readonly BindableProperty CenterSubtitleProperty = BindableProperty.CreateAttached("CenterSubtitle", typeof(string), typeof(Page), null, BindingMode.OneWay);

        public static readonly BindableProperty ShowModalBackIconProperty = BindableProperty.CreateAttached("ShowModalBackIcon", typeof(bool), typeof(Page), false, BindingMode.OneWay);

        public static void SetShowModalBackIcon(BindableObject page, bool modalBackIcon)
        {
            page.SetValue(ShowModalBackIconProperty, modalBackIcon);
        }

        /// <summary>
        /// Reads the same property that SetShowModalBackIcon writes, so a page that was never set
        /// returns false.
        /// </summary>
        public static bool GetShowModalBack(BindableObject page)
        {
            return (bool)page.GetValue(ShowModalBackIconProperty);
        }

        public static new void SetCenterMode(BindableObject page, CenterMode mode)
        {
            page.SetValue(CenterModeProperty, mode);
        }

        public static new CenterMode GetCenterMode(BindableObject page)
        {
            return (CenterMode)page.GetValue(CenterModeProperty);
        }

        public static new void SetCenterTitle(BindableObject page, string title)
        {
            page.SetValue(CenterTitleProperty, title);
        }

        public static new string GetCenterTitle(BindableObject page)
        {
            return (string)page.GetValue(CenterTitleProperty);
        }

        public static new void SetCenterSubtitle(BindableObject page, string subtitle)
        {
            page.SetValue(CenterSubtitleProperty, subtitle);
        }

        public static new string GetCenterSubtitle(BindableObject page)
        {
            return (string)page.GetValue(CenterSubtitleProperty);
        }
        #endregion

    }
}
