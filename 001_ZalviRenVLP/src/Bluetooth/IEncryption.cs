/*
 * Pair of byte-array transforms: Encrypt for outgoing data and Decrypt for incoming data.
 */
namespace ZalviRen.VLP.Bluetooth {
    public interface IEncryption {
        byte[] Encrypt(byte[] plainData);
        byte[] Decrypt(byte[] encryptedData);
    }
}
