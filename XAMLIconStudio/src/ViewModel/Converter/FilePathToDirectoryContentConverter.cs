/*
 * Lists the icon files in the folder that holds the path in slot 0. It marks as selected the item
 * whose Path equals the optional path in slot 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using XAMLIconStudio.Utilities;

namespace XAMLIconStudio.ViewModel.Converter {
    class FilePathToDirectoryContentConverter : IMultiValueConverter {
        #region IMultiValueConverter-Methodes
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(values.Count() != 2) return Binding.DoNothing;
            if(values[0] == DependencyProperty.UnsetValue) return Binding.DoNothing;
            if((values[0] != DependencyProperty.UnsetValue) && !(values[0] is string)) return Binding.DoNothing;
            // A null second value is allowed, and then no item is marked selected.
            if((values[1] != null) && !(values[1] is string)) return Binding.DoNothing;

            // For example, "C:\Icons\a.xaml" gives "C:\Icons".
            var dir = Path.GetDirectoryName((string)values[0]);
            string checkedItemFilePath = (string)values[1];
            var items = IconItemFileLoader.GetIconItemFiles(dir, "*");
            // Every item's IsSelected is overwritten, using a case-sensitive string comparison.
            items.ForEach(i => i.IsSelected = i.Path == checkedItemFilePath);
            return items;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
