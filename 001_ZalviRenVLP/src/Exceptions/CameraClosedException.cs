using System;

namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// The camera was closed while a light send was in progress.
    /// </summary>
    public class CameraClosedException : Exception
    {
    }
}
