using System;
using System.Globalization;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Converters
{
    /// <summary>
    /// Shows a dim-to-off delay as text and finds it again among the dim-to-off delays.
    /// </summary>
    public class DimToOfDelayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TimeDelay)?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetDimToOfDelayFromString(value as string);
        }
    }
}
