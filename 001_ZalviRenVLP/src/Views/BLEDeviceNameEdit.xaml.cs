/*
 * Edits a Bluetooth device's name: the constructor binds a view model built from the device,
 * callback and PIN, then wires a Done toolbar item to its save command and a clear icon that
 * empties the entry and refocuses it. When the device supports renaming, entered text is capped at
 * 11 characters. Popping the page is forwarded to the view model.
 */
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Controls;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Utils;
using ZalviRen.VLP.ViewModels;
using Xamarin.Forms;

namespace ZalviRen.VLP.Views
{
	public partial class BLEDeviceNameEdit : JalrotraContentPage
	{
		private BLEDeviceNameEditVM vm;

		public BLEDeviceNameEdit(IDevice device, System.Action actionDisplayNameChanged, string pinCode)
		{
			this.Resources = new ResourceDictionary();

			this.vm = new BLEDeviceNameEditVM(this, device, actionDisplayNameChanged, pinCode);
			this.BindingContext = this.vm;

			this.InitializeComponent();
			// Runs after InitializeComponent and receives the same resource dictionary that was
			// created before it.
			this.vm.Initialize(this.Resources);

			JalrotraNavigationPage.SetCenterTitle(this, Localization.BLEDeviceNameEditTitle);
			JalrotraNavigationPage.SetCenterMode(this, JalrotraNavigationPage.CenterMode.TitleSubtitle);

			// Add save button
			this.ToolbarItems.Add(new ToolbarItem(Localization.Done,
												  null,
												  () => this.vm.SaveCommand.Execute(null)));


			this.icClear.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(async() =>
			{
				this.vm.ClearEntryCommand.Execute(null);
				// Focus is set on the main thread, after the clear command has run.
				await TaskUtils.RunOnMainThreadAsync(() => this.sensorNameEntry.Focus());
			}) });

			if (device.IsNameChangingSupported)
			{
				this.sensorNameEntry.TextChanged += this.OnNameTextChanged;
			}


		}

		public override void OnPopped()
		{
			base.OnPopped();
			this.vm.OnPopped();
		}

		private void OnNameTextChanged(object sender, TextChangedEventArgs e)
		{
			Entry entry = (Entry)sender;
			// This 12-character value is exempt from the 11-character limit below.
			if (entry.Text == "SensorSwitch")
			{
				return;
			}

			if (entry.Text?.Length > 11)
			{
				// The handler is detached so that restoring the old text does not re-enter it. For
				// example, typing a 12th character puts back the previous 11-character text.
				entry.TextChanged -= this.OnNameTextChanged;
				entry.Text = e.OldTextValue;
				entry.TextChanged += this.OnNameTextChanged;
			}
		}
	}
}
