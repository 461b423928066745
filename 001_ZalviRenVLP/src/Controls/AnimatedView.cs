/*
 * View contract that pairs a settable ViewState with a read-only OpacityDisabled value.
 */
namespace ZalviRen.VLP.Controls {

    public interface AnimatedView {
        ViewState State { get; set; }
        double OpacityDisabled { get; }
    }

    public enum ViewState {
        Enabled, DisabledDimmed, DisabledOverrideAll, DisabledDimmedOverrideAll
    }

}
