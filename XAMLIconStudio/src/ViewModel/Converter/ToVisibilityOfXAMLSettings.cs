/*
 * Shows the XAML settings only when slot 0 is ExportFormat.XAML and slot 1 holds a bound value.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Effects;
using XAMLIconStudio.ViewModel.Enums;

namespace XAMLIconStudio.ViewModel.Converter {
    class ToVisibilityOfXAMLSettings : IMultiValueConverter {
        #region IMultiValueConverter-Methodes
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // An unset second value collapses the settings whatever the format is.
            if(values[1] == System.Windows.DependencyProperty.UnsetValue)
                return System.Windows.Visibility.Collapsed;

            // The unboxing cast throws if slot 0 is not an ExportFormat.
            var f = (ExportFormat)values[0];
            var c = new FilePathToStyleConverter();
            var v = new object[] { values[1], values[2] };
            var x = c.Convert(v, targetType, parameter, culture);

            return f == ExportFormat.XAML ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
