/*
 * Photocell operating modes with fixed integer values from 0 to 4.
 */
namespace ZalviRen.VLP.Models {
    public enum PhotoCellMode {
        Disabled = 0,
        OnOffPlusAdc = 1,
        NeverOffAdcOnly = 2,
        InhibitOnly = 3,
        FullControl = 4,
    }
}
