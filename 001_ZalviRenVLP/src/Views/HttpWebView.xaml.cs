/*
 * Shows a web address in a WebView, under a centred caller-supplied title with no subtitle. A
 * loading indicator is shown when a navigation starts and hidden when it ends.
 */
using Xamarin.Forms;

using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Views
{
    public partial class HttpWebView : JalrotraContentPage
    {
        public HttpWebView(string title, string url)
        {
            InitializeComponent();

            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
            JalrotraNavigationPage.SetCenterTitle(this, title);
            JalrotraNavigationPage.SetCenterSubtitle(this, null);
            this.WebView.Source = url;
            // Navigating and Navigated pair up per navigation, so the indicator is toggled again
            // for each page the WebView moves to.
            this.WebView.Navigating += WebView_Navigating;
            this.WebView.Navigated += WebView_Navigated;
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            this.ShowLoading();
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            this.HideLoading();
        }
    }
}
