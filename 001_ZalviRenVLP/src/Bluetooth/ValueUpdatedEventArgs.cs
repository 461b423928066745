namespace ZalviRen.VLP.Bluetooth {
    /// <summary>
    /// The decrypted value of one notification.
    /// </summary>
    public class ValueUpdatedEventArgs {
        public ValueUpdatedEventArgs(byte[] value) {
            Value = value;
        }

        public byte[] Value { get; }
    }
}
