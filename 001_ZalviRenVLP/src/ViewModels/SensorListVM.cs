/*
 * Presents the sensor list and its edit mode. Sensors arrive through the inherited load pipeline
 * from DataManager and fill two parallel lists. Collection holds the displayed sensors, and
 * UIElements holds the cached sensors that feed the row reorder controls. Move and visibility
 * requests from those controls reach this class through OrderCommand. Each one updates DataManager
 * first, then applies the same index to both lists, then switches the page to save mode. The
 * nested SaveOrderLoader persists the order, closes edit mode and reloads. Broadcast messages mark
 * the data dirty or refresh the diagnostics-dependent texts.
 */
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.iOSImpl;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels
{
    class SensorListVM : BaseDataLoadVM<List<Sensor>>, INotifyPropertyChanged, BroadcastReceiver
    {
        /// <summary>
        /// Hides the base event. It is invoked directly from many places in this class.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private EditContentPage editContentPage;
        private INavigation interPageNavigation;
        private ListView listView;

        public ObservableCollection<Sensor> Collection { get; set; }
        public List<UIReorderElement> UIElements { get; set; }

        public INavigation InterPageNavigation
        {
            get => interPageNavigation;
            set
            {
                interPageNavigation = value;
            }
        }

        public ICommand ItemTappedCommand { get; protected set; }
        public OrderCommand OrderCommand { get; private set; }

        private SaveOrderLoader saveLoader;

        public SensorListVM(IBaseView view, EditContentPage editContentPage, ListView listView) : base(view, false)
        {
            this.editContentPage = editContentPage;
            this.listView = listView;
            IsDataDirty = true;

            // Taps whose parameter is not a Sensor are ignored. Navigation uses the value last
            // assigned to InterPageNavigation.
            ItemTappedCommand = new Command(param =>
            {
                var item = param as Sensor;

                if (item != null)
                {
                    NavigationFactory.OpenSensorPage(interPageNavigation, item);
                }
            });

            // Row controls call back into these two methods through this shared OrderCommand.
            OrderCommand = new OrderCommand(this.moveCallback, this.visibilityCallback);

            saveLoader = new SaveOrderLoader(this, view, true);

            BroadcastManager.Instance.RegisterWeak(this);
        }

        private void notifyUiElementsChanged()
        {
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(UIElements)));
        }

        /// <summary>
        /// iOS animations are paused only when that platform service resolves. The same from and to
        /// indices are applied to the data manager, Collection and UIElements, so these three must
        /// stay in the same order. Only UIElements is re-announced before animations resume and the
        /// page switches to save mode.
        /// </summary>
        private void moveCallback(int from, int to)
        {
            IiOSUtils iosutils = DependencyService.Get<IiOSUtils>();

            if (iosutils != null)
            {
                iosutils.AnimationsEnabled = false;
            }
            
            DataManager.DefaultManager.MoveSensor(from, to);

            ReorderUtils.Move(from, to, Collection);
            ReorderUtils.Move(from, to, UIElements);

            notifyUiElementsChanged();

            if (iosutils != null)
            {
                iosutils.AnimationsEnabled = true;
            }

            editContentPage.ChangeEditModeToSave();
        }

        /// <summary>
        /// Uses the same pattern as moveCallback. pos must refer to the same sensor in both lists.
        /// </summary>
        private void visibilityCallback(int pos, bool visible)
        {
            IiOSUtils iosutils = DependencyService.Get<IiOSUtils>();

            if (iosutils != null)
            {
                iosutils.AnimationsEnabled = false;
            }

            DataManager.DefaultManager.SetSensorVisibility(pos, visible);

            ReorderUtils.SetVisibility(pos, visible, Collection);
            ReorderUtils.SetVisibility(pos, visible, UIElements);
            notifyUiElementsChanged();

            if (iosutils != null)
            {
                iosutils.AnimationsEnabled = true;
            }

            editContentPage.ChangeEditModeToSave();
        }

        public bool IsEditModeEnabled => EditMode.Instance.IsSensorEditEnabled;

        private void notifyEditModeChanged()
        {
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsEditModeEnabled)));
        }

        /// <summary>
        /// Enable and cancel both rebuild the list from the cache, because the edit-mode flag
        /// changes which sensors are fetched and how tall the rows are.
        /// </summary>
        public void onEditModeEnableClicked()
        {
            refreshList();
            notifyEditModeChanged();
        }

        public void onEditModeCancelClicked()
        {
            refreshList();
            notifyEditModeChanged();
        }

        /// <summary>
        /// Completion is handled in SaveOrderLoader.onLoadSuccess.
        /// </summary>
        public void onEditModeSaveClicked()
        {
            saveLoader.LoadDataAsync(false);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            DataManager.DefaultManager.CheckUserDetailsAsync();
        }

        /// <summary>
        /// Rebuilds Collection from the cache, passing the inverse of the edit-mode flag. It raises
        /// RowHeight because row height also depends on edit mode. An empty result shows the empty
        /// view.
        /// </summary>
        private void refreshList()
        {
            Collection = new ObservableCollection<Sensor>(DataManager.DefaultManager.GetSensorsCached(!EditMode.Instance.IsSensorEditEnabled));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(RowHeight)));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(Collection)));

            if (Collection.Count == 0)
            {
                showEmptyView();
            }
            else
            {
                hideAllMessages();
            }
        }

        protected override bool IsEmptyResult(List<Sensor> result)
        {
            return result.Count == 0;
        }

        protected override async Task<List<Sensor>> loadDataAsyncImpl(bool silentUpdate)
        {
            // Both flags are inverted: a silent update passes false, and edit mode passes false
            // for the second argument.
            return await DataManager.DefaultManager.GetSensorsAsync(!silentUpdate, !EditMode.Instance.IsSensorEditEnabled);
        }

        /// <summary>
        /// Both lists are rebuilt, and UIElements always uses the cache with false. Reordering
        /// needs at least two rows, so with one or zero elements the toolbar item is removed, edit
        /// mode is closed and the list is reset as if cancel were pressed. For example, 3 elements
        /// give a toolbar item for 3.
        /// </summary>
        protected override void onLoadSuccess(List<Sensor> result)
        {
            IsDiagnosticsModeEnabled = DataManager.DefaultManager.IsDiagnosticsModeEnabled;
            Collection = new ObservableCollection<Sensor>(result);
            UIElements = new List<UIReorderElement>(DataManager.DefaultManager.GetSensorsCached(false));
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(Collection)));
            notifyUiElementsChanged();
            if (UIElements.Count > 1)
            {
                editContentPage.AddEditToolbarItem(UIElements.Count);
            }
            else
            {
                editContentPage.RemoveEditToolbarItem();
                editContentPage.CloseEditMode();
                this.onEditModeCancelClicked();
            }
        }

        /// <summary>
        /// Collection becomes empty, but UIElements is still filled from the cache, and the toolbar
        /// item is added with its count.
        /// </summary>
        protected override void OnEmptyResult()
        {
            base.OnEmptyResult();
            UIElements = new List<UIReorderElement>(DataManager.DefaultManager.GetSensorsCached(false));
            notifyUiElementsChanged();
            editContentPage.AddEditToolbarItem(UIElements.Count);
            Collection = new ObservableCollection<Sensor>();
            PropertyChanged(this, new PropertyChangedEventArgs(nameof(Collection)));
        }

        bool isDiagnosticsModeEnabled = false;
        public bool IsDiagnosticsModeEnabled
        {
            get => isDiagnosticsModeEnabled;
            private set
            {
                // Notifies only on a real change. Both labels depend on this flag, so they are
                // re-announced with it.
                if (isDiagnosticsModeEnabled != value)
                {
                    isDiagnosticsModeEnabled = value;
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(IsDiagnosticsModeEnabled)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(VlpOrProgrammingText)));
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(BLEProgrammingText)));
                }
            }
        }

        public string BLEProgrammingText => IsDiagnosticsModeEnabled ? Localization.SensorListBleProgramming_short : Localization.SensorListBleProgramming;

        public string VlpOrProgrammingText => IsDiagnosticsModeEnabled ? Localization.SensorListVlpOr_short : Localization.SensorListVlpOr;

        /// <summary>
        /// Rows are 123 units tall in edit mode and 76 otherwise.
        /// </summary>
        public int RowHeight => EditMode.Instance.IsSensorEditEnabled ? 76 + 47 : 76;

        /// <summary>
        /// Any other message is ignored.
        /// </summary>
        public void OnBroadcastReceived(string message)
        {
            if (message == "sensors_data_changed")
            {
                IsDataDirty = true;
            }
            else
            {
                if (message == "user_admin_changed")
                {
                    IsDiagnosticsModeEnabled = DataManager.DefaultManager.IsDiagnosticsModeEnabled;
                }
            }
        }

        class SaveOrderLoader : BaseDataLoadVM<object>
        {
            SensorListVM vm;

            public SaveOrderLoader(SensorListVM vm, IBaseView view, bool dialogOnError) : base(view, dialogOnError)
            {
                this.vm = vm;
            }

            /// <summary>
            /// A null result is never treated as empty, so completion always goes through
            /// onLoadSuccess.
            /// </summary>
            protected override bool IsEmptyResult(object result)
            {
                return false;
            }

            protected override async Task<object> loadDataAsyncImpl(bool silentUpdate)
            {
                await DataManager.DefaultManager.SaveSensorsOrderToAzure();

                return null;
            }

            /// <summary>
            /// refreshList runs last, so it reads the edit mode as it is after CloseEditMode.
            /// </summary>
            protected override void onLoadSuccess(object result)
            {
                if (vm.IsEditModeEnabled)
                {
                    vm.editContentPage.CloseEditMode();
                    vm.notifyEditModeChanged();
                }

                vm.refreshList();
            }
        }

    }
}
