/*
 * Resolves localized text for XAML through a markup extension: the constructor captures the
 * current culture from the platform's ILocalize service, and ProvideValue looks up Text as a key
 * in the embedded Localization resources for that culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using System.Resources;

namespace ZalviRen.VLP.Strings
{
    [ContentProperty("Text")]
    public class GetString : IMarkupExtension
    {
        readonly CultureInfo ci;
        private const string ResourceId = "ZalviRen.VLP.Strings.Localization";

        public GetString()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing key gives an empty string, and a key with no translation is returned
            // unchanged.
            if (Text == null)
                return "";

            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(GetString).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);

            if(translation == null)
            {
                translation = Text;
            }

            return translation;
        }
    }
}
