using System;

namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// Talking to a Bluetooth fixture failed; whatever the cause, the user gets one message.
    /// </summary>
    public class BLEException : JalrotraException
    {
        public BLEException(Exception e) : base("BLEConnectionError")
        {
        }
    }
}
