using ZalviRen.VLP.Strings;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalviRen.VLP.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingsProfilePresets : StackLayout
    {
        /// <summary>
        /// Binds to the inherited BindingContext; every group's visibility comes from the view
        /// model's flags.
        /// </summary>
        public SensorSettingsProfilePresets()
        {
            // Must run first so the XAML converters, named elements and bindings exist.
            InitializeComponent();
        }

        /// <summary>
        /// Shows the given view model's profile, for pages that do not pass one down.
        /// </summary>
        public SensorSettingsProfilePresets(SensorSettingsProfilePresetsVM vm) : this()
        {
            BindingContext = vm;
        }

    }
}
