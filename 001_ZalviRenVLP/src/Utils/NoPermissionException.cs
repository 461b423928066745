using System;

namespace ZalviRen.VLP.Utils
{
    /// <summary>
    /// A permission that RequestPermission asked for was not granted.
    /// </summary>
    public class NoPermissionException : Exception
    {
    }
}
