namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// Unlocks the sensor with its PIN so the frames that follow are accepted; the PIN goes low
    /// byte first, so 123 gives 02 7B 00 00.
    /// </summary>
    public class VLPUnlockCommand : VLPFourByteCommand
    {
        public VLPUnlockCommand(short pin)
            : base((byte)VLPCommandType.UNLOCK_COMMAND, (byte)pin, (byte)(pin >> 8))
        { }
    }
}
