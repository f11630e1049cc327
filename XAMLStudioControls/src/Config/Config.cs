namespace XAMLStudioControls.Config
{
    /// <summary>
    /// File and folder names of the filter presets.
    /// </summary>
    public static class Folders
    {
        /// <summary>The preset folder below the local application data.</summary>
        public const string CustomFiltersDir = "XAMLStudioFilters";
        /// <summary>The search pattern of the preset files.</summary>
        public const string FilterFilePattern = "*.xml";
        /// <summary>The preset template beside the program, named after it.</summary>
        public const string TemplateFileName = "{0}.xmlc";
        /// <summary>The file name of a preset.</summary>
        public const string FilterFileName = "{0}.xml";
    }

    /// <summary>
    /// Names in the filter preset files: each row's key is a target prefix and a setting name.
    /// </summary>
    public static class Names
    {
        public const string DefaultFilterName = "Default";
        public const string TargetPrefix = "{0}.";
        public const string Row = "row";
        public const string FilterType = "FilterType";
        public const string IsColoringEnabled = "IsColoringEnabled";
        public const string ColoringAction = "ColoringAction";
        public const string ColoringColor = "ColoringColor";
        public const string IsColorChangeEnabled = "IsColorChangeEnabled";
        public const string ColorChangeAction = "ColorChangeAction";
        public const string IsColorShiftEnabled = "IsColorShiftEnabled";
        public const string ColorShiftRed = "ColorShiftRed";
        public const string ColorShiftGreen = "ColorShiftGreen";
        public const string ColorShiftBlue = "ColorShiftBlue";
        public const string IsColorOptionEnabled = "IsColorOptionEnabled";
        public const string ColorOptionAction = "ColorOptionAction";
        public const string IsContrastBrightnessEnabled = "IsContrastBrightnessEnabled";
        public const string IsContrast = "IsContrast";
        public const string ContrastValue = "ContrastValue";
        public const string IsBrightness = "IsBrightness";
        public const string BrightnessValue = "BrightnessValue";
        public const string IsHSLEnabled = "IsHSLEnabled";
        public const string HueValue = "HueValue";
        public const string SaturationValue = "SaturationValue";
        public const string LuminanceValue = "LuminanceValue";
        public const string IsShadowEnabled = "IsShadowEnabled";
        public const string ShadowDirectionValue = "ShadowDirectionValue";
        public const string ShadowColor = "ShadowColor";
        public const string ShadowOpacityValue = "ShadowOpacityValue";
        public const string IsBitonalEnabled = "IsBitonalEnabled";
        public const string DarkColor = "DarkColor";
        public const string LightColor = "LightColor";
        public const string BitonalThresholdValue = "BitonalThresholdValue";
    }
}
