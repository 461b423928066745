/*
 * Debug helpers: the thread name comes from a platform-registered IDebugUtils service and is null
 * when none is registered, and byte arrays are rendered as hyphen-separated hex pairs.
 */
using ZalviRen.VLP.Impl;
using System;
using Xamarin.Forms;

namespace ZalviRen.VLP.Utils
{
    public class DebugUtils
    {
        public static string GetCurrentThreadName()
        {
            return DependencyService.Get<IDebugUtils>()?.GetCurrentThreadName();
        }

        public static string GetString(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return "null or empty";

            return BitConverter.ToString(bytes);
        }
    }
}
