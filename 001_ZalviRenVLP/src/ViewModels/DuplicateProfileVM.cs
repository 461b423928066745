using System.Windows.Input;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Utils;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Saves the edited copy of a profile under a new name. settingsVM gives the settings, pinVM
    /// tells whether the PIN is valid; the save command runs only with a non-blank name and a
    /// valid PIN.
    /// </summary>
    public class DuplicateProfileVM
    {
        private JalrotraCommand saveProfileCommand;
        private SaveNewProfileLoader saveLoader;
        private string profileName;

        public DuplicateProfileVM(IBaseView view, INavigation navigation, SensorSettingsCustomVM settingsVM, SensorSettingsCustomVM pinVM, SaveNewProfileLoader.OnProfileSaved callback)
        {
            // The page is pushed modally only on iOS (NavigationFactory.PushModal), so the loader
            // pops it the same way.
            saveLoader = new SaveNewProfileLoader(view, navigation, () =>
            {
                Profile profile = settingsVM.Profile;
                profile.Name = ProfileName;
                return profile;
            }, Device.RuntimePlatform == Device.iOS, callback);

            saveProfileCommand = new JalrotraCommand(
                () => saveLoader.LoadDataAsync(false),
                () => !string.IsNullOrWhiteSpace(ProfileName) && pinVM.IsProgrammingEnabled
            );
            pinVM.OptionsChangedEvent += () => saveProfileCommand.NotifyCanExecute();
        }

        public void Initialize(ResourceDictionary resources)
        {
            saveProfileCommand.InitializeStyle(resources, "DuplicateProfileSaveButton", "DuplicateProfileSaveButtonEnabled", "DuplicateProfileSaveButtonDisabled");
        }

        public string ProfileName
        {
            get { return profileName; }
            set
            {
                profileName = value;
                saveProfileCommand.NotifyCanExecute();
            }
        }

        public ICommand SaveProfileCommand => saveProfileCommand;
    }
}
