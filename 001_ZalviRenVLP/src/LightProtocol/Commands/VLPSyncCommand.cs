namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// Opens every VLP transmission: a SYNC_COMMAND frame with no value.
    /// </summary>
    public class VLPSyncCommand : VLPFourByteCommand
    {
        public VLPSyncCommand()
            : base((byte)VLPCommandType.SYNC_COMMAND, 0)
        { }
    }
}
