/*
 * A command that exposes its payload as a byte array.
 */
namespace ZalviRen.VLP.LightProtocol.Commands
{
    public interface VLPCommand {
        byte[] Data { get; }
    }
}
