/*
 * Popup layout that builds its markup-defined content and exposes the inner item stack to callers.
 */
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
	public partial class BLEFixturesList : PopupLayout
	{
		public BLEFixturesList()
		{
			InitializeComponent();
		}

		public StackLayout ItemsContainer
		{
			get
			{
				return itemsContainer;
			}
		}
	}
}
