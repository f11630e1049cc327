using System.Configuration;

namespace XAMLIconStudio.Properties
{
    /// <summary>
    /// The user's settings, kept between starts.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The path of the style selected last.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ThemeSelectedStyle
        {
            get { return (string)this["ThemeSelectedStyle"]; }
            set { this["ThemeSelectedStyle"] = value; }
        }
    }
}
