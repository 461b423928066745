using System.Collections.Generic;

using Newtonsoft.Json;

using Xamarin.Forms;

using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.ViewModels;

namespace ZalviRen.VLP.Views
{
	/// <summary>
	/// This class represents the page that is used to duplicate an exisitng profile.
	/// The duplication process involves rendering a page from Sensor Settings except
	/// with only three drop downs for allowing the user to select the parameters for the profile.
	/// There is also a text apparel containing the name of the current profile. On save, the selected
	/// parameters are used to construct a new profile which will then be saved to the 
	/// azure table.
	/// </summary>
	public partial class DuplicateProfile : JalrotraContentPage
	{
		private SensorSettingsCustomVM customVM;
		private DelayLoadingHelper loadHelper;

		/// <summary>
		/// Constructs the page and establishes binding context. Calls all initialization code
		/// and makes sure everything is hooked up 
		/// </summary>
		/// <param name="fullProfile">The profile that should be the base for the new modified profile</param>
		/// <param name="profileSavedCallback">Callback to allow the user's list to be updated after the
		/// profile has been saved</param>
		public DuplicateProfile(Profile fullProfile, SaveNewProfileLoader.OnProfileSaved profileSavedCallback)
		{
			// Resources is replaced before InitializeComponent so that Initialize later fills this
			// same dictionary, which the save button's DynamicResource style reads.
			this.Resources = new ResourceDictionary();

			// The view model gets a copy built from the passed profile, so edits made on this page
			// leave the source profile's object untouched.
			this.customVM = new SensorSettingsCustomVM(this, new Profile(fullProfile));
			var viewModel = new DuplicateProfileVM(this, this.Navigation, customVM, customVM, profileSavedCallback);
			this.BindingContext = viewModel;

			this.InitializeComponent();
			viewModel.Initialize(this.Resources);

			JalrotraNavigationPage.SetCenterTitle(this, Localization.DuplicateProfile);
			JalrotraNavigationPage.SetCenterSubtitle(this, Localization.NewProfile);
			JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);
			this.ShowLoading();

			this.loadHelper = new LoadHelper(this.content.Children, this.customVM, this);
			this.loadHelper.OnConstruct();
		}

		public override string HelpFile { get; } = "vlp_legacy";

		protected override void OpenHelp()
		{
			// Marked not visible before the help page opens over it.
			this.IsVisibleToUser = false;
			base.OpenHelp();
		}



		protected override void OnAppearing()
		{
			base.OnAppearing();
			
			//Let the delay loading helper know that it can load now
			// if it has not been able to before.
			loadHelper.OnAppearing();
			customVM.OnAppearing();

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			customVM.OnDisappearing();
		}

		/// <summary>
		/// This class is used for delay loading the contents of the page
		/// </summary>
		private class LoadHelper : DelayLoadingHelper
		{
			private IList<View> container;
			private SensorSettingsCustomVM customViewModel;

			private DuplicateProfile page;

			public LoadHelper(IList<View> container, SensorSettingsCustomVM customViewModel, DuplicateProfile page)
			{
				this.container = container;
				this.customViewModel = customViewModel;
				this.page = page;
			}

			/// <summary>
			/// This function is called from the delay loading helper when the loader
			/// view has been set up. We need to show it. Should happen very quickly.
			/// </summary>
			/// <param name="loadingView"></param>
			public override void attachLoadingView(View loadingView)
			{
				container.Clear();
				container.Add(loadingView);
			}

			/// <summary>
			/// Tells the delay loading helper that we are os set to continue initializing.
			/// Note that this might execute really fast if the user already has.
			/// </summary>
			public override void continueInitializing()
			{
				// Clearing first removes the loading view added by attachLoadingView, leaving only
				// the name field and settings.
				container.Clear();

				SettingsProfileItem profileItem = new SettingsProfileItem();
				// OneWayToSource against the page's view model pushes the typed name into
				// ProfileName without the field reading a value back from the view model.
				profileItem.SetBinding(SettingsProfileItem.ValueProperty, new Binding("ProfileName", BindingMode.OneWayToSource, null, null, null, page.BindingContext));
				container.Add(profileItem);

				var settings = new SensorSettingsCustom(customViewModel);
				container.Add(settings);

				// The save button stays hidden until the real content exists, so nothing can be
				// saved while only the loading view is shown.
				this.page.saveButton.IsVisible = true;
			}
		}
	}
}
