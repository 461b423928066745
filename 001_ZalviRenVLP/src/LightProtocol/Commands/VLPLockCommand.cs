namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// Sets the sensor's PIN; laid out like the unlock frame, with LOCK_COMMAND as its type.
    /// </summary>
    public class VLPLockCommand : VLPFourByteCommand
    {
        public VLPLockCommand(short pin)
            : base((byte)VLPCommandType.LOCK_COMMAND, (byte)pin, (byte)(pin >> 8))
        { }
    }
}
