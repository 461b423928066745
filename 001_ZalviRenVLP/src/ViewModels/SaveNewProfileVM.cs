/*
 * Backs the page that names and saves a new profile. It reads and writes the Profile held by the
 * base class and exposes a save command that is enabled only while Name has non-whitespace text.
 * Saving is handed to a SaveNewProfileLoader, which is built with the same view, navigation and
 * profile. Initialize must be given the page's resources so the command can apply its button
 * styles.
 */
using System.ComponentModel;
using System.Windows.Input;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    public class SaveNewProfileVM : BaseProfileVM, INotifyPropertyChanged
    {
        private IBaseView view;
        private INavigation navigation;
        
        private JalrotraCommand saveProfileCommand;

        /// <summary>
        /// Declared with new, so it hides the base class's event. Handlers attached through a
        /// base-typed reference do not receive these notifications.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private SaveNewProfileLoader saveLoader;

        public SaveNewProfileVM(IBaseView view, INavigation navigation, Profile profile) : base(profile)
        {
            this.view = view;
            this.navigation = navigation;

            // The loader reads the profile through a lambda that returns the constructor's profile
            // argument.
            saveLoader = new SaveNewProfileLoader(view, navigation, () => profile, false);
            // Pressing save starts the loader. The can-execute check rejects null, empty or blank
            // names, so a name of "  " keeps the button disabled.
            saveProfileCommand = new JalrotraCommand(
                () => saveLoader.LoadDataAsync(false),
                () => !string.IsNullOrWhiteSpace(Name)
            );
        }

        public void Initialize(ResourceDictionary resources)
        {
            // Passes the base, enabled and disabled style keys that the command switches between
            // as its can-execute state changes.
            saveProfileCommand.InitializeStyle(resources, "SaveNewProfileButton", "SaveNewProfileButtonEnabled", "SaveNewProfileButtonDisabled");
        }

        public string Name
        {
            get
            {
                return Profile.Name;
            }
            set
            {
                Profile.Name = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Name)));
                // Re-evaluates can-execute after each edit, so the button enables or disables as
                // the user types.
                saveProfileCommand.NotifyCanExecute();
            }
        }
        
        public bool IsDimmingRangeHighSelected => Profile.TrimHigh.HasValue;

        public bool IsDimmingRangeLowSelected => Profile.TrimLow.HasValue;

        public bool IsDimmingRangeSelected => IsDimmingRangeLowSelected || IsDimmingRangeHighSelected;

        public bool IsDimmingRangeBothSelected => IsDimmingRangeLowSelected && IsDimmingRangeHighSelected;

        /// <summary>
        /// Turns the on-mode Id into a zero-based index, with -1 when no mode is set. For example,
        /// Id 1 gives 0.
        /// </summary>
        public int OnModeSelected => Profile.OnMode == null ? -1 : Profile.OnMode.Id - 1;

        public ICommand SaveProfileCommand => saveProfileCommand;
    }
}
