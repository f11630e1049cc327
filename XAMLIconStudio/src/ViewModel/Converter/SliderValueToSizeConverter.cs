/*
 * Computes the size a layer will take for a slider percentage, matching the sizes
 * SettingsToIconConverter produces. The size is a Viewbox's own size scaled, the measured text, or
 * a square fraction of the 256 canvas.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using XAMLStudioControls.Items;

namespace XAMLIconStudio.ViewModel.Converter
{
    /// <summary>
    /// Uses two to four values:
    /// 1: value (double)
    /// 2: Element (Symbol, ButtonForm ...), maybe null
    /// 3: text or form [only used if element is empty]
    /// 4: font [only used with text]
    /// </summary>
    internal class SliderValueToSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() < 2 ||
                !(values[0] is double) ||
                (values[1] != null && values[1] != DependencyProperty.UnsetValue && !(values[1] is Viewbox)))
            {
                return Binding.DoNothing;
            }

            const double epsilon = 0.001;
    
            double val = (double)values[0] / 100;
            Viewbox sourceElement = (values[1] == null || values[1] == DependencyProperty.UnsetValue) ? null : (Viewbox)values[1];

            if (values.Count() == 2 && sourceElement == null)
                return Size.Empty; // Early exit, we obviously have no source

            // After the early exit, reaching this branch means a source Viewbox exists.
            if (values.Count() == 2 || sourceElement != null)
            {
                double wid = 0, hei = 0;

                // A width or height below 0.001 is taken from the child element instead. For a
                // Viewbox of width 0 holding a 48-wide child, a val of 0.5 gives a width of 24.
                wid = sourceElement.Width < epsilon ? ((FrameworkElement)sourceElement.Child).Width : sourceElement.Width;
                hei = sourceElement.Height < epsilon ? ((FrameworkElement)sourceElement.Child).Height : sourceElement.Height;

                return new Size(wid * val, hei * val);
            }

            // No source element, we wanna do calcucation with text!
            if (values[2] is string)
            {
                // Text is used only when slot 3 is non-null, and a missing font gives Size.Empty.
                string text = values[3] == null ? null : (string)values[2];
                FontItem fontItem = values[3] as FontItem;

                if (string.IsNullOrEmpty(text) || fontItem==null)
                    return Size.Empty;

                // See SettingsToIconConverter
                double fontSize = Math.Max(8, 256 * val);

                Typeface typeface = new Typeface(fontItem.FontFamily, fontItem.FontStyle, fontItem.FontWeight, FontStretches.Normal);
                FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                                                                fontSize, Brushes.Black);

                // Unlike CreateTextLabel, no padding of 10 is added to the measured size.
                return new Size(formattedText.Width, formattedText.Height);
            }

            if (values[2] is FormItem)
            {
                // Matches a drawn form background on the 256 canvas: 50 percent gives 128 by 128.
                return new Size(256 * val, 256 * val);
            }
 
            return Size.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
