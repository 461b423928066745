/*
 * A list row control that shows one Bluetooth fixture and acts as the UI side of a
 * FixtureRowItemVM it builds in its constructor and binds to. The view model calls back into the
 * row to open a numeric PIN dialog, show or hide a name popup on a PopupLayout passed in by the
 * owner, and report errors through the owning view. Connection results and sending status go
 * straight through to the view model, and the view model's identify event ticks the row's check
 * box.
 */
namespace ZalviRen.VLP.Controls
{
    using System;
    using System.Linq;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using ZalviRen.VLP.Bluetooth;
    using ZalviRen.VLP.ViewModels;
    using ZalviRen.VLP.Views;
    using ZalviRen.VLP.Strings;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FixtureRowItem : Grid
    {
        /// <summary>
        /// Constructor is passed a device.
        /// </summary>
        public FixtureRowItem(IBaseView baseView, PopupLayout popupLayout, BLEPushProgrammingBaseVM vm, IDevice fixture, bool showCheckBox, bool enableDiagnostics, string pinCode)
        {
            this.baseView = baseView;
            this.popupLayout = popupLayout;
            Fixture = fixture;

            // Must run before the view model is built, because identifyButton and checkBox come
            // from the XAML and are used just below.
            InitializeComponent();

            // The row passes itself in so the view model can call the callback methods below.
            viewModel = new FixtureRowItemVM(this, baseView.Navigation, vm, fixture, identifyButton, enableDiagnostics, pinCode);
            BindingContext = viewModel;

            checkBox.IsVisible = showCheckBox;

            viewModel.OnIdentifyTriggered += () =>
            {
                // The box is ticked on identify even when it was hidden through showCheckBox.
                checkBox.Checked = true;
            };
        }

        #region Public Properties

        /// <summary>
        /// Set to true to highlight this row in the connection
        /// list.
        /// </summary>
        public bool Highlight
        {
            set
            {
                // Write-only: true picks the first resource colour and false the second, so rows
                // can alternate or stand out.
                BackgroundColor = value ? (Color)Application.Current.Resources[ResourceStrings.BLEFixtureBackgroundColor1] : (Color)Application.Current.Resources[ResourceStrings.BLEFixtureBackgroundColor2];
            }
        }

        /// <summary>
        /// Return the underlying fixture (device).
        /// </summary>
        public IDevice Fixture
        {
            get; private set;
        }

        public CheckBox CheckBox
        {
            get
            {
                return checkBox;
            }
        }

        public void SetConnectionResultIndicator(bool? success)
        {
            viewModel.SetConnectionResultIndicator(success);
        }

        #endregion

        #region VM Callbacks

        public void OpenPinDialog(int requestCode)
        {
            var d = new EntryDialog
            {
                MaxLength = 6,
                Title = Localization.VLPPinDialogTitle,
                KeyboardType = Keyboard.Numeric
            };

            d.OnDialogDismissed += e =>
            {
                if (e.ResultOK)
                {
                    // A cancelled dialog sends nothing, and requestCode is handed back unchanged
                    // so the view model can match the reply to its request.
                    viewModel.OnPinEntered(requestCode, e.ResultText);
                }
            };

            d.Show();
        }

        public void ShowNamePopup(string name)
        {
            // Acts as a toggle: if any popup is already showing on the layout, this call only
            // closes it.
            if (popupLayout.IsShown)
            {
                popupLayout.DismissPopup();
                return;
            }

            Frame frame = new Frame
            {
                Content = new Label { Text = name },
                OutlineColor = Color.Silver,
                Padding = new Thickness(10),
                WidthRequest = Math.Min(250, Width - 100),
            };

            frame.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    popupLayout.DismissPopup();
                })
            });

            popupLayout.ShowPopup(frame, labelName);
        }

        public void HideNamePopup()
        {
            popupLayout.DismissPopup();
        }

        public void ShowError(Exception e)
        {
            baseView.OnError(e, true);
        }

        public void NotifySendingStatus()
        {
            viewModel.NotifySendingStatus();
        }
        #endregion

        #region Private Fields

        private IBaseView baseView;

        private PopupLayout popupLayout;

        private FixtureRowItemVM viewModel;

        #endregion
    }
}
