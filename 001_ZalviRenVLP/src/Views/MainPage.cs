/*
 * Builds a master-detail page whose master pane is given this page.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
    public class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            Master = new NavigationPane(this);
        }
    }
}
