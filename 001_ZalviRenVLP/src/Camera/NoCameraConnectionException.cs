using System;

namespace ZalviRen.VLP.Camera {
    /// <summary>
    /// The camera could not be opened or has no usable torch.
    /// </summary>
    public class NoCameraConnectionException : Exception {
    }
}
