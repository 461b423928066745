/*
 * Defines the two test-mode choices, Disable with Id 0 and Enable with Id 1, listed in that order
 * in AllValues; the private constructor allows no others, and LocalizedName looks up its text on
 * every access.
 */
using ZalviRen.VLP.Strings;

namespace ZalviRen.VLP.Models
{
    public class TestMode
    {


        public static readonly TestMode Disable = new TestMode(0, "TestModeDisable");
        public static readonly TestMode Enable = new TestMode(1, "TestModeEnable");

        public static readonly TestMode[] AllValues = new[] { Disable, Enable}; 
 
        private string LocalizationKey { get; }
        public string LocalizedName { get { return StringResources.Get(LocalizationKey); } }

        public int Id { get; }

        TestMode(int id, string localizatonKey)
        {
            Id = id;
            LocalizationKey = localizatonKey;
        }
    }
}
