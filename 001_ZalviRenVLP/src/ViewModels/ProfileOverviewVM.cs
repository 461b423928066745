/*
 * Backs a profile overview page. On construction it starts loading the full profile. It also
 * exposes commands to delete the profile or to open a page that duplicates it. Both actions run
 * through BaseDataLoadVM subclasses that call DataManager.DefaultManager with the shared profile
 * and return a null placeholder. A delete pops this page once it succeeds. Saving a duplicate pops
 * this page through the onProfileSaved callback.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Exceptions;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels {
    public class ProfileOverviewVM {
        private IBaseView view;
        private Profile profile;
        private INavigation navigation;

        public ICommand DeleteCommand { get; private set; }
        public ICommand DuplicateCommand { get; private set; }

        private BaseDataLoadVM<object> deleteLoader;
        private BaseDataLoadVM<object> profileLoader;

        public ProfileOverviewVM(IBaseView view, Profile profile, INavigation navigation) {
            this.view = view;
            this.profile = profile;
            this.navigation = navigation;

            deleteLoader = new DeleteLoader(this, view);
            profileLoader = new ProfileLoader(this, view);

            // The load is started without awaiting, so the constructor returns before the profile
            // has loaded, and the null result is never used.
            profileLoader.LoadDataAsync(false);

            this.DeleteCommand = new Command(() => {
                deleteLoader.LoadDataAsync(false);
            });

            this.DuplicateCommand = new Command(() => {
                // onProfileSaved is handed over so that saving the duplicate also closes this
                // overview.
                NavigationFactory.OpenDuplicateProfile(navigation, profile, onProfileSaved);
            });
        }

        private void onProfileSaved() {
            // Runs while the duplicate page is still popping, before this page shows again, so
            // the pop goes through the navigation itself, which queues it after that one.
            navigation.PopAsync();
        }

        private class ProfileLoader : BaseDataLoadVM<object> {
            private ProfileOverviewVM vm;

            public ProfileLoader(ProfileOverviewVM vm, IBaseView view) : base(view, false) {
                this.vm = vm;
            }

            /// <summary>
            /// Returns false for every result, including the null that loadDataAsyncImpl always
            /// returns.
            /// </summary>
            protected override bool IsEmptyResult(object result) {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate) {
                await DataManager.DefaultManager.LoadFullProfileAsync(vm.profile);
                return null;
            }

            /// <summary>
            /// Nothing to apply here, since loadDataAsyncImpl returns only a null placeholder.
            /// </summary>
            protected override void onLoadSuccess(object result) {
            }
        }

        private class DeleteLoader : BaseDataLoadVM<object> {
            private ProfileOverviewVM vm;

            public DeleteLoader(ProfileOverviewVM vm, IBaseView view) : base(view, true)  {
                this.vm = vm;
            }

            /// <summary>
            /// Returns false for every result, including the null that loadDataAsyncImpl always
            /// returns.
            /// </summary>
            protected override bool IsEmptyResult(object result) {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate) {
                await DataManager.DefaultManager.DeleteProfileAsync(vm.profile);
                return null;
            }

            protected override void onLoadSuccess(object result) {
                // The deleted profile no longer exists, so the overview is left once the delete
                // succeeds.
                View.PopAsync();
            }
        }
    }
}
