/*
 * Shows a bundled HTML help page in a WebView, under a centred "Help" title with no subtitle.
 */
using ZalviRen.VLP.Config;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
    public partial class HelpPage : JalrotraContentPage
    {
        public HelpPage(string helpFile)
        {
            InitializeComponent();

            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
            JalrotraNavigationPage.SetCenterTitle(this, Localization.Help);
            JalrotraNavigationPage.SetCenterSubtitle(this, null);

            IConfig config = DependencyService.Get<IConfig>();
            // The path is built from the platform's asset root, so helpFile "vlp_legacy" loads
            // BaseAssetsPath + "Help/vlp_legacy.html".
            this.WebView.Source = config.BaseAssetsPath + "Help/" + helpFile + ".html";
        }
    }
}
