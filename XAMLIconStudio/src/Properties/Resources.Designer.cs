using System.Globalization;
using System.Resources;

namespace XAMLIconStudio.Properties
{
    /// <summary>
    /// The strings of Resources.resx, in the UI culture unless Culture is set.
    /// </summary>
    internal static class Resources
    {
        internal static ResourceManager ResourceManager { get; } = new ResourceManager("XAMLIconStudio.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string BackgroundTypeButton => ResourceManager.GetString("BackgroundTypeButton", Culture);

        internal static string BackgroundTypeForm => ResourceManager.GetString("BackgroundTypeForm", Culture);

        internal static string BackgroundTypeWithout => ResourceManager.GetString("BackgroundTypeWithout", Culture);

        internal static string DesignAskDisableAllColorFilters => ResourceManager.GetString("DesignAskDisableAllColorFilters", Culture);

        internal static string DesignAskReallyWantToRemoveFilter => ResourceManager.GetString("DesignAskReallyWantToRemoveFilter", Culture);

        internal static string DesignAskResetAllColorFilters => ResourceManager.GetString("DesignAskResetAllColorFilters", Culture);

        internal static string DesignBackgroundSettings => ResourceManager.GetString("DesignBackgroundSettings", Culture);

        internal static string DesignOverlaySettings => ResourceManager.GetString("DesignOverlaySettings", Culture);

        internal static string DesignSymbolSettings => ResourceManager.GetString("DesignSymbolSettings", Culture);

        internal static string Design_CannotRemoveDefaultFilter => ResourceManager.GetString("Design_CannotRemoveDefaultFilter", Culture);

        internal static string Design_RemoveFilter => ResourceManager.GetString("Design_RemoveFilter", Culture);

        internal static string ExportBMP => ResourceManager.GetString("ExportBMP", Culture);

        internal static string ExportGIF => ResourceManager.GetString("ExportGIF", Culture);

        internal static string ExportICO => ResourceManager.GetString("ExportICO", Culture);

        internal static string ExportJPG => ResourceManager.GetString("ExportJPG", Culture);

        internal static string ExportPNG => ResourceManager.GetString("ExportPNG", Culture);

        internal static string ExportXAML => ResourceManager.GetString("ExportXAML", Culture);

        internal static string Filter_Add => ResourceManager.GetString("Filter_Add", Culture);

        internal static string Filter_ForActiveLevel => ResourceManager.GetString("Filter_ForActiveLevel", Culture);

        internal static string Filter_ForAllLevel => ResourceManager.GetString("Filter_ForAllLevel", Culture);

        internal static string Filter_ResetAllFilters => ResourceManager.GetString("Filter_ResetAllFilters", Culture);

        internal static string OverlayTypeSymbol => ResourceManager.GetString("OverlayTypeSymbol", Culture);

        internal static string OverlayTypeText => ResourceManager.GetString("OverlayTypeText", Culture);

        internal static string OverlayTypeWithout => ResourceManager.GetString("OverlayTypeWithout", Culture);

        internal static string StatusIconsFound => ResourceManager.GetString("StatusIconsFound", Culture);
    }
}
