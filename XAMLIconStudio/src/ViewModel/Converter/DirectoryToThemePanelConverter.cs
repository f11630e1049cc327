/*
 * Builds a vertical StackPanel that previews a theme folder. The panel holds a horizontal row of
 * icon Viewboxes, a caption with the theme name, and a label counting the icon files. The inputs
 * are a double and a string that set the icon size, plus the theme directory. If the theme info
 * XML exists, the caption comes from the name attribute on its root, and one icon is added for
 * each child element. Otherwise the caption is the folder name and only the first icon file is
 * shown. Errors inside the load are logged, and whatever was built up to that point is still
 * returned.
 */
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace XAMLIconStudio.ViewModel.Converter {
    class DirectoryToThemePanelConverter : IMultiValueConverter {
        private static readonly ILog log = LogManager.GetLogger(typeof(DirectoryToThemePanelConverter));

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Any null or wrongly typed value makes the binding keep its current target value.
            if(values.Count() != 3 || values.Any(v => v == null) || !(values[0] is double) || !(values[1] is string) || !(values[2] is string))
                return Binding.DoNothing;

            // The first two values are combined into the edge length used for every icon Viewbox.
            var iconSize = Extension.GetIconSize((double)values[0], (string)values[1]);

            var themeDirectory = (string)values[2];
            var themeInfoFile = Path.Combine(themeDirectory, Extension.ThemeInfoFileName);
            var panel = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(10d) };
            
            var iconsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(iconsPanel);

            var cap = new Label {
                MaxWidth = 128,
                Foreground = Brushes.Black,
                FontSize = 12d,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };

            var capCount = new Label {
                MaxWidth = 128,
                Foreground = Brushes.Black,
                FontSize = 12d,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = string.Format("{0} icons(s)", Directory.GetFiles(themeDirectory, Extension.SupportedIconFileExtension, SearchOption.TopDirectoryOnly).Length)
            };
            try {
                if(File.Exists(themeInfoFile)) {
                    XDocument xdoc = XDocument.Load(themeInfoFile);
                    // If the root has no name attribute, Attribute returns null and reading Value
                    // throws; the catch below then leaves the icon row empty.
                    string name = xdoc.Root.Attribute(XName.Get("name", string.Empty)).Value;
                    cap.Content = name;
                    foreach(var el in xdoc.Root.Elements()) {
                        var attrib = el.Attribute(XName.Get("name", string.Empty));
                        // Each child's name attribute is a path relative to the theme directory.
                        string filePath = attrib.Value;
                        addIcon(iconsPanel, Path.Combine(themeDirectory, filePath), iconSize);
                    }
                }
                else {
                    // Takes the text after the last backslash, e.g. "C:\Themes\Flat" gives "Flat";
                    // with no backslash, LastIndexOf returns -1, so the whole string is used.
                    var name = themeDirectory.Substring(themeDirectory.LastIndexOf(@"\") + 1);
                    cap.Content = name;
                    var iconFiles = Directory.GetFiles(themeDirectory, Extension.SupportedIconFileExtension);
                    if(iconFiles.Length > 0) {
                        addIcon(iconsPanel, iconFiles[0], iconSize);
                    }
                }
            } catch(Exception ex) {
                // The XML path is logged only when that file exists, so the log shows which theme
                // file failed before the exception itself is logged.
                if(File.Exists(themeInfoFile)) {
                    log.Error(themeInfoFile);
                }
                log.Error("", ex);

            }

            // The labels are added after the icon row so they appear beneath it.
            panel.Children.Add(cap);
            panel.Children.Add(capCount);

            return panel;
        }

        /// <summary>
        /// Icon items without a Viewbox are skipped, so an unreadable icon adds nothing to the row.
        /// </summary>
        private void addIcon(StackPanel panel, string iconFilePath, double iconSize) {
            IconItem iconItem = new IconItem(iconFilePath);
            Viewbox vb = iconItem.Viewbox;
            if(vb != null) {
                vb.Width = iconSize;
                vb.Height = iconSize;
                vb.Margin = new Thickness(5);

                panel.Children.Add(vb);
            }
        }
        #region IMultiValueConverter-Methodes
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
