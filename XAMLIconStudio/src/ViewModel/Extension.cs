using System.IO;

namespace XAMLIconStudio.ViewModel
{
    /// <summary>
    /// Names and rules of the icon folders: a style folder holds theme folders, which hold the
    /// icons.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// The optional file in a theme folder that names the theme and its preview icons.
        /// </summary>
        public const string ThemeInfoFileName = "ThemeInfo.xml";

        public const string SupportedIconFileExtension = "*.xaml";

        /// <summary>
        /// A size in the given unit (px, pt, mm, cm or in) in WPF pixels of 1/96 inch; an
        /// unknown unit counts as px.
        /// </summary>
        public static double GetIconSize(double value, string unit)
        {
            switch (unit.ToLowerInvariant())
            {
                case "pt":
                    return value * 96 / 72;
                case "mm":
                    return value * 96 / 25.4;
                case "cm":
                    return value * 96 / 2.54;
                case "in":
                    return value * 96;
                default:
                    return value;
            }
        }

        /// <summary>
        /// The folder the given number of levels up, e.g. the style folder of a theme folder; a
        /// root folder stays as it is.
        /// </summary>
        public static string GetParentDirectory(int levels, string directory)
        {
            for (int i = 0; i < levels && !string.IsNullOrEmpty(directory); i++)
            {
                directory = Path.GetDirectoryName(directory) ?? directory;
            }
            return directory;
        }
    }
}
