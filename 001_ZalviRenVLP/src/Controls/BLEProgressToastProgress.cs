using System.ComponentModel;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Shows how sending to each fixture ended, while the send goes on.
    /// </summary>
    public class BLEProgressToastProgress : BLEProgressToast
    {
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.ResultMessage))
            {
                Show(ViewModel.ResultMessage, ViewModel.ResultSuccess);
            }
        }
    }
}
