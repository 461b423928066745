namespace ZalviRen.VLP.Views {
    /// <summary>
    /// Shows an entry dialog and reports how it closed through the callback.
    /// </summary>
    public interface IDialogCreator {
        void DisplayEntryDialog(EntryDialog dialog, System.Action<DialogClosedEventArgs> closedCallback);
    }
}
