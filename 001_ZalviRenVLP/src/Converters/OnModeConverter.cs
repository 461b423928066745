using System;
using System.Globalization;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Converters
{
    /// <summary>
    /// Shows an on mode by its name and finds it again by that name.
    /// </summary>
    public class OnModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as OnMode)?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetOnModeFromString(value as string);
        }
    }
}
