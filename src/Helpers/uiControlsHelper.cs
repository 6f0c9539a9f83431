/*
 * Provides WPF value converters that pick a brush from a number. One marks negative values red,
 * the other marks values above 100 red, and everything else, including values that can't be
 * converted, is black. Both converters work one way only, and ConvertBack throws.
 */
using LiveCharts;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrataVan.Helpers
{
    public class uiControlsHelper
    {
    }

    public class NegativeValueToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var black = System.Windows.Media.Brushes.Black; // Usamos SolidColorBrush
            if (value is IConvertible numericValue)
            {
                // Strings are IConvertible too and are parsed with the invariant culture. So
                // "-2.5" becomes -2.5 and shows red, while a non-numeric string throws
                // FormatException.
                double doubleValue = numericValue.ToDouble(CultureInfo.InvariantCulture);
                return doubleValue < 0 ? System.Windows.Media.Brushes.Red : black;
            }
            return black; // Valor por defecto
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class GreaterThanColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var black = System.Windows.Media.Brushes.Black;
            if (value is IConvertible numericValue)
            {
                double doubleValue = numericValue.ToDouble(CultureInfo.InvariantCulture);
                // The comparison is strict: 100 stays black and 100.01 turns red.
                return doubleValue > 100 ? System.Windows.Media.Brushes.Red : black;
            }
            return black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
