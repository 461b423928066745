/*
 * Sets up the account page by attaching its view model and giving the navigation bar a centered
 * title with a subtitle.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Converters;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using ZalviRen.VLP.Controls;

namespace ZalviRen.VLP.Views
{
	public partial class MyAccount: JalrotraContentPage
	{
		public MyAccount ()
		{
			// The view model receives this page and is bound before InitializeComponent builds the
			// XAML bindings.
			this.BindingContext = new MyAccountVM (this);
			InitializeComponent ();

			JalrotraNavigationPage.SetCenterTitle(this, Localization.NavigationTargetMyAccount);
            JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
		}
	}
}
