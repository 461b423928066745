using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// The key exchange with a fixture and the cipher of the link:
    /// - curve NIST P-256; a public key travels as 64 bytes, X then Y, each 32 bytes big-endian,
    ///   both from the phone and back from the fixture;
    /// - the phone's key is written in frames: consecutive pieces of at most the frame size, no
    ///   header, joined by the fixture until 64 bytes arrived;
    /// - the shared key is the X coordinate of the ECDH shared point (32 bytes, big-endian), used as
    ///   it is as the AES-256 key;
    /// - the link cipher is AES-256-CTR whose first counter block is a 4-byte package counter
    ///   followed by 12 zero bytes (the package layout is in EncryptionCTR).
    /// </summary>
    public class BLEAuthentication {
        private static readonly ECDomainParameters curve = new ECDomainParameters(NistNamedCurves.GetByName("P-256"));

        public AsymmetricCipherKeyPair GenerateKeyPair() {
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(curve, new SecureRandom()));
            return generator.GenerateKeyPair();
        }

        public byte[] GeneratePublicKeyDataPackage(ECPublicKeyParameters publicKey) {
            var q = publicKey.Q.Normalize();
            return Arrays.Concatenate(q.AffineXCoord.GetEncoded(), q.AffineYCoord.GetEncoded());
        }

        public List<byte[]> GenerateFrames(byte[] data, int frameSize) {
            var frames = new List<byte[]>();
            for (int offset = 0; offset < data.Length; offset += frameSize) {
                frames.Add(data.Skip(offset).Take(frameSize).ToArray());
            }
            return frames;
        }

        public byte[] GenerateSharedKey(AsymmetricCipherKeyPair keyPair, byte[] remotePublicKey) {
            var remotePoint = curve.Curve.CreatePoint(new BigInteger(1, remotePublicKey, 0, 32), new BigInteger(1, remotePublicKey, 32, 32));
            var agreement = new ECDHBasicAgreement();
            agreement.Init(keyPair.Private);
            return BigIntegers.AsUnsignedByteArray(32, agreement.CalculateAgreement(new ECPublicKeyParameters(remotePoint, curve)));
        }

        /// <summary>
        /// CTR runs the same both ways, so this both encrypts and decrypts.
        /// </summary>
        public byte[] ProcessCTR(byte[] key, byte[] counter, byte[] data) {
            IBufferedCipher cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");
            cipher.Init(true, new ParametersWithIV(new KeyParameter(key), Arrays.Concatenate(counter, new byte[12])));
            return cipher.DoFinal(data);
        }
    }
}
