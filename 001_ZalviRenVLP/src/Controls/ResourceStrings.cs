namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Keys of application resources that controls look up in code.
    /// </summary>
    public static class ResourceStrings
    {
        public const string BLEFixtureBackgroundColor1 = "BLEFixtureBackgroundColor1";
        public const string BLEFixtureBackgroundColor2 = "BLEFixtureBackgroundColor2";
    }
}
