/*
 * Performs a key exchange over one characteristic and installs CTR encryption on the connection.
 * It sends a locally generated public key in frames and waits for a notification carrying the
 * device's public key. From both keys it derives the shared key, with the notification handler and
 * the writing loop coordinating through a cancellation token. On success it sets
 * connection.Encryption; a missing or malformed reply raises an exception instead.
 */
using System;
using System.Threading;
using ZalviRen.VLP.Bluetooth;
using ZalviRen.VLP.Utils;
using Org.BouncyCastle.Crypto.Parameters;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalviRen.VLP.LightProtocol.Commands
{
    internal class BLEEncryptCommand : BLECommand
    {
        private const string BLE_ENCRYPT_CHAR_UUID = "eacfd0d7-0556-4dec-99a3-a86f213e093d";
        private const int FRAME_SIZE = 118;
        private const int NOTIFICATION_WAIT_TIMEOUT_MILLISECONDS = 15000;

        private CancellationTokenSource notificationWaitToken;
        private BLEAuthentication bleAuth;
        private Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keyPair;
        private byte[] sharedKey;

        public BLEEncryptCommand()
            : base(BLE_ENCRYPT_CHAR_UUID, null)
        {
            bleAuth = new BLEAuthentication();
        }

        public override async Task<bool> WriteAsync(Connection connection, List<ICharacteristic> characteristics)
        {
            // The key pair and its public-key package are created on the first write only, so a
            // repeated WriteAsync on the same instance sends the same public key.
            if (keyPair == null)
            {
                keyPair = bleAuth.GenerateKeyPair();
                this.Value = bleAuth.GeneratePublicKeyDataPackage((ECPublicKeyParameters)keyPair.Public);
            }
            if(this.Value == null)
            {
                throw new Exception("BLEEncryptCommand value is null");
            }
            foreach (var characteristic in characteristics)
            {
                if (characteristic.Uuid == BLE_ENCRYPT_CHAR_UUID)
                {
                    try
                    {
                        // The handler is attached and notifications started before any frame is
                        // written, so a reply to the last frame cannot arrive unobserved.
                        characteristic.ValueUpdated += C_ValueUpdated;
                        await characteristic.StartUpdatesAsync();

                        notificationWaitToken = new CancellationTokenSource();

                        // The package is split into frames of at most 118 bytes, written in order.
                        // The first failed write returns false, and the finally block still
                        // unsubscribes.
                        var frames = bleAuth.GenerateFrames(this.Value, FRAME_SIZE);
                        foreach (var frame in frames)
                        {
                            if (!await writeCharacteristicAsync(connection, characteristics, characteristic.Uuid, frame))
                            {
                                return false;
                            }
                        }

                        Logger.D("BLEEncryptCommand Wait for notification");

                        try
                        {
                            // Waits up to 15 seconds. C_ValueUpdated cancels the token when a
                            // notification arrives, which ends the delay early by throwing a
                            // cancellation that is swallowed below.
                            await Task.Delay(NOTIFICATION_WAIT_TIMEOUT_MILLISECONDS, notificationWaitToken.Token);
                        }
                        catch
                        {
                            //ignore base exception because of notificationWaitToken.Cancel (task_is_cancelled)
                        }

                        // The shared key is set only by C_ValueUpdated; after a timeout, or a
                        // reply that is not 64 bytes, it stays null and the method throws.
                        if (sharedKey != null)
                        {
                            Logger.D("BLEEncryptCommand setup connection encryption");
                            connection.Encryption = new EncryptionCTR(bleAuth, sharedKey);
                        }
                        else
                        {
                            throw new Exception("BLEEncryptCommand encryption can't be established (shared key is null). Characteristic value: " + DebugUtils.GetString(characteristic.Value));
                        }

                        return true;
                    }
                    finally
                    {
                        // Runs on success, failure and exception alike, so the handler never stays
                        // attached to the characteristic.
                        characteristic.ValueUpdated -= C_ValueUpdated;

                        try
                        {
                            await characteristic.StopUpdatesAsync();
                        }
                        catch
                        {
                            //characteristic can disappear
                        }
                    }
                }
            }

            return false;
        }

        private void C_ValueUpdated(ValueUpdatedEventArgs args)
        {
            var remotePublicKey = args.Value;

            // Only a 64-byte payload is taken as the remote public key. Any other notification
            // still ends the wait, but leaves the shared key unset.
            if (remotePublicKey.Length == 64)
            {
                sharedKey = bleAuth.GenerateSharedKey(keyPair, remotePublicKey);
            }

            Logger.D("BLEEncryptCommand notifications received, remotePublicKey: " + DebugUtils.GetString(remotePublicKey));            
            notificationWaitToken?.Cancel();
        }

    }
}
