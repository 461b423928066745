/*
 * Bluetooth link contract: holds the encryption for data, raises a disconnect event, and can be
 * destroyed.
 */
using System;

namespace ZalviRen.VLP.Bluetooth {
    public interface Connection {
        IEncryption Encryption { get; set; }
        event Action DisconnectedEvent;
        void DestroyAsync();
    }
}
