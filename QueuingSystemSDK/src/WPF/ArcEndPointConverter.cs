/*
 * Maps a value in a range to a point on a circle's edge, for drawing the end of a progress arc.
 * The angle starts at the top of the circle and runs clockwise, because y points down in WPF. With
 * diameter 100, value 25, min 0 and max 100, the fraction is 0.25 and the angle is π/2, giving
 * (100, 50).
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QueuingSystemSDK.WPF
{
    public class ArcEndPointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Four bound inputs are required: diameter, value, minimum, maximum. If any of them is
            // null, the target keeps its current value.
            if (values[0] == null || values[1] == null || values[2] == null || values[3] == null)
            {
                return Binding.DoNothing;
            }

            var circleDiameter = System.Convert.ToDouble(values[0]);
            var percentage = System.Convert.ToDouble(values[1]);
            var minimum = System.Convert.ToDouble(values[2]);
            var maximum = System.Convert.ToDouble(values[3]);

            // An optional fifth input above 0 replaces the value with (max − min) × that input;
            // with a minimum of 0 the fraction then equals the input.
            if (values.Length == 5)
            {
                var percentageParam = System.Convert.ToDouble(values[4]);
                if (!double.IsNaN(percentageParam) && percentageParam > 0)
                {
                    percentage = (maximum - minimum) * percentageParam;
                }
            }

            double fraction = 0;
            if (maximum > minimum)
            {
                // Not clamped, so values outside the range wrap past the top or run backwards.
                fraction = (percentage - minimum) / (maximum - minimum);
            }
            else
            {
                // An empty or inverted range counts as a full circle, which ends back at the top
                // point.
                fraction = 1;
            }
            double angle = 360 * fraction * (Math.PI / 180);

            Point center = new Point(circleDiameter / 2, circleDiameter / 2);

            double radius = circleDiameter / 2;
            double adjacentCathetus = Math.Cos(angle) * radius;
            double oppositeCathetus = Math.Sin(angle) * radius;

            return new Point(center.X + oppositeCathetus, center.Y - adjacentCathetus);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
