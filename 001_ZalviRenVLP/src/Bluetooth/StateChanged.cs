/*
 * Callback signature carrying the new Bluetooth State after a change.
 */
namespace ZalviRen.VLP.Bluetooth {
    public delegate void StateChanged(State state);
}
