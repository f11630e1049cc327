/*
 * Builds the export preview by handing every value to SettingsToIconConverter, then sizing and
 * clipping the returned Viewbox to a square whose edge comes from the last bound value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;

namespace XAMLIconStudio.ViewModel.Converter
{
    /// <summary>
    /// A special custom converter for export preview, SettingsToIconConverter must return a
    /// buffered Viewbox object
    /// </summary>
    internal class SettingsToExportPreviewConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects the 28 icon settings in SettingsToIconConverter's order, plus a 29th slot
            // that holds the preview edge length as a double.
            if (values.Count() != 29)
            {
                return Binding.DoNothing;
            }

            SettingsToIconConverter converter = new SettingsToIconConverter();
            var viewbox = converter.Convert(values, targetType, parameter, culture) as Viewbox;

            if (viewbox == null)
            {
                return Binding.DoNothing;
            }

            double size = (double)values[28];

            viewbox.Height = size;
            viewbox.Width = size;
            // Replaces the 256 by 256 clip that the icon converter set with one matching the new
            // size. For size 64, the clip is a 64 by 64 square at the origin.
            viewbox.Clip = new RectangleGeometry(new Rect(new Size(size, size)));

            return viewbox;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
