/*
 * Builds the overlay preview from an overlay type. Text becomes a centred Label inside a Canvas
 * wrapped in a Viewbox, a symbol becomes a clone of its IconItem's Viewbox, and any other type
 * yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Linq;

namespace XAMLIconStudio.ViewModel.Converter
{
    internal class TextOrSymbolToOverlayConverter : IMultiValueConverter
    {
        /// <summary>
        /// Takes six values: overlay type, text, symbol, size, position and foreground brush. The
        /// brush slot is not type-checked, and anything but a solid brush falls back to black.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the type, size and position slots must be non-null; the text and symbol slots
            // may be null.
            if (values.Count() != 6 ||
                !(values[0] is int) ||
                !(values[1] == null || values[1] is string) ||
                !(values[2] == null || values[2] is IconItem) ||
                !(values[3] is double) ||
                !(values[4] is double)
                )
            {
                return Binding.DoNothing;
            }

            // An int that names no OverlayType member reaches the default case and clears the
            // overlay with null.
            ViewModel.Enums.OverlayType overlayType = (ViewModel.Enums.OverlayType)Enum.ToObject(typeof(ViewModel.Enums.OverlayType), (int)values[0]);

            switch (overlayType)
            {
                case ViewModel.Enums.OverlayType.Text:
                    string text = (string)values[1];

                    // Empty text returns null and clears the overlay, whereas a missing symbol
                    // keeps the old one.
                    if (string.IsNullOrEmpty(text))
                        return null;

                    double size = (double)values[3];
                    double pos = (double)values[4];

                    SolidColorBrush overlayForeBrush = values[5] as SolidColorBrush ?? Brushes.Black;

                    Viewbox vb = new Viewbox();
                    // The canvas and the label are both size by size, so the Viewbox scales that
                    // square to its space and the label centres the text inside it.
                    Canvas canv = new Canvas { Width = size, Height = size };
                    vb.Child = canv;

                    var children = canv.Children;

                    Label label = new Label
                    {
                        Width = size,
                        Height = size,
                        Content = text,
                        Foreground = overlayForeBrush,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };

                    children.Add(label);

                    return vb;

                case ViewModel.Enums.OverlayType.Symbol:
                    IconItem symbol = (IconItem)values[2];
                    Viewbox clone = symbol == null ? null : symbol.Clone();
                    
                    // A null symbol or clone keeps the previous overlay.
                    return clone ?? Binding.DoNothing;
                
                default:
                    return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
