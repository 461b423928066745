/*
 * Callback contract that receives a broadcast message as a plain string.
 */
namespace ZalviRen.VLP.Models {

    public interface BroadcastReceiver {
        void OnBroadcastReceived(string message);
    }
}
