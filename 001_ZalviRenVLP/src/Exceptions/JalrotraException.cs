using System;

namespace ZalviRen.VLP.Exceptions
{
    /// <summary>
    /// An error the user is told about: both keys name strings in Localization, the title being
    /// the plain "Error".
    /// </summary>
    public class JalrotraException : Exception
    {
        public string LocalizationKey { get; }

        public string TitleLocalizationKey { get; } = "Error";

        public JalrotraException(string localizationKey) : base(localizationKey)
        {
            LocalizationKey = localizationKey;
        }
    }
}
