using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace XAMLIconStudio.ViewModel.Converter {
    class FilePathToStyleConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if(!(values[0] is string)) return Binding.DoNothing;
            if((values[1] != null) && !(values[1] is string)) return Binding.DoNothing;

            var dir = Path.GetDirectoryName((string)values[0]);
            string checkedItemFilePath = (string)values[1];

            // The folder one level up, the style of a theme folder, is named unless a checked path
            // is given and it equals this directory.
            if(string.IsNullOrEmpty(checkedItemFilePath) || checkedItemFilePath != dir) {
                dir = Extension.GetParentDirectory(1, dir);
            }

            // Only the last path segment is returned, e.g. "C:\Icons\a.svg" with checked path
            // "C:\Icons" gives "Icons".
            dir = dir.Substring(dir.LastIndexOf(@"\") + 1);
            
            return dir;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
