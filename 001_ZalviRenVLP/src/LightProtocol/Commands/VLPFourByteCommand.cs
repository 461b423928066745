namespace ZalviRen.VLP.LightProtocol.Commands
{
    /// <summary>
    /// One four-byte frame: the command type, the value byte, then two 0 bytes (see
    /// VLPCommandType for the layout).
    /// </summary>
    public class VLPFourByteCommand : VLPCommand
    {
        public byte[] Data { get; }

        public VLPFourByteCommand(byte type, byte value)
            : this(type, value, 0)
        { }

        protected VLPFourByteCommand(byte type, byte value1, byte value2)
        {
            Data = new byte[] { type, value1, value2, 0 };
        }
    }
}
