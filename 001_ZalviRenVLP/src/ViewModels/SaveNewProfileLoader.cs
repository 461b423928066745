/*
 * Saves a newly generated profile through DataManager.DefaultManager. On success it closes the
 * page the loader was shown on and then notifies the caller. A duplicate profile name is caught
 * and reported in a dialog, which yields false and leaves the page open. The generator delegate
 * runs only when saving begins.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Exceptions;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels {
    public class SaveNewProfileLoader : BaseDataLoadVM<bool> {

        public delegate void OnProfileSaved();
        public delegate Profile GenerateProfile();

        private INavigation navigation;
        GenerateProfile generateProfile;
        bool modalWindow;
        OnProfileSaved callback;

        public SaveNewProfileLoader(IBaseView view, INavigation navigation, GenerateProfile generateProfile, bool modalWindow, OnProfileSaved callback = null) : base(view, true) {
            this.navigation = navigation;
            this.generateProfile = generateProfile;
            this.modalWindow = modalWindow;
            this.callback = callback;
        }

        protected override async Task<bool> loadDataAsyncImpl(bool silentUpdate) {
            try {
                await DataManager.DefaultManager.SaveNewProfileAsync(generateProfile());
                return true;
            }
            catch (ProfileDuplicateNameException) {
                // Only this exception is handled here; any other exception propagates out of
                // loadDataAsyncImpl.
                await View.ShowMessageDialog(Localization.Error, Localization.ErrorDuplicateProfile, Localization.OK);
                return false;
            }
        }

        protected override bool IsEmptyResult(bool result) {
            return false;
        }

        /// <summary>
        /// Only a true result closes the page, modal or pushed as chosen in the constructor, and
        /// the optional callback runs after that pop has started.
        /// </summary>
        protected override void onLoadSuccess(bool result) {
            if(result) {
                if (modalWindow) {
                    View.PopModalAsync();
                }
                else {
                    View.PopAsync();
                }
                callback?.Invoke();
            }
        }
    }
}
