/*
 * Sets up the about screen by binding a view model that receives the page itself, loading the XAML
 * layout, then setting the navigation bar's centered title.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Localization = ZalviRen.VLP.Strings.Localization;

namespace ZalviRen.VLP.Views
{
    public partial class AboutPage : JalrotraContentPage
    {
        #region Constructor

        public AboutPage()
        {
            // Assigned before InitializeComponent, so XAML bindings resolve against this view
            // model as they are created.
            BindingContext = new AboutPageVM(this);

            InitializeComponent();

            // Center Title & Subtitle
            JalrotraNavigationPage.SetCenterTitle(this, Localization.AboutTitle);
            // The subtitle is null even though the mode below shows both title and subtitle.
            JalrotraNavigationPage.SetCenterSubtitle(this, null);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        #endregion
    }
}
