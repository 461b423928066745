namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A check box that reports each change of Checked through CheckedChangedEvent.
    /// </summary>
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public event System.Action<bool> CheckedChangedEvent;

        public CheckBox()
        {
            CheckedChanged += (sender, e) => CheckedChangedEvent?.Invoke(e.Value);
        }

        public bool Checked
        {
            get { return IsChecked; }
            set { IsChecked = value; }
        }
    }
}
