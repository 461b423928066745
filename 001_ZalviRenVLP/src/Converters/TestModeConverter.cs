using System;
using System.Globalization;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Converters
{
    /// <summary>
    /// Shows a test mode by its localized name and finds it again by that name.
    /// </summary>
    public class TestModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TestMode)?.LocalizedName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetTestModeFromString(value as string);
        }
    }
}
