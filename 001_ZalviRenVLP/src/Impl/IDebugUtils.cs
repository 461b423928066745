/*
 * Platform hook that returns a name string for the calling thread.
 */
namespace ZalviRen.VLP.Impl {
    public interface IDebugUtils {
        string GetCurrentThreadName();
    }
}
