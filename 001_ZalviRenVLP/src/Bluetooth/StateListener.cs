/*
 * Listener contract that receives the new Bluetooth State when it changes.
 */
namespace ZalviRen.VLP.Bluetooth {
    public interface StateListener {
        void onBluetoothStateChanged(State state);
    }
}
