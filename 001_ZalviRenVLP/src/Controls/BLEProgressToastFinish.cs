using System.ComponentModel;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Shows how many fixtures took the settings once the send is over.
    /// </summary>
    public class BLEProgressToastFinish : BLEProgressToast
    {
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.FinishMessage))
            {
                Show(ViewModel.FinishMessage, ViewModel.FinishSuccess);
            }
        }
    }
}
