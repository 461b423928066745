using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    /// <summary>
    /// Page model of the incompatible device page: back to the start page, or back one page to try
    /// the test again.
    /// </summary>
    class IncompatibleDeviceVM
    {
        public IncompatibleDeviceVM(INavigation navigation)
        {
            ReturnHome = new Command(() =>
            {
                navigation.PopToRootAsync();
            });

            TryProcessAgain = new Command(() =>
            {
                navigation.PopAsync();
            });
        }

        public ICommand ReturnHome { get; }

        public ICommand TryProcessAgain { get; }
    }
}
