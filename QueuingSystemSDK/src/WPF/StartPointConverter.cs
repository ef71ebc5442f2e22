/*
 * Gives the start point of a circular arc: the top centre of a circle whose diameter is the bound
 * value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QueuingSystemSDK.WPF
{
    public class StartPointConverter : IValueConverter
    {
        [Obsolete]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 100 gives (50, 0); input that is not a double, or is zero or less,
            // gives (0, 0).
            if (value is double && (double)value > 0)
            {
                return new Point((double)value / 2, 0);
            }

            return new Point();
        }

        [Obsolete]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: writing back never updates the source.
            return Binding.DoNothing;
        }
    }
}
