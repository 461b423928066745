using System.Linq;

namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// The encrypted link after the key exchange (see BLEAuthentication): every package, either
    /// way, is a 4-byte big-endian package counter followed by the data in AES-256-CTR under that
    /// counter. The phone draws a fresh counter for each package it sends.
    /// </summary>
    public class EncryptionCTR : IEncryption {
        private BLEAuthentication bleAuth;
        private byte[] sharedKey;

        public EncryptionCTR(BLEAuthentication bleAuth, byte[] sharedKey) {
            this.bleAuth = bleAuth;
            this.sharedKey = sharedKey;
        }

        public byte[] Encrypt(byte[] plainData) {
            int packageCounter = DataManager.DefaultManager.BLESecurityPackageCounter;
            byte[] counter = new[] { (byte)(packageCounter >> 24), (byte)(packageCounter >> 16), (byte)(packageCounter >> 8), (byte)packageCounter };
            return counter.Concat(bleAuth.ProcessCTR(sharedKey, counter, plainData)).ToArray();
        }

        public byte[] Decrypt(byte[] encryptedData) {
            return bleAuth.ProcessCTR(sharedKey, encryptedData.Take(4).ToArray(), encryptedData.Skip(4).ToArray());
        }
    }
}
