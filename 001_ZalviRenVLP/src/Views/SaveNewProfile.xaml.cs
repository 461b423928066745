/*
 * Shows a page for saving a new profile for a sensor, with a view model as its binding context.
 * The constructor builds the view model, loads the XAML, and binds a page property to the view
 * model's selected mode. Each change of that value runs a static callback that paints the two mode
 * entries and their containers in selected or unselected colors from application resources.
 */
using ZalviRen.VLP.Models;
using ZalviRen.VLP.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaveNewProfile : Controls.JalrotraContentPage
	{
		/// <summary>
		/// Holds the selected mode index; the default of -1 means no mode is selected.
		/// </summary>
		public BindableProperty DimRateSelectedProperty = BindableProperty.Create(
			"OnModeSelected", typeof(int), typeof(SaveNewProfile), -1, BindingMode.OneWay, null, OnModeSelectedChanged);

        public override string HelpFile => "vlp_legacy";

        public SaveNewProfile(Sensor sensor, Profile profile)
		{
			var bc = new SaveNewProfileVM(this, Navigation, profile);
			// Set before InitializeComponent so the XAML bindings resolve against the view model
			// as the page loads.
			BindingContext = bc;		
			InitializeComponent();

			bc.Initialize(Resources);

			Binding binding = new Binding(nameof(SaveNewProfileVM.OnModeSelected))
			{
				Source = BindingContext,
			};
			// From here on, each change of the view model's OnModeSelected runs
			// OnModeSelectedChanged.
			SetBinding(DimRateSelectedProperty, binding);
            onMode0.FontSize = (double)Application.Current.Resources["SaveNewProfileModeFontSize"];
            onMode1.FontSize = (double)Application.Current.Resources["SaveNewProfileModeFontSize"];

            PageInitialize(this, sensor);


            // The callback fires only when the value differs from the default -1, so a view model
            // still at -1 needs this direct call to paint both entries unselected.
            if ((BindingContext as SaveNewProfileVM).OnModeSelected == -1)
            {
                OnModeSelectedChanged(this, null, -1);
            }
        }

        public static void PageInitialize(Page page, Sensor sensor)
        {
            // The title comes from the sensor, and the subtitle is fixed; both are shown.
            JalrotraNavigationPage.SetCenterTitle(page, Strings.StringResources.GetSensorActionBarTitle(sensor));
            JalrotraNavigationPage.SetCenterSubtitle(page, Strings.Localization.SaveNewProfile);
            JalrotraNavigationPage.SetCenterMode(page, JalrotraNavigationPage.CenterMode.TitleSubtitle);
        }

        static void OnModeSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SaveNewProfile saveNewProfileObj = bindable as SaveNewProfile;
            int dimRate = (int)newValue;

            // For example, a dimRate of 1 gives onMode1 the selected colors and onMode0 the
            // unselected ones, while -1 leaves both unselected.
            saveNewProfileObj.onMode0.TextColor = dimRate == 0 ? (Color)Application.Current.Resources["SaveNewProfileModeLabelSelected"] : (Color)Application.Current.Resources["SaveNewProfileModeLabelUnselected"];
            saveNewProfileObj.onMode1.TextColor = dimRate == 1 ? (Color)Application.Current.Resources["SaveNewProfileModeLabelSelected"] : (Color)Application.Current.Resources["SaveNewProfileModeLabelUnselected"];

            saveNewProfileObj.onMode0Container.BackgroundColor = dimRate == 0 ? (Color)Application.Current.Resources["SaveNewProfileModeLabelBackgroundSelected"] : (Color)Application.Current.Resources["SaveNewProfileModeLabelBackgroundUnselected"];
            saveNewProfileObj.onMode1Container.BackgroundColor = dimRate == 1 ? (Color)Application.Current.Resources["SaveNewProfileModeLabelBackgroundSelected"] : (Color)Application.Current.Resources["SaveNewProfileModeLabelBackgroundUnselected"];

        }

    }
}
