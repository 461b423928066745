namespace ZalviRen.VLP.Droid
{
    /// <summary>
    /// Ids of the head's Android resources (Resources/), as the Android build generates them.
    /// </summary>
    public partial class Resource
    {
        public partial class Layout
        {
            // Resources/layout/Toolbar.xml
            public const int Toolbar = 0x7f0b0001;
        }
    }
}
