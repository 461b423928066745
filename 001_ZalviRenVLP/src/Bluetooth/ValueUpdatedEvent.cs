/*
 * Callback for characteristic updates; the plugin wrapper passes the decrypted bytes.
 */
namespace ZalviRen.VLP.Bluetooth {
    public delegate void ValueUpdatedEvent(ValueUpdatedEventArgs args);
}
