/*
 * iOS platform hook with a settable flag for whether animations are enabled.
 */
namespace ZalviRen.VLP.iOSImpl {
    public interface IiOSUtils {
        bool AnimationsEnabled { get; set; }
    }
}
