using System;
using Android.App;
using Android.Text;
using Android.Widget;
using ZalviRen.VLP.Strings;
using ZalviRen.VLP.Views;

[assembly: Xamarin.Forms.Dependency(typeof(ZalviRen.VLP.Droid.DialogCreator))]
namespace ZalviRen.VLP.Droid
{
    /// <summary>
    /// Shows an EntryDialog as an Android AlertDialog holding one text field; OK and Cancel close
    /// it and hand the typed text back. Going back out of the dialog reports nothing.
    /// </summary>
    public class DialogCreator : IDialogCreator
    {
        public void DisplayEntryDialog(EntryDialog entryDialog, Action<DialogClosedEventArgs> dialogDismissed)
        {
            Activity activity = Xamarin.Essentials.Platform.CurrentActivity;

            EditText input = new EditText(activity);
            bool numeric = entryDialog.KeyboardType == Xamarin.Forms.Keyboard.Numeric;
            input.InputType = numeric ? InputTypes.ClassNumber : InputTypes.ClassText;
            if (entryDialog.IsPassword)
            {
                input.InputType |= numeric ? InputTypes.NumberVariationPassword : InputTypes.TextVariationPassword;
            }
            if (entryDialog.MaxLength > 0)
            {
                input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(entryDialog.MaxLength) });
            }

            new AlertDialog.Builder(activity)
                .SetTitle(entryDialog.Title)
                .SetMessage(entryDialog.Message)
                .SetView(input)
                .SetPositiveButton(Localization.OK, (s, e) => dialogDismissed(new DialogClosedEventArgs(true, input.Text)))
                .SetNegativeButton(Localization.Cancel, (s, e) => dialogDismissed(new DialogClosedEventArgs(false, input.Text)))
                .Show();
        }
    }
}
