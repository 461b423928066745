using System;
using System.Globalization;
using ZalviRen.VLP.Models;
using ZalviRen.VLP.Strings;
using Xamarin.Forms;

namespace ZalviRen.VLP.Converters
{
    /// <summary>
    /// Shows a photocell mode by its localized name (key "PhotoCellMode" plus the mode's name) and
    /// finds it again by that name. No mode shows as an empty text.
    /// </summary>
    public class PhotocellModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is PhotoCellMode mode ? StringResources.Get("PhotoCellMode" + mode) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (PhotoCellMode mode in Enum.GetValues(typeof(PhotoCellMode)))
            {
                if (StringResources.Get("PhotoCellMode" + mode) == value as string)
                {
                    return mode;
                }
            }
            return null;
        }
    }
}
