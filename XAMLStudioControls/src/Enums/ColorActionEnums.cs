namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// Where a filter preset comes from.
    /// </summary>
    public enum FilterType
    {
        Default,
        System,
        User,
        CreatedByFilter
    }

    /// <summary>
    /// The layer that colour actions apply to; All applies to every layer.
    /// </summary>
    public enum ColorActionTarget
    {
        All,
        Background,
        Symbol,
        Overlay
    }

    /// <summary>
    /// The groups of colour actions, each with its own settings.
    /// </summary>
    public enum ColorActionGroup
    {
        IsColoring,
        IsColorChange,
        IsColorShift,
        IsColorOption,
        IsContrastBrightness,
        IsHSL,
        IsShadow,
        IsBitonal
    }

    /// <summary>
    /// The actions that the Coloring, ColorChange and ColorOption groups choose among.
    /// </summary>
    public enum ColorAction
    {
        // Coloring
        CustomColor,
        Grayscale,
        Sepia,
        // ColorChange
        SwapRedGreen,
        SwapRedBlue,
        SwapGreenBlue,
        // ColorOption
        Invert,
        Opaque
    }
}
