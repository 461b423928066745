using System;
using System.Globalization;
using ZalviRen.VLP.Models;
using Xamarin.Forms;

namespace ZalviRen.VLP.Converters
{
    /// <summary>
    /// Shows an occupancy time delay as text and finds it again among the occupancy delays.
    /// </summary>
    public class OccupancyTimeDelayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as TimeDelay)?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SensorsData.Instance.GetOccupancyTimeDelayFromString(value as string);
        }
    }
}
