/*
 * Profile kinds with fixed values: VLP is 0, BLE is 1 and VLP photocell-only is 2.
 */
namespace ZalviRen.VLP.Models {
    public enum ProfileType {
        VLP = 0,
        BLE = 1,
        VLP_PHOTOCELL_ONLY = 2,
    }
}
