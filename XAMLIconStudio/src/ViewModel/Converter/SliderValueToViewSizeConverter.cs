/*
 * Resizes a bound Viewbox to a square icon size that Extension.GetIconSize computes from a slider
 * value and a unit string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace XAMLIconStudio.ViewModel.Converter
{
    internal class SliderValueToViewSizeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Needs exactly three non-null values: the slider value, a unit string for
        /// Extension.GetIconSize, and the Viewbox to resize.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any null or wrongly typed slot returns Binding.DoNothing and leaves the Viewbox's
            // size as it was.
            if (values.Count() != 3 ||
                values.Any(v => v == null) ||
                !(values[0] is double) ||
                !(values[1] is string) ||
                 !(values[2] is Viewbox))
            {
                return Binding.DoNothing;
            }

            double iconSize = Extension.GetIconSize((double)values[0], (string)values[1]);
            var viewbox = (Viewbox)values[2];
            // The Viewbox passed in is changed in place and the same instance is returned, so any
            // other holder of it sees the new size.
            viewbox.Height = iconSize;
            viewbox.Width = iconSize;

            return viewbox;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
