/*
 * Logging entry points for warnings and debug messages; both bodies are empty, so messages are
 * discarded.
 */
using Xamarin.Forms;
using ZalviRen.VLP.Impl;

namespace ZalviRen.VLP.Utils
{
    public static class Logger
    {
        public static void W(string message)
        {
        }

        public static void D(string message)
        {
        }
    }
}
