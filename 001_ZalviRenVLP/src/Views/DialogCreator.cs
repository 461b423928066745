/*
 * Lets shared code show a text-entry dialog without knowing the platform. EntryDialog holds the
 * dialog's settings, and Show looks up the platform's IDialogCreator and hands it the dialog plus
 * a private callback. When the user closes the dialog, the platform code calls back with a
 * DialogClosedEventArgs, which is passed on to OnDialogDismissed subscribers.
 */
using System;

namespace ZalviRen.VLP.Views
{
	public class EntryDialog
	{
	    public delegate void DialogClosedEvent(DialogClosedEventArgs e);
	    
        public event DialogClosedEvent OnDialogDismissed;
	    
	    private void dialogDismissedInternal(DialogClosedEventArgs e)
	    {
	        // With no subscribers, the result is dropped.
	        OnDialogDismissed?.Invoke(e);
	    }

	    public void Show()
	    {
	        // Subscribe to OnDialogDismissed before calling Show, or the result is lost.
	        Xamarin.Forms.DependencyService.Get<IDialogCreator>().DisplayEntryDialog(this, this.dialogDismissedInternal);
	    }

	    public string Title { get; set; }
	    public string Message { get; set; }
	    public Xamarin.Forms.Keyboard KeyboardType { get; set; } = Xamarin.Forms.Keyboard.Default;
	    public bool IsPassword { get; set; } = false;
	    public int MaxLength { get; set; } = -1;

    }

    public class DialogClosedEventArgs : EventArgs
    {
        public DialogClosedEventArgs(bool resultOk, string resultText)
        {
            ResultOK = resultOk;
            ResultText = resultText;
        }
        
        public bool ResultOK { get; }
        public string ResultText { get; }
    }
    
    public interface IDialogCreator
    {
        void DisplayEntryDialog(EntryDialog entryDialog, Action<DialogClosedEventArgs> dialogDismissed);
    }
}
