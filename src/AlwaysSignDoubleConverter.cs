using System.Globalization;
using System.Windows.Data;

namespace VelocityX
{
    /// <summary>
    /// Shows a number with its sign always written, such as "+5" or "-20", and reads it back.
    /// </summary>
    public class AlwaysSignDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture).ToString("+0;-0;0", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return double.TryParse(value as string, NumberStyles.Float, culture, out double result) ? result : Binding.DoNothing;
        }
    }
}
