/*
 * Platform-neutral Bluetooth states; the plugin adapter maps unrecognised values to Unknown.
 */
namespace ZalviRen.VLP.Bluetooth {
    public enum State
    {
        Unavailable,
        Unauthorized,
        On,
        Off,
        TurningOn,
        TurningOff,
        Unknown
    }
}
