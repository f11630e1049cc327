/*
 * Picks one colour from a brush and a bound colour. A colour with any transparency wins.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace XAMLIconStudio.ViewModel.Converter {
    /// <summary>
    /// Expects a brush, or null, in slot 0 and a colour in slot 1, and yields one colour.
    /// </summary>
    class ColorsToColorConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if(values.Count() != 2) return Binding.DoNothing;
            if((values[0] != null) && !(values[0] is SolidColorBrush)) return Binding.DoNothing;
            if(!(values[1] is Color)) return Binding.DoNothing;

            Color boundColor = (Color)values[1];
            // A translucent bound colour is returned unchanged, e.g. #80FF0000 stays #80FF0000
            // whatever the brush is.
            if(!isOpaque(boundColor)) {
                return boundColor;
            }
            SolidColorBrush brush = values[0] as SolidColorBrush;
            if(brush == null) return boundColor;
            // Both colours are opaque here, so the bound colour wins; a brush of #80000000 with
            // bound #FF00FF00 falls through and yields #80000000.
            if(isOpaque(brush.Color)) return boundColor;

            return brush.Color;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            return new[] { value };
        }

        /// <summary>
        /// Color.ToString gives "#AARRGGBB", so a "#FF" prefix means alpha 255.
        /// </summary>
        bool isOpaque(Color c) {
            return c.ToString().Substring(0, 3) == "#FF";
        }
    }
}
